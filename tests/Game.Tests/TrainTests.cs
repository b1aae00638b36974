/*
 * Plays a mission at eight-fold speed, schedules a train, and records every status change until it
 * goes Away.
 */
using System.Collections.Generic;
using Boomtown;
using Xunit;

namespace Game.Tests
{
    /// <summary>A scheduled train runs its whole round through TrainManager.</summary>
    public class TrainTests
    {
        [Fact]
        public void ScheduledTrainArrivesStopsDepartsAndGoesAwayByItself()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout").Run("click Tactics", "frames 2");
                Train train = Boomtown.Game.TrainManager.GetTrain();
                var seen = new List<Train.Status>();
                // Subscribing before scheduling ensures the first Arriving change is recorded.
                train.OnStatusChanged += status => seen.Add(status);
                UnityEngine.Time.timeScale = 8f;
                Boomtown.Game.TrainManager.ScheduleNextTrain(1f);
                // Stops at Away or after 120 waits, so a stuck train fails the assert instead of
                // hanging.
                for (int i = 0; i < 120 && !seen.Contains(Train.Status.Away); ++i) {
                    session.Run("wait 1");
                }
                // Compares the exact sequence, so a repeated, missing or reordered status fails.
                Assert.Equal(new[] { Train.Status.Arriving, Train.Status.Stopped, Train.Status.Departing, Train.Status.Away }, seen);
            }
        }
    }
}
