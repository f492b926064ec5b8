// Stands in for the Android local notifications plugin: schedules notifications with the device by id, and
// cancels them. There is no device here: it keeps what is scheduled until it is cancelled, and shows nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidLocalNotifications
{
    internal class Notification
    {
        public DateTime Due;
        public string Title;
        public string Message;
    }

    internal static readonly Dictionary<int, Notification> scheduled = new Dictionary<int, Notification>();

    public static void SendNotification(int id, TimeSpan delay, string title, string message, string ticker, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, string smallIcon)
    {
        scheduled[id] = new Notification { Due = DateTime.UtcNow + delay, Title = title, Message = message };
    }

    public static void CancelNotification(int id)
    {
        scheduled.Remove(id);
    }
}
