using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The town's spawns put characters in the mission, and they walk.</summary>
    public class SpawnTests
    {
        [Fact]
        public void SpawnedTownsmanWalksToItsDestinationAndArrives()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout").Run("click Tactics", "frames 2");
                Boomtown.Character townsman = Object.FindObjectsOfType<CharacterSpawn>()
                    .Select(spawn => Object.FindObjectsOfType<Boomtown.Character>().FirstOrDefault(c => c.gameObject.name.Contains(spawn.name)))
                    .First(c => c != null);
                // Handed to the player, as InstructionPossess does, so no routine of its own
                // gives it other orders.
                Boomtown.Game.PlayerInput.AddCharacter(townsman, true);
                Vector3 destination = townsman.transform.position + new Vector3(3f, 0f, 0f);
                bool arrived = false;
                townsman.Controller.MoveTo(destination, () => arrived = true);

                session.Run("wait 0.5");
                Assert.False(arrived);
                session.Run("wait 5");
                Assert.True(arrived);
                Assert.True(Vector3.Distance(destination, townsman.transform.position) < 0.5f);
            }
        }
    }
}
