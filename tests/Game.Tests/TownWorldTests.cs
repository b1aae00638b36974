/*
 * Drives whole missions through a scripted Session and checks town-world rules: securing buildings
 * and their bonuses, bank payouts, pickups, paying outlaws to join, the train schedule, item piles
 * on tiles and exposed mine tiles. Each test opens a Session with Begin, then uses Go, Kill,
 * Player, Townsperson and Scene to move members, remove characters and find scene objects.
 * Session.Run takes text commands such as keys, mouse moves, waits and frame counts and runs them
 * in order, so the assertions after each Run see the game as it stands after those frames. Each
 * session is disposed when its using block ends, and most tests finish by requiring session.Errors
 * to be empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Securing buildings, money, recruiting in a mission, trains.</summary>
    public class TownWorldTests
    {
        /// <summary>
        /// A mission begun (out of tactics mode) with the first member selected. The lawmen, who
        /// fight the gang on sight, are dead; edge scrolling is off, so pointing the mouse off
        /// screen does not move the camera.
        /// </summary>
        static Session Begin(string mission, bool development = false)
        {
            // Settings are changed after the Session is built and before the mission starts, so
            // the edge-scrolling switch holds for every scripted mouse move.
            var session = new Session(development);
            Boomtown.Game.Settings.m_edgeScrolling = false;
            // Two frames pass between leaving tactics mode and the selection key, and Kill runs
            // only after StartMission, once the mission's characters are in the scene.
            session.StartMission(mission).Run("key Space", "frames 2", "key Alpha1");
            // The null check skips characters with no AIController before IsLaw is called on it.
            Kill(c => c.AIController != null && c.AIController.IsLaw());
            return session;
        }

        static void Kill(Func<Character, bool> which)
        {
            // ToList snapshots the matching characters before any damage is dealt, so deaths
            // during the loop cannot change the sequence being enumerated.
            foreach (Character c in UnityEngine.Object.FindObjectsOfType<Character>().Where(which).ToList()) {
                c.ApplyDamage(1000, Vector3.zero, null, DamageType.Programmer);
            }
        }

        /// <summary>The selected members walk to the ground point (the move button held two frames).</summary>
        static void Go(Session session, float x, float z, float seconds)
        {
            // The cursor moves to world point (x, 0, z) before the button goes down; callers
            // choose seconds long enough for the walk to finish before they assert.
            session.Run(string.Format("mouseworld {0} 0 {1}", x, z), "buttondown Secondary", "frames 2", "buttonup Secondary", "wait " + seconds);
        }

        /// <summary>
        /// Read fresh on each access; First throws if there are no players.
        /// </summary>
        static Character Player { get { return Boomtown.Game.PlayerInput.GetPlayers().First(); } }

        static Character Townsperson(Occupation occupation)
        {
            // First throws when no such character exists; when several match, FindObjectsOfType's
            // order decides which is returned.
            return UnityEngine.Object.FindObjectsOfType<Character>().First(c => c.m_occupation == occupation && !c.IsPlayerOwned());
        }

        /// <summary>
        /// Returns null when the scene has no object of type T.
        /// </summary>
        static T Scene<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

        [Fact]
        public void AnArmedMemberSecuresTheHotelMadameJoinsAndTheBannerShows()
        {
            using (var session = Begin("Rivalry Shootout")) {
                var hotel = Scene<Hotel>();
                Character madame = Townsperson(Occupation.Madame);
                // Holstered, standing inside does nothing.
                Go(session, 33f, 27f, 14f);
                Assert.Equal(0f, hotel.Security);

                // It takes time once the gun is out: about two seconds.
                session.Run("click Draw");
                // Sixteen samples a quarter second apart span four seconds, so a capture of about
                // two seconds leaves at least one partial value in the list.
                var progress = new List<float>();
                for (int i = 0; i < 16; ++i) {
                    session.Run("wait 0.25");
                    progress.Add(hotel.Security);
                }
                // A value strictly between 0 and 1 shows Security rises gradually instead of
                // jumping straight to full.
                Assert.Contains(progress, security => security > 0f && security < 1f);
                Assert.True(hotel.IsSecured);
                var banner = Scene<BonusBanner>();
                // The banner's title and text are read from its m_title and m_text fields through
                // Host.Build; a nonzero CanvasGroup alpha means it is showing.
                Assert.Equal("Hotel secured", Host.Build.Get<TMPro.TMP_Text>(banner, "m_title").text);
                Assert.Equal("Madame Control Gained", Host.Build.Get<TMPro.TMP_Text>(banner, "m_text").text);
                Assert.True(banner.GetComponent<CanvasGroup>().alpha > 0f);
                Assert.True(madame.IsPlayerOwned() && madame.IsFriendly);
                // Two controlled characters: the member and the madame who joined.
                Assert.Equal(2, Boomtown.Game.PlayerInput.GetControlled().Count);
                Assert.Empty(session.Errors);
            }
        }

        /// <summary>
        /// Fifteen times as fast, a frame is a quarter second and takes an eighth of the capture,
        /// so the capture lands exactly on full.
        /// </summary>
        [Fact]
        public void ACaptureLandingExactlyOnFullSecuresTheBuilding()
        {
            using (var session = Begin("Rivalry Shootout")) {
                var hotel = Scene<Hotel>();
                Character madame = Townsperson(Occupation.Madame);
                // The gun is drawn and given a second at normal speed before the time scale
                // changes.
                session.Run("click Draw", "wait 1");
                Boomtown.Game.Time.SetScale(15f);
                Player.transform.position = hotel.transform.position;
                // The member is placed on the hotel's position, so no walking is needed; at a
                // quarter second per frame, eight frames fill the capture and twelve give three
                // seconds in all.
                session.Run("frames 12");
                Assert.Equal("Hotel secured", Host.Build.Get<TMPro.TMP_Text>(Scene<BonusBanner>(), "m_title").text);
                Assert.True(madame.IsPlayerOwned());
            }
        }

        [Fact]
        public void EachBuildingGrantsItsBonus()
        {
            // The armed bartender would hold the saloon.
            using (var session = Begin("Rivalry Shootout")) {
                // The bartender is killed only after the draw, and every area is then held by the
                // one armed member.
                session.Run("click Draw", "wait 1");
                Kill(c => c.m_occupation == Occupation.Bartender);
                Character player = Player;
                Perk used = player.Perks[0];
                // The first perk is marked used through its m_used field, so the IsUsed check at
                // the end can show that a bonus made it ready again.
                Host.Build.Set(used, "m_used", true);
                var jail = GameObject.Find("JailDoor").GetComponent<Door>();
                // The jail door starts locked; the end of the test expects the lock gone.
                Assert.True(jail.HasLock);

                var secured = new List<string>();
                // Each area is reached by teleport and given 2.5 seconds, a little over a capture;
                // names are recorded in FindObjectsOfType's order, and the list is compared to
                // that order exactly.
                foreach (Area area in UnityEngine.Object.FindObjectsOfType<Area>()) {
                    player.transform.position = area.transform.position;
                    session.Run("wait 2.5");
                    if (area.IsSecured) {
                        secured.Add(area.GetNameString());
                    }
                }
                Assert.Equal(new[] { "Bank", "Saloon", "Hotel", "Church", "Mercantile", "Apothecary", "Sheriff's Office", "Livery" }, secured);
                Assert.True(Boomtown.Game.CharacterVisibility.AreBlipsEnabled());
                Assert.Equal(10, Boomtown.Game.Instance.GameplayMods.m_coverBonus);
                // Assert.Equal on floats is exact here, so the speed bonus must be stored as
                // exactly 1.3f.
                Assert.Equal(1.3f, Boomtown.Game.Instance.GameplayMods.m_speedBonus);
                Assert.False(used.IsUsed);
                Assert.Contains(player.Perks, perk => perk is Perk_Elixir);
                Assert.False(jail.HasLock);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void RobbingTheBankPaysEachSecondUntilTheTakeIsReached()
        {
            using (var session = Begin("High Noon Heist")) {
                var bank = Scene<Bank>();
                var rob = Scene<ObjectiveRob>();
                // The member is inside the bank after fifteen seconds, yet Security is still zero
                // before the draw.
                Go(session, 9f, 30f, 15f);
                Assert.Equal(0f, bank.Security);
                // 3.5 seconds after the draw leaves margin over the capture time.
                session.Run("click Draw", "wait 3.5");
                Assert.True(bank.IsSecured);
                // $50 a second, until the $400 of the objective.
                session.Run("wait 9");
                Assert.True(rob.IsComplete());
                Assert.Equal("$400 / $400 taken", rob.UpdatedText);
                session.Run("wait 2");
                // Two seconds later the member holds exactly the take, so nothing is paid past
                // $400.
                Assert.Equal(400, Player.GetMoney());
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void TheHealthPickupHealsAndTheBankerDropsHisMoney()
        {
            using (var session = Begin("Rivalry Shootout")) {
                Character player = Player;
                // The 60 damage leaves missing health for the pickup's 50 to restore in full.
                player.ApplyDamage(60, Vector3.zero, null, DamageType.Programmer);
                int health = player.GetHealth();
                Go(session, 12f, 10f, 12f);
                Assert.Equal(health + 50, player.GetHealth());
                // Unity's overloaded == makes a destroyed object equal null, so this checks the
                // pickup was destroyed.
                Assert.True(GameObject.Find("Health") == null);

                Character banker = Townsperson(Occupation.Banker);
                // The kill is credited to the player with Revolver damage.
                banker.ApplyDamage(1000, Vector3.zero, player, DamageType.Revolver);
                // Single fails if zero or several pickups lie within 0.1 units of the banker.
                Pickup money = UnityEngine.Object.FindObjectsOfType<Pickup>().Single(p => Vector3.Distance(p.transform.position, banker.GetPosition()) < 0.1f);
                Assert.Equal(250, money.m_amount);
                Vector3 at = money.transform.position;
                // Assert.Same requires the renderer to show the very banker sprite object.
                Assert.Same(Host.Build.Get<Sprite>(money, "m_bankerSprite"), Host.Build.Get<SpriteRenderer>(money, "m_renderer").sprite);
                int cash = player.GetMoney();
                Go(session, at.x, at.z, 8f);
                Assert.Equal(cash + 250, player.GetMoney());
                // True only once the money pickup has been destroyed on collection.
                Assert.True(money == null);
            }
        }

        [Fact]
        public void AnOutlawJoinsForAnOfferOf150RefusesLessAndTownsfolkDismiss()
        {
            using (var session = Begin("Swift Silence")) {
                Character player = Player;
                // With $200 in hand, the slider's share is $100 at 0.5 and $150 at 0.75.
                player.GiveMoney(200);
                Character outlaw = Townsperson(Occupation.Outlaw);
                // A closure, so each call reads the outlaw's current m_speech, not the value at
                // this point.
                Func<string> said = () => Host.Build.Get<string>(outlaw.Controller, "m_speech");
                Vector3 at = outlaw.GetPosition();
                string cursor = string.Format("mouseworld {0} 0 {1}", at.x, at.z);
                // Near him, the camera on the member (a double press), the cursor on him.
                Go(session, at.x - 4f, at.z - 4f, 14f);
                // Alpha1 twice gives the camera double press; two frames let the cursor move take
                // effect before Confirm.
                session.Run("key Alpha1", "key Alpha1", cursor, "frames 2");

                // The offer is the slider's share of the member's money: half is $100.
                session.Run("button Confirm", "wait 3", "slider 0.5", "frames 2", "gui Recruit", "wait 1");
                Assert.Equal("$100? You think so little of me.", said());
                session.Run("wait 2");
                // The refused $100 is not deducted: the member still has $200.
                Assert.Equal(200, player.GetMoney());

                // Stepped back, three quarters is $150.
                Go(session, at.x - 2f, at.z - 3f, 2f);
                // The cursor is put back on the outlaw because the member has moved.
                session.Run(cursor, "frames 2", "button Confirm", "wait 3", "slider 0.75", "frames 2", "gui Recruit", "wait 1");
                Assert.Equal("Sure, I'll join your gang.", said());
                session.Run("wait 2");
                Assert.Equal(50, player.GetMoney());
                // $150 leaves $50 with the member and gives the outlaw exactly the offer.
                Assert.Equal(150, outlaw.GetMoney());
                Assert.True(outlaw.IsPlayerOwned() && outlaw.IsFriendly);
                // GetPlayers now counts the outlaw as well as the member.
                Assert.Equal(2, Boomtown.Game.PlayerInput.GetPlayers().Count());

                // Anyone else sends the member away.
                Character merchant = Townsperson(Occupation.Merchant);
                Go(session, 57f, 26f, 5f);
                // The reply is read from the controller of the merchant found above, not from the
                // outlaw's.
                session.Run("mouseworld 57 0 28", "frames 2", "button Confirm", "wait 3");
                Assert.Equal("Piss off", Host.Build.Get<string>(merchant.Controller, "m_speech"));
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void AnOfferTheOutlawWalksAwayFromEndsOnBothSides()
        {
            using (var session = Begin("Swift Silence")) {
                Character player = Player;
                Character outlaw = Townsperson(Occupation.Outlaw);
                Vector3 at = outlaw.GetPosition();
                Go(session, at.x - 4f, at.z - 4f, 14f);
                session.Run("key Alpha1", "key Alpha1", string.Format("mouseworld {0} 0 {1}", at.x, at.z), "frames 2", "button Confirm", "wait 3");
                // True while the member's side is asking for an offer.
                Assert.True(Host.Build.Get<bool>(player.Controller, "m_isInquiringMoney"));

                // His side moves off while the offer is asked.
                outlaw.Controller.MoveTo(at + new Vector3(3f, 0f, 0f));
                // Five frames give the walk-off time to end the interaction.
                session.Run("frames 5");
                Assert.False(Host.Build.Get<bool>(player.Controller, "m_isInquiringMoney"));
                Assert.False(Host.Build.Get<bool>(player.Controller, "m_isInteracting") || Host.Build.Get<bool>(outlaw.Controller, "m_isInteracting"));
                // The inquiry flag, both interacting flags and the InteractionManager's table must
                // all be clear, so no half-ended interaction is left on either side.
                Assert.Empty(Host.Build.Get<Dictionary<int, Interaction>>(Boomtown.Game.InteractionManager, "m_interactions"));
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void TheTrainArrivesLetsItsPassengerOffTakesCoalDepartsAndComesBackDaily()
        {
            // Early Arrival schedules the train for thirty seconds in; the member waits out of
            // sight behind the church.
            using (var session = Begin("Early Arrival")) {
                TrainManager trains = Boomtown.Game.TrainManager;
                Train train = trains.GetTrain();
                // Index 0 throws if the train has no coal car.
                var coal = (CoalCar)train.FindCarsOfType(TrainCar.Type.Coal)[0];
                Go(session, 40f, 38f, 14f);
                Assert.Equal(Train.Status.Away, trains.GetStatus());
                // Fourteen seconds of walking and twenty more put the clock past the thirty-second
                // schedule, with the train arriving; eight more and it has stopped.
                session.Run("wait 20");
                Assert.Equal(Train.Status.Arriving, trains.GetStatus());
                session.Run("wait 8");
                Assert.Equal(Train.Status.Stopped, trains.GetStatus());
                // Exact float equality: the train stops with x at exactly 48.
                Assert.Equal(48f, train.transform.position.x);
                // The passenger is told apart from other merchants by standing at z below 3.
                Character passenger = UnityEngine.Object.FindObjectsOfType<Character>().Single(c => c.m_occupation == Occupation.Merchant && c.GetPosition().z < 3f);
                // The x positions are compared after rounding to one decimal place.
                Assert.Equal(train.GetPassengerSlots()[0].position.x, passenger.GetPosition().x, 1);

                // Sixty seconds at the station, then five more before it pulls out (the game's
                // clock runs ten times as fast from here).
                Boomtown.Game.Time.SetScale(10f);
                // At ten times speed, 6.1 real seconds are 61 game seconds, just past the sixty at
                // the station.
                session.Run("wait 6.1");
                Assert.True(trains.IsDepartureScheduled());
                // Available capacity below 1000 means coal has been taken into the car.
                Assert.True(coal.GetAvailableCapacity() < 1000);
                // Two more real seconds are twenty game seconds, past the five-second delay.
                session.Run("wait 2");
                Assert.Equal(Train.Status.Away, trains.GetStatus());
                // GetTimeFromNext(TimeSpan.Zero) is the time until midnight; the two are compared
                // rounded to whole seconds.
                Assert.Equal(Boomtown.Game.Time.GetTimeFromNext(TimeSpan.Zero), trains.GetNextTrainTime(), 0);

                // The daily train comes at midnight.
                Boomtown.Game.Time.SetScale(30f);
                // Game seconds left divided by 30 and rounded up give the real seconds to wait;
                // 900 game seconds would be 30.
                session.Run("wait " + Mathf.Ceil(trains.GetNextTrainTime() / 30f));
                Assert.Equal(Train.Status.Arriving, trains.GetStatus());
                // The prefix accepts 12:00 through 12:09, which allows for the rounded-up wait.
                Assert.StartsWith("DAY 2, 12:0", Boomtown.Game.Time.GetDateTimeString());
            }
        }

        /// <summary>
        /// A pile dropped and picked up again, then a pile taken into the stack a member holds:
        /// neither is left on the tile, so the next drop there lies on it.
        /// </summary>
        [Fact]
        public void AnItemPickedUpOrMergedAwayLeavesItsTileToTheNextDrop()
        {
            using (var session = Begin("Rivalry Shootout")) {
                Character player = Player;
                // The tile is taken before any drop; the member does not move, so every drop goes
                // there.
                Tile tile = Tile.WorldToTile(player.GetPosition());
                var coal = new ResourceItem(Item.Type.Coal, 2);
                player.TakeItem(coal.GetID());
                player.DropItem(Item.Type.Coal);
                // The coal pile is dropped and taken back, so it must not stay registered on the
                // tile.
                player.TakeItem(coal.GetID());
                var pile = new ResourceItem(Item.Type.Water, 2);
                player.TakeItem(pile.GetID());
                Assert.Equal(Inventory.DropItemResult.Success, player.DropItem(Item.Type.Water));
                // The tile reports the water pile itself, not the coal taken earlier.
                Assert.Same(pile, ItemDatabase.FindItemOnTile(tile));

                var water = new ResourceItem(Item.Type.Water, 3);
                player.TakeItem(water.GetID());
                // Taking the pile while holding water merges it into that stack; TakeItem returns
                // true.
                Assert.True(player.TakeItem(pile.GetID()));
                Assert.Equal(Inventory.DropItemResult.Success, player.DropItem(Item.Type.Water));
                // The drop puts down the held stack, and the tile reports it instead of the
                // merged-away pile.
                Assert.Same(water, ItemDatabase.FindItemOnTile(tile));
                Assert.Empty(session.Errors);
            }
        }

        /// <summary>Two neighbouring coal tiles mined out, one after the other.</summary>
        [Fact]
        public void AMinedOutTileIsNotExposedAgain()
        {
            using (var session = Begin("Rivalry Shootout")) {
                Mine mine = Boomtown.Game.Mines[0];
                // A tile with at least one neighbour is chosen, so second exists.
                CoalTile first = mine.GetExposed().First(tile => tile.m_neighbors.Count > 0);
                CoalTile second = first.m_neighbors[0];
                // The tiles are mined out one after the other; neither may reappear in the exposed
                // list.
                mine.RemoveCoal(first, 1000);
                mine.RemoveCoal(second, 1000);
                Assert.DoesNotContain(first, mine.GetExposed());
                Assert.DoesNotContain(second, mine.GetExposed());
                // Equal Distinct and plain counts mean no tile is listed twice.
                Assert.Equal(mine.GetExposed().Distinct().Count(), mine.GetExposed().Count);
            }
        }

        [Fact]
        public void TheTrainRunsOverWhoeverStandsOnTheTrackAndADueTrainIsNotRescheduled()
        {
            // development: true gives the session the developer menu used below.
            using (var session = Begin("Rivalry Shootout", development: true)) {
                Character player = Player;
                Go(session, 60f, 3.5f, 6f);
                // The developer menu's Request Train.
                session.Run("key BackQuote", "gui Request Train", "wait 9");
                Assert.True(player.IsDead);
                Assert.Equal(Train.Status.Arriving, Boomtown.Game.TrainManager.GetStatus());

                Boomtown.Game.TrainManager.ScheduleNextTrain(100f);
                // A train is already due at 100, so the later request for 5 must not replace it;
                // one frame then lets any rescheduling happen before the check.
                Boomtown.Game.TrainManager.ScheduleNextTrain(5f);
                session.Run("frames 1");
                // Compared rounded to whole seconds.
                Assert.Equal(100f, Boomtown.Game.TrainManager.GetNextTrainTime(), 0);
            }
        }
    }
}
