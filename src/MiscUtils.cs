using System;
using UnityEngine;

/// <summary>
/// Small helpers with no better home.
/// </summary>
public static class MiscUtils
{
    public static bool IsOnline()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// A Unix time stamp in seconds, as local time.
    /// </summary>
    public static DateTime GetDateTimeByTimeStamp(int timeStamp)
    {
        return DateTimeOffset.FromUnixTimeSeconds(timeStamp).LocalDateTime;
    }
}
