using System;
using System.Collections.Generic;
using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>JOBS M8-M11: securing buildings, money, recruiting in a mission, trains.</summary>
    public class TownWorldTests
    {
        /// <summary>A mission begun (out of tactics mode) with the first member selected; edge scrolling is off so the mouse can point anywhere.</summary>
        static Session Begin(string mission, bool development = false)
        {
            var session = new Session(development);
            Boomtown.Game.Settings.m_edgeScrolling = false;
            return session.StartMission(mission).Run("key Space", "frames 2", "key Alpha1");
        }

        /// <summary>The selected members walk to the ground point (the move button held two frames).</summary>
        static void Go(Session session, float x, float z, float seconds)
        {
            session.Run(string.Format("mouseworld {0} 0 {1}", x, z), "buttondown Secondary", "frames 2", "buttonup Secondary", "wait " + seconds);
        }

        static Character Player { get { return Boomtown.Game.PlayerInput.GetPlayers().First(); } }

        static Character Townsperson(Occupation occupation)
        {
            return UnityEngine.Object.FindObjectsOfType<Character>().First(c => c.m_occupation == occupation && !c.IsPlayerOwned());
        }

        static T Scene<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

        [Fact]
        public void EachBuildingGrantsItsBonus()
        {
            // The armed lawmen and the bartender would block the captures (the outlaw, the
            // mission's target, stays out of the buildings).
            using (var session = Begin("Rivalry Shootout")) {
                session.Run("click Draw", "wait 1");
                foreach (Character armed in UnityEngine.Object.FindObjectsOfType<Character>().Where(c => !c.IsPlayerOwned() && c.Weapon != null && c.m_occupation != Occupation.Outlaw)) {
                    armed.ApplyDamage(1000, Vector3.zero, null, DamageType.Programmer);
                }
                Character player = Player;
                Perk used = player.Perks[0];
                Host.Build.Set(used, "m_used", true);
                var jail = GameObject.Find("JailDoor").GetComponent<Door>();
                Assert.True(jail.HasLock);

                var secured = new List<string>();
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
                Go(session, 9f, 30f, 15f);
                Assert.Equal(0f, bank.Security);
                session.Run("click Draw", "wait 2.5");
                Assert.True(bank.IsSecured);
                session.Run("wait 1");
                Assert.Equal("$50 / $400 taken", rob.UpdatedText);
                session.Run("wait 9");
                Assert.True(rob.IsComplete());
                Assert.Equal(400, Player.GetMoney());
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void TheHealthPickupHealsAndTheShotBankerDropsHisMoney()
        {
            using (var session = Begin("Rivalry Shootout")) {
                Character player = Player;
                player.ApplyDamage(60, Vector3.zero, null, DamageType.Programmer);
                int health = player.GetHealth();
                Go(session, 12f, 10f, 12f);
                Assert.Equal(health + 50, player.GetHealth());
                Assert.True(GameObject.Find("Health") == null);

                Character banker = Townsperson(Occupation.Banker);
                Go(session, 9f, 25f, 8f);
                session.Run("click Draw", "mouseworld 9 0 28", "button Primary", "wait 4");
                Assert.True(banker.IsDead);
                Pickup money = Scene<Pickup>();
                Assert.Equal(250, money.m_amount);
                Vector3 at = money.transform.position;
                Go(session, at.x, at.z, 3f);
                Assert.True(250 == player.GetMoney(), at + " " + player.GetPosition() + " " + player.IsDead);
                Assert.True(money == null);
            }
        }
    }
}
