/*
 * Boots the game, sets the profile up, and runs PangolinNotifications.RescheduleAll to completion
 * twice. It then checks that the device record holds exactly the expected notifications once each,
 * with the later one due about a day ahead. The constructor clears the shared record first so that
 * earlier tests leave no entries behind.
 */
using System;
using System.Collections;
using System.Linq;
using Xunit;

namespace Pangolin.Tests
{
    // The game's local notifications, from the config, as the booted game schedules them with the device.
    public class PangolinNotificationsTest : EngineTest
    {
        public PangolinNotificationsTest()
        {
            AndroidLocalNotifications.scheduled.Clear();
        }

        private static void Reschedule()
        {
            // RescheduleAll is an iterator, so nothing runs until it is enumerated. Draining
            // MoveNext runs every step at once, without waiting on the engine's frames.
            IEnumerator reschedule = PangolinNotifications.RescheduleAll();
            while (reschedule.MoveNext())
            {
            }
        }

        [Fact]
        public void RescheduleAllLeavesTheDueNotificationsScheduledOnce()
        {
            App app = AppBoot.BootToMainMenu();
            AppBoot.RunUntil(() => !app.Profile.Missions.AreThereJobsToRecharge());
            Assert.True(app.Profile.Resources.SpendKey());

            // The second run must replace the first run's entries, not add to them: the check
            // below expects exactly two titles.
            Reschedule();
            Reschedule();

            var scheduled = AndroidLocalNotifications.scheduled.Values.OrderBy(n => n.Due).ToList();
            Assert.Equal(new[] { "Tank full", "The road is waiting" }, scheduled.Select(n => n.Title).ToArray());
            // After sorting by Due, index 1 is the later one; the window of 23 to 25 hours allows
            // for the time the test takes.
            Assert.InRange(scheduled[1].Due, DateTime.UtcNow.AddHours(23), DateTime.UtcNow.AddHours(25));
        }
    }
}
