#if UNITY_ANDROID
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Handle the adding of Local Notifications on the Android platform
/// </summary>
public class AndroidNotifications : INotifications
{
    /// <summary>
    /// Id for players preferences message identifier
    /// </summary>
    const string NOTIFICATION_ID_PREF = "torvinex.LocalNotificationIds";

    /// <summary>
    /// Counter used for unquantifiable identity
    /// </summary>
    static int idCounter;

    /// <summary>
    /// Static initialiser
    /// </summary>
    static AndroidNotifications()
    {
        idCounter = DateUtils.DateTimeToUnixSecs(DateTime.Now);
    }

    /// <summary>
    /// Register for notifications, unsure if this is used on Android
    /// </summary>
    public void Register()
    {
    }

    /// <summary>
    /// Resets all notifications added for this app, use with caution
    /// </summary>
	public void ClearNotifications()
    {
        foreach (int id in GetNotificationIds())
        {
            AndroidLocalNotifications.CancelNotification(id);
        }
        ClearNotificationIds();
    }

    /// <summary>
    /// Persist the identifiers of the queued notifications
    /// </summary>
    public void FinishedAddingNotifications()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Queues a notification to be issued when its time comes
    /// </summary>
    /// <param name="notification">Represents the notification's parameters</param>
    public void EnqueueNotification(NotificationParameters notification)
    {
        
        int idLocal = idCounter++;

        var notificationIds = GetNotificationIds();
        notificationIds.Add(idLocal);
        SetNotificationIds(notificationIds);
        string iconName = notification.icon;
        AndroidLocalNotifications.SendNotification(idLocal, notification.notificationTime - DateTime.UtcNow, notification.androidTitle, notification.androidBody, notification.androidTicker, notification.backgroundColour, true, true, true, string.Empty, iconName);

    }

    /// <summary>
    /// Set all message ids
    /// </summary>
    /// <param name="notificationIds">list of identifiers to use</param>
    private static void SetNotificationIds(List<int> notificationIds)
    {
        PlayerPrefs.SetString(NOTIFICATION_ID_PREF, string.Join(",", notificationIds.Select(i => i.ToString()).ToArray()));
    }

    /// <summary>
    /// Get the list of identifiers from the persistent store
    /// </summary>
    /// <returns>List of message identifiers</returns>
    private static List<int> GetNotificationIds()
    {
        var idsString = PlayerPrefs.GetString(NOTIFICATION_ID_PREF, string.Empty);

        if (string.IsNullOrEmpty(idsString))
        {
            return new List<int>();
        }

        return idsString.Split(',').Select(s => int.Parse(s)).ToList<int>();
    }

    /// <summary>
    /// Remove all message identifiers from the persistent store
    /// </summary>
    private static void ClearNotificationIds()
    {
        PlayerPrefs.DeleteKey(NOTIFICATION_ID_PREF);
    }
}
#endif
