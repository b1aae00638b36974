/*
 * Checks objectives, fail conditions and scripted instructions by running missions through
 * Session, teleporting characters with Put, killing them with Die, and reading Mission.Check,
 * objective states, list rows and the banner. Play can register a replacement builder for the town
 * scene so that a setup callback adds or rewires components on the scene before it runs; the
 * fields are written with Host.Build.Set. Play always leaves tactics mode, so game time and every
 * timer are running when a test begins. Scale speeds up the game clock so that minute-long limits
 * finish in a few real seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boomtown;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Objectives, fail conditions and scripted instructions, in the missions as the town
    /// scene lays them out, or with scripts added to the scene as the editor would place them.
    /// Members are put where the test needs them (walking there is tested elsewhere).
    /// </summary>
    public class ObjectiveTests
    {
        /// <summary>
        /// Launches the mission (its town built by the host, plus what setup adds while the scene
        /// is built) and leaves tactics mode, which begins play.
        /// </summary>
        static Session Play(string mission, int agents, Action<Mission> setup = null)
        {
            var session = new Session();
            if (setup != null) {
                // Finds the town whose mission list has an entry ending in a space and the
                // mission's name; First throws if no town lists that mission.
                string town = Host.FrontendScene.Towns.First(t => t.Value.Any(m => m.EndsWith(" " + mission))).Key;
                // The registered builder builds the town as usual and only then passes the scene's
                // Mission to setup, so the added components exist before the mission starts.
                SceneManager.RegisterScene(town, () => { Host.TownScene.Build(town); setup(Object.FindObjectOfType<Mission>()); });
            }
            // Clicking Tactics ends pre-game, and two frames let the first updates run.
            return session.StartMission(mission, agents).Run("click Tactics", "frames 2");
        }

        /// <summary>
        /// Looked up again on each call, so it always refers to the scene that is loaded.
        /// </summary>
        static Mission Mission { get { return Object.FindObjectOfType<Mission>(); } }
        static Objective Objective(int i) { return Mission.Objectives[i]; }
        static Character Player(int i) { return Boomtown.Game.PlayerInput.GetPlayers().ElementAt(i); }
        /// <summary>
        /// The first non-player character with that occupation; First throws if there is none.
        /// </summary>
        static Character Npc(Occupation occupation) { return Object.FindObjectsOfType<Character>().First(c => c.m_occupation == occupation && !c.IsPlayerOwned()); }
        static T Find<T>(string name) where T : Component { return Host.Program.FindObject(name).GetComponent<T>(); }
        /// <summary>
        /// A one-element list for serialized fields that are typed as lists of spawns.
        /// </summary>
        static List<CharacterSpawn> Spawns(string name) { return new List<CharacterSpawn> { Find<CharacterSpawn>(name) }; }
        /// <summary>
        /// Moves the character directly, so tests reach trigger volumes and exits without
        /// pathfinding.
        /// </summary>
        static void Put(Character character, float x, float z) { character.transform.position = new Vector3(x, 0f, z); }
        static void Die(Character character) { character.ApplyDamage(10000, Vector3.zero, null, DamageType.Programmer); }
        static void Kill(params Occupation[] occupations) { foreach (Occupation o in occupations) Die(Npc(o)); }
        static void Scale(float scale) { Boomtown.Game.Time.SetScale(scale); }

        static string Banner
        {
            // Title and body joined by a colon; an empty banner becomes just the colon and a
            // space, which is why Safe Passage trims it.
            get { return Host.Build.Get<UnityEngine.UI.Text>(Boomtown.Game.UI.ObjectiveBanner, "m_title").text + ": " + Host.Build.Get<UnityEngine.UI.Text>(Boomtown.Game.UI.ObjectiveBanner, "m_body").text; }
        }

        /// <summary>
        /// The subtext of objective list row i, such as a kill or escape count.
        /// </summary>
        static string Row(int i) { return Boomtown.Game.UI.ObjectiveList.Components[i].GetComponentInChildren<ObjectiveSubtext>().text; }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void KillingTheTargetWinsAndItsEscapeLoses(bool escapes)
        {
            using (var session = Play("Rivalry Shootout", 1)) {
                Character outlaw = Npc(Occupation.Outlaw);
                if (escapes) {
                    // X of -10 puts the outlaw outside the map, which counts as escaping.
                    Put(outlaw, -10f, 20f);
                } else {
                    Die(outlaw);
                }
                session.Run("frames 3");
                Assert.Equal(escapes ? MissionState.Failure : MissionState.Complete, Mission.Check());
                // The banner and the row agree with the outcome: 1 out of 1 killed on a win, 0 out
                // of 1 when the target escapes.
                Assert.Equal(escapes ? "OBJECTIVE FAILED: The target escaped" : "OBJECTIVE COMPLETE: Kill the rival gang", Banner);
                Assert.Equal(escapes ? "0 out of 1 killed" : "1 out of 1 killed", Row(0));
                Assert.True(Boomtown.Game.IsGameEnded);
            }
        }

        /// <summary>
        /// The target is handed to the gang as he spawns, and alerts the banker when a member
        /// steps onto the porch: neither his kill nor the alert asks a controller he no longer has.
        /// </summary>
        [Fact]
        public void ATargetWithoutAnAIControllerStaysToBeKilledAndAlertsNoOne()
        {
            using (var session = Play("Rivalry Shootout", 1, mission => {
                // Possessing the outlaw as he spawns makes him player-owned, which leaves him
                // without an AI controller.
                var possess = Find<CharacterSpawn>("Outlaw").gameObject.AddComponent<InstructionPossess>();
                Host.Build.Set(possess, "m_targetSpawn", Find<CharacterSpawn>("Outlaw"));
                Host.Build.Set(possess, "m_executeOnSpawn", true);
                // A kinematic rigidbody with a trigger box lets the porch detect characters that
                // enter it without being pushed by physics.
                GameObject porch = Host.Build.Object("Porch", null, typeof(BoxCollider), typeof(Rigidbody), typeof(InstructionTrigger), typeof(InstructionAlertOther));
                porch.transform.position = new Vector3(44f, 0f, 12f);
                porch.GetComponent<BoxCollider>().isTrigger = true;
                porch.GetComponent<Rigidbody>().isKinematic = true;
                Host.Build.Set(porch.GetComponent<InstructionAlertOther>(), "m_alerterSpawn", Find<CharacterSpawn>("Outlaw"));
                Host.Build.Set(porch.GetComponent<InstructionAlertOther>(), "m_otherSpawn", Find<CharacterSpawn>("Banker"));
            })) {
                // The possessed outlaw is found as the player-owned Outlaw that is not member 0.
                Character outlaw = Object.FindObjectsOfType<Character>().First(c => c.m_occupation == Occupation.Outlaw && c.IsPlayerOwned() && c != Player(0));
                Assert.Null(outlaw.AIController);
                // Stepping onto the porch at (44, 12) fires the alert instruction, with the outlaw
                // named as the alerter.
                Put(Player(0), 44f, 12f);
                session.Run("frames 3");
                Assert.False(Objective(0).IsComplete());
                // The alert runs without logging errors, even though the outlaw has no controller
                // to ask.
                Assert.Empty(session.Errors);
                Die(outlaw);
                session.Run("frames 3");
                Assert.True(Objective(0).IsComplete());
            }
        }

        [Fact]
        public void HeistRobsTheBankUnlocksTheEscapeAndRelocksItWhenTheMoneyIsLost()
        {
            using (var session = Play("High Noon Heist", 2)) {
                Character robber = Player(0), lookout = Player(1);
                // The lookout is given very high health so that gunfire cannot end the test early.
                lookout.SetMaxHealth(100000);
                foreach (Character player in new[] { robber, lookout }) {
                    player.DrawWeapon();
                    // Both members stand at the vault at (9, 28) with weapons drawn; seven seconds
                    // there complete the robbery.
                    Put(player, 9f, 28f);
                }
                // The escape stays locked until the robbery is complete.
                Assert.True(Objective(1).IsLocked());
                session.Run("wait 7");
                Assert.True(Objective(0).IsComplete());
                Assert.Equal("OBJECTIVE COMPLETE: Rob the bank vault", Banner);
                Assert.False(Objective(1).IsLocked());

                // The robber dies with half the money and drops it: the robbery reverts until the
                // lookout picks it up.
                Put(lookout, 9f, 18f);
                Die(robber);
                session.Run("frames 2");
                Assert.False(Objective(0).IsComplete());
                Assert.True(Objective(1).IsLocked());
                // Half of the $400 is dropped, so the row reads $200 and the robbery counts as not
                // done.
                Assert.Equal("$200 / $400 taken", Row(0));
                Put(lookout, 9f, 28f);
                session.Run("frames 3");
                Assert.True(Objective(0).IsComplete());
                // (2, 20) is the escape point; with the robber dead, one out of one member
                // escaping is enough.
                Put(lookout, 2f, 20f);
                session.Run("frames 3");
                Assert.Equal("1 out of 1 members escaped", Row(1));
                Assert.Equal(MissionState.Complete, Mission.Check());
                Assert.True(Boomtown.Game.IsGameEnded);
            }
        }

        [Fact]
        public void TheMerchantJoinsAtHisStoreAndTheMissionEndsWhenHeReachesTheEdgeWithTheGang()
        {
            using (var session = Play("Safe Passage", 2)) {
                // The first objective is complete from the start, yet the banner shows nothing.
                Assert.True(Objective(0).IsComplete());
                Assert.Equal("", Banner.Trim(':', ' '));
                Character merchant = Npc(Occupation.Merchant);
                Put(Player(0), 2f, 20f);
                // A member standing at the store at (56, 22) brings the merchant over to the
                // player's side.
                Put(Player(1), 56f, 22f);
                session.Run("frames 3");
                Assert.True(merchant.IsPlayerOwned());
                Put(Player(1), 2f, 22f);
                session.Run("frames 3");
                // The merchant now counts among the members who must escape, so 2 out of 3 keeps
                // the mission live until he reaches the edge too.
                Assert.Equal("2 out of 3 members escaped", Row(1));
                Assert.Equal(MissionState.Live, Mission.Check());
                Put(merchant, 2f, 18f);
                session.Run("frames 3");
                Assert.Equal(MissionState.Complete, Mission.Check());
            }
        }

        [Fact]
        public void TheMerchantsDeathFailsTheMission()
        {
            using (var session = Play("Safe Passage", 2)) {
                Kill(Occupation.Merchant);
                session.Run("frames 3");
                Assert.True(Objective(0).IsFailed());
                // The merchant's death fails both objectives at once.
                Assert.True(Objective(1).IsFailed());
                Assert.Equal("OBJECTIVE FAILED: Not everyone made it out", Banner);
                Assert.Equal(MissionState.Failure, Mission.Check());
            }
        }

        [Fact]
        public void AVipStillOnTheTrainLeavesItsLineBlankAndTheOthersRun()
        {
            // The merchant's spawn is marked as a train passenger, so he is not in town when play
            // begins.
            using (var session = Play("Safe Passage", 2, mission => Host.Build.Set(Find<CharacterSpawn>("Merchant"), "m_trainPassenger", true))) {
                session.Run("frames 5");
                Assert.Equal("", Row(0));
                // The merchant is left out of the escape count, so it reads out of 2.
                Assert.Equal("0 out of 2 members escaped", Row(1));
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void TheSaloonNotTakenWithinTheMinuteFailsTheMission()
        {
            using (var session = Play("Hostile Takeover", 3)) {
                Assert.True(Objective(1).IsLocked());
                // At scale 6, nine seconds are 54 game seconds, still inside the minute.
                Scale(6f);
                session.Run("wait 9");
                Assert.False(Mission.Conditions[0].HasFailed());
                // Two more seconds make 66 game seconds, past the 60-second limit, so the mission
                // fails.
                session.Run("wait 2");
                Assert.Equal("OBJECTIVE FAILED: The saloon held out", Banner);
                Assert.Equal(MissionState.Failure, Mission.Check());
            }
        }

        [Fact]
        public void TheSaloonTakenInTimeUnlocksTheBartendersKill()
        {
            using (var session = Play("Hostile Takeover", 3)) {
                Kill(Occupation.Bartender, Occupation.Deputy);
                Player(0).SetMaxHealth(100000);
                Player(0).DrawWeapon();
                // Bartender and deputy are dead, and a nearly unkillable member holds the saloon
                // at (21, 27) with a drawn weapon.
                Put(Player(0), 21f, 27f);
                session.Run("wait 3");
                Assert.True(Objective(0).IsComplete());
                // Taking the saloon completes the first objective, but the second stays locked
                // while the timer titled Take the saloon still runs.
                Assert.True(Objective(1).IsLocked());
                Assert.Equal("Take the saloon", Host.Build.Get<TMPro.TMP_Text>(Boomtown.Game.UI.ObjectiveTimer, "m_title").text);
                Scale(6f);
                // Ten seconds at scale 6 are 60 game seconds, which runs the timer out; with the
                // bartender already dead, the mission ends complete.
                session.Run("wait 10");
                Assert.Equal("The saloon was retaken", Mission.Conditions[0].FailureText);
                Assert.Equal(MissionState.Complete, Mission.Check());
            }
        }

        [Fact]
        public void ThePosseCoversThenClosesInAndSurvivingUnlocksTheEscape()
        {
            using (var session = Play("Surrounded", 4)) {
                Character posse = Npc(Occupation.Posse);
                // At the start the posse holds back: stubborn and holstered.
                Assert.True(posse.AIController.Stubborn);
                Assert.False(posse.IsWeaponDrawn);
                foreach (Character player in Boomtown.Game.PlayerInput.GetPlayers()) {
                    player.SetMaxHealth(100000);
                }
                // After 10.2 seconds the threat has reached combat and the posse is drawing.
                session.Run("wait 10.2");
                Assert.Equal(ThreatLevel.Combat, Threat.GetGlobalThreatLevel(Player(3)));
                Assert.True(posse.AIController.IsWeaponDrawnOrBeingDrawn);
                Assert.True(Objective(1).IsLocked());
                Scale(8f);
                // At scale 8, fourteen seconds are 112 game seconds, which runs the survival timer
                // down to 0:00 and unlocks the escape.
                session.Run("wait 14");
                Assert.Equal("0:00 remaining", Row(0));
                Assert.False(Objective(1).IsLocked());
            }
        }

        [Fact]
        public void TheFirstMembersDeathBeforeTheHuntersFailsTheMission()
        {
            using (var session = Play("Dead Or Alive", 3)) {
                // Another member's death leaves the mission live; only the first member's death
                // fails it.
                Die(Player(1));
                session.Run("frames 3");
                Assert.Equal(MissionState.Live, Mission.Check());
                Die(Player(0));
                session.Run("frames 3");
                Assert.Equal("OBJECTIVE FAILED: The bounty hunter got his man", Banner);
                Assert.Equal(MissionState.Failure, Mission.Check());
            }
        }

        [Fact]
        public void TheApothecaryFleesTheGangAndHisEscapeFailsTheMission()
        {
            using (var session = Play("Snakehead", 3)) {
                Character apothecary = Npc(Occupation.Apothecary);
                // A townsperson passing the porch does not set it off.
                Put(Npc(Occupation.Priest), 9f, 18f);
                session.Run("frames 3");
                Assert.False(apothecary.AIController.Stubborn);
                Put(Player(0), 9f, 18f);
                session.Run("frames 3");
                Assert.True(apothecary.AIController.Stubborn);
                Scale(4f);
                // At scale 4, four seconds are 16 game seconds, enough for his flight to reach the
                // edge.
                session.Run("wait 4");
                Assert.Equal("OBJECTIVE FAILED: The apothecary got away", Banner);
                Assert.Equal(MissionState.Failure, Mission.Check());
            }
        }

        /// <summary>The escape waits on the fail condition that guards the apothecary's flight.</summary>
        [Fact]
        public void TheApothecarysKillUnlocksTheEscapeHisFlightGuards()
        {
            using (var session = Play("Snakehead", 3, mission => {
                var condition = mission.GetComponent<FailConditionTargetEscaped>();
                // The kill objective loses its dependents, and the fail condition, now watching
                // that kill, takes the escape as its dependent, so the escape can only unlock
                // through the condition.
                Host.Build.Set(mission.GetComponent<ObjectiveKill>(), "m_dependents", new Objective[0]);
                Host.Build.Set(condition, "m_objectives", new List<Objective> { mission.GetComponent<ObjectiveKill>() });
                Host.Build.Set(condition, "m_dependents", new Objective[] { mission.GetComponent<ObjectiveEscape>() });
            })) {
                Assert.True(Objective(1).IsLocked());
                Kill(Occupation.Apothecary);
                session.Run("frames 3");
                Assert.True(Objective(0).IsComplete());
                Assert.False(Objective(1).IsLocked());
            }
        }

        [Fact]
        public void ThePrisonerIsFreedOnceByTheCellOrTheOfficeAndJoinsTheGang()
        {
            using (var session = Play("Jailbreak", 2)) {
                // The prisoner is the friendly character whose name starts with Outlaw; he is not
                // player-owned until freed.
                Character prisoner = Object.FindObjectsOfType<Character>().First(c => c.name.StartsWith("Outlaw") && c.IsFriendly);
                Assert.False(prisoner.IsPlayerOwned());
                Kill(Occupation.Sheriff, Occupation.Deputy);
                // With the sheriff and deputy dead, a member at the cell at (19, 10.5) frees him.
                Put(Player(0), 19f, 10.5f);
                session.Run("frames 3");
                Assert.True(prisoner.IsPlayerOwned());
                Assert.True(Boomtown.Game.Save.m_jailbroke);
                // Freeing him marks the save and adds a third agent to the manifest straight away.
                Assert.Equal(3, Frontend.Manifest.m_agents.Count);

                Player(0).DrawWeapon();
                // With a weapon drawn and three seconds passed, the objective completes: three
                // members are controlled, the save holds five characters, and the escape opens
                // with three members to bring out.
                session.Run("wait 3");
                Assert.True(Objective(0).IsComplete());
                Assert.Equal("OBJECTIVE COMPLETE: Free the prisoner", Banner);
                Assert.Equal(3, Boomtown.Game.PlayerInput.GetControlled().Count);
                Assert.Equal(5, Boomtown.Game.Save.m_characters.Count);
                Assert.False(Objective(2).IsLocked());
                Assert.Equal("0 out of 3 members escaped", Row(2));
            }
        }

        [Fact]
        public void TheEarlyTrainIsDueThirtySecondsIn()
        {
            using (var session = Play("Early Arrival", 3)) {
                Train train = Boomtown.Game.TrainManager.GetTrain();
                Scale(8f);
                // At scale 8, 3.5 seconds are 28 game seconds and the train is still away; 4
                // seconds are 32, and it is arriving, which brackets the thirty-second mark.
                session.Run("wait 3.5");
                Assert.Equal(Train.Status.Away, train.GetStatus());
                session.Run("wait 0.5");
                Assert.Equal(Train.Status.Arriving, train.GetStatus());
            }
        }

        /// <summary>A timer's instructions, with the objective timer set twice by mistake.</summary>
        [Fact]
        public void ATimerRunsEveryInstructionOnItsObjectOnce()
        {
            using (var session = Play("Rivalry Shootout", 1, mission => {
                // The first member spawns unarmed, so the weapon given by the instruction can be
                // seen.
                Host.Build.Set(Find<PlayerSpawn>("PlayerSpawn1"), "m_noSpawnWeapon", true);
                // All the instructions sit on the timer's own object; the objective timer
                // instruction is added twice.
                GameObject script = Host.Build.Object("Script", null, typeof(InstructionTimer), typeof(InstructionDamage), typeof(InstructionGiveMoney),
                    typeof(InstructionGiveSpawnWeapon), typeof(InstructionLockDoor), typeof(InstructionSetObjectiveTimer), typeof(InstructionSetObjectiveTimer));
                // The script object is placed at the bank door's position, and the test then reads
                // that door's lock.
                script.transform.position = Find<Door>("BankDoor").transform.position;
                Host.Build.Set(script.GetComponent<InstructionTimer>(), "m_duration", 2f);
                Host.Build.Set(script.GetComponent<InstructionDamage>(), "m_damage", 30);
                // Only the first player slot is flagged, so only member 0 is damaged and armed.
                Host.Build.Set(script.GetComponent<InstructionDamage>(), "m_players", new[] { true, false, false, false });
                Host.Build.Set(script.GetComponent<InstructionGiveSpawnWeapon>(), "m_players", new[] { true, false, false, false });
                Host.Build.Set(script.GetComponent<InstructionGiveMoney>(), "m_money", 100);
                Host.Build.Set(script.GetComponent<InstructionGiveMoney>(), "m_otherTargetSpawns", Spawns("Banker"));
                Host.Build.Set(script.GetComponent<InstructionLockDoor>(), "m_lock", true);
                foreach (var timer in script.GetComponents<InstructionSetObjectiveTimer>()) {
                    Host.Build.Set(timer, "m_timeLimit", 30f);
                    Host.Build.Set(timer, "m_timerTitle", "Hold on");
                }
            })) {
                Character player = Player(0), banker = Npc(Occupation.Banker);
                int health = player.GetHealth(), money = banker.GetMoney();
                // At 1.9 seconds nothing has run yet; by 2.1 every instruction has run.
                session.Run("wait 1.9");
                Assert.Null(player.Weapon);
                Assert.False(Find<Door>("BankDoor").HasLock);
                session.Run("wait 0.2");
                Assert.Equal(health - 30, player.GetHealth());
                Assert.Equal(money + 100, banker.GetMoney());
                Assert.NotNull(player.Weapon);
                Assert.True(Find<Door>("BankDoor").HasLock);
                Assert.Equal("Hold on", Host.Build.Get<TMPro.TMP_Text>(Boomtown.Game.UI.ObjectiveTimer, "m_title").text);
                // Exactly one error is logged: the second timer instruction collides with the
                // first, and each instruction ran only once.
                Assert.Equal(new[] { "Error: Objective Timer set while a previous timer is running." }, session.Errors);
            }
        }

        [Fact]
        public void ATriggerVolumeSendsTheTownsfolkOnTheirWays()
        {
            using (var session = Play("Rivalry Shootout", 1, mission => {
                // One porch trigger holds four instructions, each aimed at a different spawn.
                GameObject porch = Host.Build.Object("Porch", null, typeof(BoxCollider), typeof(Rigidbody), typeof(InstructionTrigger),
                    typeof(InstructionMoveToPosition), typeof(InstructionAssignPath), typeof(InstructionFollow), typeof(InstructionAlertOther));
                porch.transform.position = new Vector3(44f, 0f, 12f);
                porch.GetComponent<BoxCollider>().isTrigger = true;
                porch.GetComponent<Rigidbody>().isKinematic = true;
                Transform point = Host.Build.Object("Point", null).transform;
                point.position = new Vector3(32f, 0f, 16f);
                Host.Build.Set(porch.GetComponent<InstructionMoveToPosition>(), "m_transform", point);
                Host.Build.Set(porch.GetComponent<InstructionMoveToPosition>(), "m_targetSpawn", Find<CharacterSpawn>("Posse"));
                Host.Build.Set(porch.GetComponent<InstructionAssignPath>(), "m_followPath", new[] { point.gameObject });
                Host.Build.Set(porch.GetComponent<InstructionAssignPath>(), "m_targetSpawn", Find<CharacterSpawn>("Miner"));
                Host.Build.Set(porch.GetComponent<InstructionFollow>(), "m_followerSpawn", Find<CharacterSpawn>("Farmer"));
                Host.Build.Set(porch.GetComponent<InstructionFollow>(), "m_targetSpawn", Find<CharacterSpawn>("Marshal"));
                Host.Build.Set(porch.GetComponent<InstructionAlertOther>(), "m_alerterSpawn", Find<CharacterSpawn>("Sheriff"));
                Host.Build.Set(porch.GetComponent<InstructionAlertOther>(), "m_otherSpawn", Find<CharacterSpawn>("Banker"));
            })) {
                Character miner = Npc(Occupation.Miner), farmer = Npc(Occupation.Farmer);
                // A non-player walking onto the porch does not fire it, and the miner still has no
                // path.
                Put(Npc(Occupation.Merchant), 44f, 12f);
                session.Run("frames 3");
                Assert.False(miner.AIController.HasFollowPath());

                Put(Player(0), 44f, 12f);
                session.Run("frames 1");
                // When a member steps onto the porch, the posse gets its destination, the miner
                // its path and the farmer the marshal to follow, all in one frame.
                Assert.Equal(new Vector3(32f, 0f, 16f), Host.Build.Get<Boomtown.Pathfinding>(Npc(Occupation.Posse), "m_pathfinding").destination);
                Assert.True(miner.AIController.HasFollowPath());
                Assert.Same(Npc(Occupation.Marshal), Host.Build.Get<Character>(farmer.AIController, "m_followTarget"));
                Assert.Empty(session.Errors);
            }
        }

        /// <summary>
        /// A sensor over the bank's door waits for the merchant due on the train; the door's own
        /// collider is there before him.
        /// </summary>
        [Fact]
        public void AnAreaSensorIgnoresWhatIsNotItsCharacter()
        {
            using (var session = Play("Rivalry Shootout", 1, mission => {
                GameObject sensor = Host.Build.Object("Sensor", null, typeof(BoxCollider), typeof(Rigidbody), typeof(AreaSensor), typeof(InstructionLockDoor));
                sensor.transform.position = Find<Door>("BankDoor").transform.position;
                sensor.GetComponent<BoxCollider>().isTrigger = true;
                sensor.GetComponent<Rigidbody>().isKinematic = true;
                // The sensor waits for the Passenger spawn's character, who is not yet in town,
                // while the door's collider already lies inside the box.
                Host.Build.Set(sensor.GetComponent<AreaSensor>(), "m_targetSpawn", Find<CharacterSpawn>("Passenger"));
                Host.Build.Set(sensor.GetComponent<AreaSensor>(), "m_instructions", new Instruction[] { sensor.GetComponent<InstructionLockDoor>() });
                Host.Build.Set(sensor.GetComponent<InstructionLockDoor>(), "m_lock", true);
            })) {
                session.Run("frames 3");
                // The door stays unlocked, so the collider inside the box did not trigger the
                // sensor.
                Assert.False(Find<Door>("BankDoor").HasLock);
            }
        }

        /// <summary>Completion instructions, one slot left empty by mistake.</summary>
        [Fact]
        public void ACompletedObjectiveCanFailAnother()
        {
            using (var session = Play("Rivalry Shootout", 1, mission => {
                var wait = mission.gameObject.AddComponent<ObjectiveWait>();
                Host.Build.Set(wait, "m_time", 3f);
                // A passive three-second wait whose completion instructions are an empty slot
                // followed by a fail instruction aimed at the kill objective.
                Host.Build.Set(wait, "m_passive", true);
                var fail = mission.gameObject.AddComponent<InstructionFailObjective>();
                Host.Build.Set(fail, "m_objective", mission.GetComponent<ObjectiveKill>());
                Host.Build.Set(wait, "m_completionInstructions", new Instruction[] { null, fail });
            })) {
                // The mission is still live at 2.9 seconds; by 3.1 the wait is complete, the empty
                // slot has been passed over, and the kill objective has failed.
                session.Run("wait 2.9");
                Assert.Equal(MissionState.Live, Mission.Check());
                session.Run("wait 0.2");
                Assert.True(Objective(0).IsFailed());
                Assert.Equal("OBJECTIVE FAILED: The target escaped", Banner);
                Assert.Equal(MissionState.Failure, Mission.Check());
            }
        }
    }
}
