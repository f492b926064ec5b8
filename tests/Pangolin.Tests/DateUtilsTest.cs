using System;
using Xunit;

namespace Pangolin.Tests
{
    public class DateUtilsTest
    {
        [Fact]
        public void TheLastProfileSendTimeSurvivesItsRoundTripThroughPrefs()
        {
            // NetworkManager keeps it as unix seconds in a string pref and reads it back with Convert.ToInt64.
            var sent = new DateTime(2017, 3, 4, 5, 6, 7, 890, DateTimeKind.Utc);

            string pref = DateUtils.DateTimeToUnixSecs(sent).ToString();
            DateTime restored = DateUtils.UnixSecondsToDateTime(Convert.ToInt64(pref));

            Assert.Equal(sent.AddMilliseconds(-890), restored);
            Assert.Equal(DateTimeKind.Utc, restored.Kind);
        }

        [Fact]
        public void MillisecondTimestampsRoundTripAndLocalTimesCountAsTheSameInstant()
        {
            var chargeTime = new DateTime(2016, 11, 24, 23, 59, 59, 999, DateTimeKind.Utc);

            Assert.Equal(chargeTime, DateUtils.UnixMsToDateTime(DateUtils.DateTimeToUnixMs(chargeTime)));
            Assert.Equal(DateUtils.DateTimeToUnixSecs(chargeTime), DateUtils.DateTimeToUnixSecs(chargeTime.ToLocalTime()));
            Assert.Equal(17129, DateUtils.DateTimeToUnixDays(chargeTime));
            Assert.Equal(chargeTime.Date, DateUtils.UnixMsToDateTime(DateUtils.DaysToMillis(17129)));
        }
    }
}
