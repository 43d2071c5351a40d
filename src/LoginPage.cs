using System;
using Miroza.UI;

/// <summary>
/// The page holding the LoginPanel, which it shows on open.
/// </summary>
public class LoginPage : Page
{
    /// <summary>
    /// Run once after the next successful login, then cleared by the panel.
    /// </summary>
    public static Action _initExploreDataCallback;

    public override void Open()
    {
        base.Open();
        GetComponentInChildren<LoginPanel>(true).show();
    }
}
