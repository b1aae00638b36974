using System.Linq;
using Boomtown;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>JOBS M1: a mission boots from the manifest.</summary>
    public class MissionStartTests
    {
        [Fact]
        public void MissionBootsTheGangAtThePlayerSpawns()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout", agents: 2);
                Assert.Equal("Rattle Crossing", SceneManager.GetActiveScene().name);
                Assert.Equal(2, Boomtown.Game.PlayerInput.GetPlayers().Count());
                Assert.Empty(session.Errors);
            }
        }
    }
}
