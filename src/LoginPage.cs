using System;
using Miroza.UI;

/// <summary>
/// The login's page: what the LoginPanel reads of it.
/// </summary>
public class LoginPage : Page
{
    /// <summary>
    /// Run once after the next successful login, then cleared by the panel.
    /// </summary>
    public static Action _initExploreDataCallback;
}
