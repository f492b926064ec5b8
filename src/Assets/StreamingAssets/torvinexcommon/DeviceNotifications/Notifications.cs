using UnityEngine;

/// <summary>
/// Container for Local Notifications handling
/// </summary>
public static class Notifications
{
    /// <summary>
    /// Static initialiser
    /// </summary>
    static Notifications()
    {
        #if UNITY_ANDROID
        if (!Application.isEditor)
        {
            instance = new AndroidNotifications();
        }
        #endif
    }

    /// <summary>
    /// Reference to the class that handles the notification pipeline on each device
    /// </summary>
    static INotifications instance;



    /// <summary>
    /// Instructs the Notifications framework to be ready for notifications on a device
    /// </summary>
    public static void Register()
    {
        if (instance != null)
        {
            instance.Register();
        }
    }


    /// <summary>
    /// Clear all local notifications queued by this app instance
    /// </summary>
    public static void ClearLocalNotifications()
    {
        if (instance != null)
        {
            instance.ClearNotifications();
        }
    }

    /// <summary>
    /// Queues a notification to be issued when its time comes
    /// </summary>
    /// <param name="notification">Represents the notification's parameters</param>
    public static void EnqueueNotification(NotificationParameters notification)
    {
        if (instance != null)
        {
            instance.EnqueueNotification(notification);
        }
    }

    /// <summary>
    /// Disclose to the notifications framework that a refresh's worth of message 
    /// have been added.
    /// </summary>
    public static void FinishedAddingNotifications()
    {
        if (instance != null)
        {
            instance.FinishedAddingNotifications();
        }
    }
}
