using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;
using G = Boomtown.Game;

namespace Game.Tests
{
    /// <summary>
    /// Gunfights, cover and breakables, talents, in "Rivalry Shootout" (Rattle
    /// Crossing). Members spawn by the station (44, 6), (46, 6); the marshal at (52, 8) walks north.
    /// Each test seeds the random numbers, so its spread, evasion and choices repeat.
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
                c.PauseMoving();
                c.StopFiring();
            }
        }

        /// <summary>Scrolls the camera over (x, z), as the arrow keys would, so the mouse stays on screen.</summary>
        static void Look(float x, float z) { G.PlayerInput.transform.position = new Vector3(x, G.PlayerInput.transform.position.y, z); }

        static string Mouse(Vector3 p) { return "mouseworld " + p.x + " 0 " + p.z; }

        static string[] RightClick(float x, float z) { return new[] { "mouseworld " + x + " 0 " + z, "frames 1", "buttondown Secondary", "frames 2", "buttonup Secondary", "frames 1" }; }

        [Fact]
        public void GangMarksDrawsShootsKillsReloadsAndHolsters()
        {
            using (var session = new Session()) {
                Random.InitState(1);
                session.StartMission("Rivalry Shootout", 2, 4, 1000, new[] { "Eagle Eye", "Perceptive", "Fast Secure" }, new[] { "Fortify", "Ricochet", "Eagle Eye" });
                Character marshal = Npc(Occupation.Marshal), first = Player(0), second = Player(1);
                marshal.transform.position = new Vector3(48f, 0f, 9f);
                Still(marshal);

                // In the opening tactics pause: both members selected, Reload refused (the guns are
                // full), the marshal marked (Alt unmarks him again, then a plain click marks him),
                // weapons drawn, then time runs.
                session.Run("key Alpha1", "keydown LeftControl", "key Alpha2", "keyup LeftControl", "click Reload",
                    "mouseworld 48 0 9", "frames 1", "keydown LeftAlt", "button Primary", "keyup LeftAlt");
                Assert.False(first.IsReloading);
                Assert.False(G.PlayerInput.IsMarked(marshal));
                session.Run("button Primary", "click Draw");
                Assert.True(G.PlayerInput.IsMarked(marshal));
                Assert.True(first.IsWeaponBeingDrawn);
                session.Run("key Space", "wait 1");
                Assert.True(first.IsWeaponDrawn);
                Assert.Equal(marshal, first.GetTarget());

                // Once the first shot is gone, Reload refills the gun; the fight goes on.
                for (int i = 0; i < 60 && first.GetAmmo() == 6; i++) {
                    session.Run("frames 1");
                }
                session.Run("click Reload");
                Assert.True(first.IsReloading);
                for (int i = 0; i < 300 && first.IsReloading; i++) {
                    session.Run("frames 1");
                }
                Assert.Equal(6, first.GetAmmo());
                for (int i = 0; i < 20 && !marshal.IsDead; i++) {
                    session.Run("wait 0.5");
                }
                Assert.True(marshal.IsDead);
                Assert.Equal(1, G.Stats[first].m_kills + G.Stats[second].m_kills);
                Assert.True(G.Stats[first].m_bulletsLanded > 0 && G.Stats[first].m_damageDealt > 0);

                // With the target down (and any reload done) the gang holsters.
                session.Run("wait 3", "click Holster", "wait 1");
                Assert.True(first.IsWeaponHolstered);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void AGunWithAFiniteReserveRunsDry()
        {
            using (var session = new Session()) {
                Random.InitState(1);
                // A revolver set up as Weapon.Data allows (the host's guns have endless
                // magazines): loaded round by round from a reserve of three beyond its six.
                var revolver = Resources.Load<GameObject>(ResourcePath.WEAPONS + "/Revolver").GetComponent<Weapon>();
                var data = Host.Build.Get<Weapon.Data>(revolver, "m_data");
                data.m_infiniteMagazines = false;
                data.m_startingAmmo = 9;
                data.m_loadPerBullet = true;
                Host.Build.Set(revolver, "m_data", data);
                session.StartMission("Rivalry Shootout");
                G.Instance.DebugFlags.Deathless = true;
                Character member = Player(0), marshal = Npc(Occupation.Marshal);
                Still();
                marshal.transform.position = new Vector3(48f, 0f, 9f);

                // The member fires at the marshal (who cannot die): six rounds, a reload of the
                // three in reserve, three more, and then no reload is left.
                session.Run("key Alpha1", "mouseworld 48 0 9", "frames 1", "button Primary", "click Draw", "key Space");
                for (int i = 0; i < 40 && (G.Stats[member].m_bulletsFired < 9 || member.GetAmmo() > 0); i++) {
                    session.Run("wait 0.5");
                }
                session.Run("wait 3");
                Assert.Equal(9, G.Stats[member].m_bulletsFired);
                Assert.Equal(0, member.GetAmmo());
                Assert.False(member.IsReloading);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void DifficultyScalesHealthAndHostileFiringAndTraitsAreFractions()
        {
            using (var session = new Session()) {
                Random.InitState(1);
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
                Random.InitState(1);
                session.StartMission("Rivalry Shootout");
                // Full evasion, through the HUD's restart (the save is read again).
                G.Save.m_characters[0].m_evasion = 100;
                session.Run("click Restart", "frames 10", "key Space", "key Alpha1");
                // The reload seeded the dice from the clock again.
                Random.InitState(1);
                G.Instance.DebugFlags.Deathless = true;
                Character member = Player(0), marshal = Npc(Occupation.Marshal);
                Assert.Equal(0.5f, member.GetEvasionChance());

                // The marshal's rifle (70, full damage to 12) fires at the member running to and
                // fro past him until a bullet is evaded.
                Still(marshal);
                for (int i = 0; i < 60 && G.Stats[member].m_damageEvaded == 0; i++) {
                    if (!member.IsMoving) {
                        session.Run(RightClick(i % 2 == 0 ? 52f : 36f, 6f));
                    }
                    marshal.transform.position = new Vector3(44f, 0f, 9f);
                    marshal.StopMoving();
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
                Random.InitState(1);
                session.StartMission("Rivalry Shootout", 1, 4, 1000, new[] { "Fortify", "Eagle Eye", "Perceptive" });
                Character member = Player(0), marshal = Npc(Occupation.Marshal);
                Breakable glass = Host.Program.FindObject("LiveryWindow").GetComponent<Cover>().GetWindow();

                // A right-click on a wall is refused; one on the cover marker outside the
                // livery's window walks there and takes cover.
                session.Run("key Space", "key Alpha1");
                Look(36f, 14f);
                member.transform.position = new Vector3(33f, 0f, 19f);
                session.Run(RightClick(30f, 16f));
                Assert.False(member.IsMoving);
                session.Run(RightClick(36f, 16.6f));
                Assert.True(member.Controller.IsMovingToCover);
                session.Run("wait 2");
                Assert.True(member.Controller.IsInCover());

                // The marshal fires from inside through the window: his rifle's 70 loses the
                // window's 50 % and Fortify's 20 %. Each bullet cracks the glass; the fifth breaks
                // it, which the stats do not count for a lawman.
                Still(marshal);
                int health = member.GetHealth();
                G.Time.SetScale(4f);
                for (int i = 0; i < 80 && !glass.IsBroken(); i++) {
                    marshal.transform.position = new Vector3(36f, 0f, 13f);
                    marshal.StopMoving();
                    marshal.Controller.SetTarget(member);
                    marshal.SetViewTarget(member.GetPosition());
                    marshal.Controller.ShootTarget();
                    session.Run("wait 0.1");
                    if (member.GetHealth() != health) {
                        Assert.Equal(21, health - member.GetHealth());
                        health = member.GetHealth();
                    }
                }
                Assert.True(glass.IsBroken());
                Assert.False(glass.GetComponent<SpriteRenderer>().enabled);
                Assert.Equal(0, G.Stats.GameStats.m_windowsBroken);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void DiveGoesThroughTheNearestWindowBreakingItIntoCover()
        {
            using (var session = new Session()) {
                Random.InitState(1);
                session.StartMission("Rivalry Shootout");
                Character member = Player(0);
                Cover window = Host.Program.FindObject("MercantileWindow").GetComponent<Cover>();
                // The window's cover lists an empty slot before its nodes, as Cover allows.
                Host.Build.Set(window, "m_nodes", new CoverNode[] { null }.Concat(Host.Build.Get<CoverNode[]>(window, "m_nodes")).ToArray());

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
                Random.InitState(1);
                session.StartMission("Rivalry Shootout");
                Character member = Player(0), bartender = Npc(Occupation.Bartender);
                Breakable bottles = Host.Program.FindObject("SaloonBottles").GetComponent<Breakable>();

                // Just inside the saloon's door, the bottles on the bar stand between the member
                // and the bartender: the first two shots break them (their sprite swaps), the rest
                // reach him.
                Still();
                member.transform.position = new Vector3(21f, 0f, 24.8f);
                Look(21f, 26f);
                session.Run("key Alpha1", Mouse(bartender.GetPosition()), "frames 1", "button Primary", "click Draw", "key Space");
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

        [Fact]
        public void DualWieldFiresBothGunsInTurnAndReloadsThemOneAfterTheOther()
        {
            using (var session = new Session()) {
                Random.InitState(1);
                session.StartMission("Rivalry Shootout", 1, 4, 1000, new[] { "Dual Wield", "Bullet Cram", "Speed Load" });
                Character member = Player(0), marshal = Npc(Occupation.Marshal);
                var guns = Assert.IsType<ProxyWeapon>(member.Weapon);
                // Bullet Cram loads a seventh round into each revolver.
                Assert.Equal(14, guns.GetAmmo());

                Still();
                marshal.transform.position = new Vector3(44f, 0f, 10f);
                session.Run("key Alpha1", "mouseworld 44 0 10", "frames 1", "button Primary", "click Draw", "key Space");
                for (int i = 0; i < 120 && guns.GetAmmo() == 14; i++) {
                    session.Run("frames 1");
                }
                Assert.Equal(new[] { 6, 7 }, new[] { guns.LeftWeapon.GetAmmo(), guns.RightWeapon.GetAmmo() });
                session.Run("wait 0.2");
                Assert.Equal(new[] { 6, 6 }, new[] { guns.LeftWeapon.GetAmmo(), guns.RightWeapon.GetAmmo() });

                // Unmarked, the gang stops; Reload starts the left gun, the right a quarter second
                // later, each in half the time with Speed Load (a gun reloads once it holds less
                // than a plain magazine).
                session.Run("wait 1", "keydown LeftAlt", "mouseworld 44 0 10", "frames 1", "button Primary", "keyup LeftAlt", "click Reload");
                Assert.True(guns.LeftWeapon.IsReloading && !guns.RightWeapon.IsReloading);
                session.Run("wait 0.3");
                Assert.True(guns.RightWeapon.IsReloading);
                session.Run("wait 1.5");
                Assert.Equal(14, guns.GetAmmo());
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void KnifeThrowFliesAlongTheAimAndRicochetsOffAWall()
        {
            using (var session = new Session()) {
                Random.InitState(1);
                session.StartMission("Rivalry Shootout", 1, 4, 1000, new[] { "Knife Throw", "Ricochet", "Eagle Eye" });
                Character member = Player(0), marshal = Npc(Occupation.Marshal);
                Still();
                // The livery's east wall runs along x = 38: aimed at (38, 12) from (42, 9), the
                // knife glances off it toward the marshal at (42, 15).
                member.transform.position = new Vector3(42f, 0f, 9f);
                marshal.transform.position = new Vector3(42f, 0f, 14.9f);

                // In the opening pause: prime the talent (its red line shows), cancel it with a
                // right-click, prime it again and aim; it flies once time runs.
                Look(42f, 12f);
                session.Run("key Alpha1", "invoke Perk0KnifeThrow PipePerk.PointerEnter", "click Perk0KnifeThrow");
                Assert.True(G.PerkManager.HasPrimedPerk);
                session.Run(RightClick(42f, 12f));
                Assert.False(G.PerkManager.HasPrimedPerk || member.Perks[0].IsUsed);
                session.Run("click Perk0KnifeThrow", "mouseworld 38 0 12", "wait 1", "button Primary", "key Space", "wait 1");
                Assert.True(member.Perks[0].IsUsed);
                // Each bounce halves the knife's 100.
                Assert.Equal(100, marshal.GetHealth());
                Knife knife = Object.FindObjectOfType<Knife>();
                Assert.Equal(marshal.GetSpriteTransform(), knife.transform.parent);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void AimedTalentsTakeTheirTargetFromPerkTargeting()
        {
            using (var session = new Session()) {
                Random.InitState(1);
                session.StartMission("Rivalry Shootout", 2, 4, 1000, new[] { "Pocket Sand", "Eagle Eye", "Perceptive" }, new[] { "Bribery", "Fortify", "Ricochet" });
                Character sander = Player(0), briber = Player(1), deputy = Npc(Occupation.Deputy), posse = Npc(Occupation.Posse);
                Still();
                deputy.transform.position = new Vector3(44f, 0f, 10f);
                posse.transform.position = new Vector3(46f, 0f, 8f);

                // Pocket Sand blinds whoever stands in the cone the member turns to the cursor.
                session.Run("key Space", "key Alpha1", "click Perk0PocketSand", "mouseworld 44 0 10", "wait 0.5", "button Primary", "frames 2");
                Assert.True(deputy.IsBlind);
                Assert.True(sander.Perks[0].IsUsed);

                // Bribery takes only a hostile within 3 units: a click on the far deputy is
                // ignored, one on the posse bribes her.
                session.Run("key Alpha2", "click Perk1Bribery", "mouseworld 44 0 10", "frames 1", "button Primary");
                Assert.False(briber.Perks[0].IsUsed);
                session.Run("mouseworld 46 0 8", "frames 1", "button Primary", "frames 2");
                Assert.True(posse.AIController.IsBribed);
                Assert.False(posse.IsHostileToPlayer());
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void TalentButtonsHealRallyFeignAndLoot()
        {
            using (var session = new Session()) {
                Random.InitState(1);
                session.StartMission("Rivalry Shootout", 2, 4, 3000, new[] { "Remedy", "Adrenaline", "Eagle Eye", "Perceptive" }, new[] { "Play Dead", "Loot Corpse", "Fortify", "Ricochet" });
                Character medic = Player(0), other = Player(1), deputy = Npc(Occupation.Deputy);
                // Passive talents get no button.
                Assert.Equal(new[] { "Perk0Adrenaline", "Perk0Remedy", "Perk1LootCorpse", "Perk1PlayDead" },
                    Object.FindObjectsOfType<PipePerk>().Select(p => p.name).OrderBy(n => n));
                // Time runs four times as fast (as the tutorial's fast-forward does).
                session.Run("key Space");
                G.Time.SetScale(4f);

                // Remedy heals members within 5 units a tenth of their health each second, five times.
                other.ApplyDamage(100, Vector3.zero, null, DamageType.Revolver);
                int hurt = other.GetHealth();
                session.Run("click Perk0Remedy", "wait 1.2");
                Assert.Equal(System.Math.Min(other.GetMaxHealth(), hurt + 5 * Mathf.RoundToInt(other.GetMaxHealth() * 0.1f)), other.GetHealth());

                // Adrenaline doubles the firing speed and halves damage taken for 15 seconds.
                session.Run("click Perk0Adrenaline", "frames 2");
                Assert.Equal(new[] { 2f, 0.5f }, new[] { medic.FiringSpeedMod, medic.DamageReductionMod });
                session.Run("wait 3.8");
                Assert.Equal(new[] { 1f, 1f }, new[] { medic.FiringSpeedMod, medic.DamageReductionMod });

                // Play Dead drops the member; the same button, renamed, gets him back up.
                session.Run("click Perk1PlayDead", "frames 2");
                Assert.True(other.IsPlayingDead);
                Assert.Equal("Get Back Up", Host.Build.Get<TMPro.TMP_Text>(Host.Program.FindObject("Perk1PlayDead").GetComponent<PipePerk>(), "m_name").text);
                session.Run("click Perk1PlayDead", "frames 2");
                Assert.False(other.IsPlayingDead);

                // Loot Corpse does nothing with no body near, then takes the rifle of one within
                // 2 units.
                Weapon own = other.Weapon;
                session.Run("click Perk1LootCorpse", "frames 2");
                Assert.Equal(own, other.Weapon);
                Still();
                deputy.transform.position = other.GetPosition() + new Vector3(1f, 0f, 1f);
                deputy.ApplyDamage(1000, Vector3.zero, null, DamageType.Revolver);
                Weapon rifle = deputy.Weapon;
                session.Run("frames 2", "click Perk1LootCorpse", "frames 2");
                Assert.Equal(other, rifle.GetOwner());
                Assert.Equal(rifle, other.Weapon);

                // The Apothecary's elixir gets its own button; it is refused at full health and
                // heals 80 over two seconds once hurt.
                medic.GiveElixir();
                session.Run("frames 2", "click Perk0Elixir", "frames 2");
                Assert.False(medic.Perks.Last().IsUsed);
                medic.ApplyDamage(100, Vector3.zero, null, DamageType.Revolver);
                hurt = medic.GetHealth();
                session.Run("frames 2", "click Perk0Elixir", "wait 1.5");
                Assert.Equal(System.Math.Min(medic.GetMaxHealth(), hurt + 80), medic.GetHealth());
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void TalentsGivenBackWhileStillRunningWearOffAndStop()
        {
            using (var session = new Session()) {
                Random.InitState(1);
                session.StartMission("Rivalry Shootout", 1, 4, 3000, new[] { "Remedy", "Adrenaline", "Eagle Eye", "Perceptive" });
                Character medic = Player(0);
                Still();
                // In the mercantile, gun drawn, the member uses both talents; securing it gives
                // them back, and Adrenaline goes again while the first still runs.
                medic.transform.position = Object.FindObjectOfType<Mercantile>().transform.position;
                session.Run("key Space", "key Alpha1", "click Draw", "click Perk0Remedy", "click Perk0Adrenaline");
                G.Time.SetScale(4f);
                for (int i = 0; i < 40 && medic.Perks.Any(perk => perk.IsUsed); i++) {
                    session.Run("frames 5");
                }
                session.Run("click Perk0Adrenaline", "frames 2");
                Assert.Equal(new[] { 4f, 0.25f }, new[] { medic.FiringSpeedMod, medic.DamageReductionMod });
                // Both have worn off 15 seconds after the second.
                session.Run("wait 4");
                Assert.Equal(new[] { 1f, 1f }, new[] { medic.FiringSpeedMod, medic.DamageReductionMod });

                // Remedy's ticks are long over: pointed at again, its ring stays up.
                G.Time.SetScale(1f);
                session.Run("invoke Perk0Remedy PipePerk.PointerEnter", "wait 1.2");
                Assert.True(medic.RangeFinder.GetComponent<SpriteRenderer>().enabled);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void TheRangeRingShowsAgainOnAQuickReturnAndTakesEachTalentsSize()
        {
            using (var session = new Session()) {
                Random.InitState(1);
                session.StartMission("Rivalry Shootout", 1, 4, 3000, new[] { "Remedy", "Bribery", "Eagle Eye", "Perceptive" }).Run("key Space", "frames 2");
                RangeFinder ring = Player(0).RangeFinder;
                // Back onto the Remedy button while its ring fades out: the ring stays.
                session.Run("invoke Perk0Remedy PipePerk.PointerEnter", "frames 2", "invoke Perk0Remedy PipePerk.PointerExit", "frames 2",
                    "invoke Perk0Remedy PipePerk.PointerEnter", "wait 0.5");
                Assert.True(ring.GetComponent<SpriteRenderer>().enabled);
                // Bribery's ring (3 units) shown while Remedy heals: Remedy's next pulse is 5 units again.
                session.Run("click Perk0Remedy", "invoke Perk0Remedy PipePerk.PointerExit", "invoke Perk0Bribery PipePerk.PointerEnter", "wait 1.1");
                Assert.Equal(5f, ring.transform.localScale.x);
            }
        }

        [Fact]
        public void PassiveTalentsChangeTheNumbersAndPenetrationShootsThrough()
        {
            using (var session = new Session()) {
                Random.InitState(1);
                session.StartMission("Rivalry Shootout", 2, 4, 3000, new[] { "Penetration", "Eagle Eye", "Speed Load", "Fast Secure" }, new[] { "Perceptive", "Fortify", "Ricochet", "Bullet Cram" });
                Character piercer = Player(0), other = Player(1), marshal = Npc(Occupation.Marshal), deputy = Npc(Occupation.Deputy);
                Assert.Equal(Character.StandardViewDistance + 3f, piercer.ViewDistance);
                Assert.Equal(new[] { 0.5f, 2f }, new[] { piercer.ReloadTimeMod, piercer.SecureTimeMod });
                Assert.Equal(new[] { 1f, 1f }, new[] { other.ReloadTimeMod, other.SecureTimeMod });
                Assert.Equal(new[] { 0, 20 }, new[] { piercer.CoverMod, other.CoverMod });
                Assert.True(other.Ricochet && piercer.Penetration && !other.Penetration);

                // Perceptive senses townsfolk within 10 units.
                Still();
                marshal.transform.position = new Vector3(44f, 0f, 7.5f);
                deputy.transform.position = new Vector3(44f, 0f, 8.7f);
                Assert.True(G.CharacterVisibility.IsPerceived(deputy));
                Assert.False(G.CharacterVisibility.IsPerceived(Npc(Occupation.Miner)));

                // Penetration: each bullet goes through the marshal into the deputy behind him.
                session.Run("key Alpha1", "mouseworld 44 0 7.5", "frames 1", "button Primary", "click Draw", "key Space");
                for (int i = 0; i < 120 && marshal.GetHealth() == marshal.GetMaxHealth(); i++) {
                    session.Run("frames 1");
                }
                session.Run("frames 2");
                Assert.Equal(35, marshal.GetMaxHealth() - marshal.GetHealth());
                Assert.Equal(35, deputy.GetMaxHealth() - deputy.GetHealth());
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void APenetratingShotWoundsATargetWithNothingBehindHim()
        {
            using (var session = new Session()) {
                Random.InitState(1);
                session.StartMission("Rivalry Shootout", 1, 4, 3000, new[] { "Penetration", "Eagle Eye", "Speed Load", "Fast Secure" });
                Character piercer = Player(0), marshal = Npc(Occupation.Marshal);
                // In the street, the marshal 2 units east of the member; past him the ray meets nothing.
                Still();
                piercer.transform.position = new Vector3(30f, 0f, 20f);
                piercer.ForceRotation(Quaternion.LookRotation(Vector3.right));
                marshal.transform.position = new Vector3(32f, 0f, 20f);
                Look(31f, 20f);
                session.Run("key Alpha1", Mouse(marshal.GetPosition()), "frames 1", "button Primary", "click Draw", "key Space");
                for (int i = 0; i < 120 && piercer.GetAmmo() == 6; i++) {
                    session.Run("frames 1");
                }
                session.Run("frames 10");
                Assert.Equal(35, marshal.GetMaxHealth() - marshal.GetHealth());
                Assert.Empty(session.Errors);
            }
        }
    }
}
