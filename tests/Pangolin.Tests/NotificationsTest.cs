/*
 * Checks that notifications queued through Notifications and scheduled with the device are all
 * removed when ClearLocalNotifications runs after the engine loop is reset. The constructor
 * empties the static AndroidLocalNotifications.scheduled record, which every test shares, so the
 * counts start at zero.
 */
using System;
using StandIn;
using Xunit;

namespace Pangolin.Tests
{
    public class NotificationsTest : EngineTest
    {
        public NotificationsTest()
        {
            AndroidLocalNotifications.scheduled.Clear();
        }

        [Fact]
        public void NotificationsQueuedInOneSessionAreCancelledInTheNext()
        {
            Notifications.EnqueueNotification(new NotificationParameters { androidTitle = "Fuel", androidBody = "Your tank is full", notificationTime = DateTime.UtcNow.AddHours(2) });
            Notifications.EnqueueNotification(new NotificationParameters { androidTitle = "Crate", androidBody = "A free crate is waiting", notificationTime = DateTime.UtcNow.AddHours(8) });
            // Scheduling happens here, so the record must hold both notifications before the
            // reset.
            Notifications.FinishedAddingNotifications();
            Assert.Equal(2, AndroidLocalNotifications.scheduled.Count);

            EngineLoop.Reset();
            Notifications.ClearLocalNotifications();

            Assert.Empty(AndroidLocalNotifications.scheduled);
        }
    }
}
