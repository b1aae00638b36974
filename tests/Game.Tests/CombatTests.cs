using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;
using G = Boomtown.Game;

namespace Game.Tests
{
    /// <summary>
    /// JOBS M4 gunfights, M5 cover and breakables, M6 talents, in "Rivalry Shootout" (Rattle
    /// Crossing). Members spawn by the station (44, 6), (46, 6); the marshal at (52, 8) walks north.
    /// </summary>
    public class CombatTests
    {
        static Character Player(int index) { return G.PlayerInput.GetControlled()[index].GetCharacter(); }

        static Character Npc(Occupation occupation) { return Database<Character>.Dump().First(c => c.m_occupation == occupation && !c.IsPlayerOwned()); }

        /// <summary>Stops every townsperson but one and switches off its brain (its controller), so only what a test orders happens.</summary>
        static void Still(Character except = null)
        {
            foreach (Character c in Database<Character>.Dump().Where(c => !c.IsPlayerOwned() && c != except)) {
                c.AIController.enabled = false;
                c.StopMoving();
                c.StopFiring();
            }
        }

        static string Mouse(Vector3 p) { return "mouseworld " + p.x + " 0 " + p.z; }

        static string[] RightClick(float x, float z) { return new[] { "mouseworld " + x + " 0 " + z, "buttondown Secondary", "frames 2", "buttonup Secondary", "frames 1" }; }

        [Fact]
        public void GangMarksDrawsShootsKillsReloadsAndHolsters()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout", agents: 2);
                Character marshal = Npc(Occupation.Marshal), first = Player(0), second = Player(1);

                // In the opening tactics pause: both members selected, the marshal marked (Alt
                // unmarks him again, then a plain click marks him), weapons drawn, then time runs.
                session.Run("key Alpha1", "keydown LeftControl", "key Alpha2", "keyup LeftControl", "mouseworld 52 0 8",
                    "keydown LeftAlt", "button Primary", "keyup LeftAlt");
                Assert.False(G.PlayerInput.IsMarked(marshal));
                session.Run("button Primary", "click Draw");
                Assert.True(G.PlayerInput.IsMarked(marshal));
                Assert.True(first.IsWeaponBeingDrawn);
                session.Run("key Space", "wait 1");
                Assert.True(first.IsWeaponDrawn);
                Assert.Equal(marshal, first.GetTarget());
                for (int i = 0; i < 20 && !marshal.IsDead; i++) {
                    session.Run("wait 0.5");
                }
                Assert.True(marshal.IsDead);
                Assert.Equal(1, G.Stats[first].m_kills + G.Stats[second].m_kills);
                Assert.True(G.Stats[first].m_bulletsLanded > 0 && G.Stats[first].m_damageDealt > 0);

                // Reload what was fired (a second press while full does nothing), then holster.
                session.Run("key Alpha1", "wait 1");
                Assert.True(first.GetAmmo() < 6);
                session.Run("click Reload");
                Assert.True(first.IsReloading);
                session.Run("wait 3", "click Reload");
                Assert.Equal(6, first.GetAmmo());
                Assert.False(first.IsReloading);
                session.Run("click Holster", "wait 1");
                Assert.True(first.IsWeaponHolstered);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void DifficultyScalesHealthAndHostileFiringAndTraitsAreFractions()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout");
                // Easy: friendly health x1.2, hostile health and firing speed x0.75. The member
                // still holds the outlaw AI controller while it is set up, yet counts as friendly.
                Assert.Equal(Difficulty.Easy, G.Save.m_difficulty);
                Character member = Player(0), marshal = Npc(Occupation.Marshal);
                int saved = Mathf.RoundToInt(Mathf.Lerp(100f, 200f, G.Save.m_characters[0].m_health * 0.01f));
                Assert.Equal(Mathf.RoundToInt(saved * 1.2f), member.GetMaxHealth());
                Assert.Equal(1f, member.FiringSpeedMod);
                Assert.Equal(150, marshal.GetMaxHealth());
                Assert.Equal(0.75f, marshal.FiringSpeedMod);
                // The marshal's profile accuracy 70 is 0.7, which narrows his spread to x1.3.
                Assert.Equal(1.3f, marshal.GetBulletSpread(), 3);
            }
        }

        [Fact]
        public void ARunningMemberEvadesShotsAndTheEvadedDamageIsTheWeapons()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout");
                // Full evasion, through the HUD's restart (the save is read again).
                G.Save.m_characters[0].m_evasion = 100;
                session.Run("click Restart", "frames 10", "key Space", "key Alpha1");
                G.Instance.DebugFlags.Deathless = true;
                Character member = Player(0), marshal = Npc(Occupation.Marshal);
                Assert.Equal(0.5f, member.GetEvasionChance());

                // The marshal's rifle (70, full damage to 12) fires at the member running to and
                // fro past him; a standing member never evades.
                marshal.transform.position = new Vector3(52f, 0f, 9f);
                for (int i = 0; i < 60 && G.Stats[member].m_damageEvaded == 0; i++) {
                    if (!member.IsMoving) {
                        session.Run(RightClick(i % 2 == 0 ? 60f : 44f, 6f));
                    }
                    marshal.Controller.SetTarget(member);
                    marshal.Controller.ShootTarget();
                    session.Run("wait 0.25");
                }
                Assert.Equal(70, G.Stats[member].m_damageEvaded);
                Assert.Empty(session.Errors);
            }
        }
        [Fact]
        public void CoverTakenByRightClickLowersHitsThroughItUntilTheGlassBreaks()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout", 1, 4, 1000, new[] { "Fortify", "Eagle Eye", "Perceptive" });
                Character member = Player(0), marshal = Npc(Occupation.Marshal);
                Breakable glass = Host.Program.FindObject("LiveryWindow").GetComponent<Cover>().GetWindow();

                // A right-click on a wall is refused; one on the cover marker outside the
                // livery's window walks there and takes cover.
                session.Run("key Space", "key Alpha1");
                session.Run(RightClick(32f, 16f));
                Assert.False(member.IsMoving);
                session.Run(RightClick(36f, 16.6f));
                Assert.True(member.Controller.IsMovingToCover);
                session.Run("wait 8");
                Assert.True(member.Controller.IsInCover());

                // The marshal fires from inside through the window: his rifle's 70 loses the
                // window's 50 % and Fortify's 20 %. Each bullet cracks the glass; the fifth breaks
                // it, which the stats do not count for a lawman.
                Still(marshal);
                int health = member.GetHealth();
                for (int i = 0; i < 80 && !glass.IsBroken(); i++) {
                    marshal.transform.position = new Vector3(36f, 0f, 13f);
                    marshal.StopMoving();
                    marshal.Controller.SetTarget(member);
                    marshal.SetViewTarget(member.GetPosition());
                    marshal.Controller.ShootTarget();
                    session.Run("wait 0.25");
                    if (member.GetHealth() != health) {
                        Assert.True(21 == health - member.GetHealth(), (health - member.GetHealth()) + " " + string.Join(",", member.m_attackers.Select(kv => kv.Key.name + "=" + kv.Value)) + " i=" + i + " m=" + marshal.GetPosition() + " p=" + member.GetPosition() + " glass " + glass.IsBroken() + " hp " + member.GetHealth());
                        health = member.GetHealth();
                    }
                }
                Assert.True(glass.IsBroken(), string.Format("m={0} drawn={1} firing={2} target={3} approves={4} see={5} arc={6} hp={7} ammo={8} los={9}", marshal.GetPosition(), marshal.IsWeaponDrawn, marshal.IsFiring, marshal.GetTarget(), marshal.Controller.ApprovesFire(), marshal.Controller.CanSeeTarget(), marshal.Controller.InsideFiringArc(), member.GetHealth(), marshal.GetAmmo(), G.CharacterVisibility.HasLOS(marshal, member)));
                Assert.False(glass.GetComponent<SpriteRenderer>().enabled);
                Assert.Equal(0, G.Stats.GameStats.m_windowsBroken);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void DiveGoesThroughTheNearestWindowBreakingItIntoCover()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout");
                Character member = Player(0);
                Cover window = Host.Program.FindObject("MercantileWindow").GetComponent<Cover>();

                // Far from any window the Dive button does nothing.
                session.Run("key Space", "key Alpha1", "click Dive", "frames 2");
                Assert.False(member.IsMoving || member.IsDiving);

                // Beside the mercantile's window it walks to the near marker and dives through.
                member.transform.position = new Vector3(59f, 0f, 22f);
                session.Run("click Dive", "wait 2");
                Assert.True(window.GetWindow().IsBroken());
                Assert.True(member.Controller.IsInCover());
                Assert.Equal(window, member.Controller.GetCover());
                Assert.True(member.GetPosition().z > 24f);
                Assert.Equal(1, G.Stats.GameStats.m_windowsBroken);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void ShotsBreakThePropInTheirWay()
        {
            using (var session = new Session()) {
                session.StartMission("Rivalry Shootout");
                Character member = Player(0), bartender = Npc(Occupation.Bartender);
                Breakable bottles = Host.Program.FindObject("SaloonBottles").GetComponent<Breakable>();

                // Just inside the saloon's door, the bottles on the bar stand between the member
                // and the bartender: the first two shots break them (their sprite swaps), the rest
                // reach him.
                Still();
                member.transform.position = new Vector3(21f, 0f, 24.8f);
                session.Run("key Alpha1", Mouse(bartender.GetPosition()), "button Primary", "click Draw", "key Space");
                for (int i = 0; i < 40 && !bartender.IsDead; i++) {
                    session.Run("wait 0.25");
                }
                Assert.True(bottles.IsBroken());
                Assert.True(bottles.GetComponent<SpriteRenderer>().enabled);
                Assert.Equal("SaloonBottlesBroken", bottles.GetComponent<SpriteRenderer>().sprite.name);
                Assert.True(bartender.IsDead);
                Assert.Equal(0, G.Stats.GameStats.m_windowsBroken);
            }
        }
    }
}
