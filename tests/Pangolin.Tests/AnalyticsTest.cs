/*
 * Registers a logger that records instead of sending: its settings object is a plain list, and the
 * game's schema mapper turns each event into a record. The test boots to the main menu, adds that
 * logger to the analytics session, and changes the player's name and image through the profile. It
 * then checks the one user.properties record the change produced: its attributes and the player's
 * local id in its client section.
 */
using System.Collections.Generic;
using System.Linq;
using CrashLogging;
using Xunit;

namespace Pangolin.Tests
{
    // The game's analytics events reach the loggers registered with the analytics session, as records of its schema.
    public class AnalyticsTest : EngineTest
    {
        /// <summary>
        /// A named list type, because AddLogger takes the settings type as a type argument
        /// alongside the logger.
        /// </summary>
        private class Records : List<Dictionary<string, object>>
        {
        }

        private class RecordingLogger : AnalyticsLogger<Records>
        {
            public override void LogEvent(string eventName, Dictionary<string, object> parameters)
            {
                // Settings is the Records instance handed to AddLogger, so each mapped event lands
                // in the list the test reads.
                Settings.Add(Mapper.Map(eventName, parameters));
            }
        }

        [Fact]
        public void ANameChangeReachesARegisteredLoggerAsAUserPropertiesRecord()
        {
            App app = AppBoot.BootToMainMenu();
            var records = new Records();
            Analytics.AddLogger<RecordingLogger, Records>(records, new PangolinObjectSchemaMapper());

            app.Profile.SetNameAndProfileImage("Racer", "ProfileImages/racer");

            // Single fails if the name change produced no user.properties record, or more than
            // one.
            Dictionary<string, object> record = records.Single(r => (string)r["event_type"] == "user.properties");
            var attributes = (Dictionary<string, object>)record["attributes"];
            Assert.Equal("Racer", attributes["player_name"]);
            Assert.Equal("ProfileImages/racer", attributes["player_profile_image"]);
            Assert.Equal(app.Profile.LocalClide, ((Dictionary<string, object>)record["client"])["player_local_id"]);
        }
    }
}
