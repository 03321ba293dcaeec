/*
 * Builds a ten-minute heart-rate series, five minutes at 100 bpm and then five at 150, and checks
 * the statistics and the two-zone split computed from it for one player. PlayerZones turns percent
 * limits into heart rates through the player, and both tests use it.
 */
using System;
using System.Drawing;
using System.Linq;
using Renridor.CardioGX.Engine;
using Renridor.CardioGX.Engine.Calculations;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.OnlineMode;
using Xunit;

namespace CardioGX.Tests
{
    public class ExerciseStatisticsTests
    {
        static readonly DateTime Start = new DateTime(2026, 12, 13, 10, 0, 0);

        /// <summary>Five minutes at 100 bpm, then five at 150 bpm, as RR and 1 s HR samples.</summary>
        static void Series(out ExerciseDataCollection rr, out ExerciseDataCollection hr)
        {
            rr = new ExerciseDataCollection(ExerciseDataType.RR);
            hr = new ExerciseDataCollection(ExerciseDataType.HR_1);
            DateTime beat = Start;
            foreach (int bpm in new[] { 100, 150 })
            {
                // 60000 ms divided by the rate gives 600 ms at 100 bpm and 400 ms at 150, both
                // exact, so each phase ends on a beat after 500 and then 750 RR samples, each
                // stamped at the end of its interval.
                int interval = 60000 / bpm;
                DateTime end = beat.AddMinutes(5);
                while (beat < end)
                {
                    beat = beat.AddMilliseconds(interval);
                    rr.Add(new ExerciseDataSample(interval, beat));
                }
            }
            // One HR sample per second, stamped at seconds 1 to 600: the first 300 at 100 bpm and
            // the rest at 150.
            for (int second = 1; second <= 600; second++)
                hr.Add(new ExerciseDataSample(second <= 300 ? 100 : 150, Start.AddSeconds(second)));
        }

        static SportZoneSnapCollection PlayerZones(OnlinePlayer player)
        {
            var session = new SportZoneSnapCollection { SportZoneType = SportZonesType.HRmax };
            // The MaxHR upper limit of 0 leaves Hard without a ceiling, which shows up below as
            // int.MaxValue.
            session.Add(new SportZoneSnap("Hard", Color.Red, SportZoneValueType.MaxHR, 0, SportZoneValueType.Percent, 70));
            session.Add(new SportZoneSnap("Light", Color.Green, SportZoneValueType.Percent, 70, SportZoneValueType.Percent, 50));
            return player.PlayerSportZoneSet(session);
        }

        [Fact]
        public void ExerciseStatisticsOfAHeartRateSeries()
        {
            ExerciseDataCollection rr, hr;
            Series(out rr, out hr);
            var player = new OnlinePlayer(1, "Anna", 190, 35, 170, PlayerSex.Male, 80, 180, 45, null, false);
            SportZoneSnapCollection zones = PlayerZones(player);

            ExerciseStatistics stats = ExerciseStatisticsCalculator.Exercise(rr, hr, player.MaxHR, zones, TimeSpan.FromMinutes(10),
                true, player.Sex, player.Age, 60, player.Weight, player.Height, player.VO2Max, 170);

            Assert.Equal(100, stats.MinHR);
            Assert.Equal(150, stats.MaxHR);
            // 125 is the mean of 300 samples at 100 and 300 at 150; 78 is 150/190 = 78.9% with the
            // fraction dropped.
            Assert.Equal(125, stats.AvgHR);
            Assert.Equal(78, stats.MaxHRPrcn);
            Assert.InRange(stats.TimeInSportZones.First(z => z.SportZoneSnap.Name == "Light").Time.TotalSeconds, 295, 305);
            Assert.InRange(stats.TimeInSportZones.First(z => z.SportZoneSnap.Name == "Hard").Time.TotalSeconds, 295, 305);
            Assert.InRange(stats.KCal, 100, 125);
        }

        [Fact]
        public void PlayerZonesTurnPercentLimitsIntoHeartRatesAndEveryRateHasAZone()
        {
            var player = new OnlinePlayer(1, "Anna", 190, 35, 170, PlayerSex.Male, 80, 180, 45, null, false);
            SportZoneSnapCollection zones = PlayerZones(player);

            SportZoneSnap light = zones.First(z => z.Name == "Light"), hard = zones.First(z => z.Name == "Hard");
            // 95 and 133 are 50% and 70% of 190. A rate of exactly 133 falls in Hard, and a rate
            // of 0, below every zone, still gets Light.
            Assert.Equal(95, light.LowerLimit);
            Assert.Equal(133, light.UpperLimit);
            Assert.Equal(int.MaxValue, hard.UpperLimit);
            Assert.Same(light, zones.FindByHR(0));
            Assert.Same(light, zones.FindByHR(132));
            Assert.Same(hard, zones.FindByHR(133));
            Assert.Same(hard, zones.FindByHR(250));
        }
    }
}
