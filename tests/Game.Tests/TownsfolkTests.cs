using System.Collections.Generic;
using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Townsfolk (routines, perception, shared threats, shots, fights, civilians) and sight
    /// (line of sight, field of view, fog of war), in a mission begun from the manifest.
    /// </summary>
    public class TownsfolkTests
    {
        /// <summary>The mission, begun (Space leaves the pre-game), with one outlaw at the station.</summary>
        static Session Begin(string mission = "Swift Silence")
        {
            var session = new Session();
            session.StartMission(mission);
            return session.Run("key Space", "frames 2");
        }

        static Character Npc(string occupation)
        {
            return Database<Character>.Dump().First(c => c.name.StartsWith(occupation + " "));
        }

        static Character Player()
        {
            return Database<Character>.Dump().First(c => c.IsPlayerOwned());
        }

        /// <summary>Puts a character somewhere, as the editor would have placed it.</summary>
        static void Place(Character character, float x, float z, float facingX = 0f, float facingZ = 1f)
        {
            character.StopMoving();
            character.transform.position = new Vector3(x, 0f, z);
            character.ForceRotation(Quaternion.LookRotation(new Vector3(facingX, 0f, facingZ)));
        }

        /// <summary>Selects the gang's first member and orders it to walk there (right button).</summary>
        static void Walk(Session session, float x, float z, float seconds)
        {
            session.Run("key Alpha1", string.Format("mouseworld {0} 0 {1}", x, z), "buttondown Secondary", "frames 2", "buttonup Secondary",
                "wait " + seconds);
        }

        /// <summary>Runs frames until the condition holds, for at most that many seconds.</summary>
        static bool Until(Session session, float seconds, System.Func<bool> condition)
        {
            for (float t = 0f; t < seconds && !condition(); t += 0.1f) {
                session.Run("frames 6");
            }
            return condition();
        }

        static int Watered()
        {
            CircularIterator<FarmTile> tiles = Boomtown.Game.Farm.GetRandom();
            return Enumerable.Range(0, 24).Count(i => tiles.Next().m_watered);
        }

        [Fact]
        public void TownsfolkKeepTheirRoutines()
        {
            using (var session = Begin()) {
                Character sheriff = Npc("Sheriff");
                var path = new List<float>();
                for (int i = 0; i < 30; ++i) {
                    session.Run("wait 1");
                    path.Add(sheriff.GetPosition().x);
                }
                // The sheriff walks the street to a stop (x 10 or 54), looks around and heads on;
                // the deputy sits in the saloon.
                int stop = path.FindIndex(x => Mathf.Abs(x - 10f) < 1f || Mathf.Abs(x - 54f) < 1f);
                Assert.True(stop >= 0);
                Assert.True(Mathf.Abs(path.Last() - path[stop]) > 3f);
                Assert.True(Npc("Deputy").IsSitting);
                // The farmer fetched water at the windpump and watered crops; the miner mined coal
                // and dropped it in the depot.
                Assert.Single(Boomtown.Game.UsableManager.GetAllWindpumps());
                Assert.True(Watered() >= 3);
                Assert.NotEmpty(Boomtown.Game.ZoneManager.GetZone(ZoneType.Depot).FindItems(Item.Type.Coal));
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void ASeatedTownsmanIdlesOutHisTimeBeforeLookingAround()
        {
            using (var session = Begin()) {
                Character deputy = Npc("Deputy");
                // The deputy walks to a free seat in the saloon; sitting down does not end his 10
                // seconds of idling, which he spends seated.
                Assert.True(Until(session, 5f, () => deputy.AIController.CurrentPlan != null && !deputy.IsSitting));
                Move idle = deputy.AIController.CurrentPlan.GetCurrentMove();
                Assert.True(Until(session, 5f, () => deputy.IsSitting));
                Assert.False(idle.Completed);
                Assert.True(Until(session, 10f, () => idle.Completed));
                Assert.True(deputy.IsSitting);
            }
        }

        [Fact]
        public void AnUnarmedOutlawFleesTheShotsHeHeardAndThinksOn()
        {
            using (var session = new Session()) {
                // The flashback (its lessons declined): the first brother, and the second, unarmed,
                // held at the sheriff's office (19, 10).
                session.StartMission("Flashback").Run("wait 14", "dialog No");
                Random.InitState(1);
                Character brother = Database<Character>.Dump().First(c => c.m_occupation == Occupation.Outlaw && c.Weapon == null);
                Character first = Database<Character>.Dump().First(c => c.m_occupation == Occupation.Outlaw && c.Weapon != null && !c.IsPlayerOwned());
                // Behind the office's back wall the member shoots the first brother (his brain
                // off); the second hears it unseen. Then in the office, gun drawn, the member is
                // seen, and the unarmed brother flees the shots and waits with raised hands.
                first.AIController.enabled = false;
                Place(first, 19f, 2f, 0f, -1f);
                Place(Player(), 19f, 6f, 0f, -1f);
                Boomtown.Game.PlayerInput.transform.position = new Vector3(19f, Boomtown.Game.PlayerInput.transform.position.y, 5f);
                session.Run("key Alpha1", "mouseworld 19 0 2", "frames 1", "button Primary", "key C");
                Assert.True(Until(session, 5f, () => brother.AIController.Threat.HasHeardShots()));
                Place(Player(), 20f, 13f, 0f, -1f);
                Assert.True(Until(session, 15f, () => brother.AIController.Surrendered));
                Assert.Equal("Flee", brother.AIController.CurrentPlan.Name);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void ThreatRisesWithWhatALawmanSeesAndFallsOutOfSight()
        {
            using (var session = Begin()) {
                Character player = Player();
                Threat threat = Npc("Deputy").AIController.Threat;
                // In at the saloon's door, near the seated deputy: suspicious; the gun drawn:
                // dangerous.
                Walk(session, 21f, 21f, 10f);
                Walk(session, 21f, 25.5f, 3f);
                Assert.Equal(ThreatLevel.Suspicious, threat.GetThreatLevel(player));
                session.Run("key C", "wait 2");
                Assert.Equal(ThreatLevel.Dangerous, threat.GetThreatLevel(player));
                // Gun away and down the street, out of his sight, the player is soon out of mind,
                // but remembered.
                session.Run("key V");
                Walk(session, 21f, 21f, 2f);
                Walk(session, 42f, 21f, 12f);
                Assert.Equal(ThreatLevel.None, threat.GetWorstThreatLevel());
                Assert.Equal(ThreatLevel.Dangerous, threat.GetMemory()[player].ThreatLevel);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void MinerLoadsDepotCoalOntoTheStationedTrain()
        {
            using (var session = new Session(development: true)) {
                session.StartMission("Swift Silence");
                // The railroad's train pulls a coal car; the developer menu calls it in.
                Boomtown.Game.TrainManager.GetTrain().AddCar(TrainCar.Type.Coal);
                session.Run("key Space", "key BackQuote", "gui Request Train", "wait 25");
                Assert.True(Boomtown.Game.TrainManager.IsTrainStationed());
                Assert.True(Boomtown.Game.TrainManager.GetFirstCoalCarWithCapacity().GetAvailableCapacity() < 1000);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void ShotsAreHeardAndInvestigated()
        {
            using (var session = Begin()) {
                Character deputy = Npc("Deputy");
                Character banker = Npc("Banker");
                // The gang walks into the bank and shoots the banker, hands up; the deputy, next
                // door in the saloon, hears it without seeing it and goes to look.
                Walk(session, 10f, 21f, 10f);
                session.Run("key C");
                Walk(session, 12f, 26f, 2f);
                session.Run(string.Format("mouseworld {0} 0 {1}", banker.GetPosition().x, banker.GetPosition().z), "button Primary");
                Assert.True(Until(session, 3f, () => deputy.AIController.Threat.HasHeardShots()));
                Assert.False(Boomtown.Game.CharacterVisibility.HasLOS(deputy, Player()));
                Vector3 seat = deputy.GetPosition();
                session.Run("wait 1");
                Assert.Equal("Investigate Shot", deputy.AIController.CurrentPlan.Name);
                Assert.True(deputy.IsWeaponDrawn);
                Assert.True(deputy.GetPosition().x < seat.x - 1f);
            }
        }

        [Fact]
        public void AShotJustHeardIsPlacedWhereItWasFired()
        {
            using (var session = Begin()) {
                Character deputy = Npc("Deputy");
                Character banker = Npc("Banker");
                // As above, the deputy hears the shot at the banker; asked at once, he places it
                // at the gun.
                Walk(session, 10f, 21f, 10f);
                session.Run("key C");
                Walk(session, 12f, 26f, 2f);
                session.Run(string.Format("mouseworld {0} 0 {1}", banker.GetPosition().x, banker.GetPosition().z), "button Primary");
                for (int i = 0; i < 180 && !deputy.AIController.Threat.HasHeardShots(); ++i) {
                    session.Run("frames 1");
                }
                Vector3 heard = deputy.AIController.Threat.GetCalculatedShotPosition();
                Assert.True(Vector3.Distance(Player().Weapon.transform.position, heard) < 0.1f);
            }
        }

        [Fact]
        public void LawmenAndOutlawsFightOnSight()
        {
            using (var session = Begin()) {
                Character outlaw = Npc("Outlaw");
                Character marshal = Npc("Marshal");
                // The outlaw, gun drawn, comes face to face with the marshal by the station.
                Place(marshal, 50f, 12f, 1f, 0f);
                Place(outlaw, 57f, 12f, -1f, 0f);
                Assert.True(Until(session, 20f, () => outlaw.IsDead || marshal.IsDead));
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void CiviliansSurrenderThenLowerTheirHands()
        {
            using (var session = Begin()) {
                Character banker = Npc("Banker");
                // At the bank's door the banker, facing it, raises his hands ...
                Walk(session, 10f, 21f, 12f);
                Walk(session, 9f, 24.5f, 2f);
                Assert.True(banker.AIController.Surrendered);
                Assert.Equal("Surrender", banker.AIController.CurrentPlan.Name);
                // ... and lowers them once the gang has gone.
                Walk(session, 30f, 21f, 12f);
                Assert.False(banker.AIController.Surrendered);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void ACivilianFetchesTheSheriffAndTheThreatIsShared()
        {
            using (var session = Begin()) {
                Character player = Player();
                Character heir = Npc("Heir");
                Character sheriff = Npc("Sheriff");
                // The heir sees the gang come into the hotel and runs to the sheriff, who then
                // knows the gang as deadly; so, through the shared memory, does the whole town.
                Walk(session, 33f, 21f, 10f);
                Walk(session, 33f, 25.5f, 0f);
                Assert.True(Until(session, 5f, () => heir.AIController.CurrentPlan != null && heir.AIController.CurrentPlan.Name == "Find Sheriff"));
                Assert.Same(sheriff, heir.GetTarget());
                Assert.True(Until(session, 20f, () => Threat.GetGlobalThreatLevel(player) == ThreatLevel.Fatal));
                Assert.Equal(ThreatLevel.Fatal, sheriff.AIController.Threat.GetMemory()[player].ThreatLevel);
            }
        }

        [Fact]
        public void AThreatLevelSetForTheTownReplacesWhatItKnew()
        {
            using (var session = new Session()) {
                // In Surrounded the posse closes in after 10 seconds, the gang made a combat threat
                // town-wide, though the town already knows a member as deadly.
                session.StartMission("Surrounded").Run("key Space", "frames 2");
                Character posse = Npc("Posse");
                Threat.UpdateSharedMemory(Player(), new ThreatInfo(ThreatLevel.Fatal, Player().GetPosition()));
                session.Run("wait 10.2");
                Assert.Equal(ThreatLevel.Combat, Threat.GetGlobalThreatLevel(Player()));
                Assert.True(posse.AIController.IsWeaponDrawnOrBeingDrawn);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void ACivilianWhoseSheriffFallsRunsToTheLawmanInSight()
        {
            using (var session = Begin()) {
                Character heir = Npc("Heir");
                Character deputy = Npc("Deputy");
                // As above the heir runs for the sheriff, who falls on the way; the deputy,
                // standing by the heir, is the lawman he turns to.
                Walk(session, 33f, 21f, 10f);
                Walk(session, 33f, 25.5f, 0f);
                Assert.True(Until(session, 5f, () => heir.AIController.CurrentPlan != null && heir.AIController.CurrentPlan.Name == "Find Sheriff"));
                Npc("Sheriff").ApplyDamage(10000, Vector3.zero, null, DamageType.Programmer);
                deputy.AIController.enabled = false;
                Place(deputy, heir.GetPosition().x + 2f, heir.GetPosition().z);
                session.Run("frames 3");
                Assert.Same(deputy, heir.GetTarget());
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void WallsAndRangeDecideWhoSeesWhom()
        {
            using (var session = Begin()) {
                Character player = Player();
                Character merchant = Npc("Merchant");
                // Out in the street before the mercantile's door: the merchant, facing it, and the
                // gang see each other.
                Walk(session, 57f, 20f, 10f);
                Assert.True(merchant.Visible);
                Assert.True(Boomtown.Game.CharacterVisibility.HasFOV(merchant, player));
                // A few steps west the wall stands between them, though still in his view cone.
                Walk(session, 53f, 20f, 2f);
                Assert.False(merchant.Visible);
                Assert.False(Boomtown.Game.CharacterVisibility.HasLOS(merchant, player));
                Assert.False(Boomtown.Game.CharacterVisibility.HasFOV(merchant, player));
                // The apothecary, across town and out of range, is not seen at all.
                Assert.False(Npc("Apothecary").Visible);
            }
        }

        [Fact]
        public void APatrolStopIsTakenOncePerArrival()
        {
            using (var session = Begin()) {
                Character marshal = Npc("Marshal");
                Boomtown.Game.Instance.ToggleDebug(Boomtown.Game.DebugCategory.AI);
                // At his first stop he looks around once, then heads for the next one.
                string arrived = "[" + marshal.name + "] Arrived at patrol stop";
                Assert.True(Until(session, 10f, () => session.Log.Contains(arrived)));
                session.Run("wait 6");
                Assert.Single(session.Log, line => line == arrived);
                Assert.True(marshal.IsMoving);
            }
        }

        [Fact]
        public void AFarmerWithEveryCropWateredGivesUpInsteadOfHanging()
        {
            using (var session = Begin()) {
                CircularIterator<FarmTile> tiles = Boomtown.Game.Farm.GetRandom();
                for (int i = 0; i < 24; ++i) {
                    tiles.Next().m_watered = true;
                }
                Character farmer = Npc("Farmer");
                Assert.True(Until(session, 20f, () => farmer.AIController.CheckLastFailedTime("Water Crops") > 0f));
                Assert.True(farmer.HasItem(Item.Type.Water));
            }
        }
    }
}