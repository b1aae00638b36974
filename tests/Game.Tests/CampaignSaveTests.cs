/*
 * Checks the campaign save and the rules kept on it: a written save loads back with its gang,
 * members, looks and missions; names come from the shipped lists by gender; XP raises rank and
 * traits; and playing the whole campaign in order unlocks each mission and keeps the best medal.
 * Outlaw builds a member the way the game does, and Complete records a won mission without playing
 * it. The save and campaign tests run inside a Session and start from Boomtown.Game.NewSave, while
 * the name and XP tests need none.
 */
using System.Linq;
using Boomtown;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The campaign's save and its rules, and the campaign's data.</summary>
    public class CampaignSaveTests
    {
        /// <summary>
        /// The appearance is generated with 1 as its second argument, which the round-trip test
        /// expects back as m_set; m_cost is left at its default.
        /// </summary>
        static CharacterSave Outlaw(Boomtown.Character.Gender gender)
        {
            var member = new CharacterSave();
            member.m_gender = gender;
            member.m_name = Boomtown.Game.NameGenerator.Generate(gender);
            member.m_appearance = Boomtown.Game.AppearanceGenerator.GenerateOutlaw(gender, 1);
            member.m_perks = Boomtown.Game.GeneratePerks();
            return member;
        }

        [Fact]
        public void SaveRoundTripsGangMembersLooksAndMissions()
        {
            // The Session is held only for its lifetime, so the save is written and read while it
            // exists.
            using (new Session()) {
                Boomtown.Game.NewSave();
                GameSave save = Boomtown.Game.Save;
                save.m_gang = "Red River";
                save.m_money = 1234;
                save.m_characters.Add(Outlaw(Boomtown.Character.Gender.Female));
                save.m_missions.Add(new MissionSave { m_name = "Flashback", m_completed = true, m_receivedMedal = Medal.Silver });
                save.Save();

                // Loaded by the gang name, not taken from the object saved above.
                GameSave loaded = SaveSystem.LoadGame("Red River");
                Assert.Equal(1234, loaded.m_money);
                CharacterSave member = Assert.Single(loaded.m_characters);
                Assert.Equal(save.m_characters[0].m_id, member.m_id);
                Assert.Equal(save.m_characters[0].m_name.GetFullName(), member.m_name.GetFullName());
                // The look is stored as its set and sheet ids and rebuilt from the sprite sheets.
                Assert.Equal(1, member.m_appearance.m_set);
                Assert.Equal(save.m_characters[0].m_appearance.m_headSprites, member.m_appearance.m_headSprites);
                Assert.Equal(Medal.Silver, Assert.Single(loaded.m_missions).m_receivedMedal);
                // GetSaves must list exactly this one save, so any save already present when the
                // session began would fail this check.
                Assert.Equal(new[] { "Red River" }, SaveSystem.GetSaves());
            }
        }

        [Fact]
        public void NamesAreDrawnFromTheShippedListsByGender()
        {
            // Uses a fresh generator rather than Boomtown.Game's, with no Session; Init is called
            // before Generate.
            var generator = new NameGenerator();
            generator.Init();
            var women = NameGenerator.LoadList("Data/Names/Female");
            var men = NameGenerator.LoadList("Data/Names/Male");
            for (int i = 0; i < 20; ++i) {
                Boomtown.Character.Name name = generator.Generate(Boomtown.Character.Gender.Female);
                Assert.Contains(name.First, women);
                // A drawn first name that is in both lists would fail here, so the twenty draws
                // also check that the women's and men's lists are kept apart.
                Assert.DoesNotContain(name.First, men);
                Assert.Contains(name.Last, NameGenerator.LoadList("Data/Names/Last"));
            }
        }

        [Fact]
        public void GiveXPRanksUpAndRaisesTraitsByWhatItReturns()
        {
            var member = new CharacterSave();
            int before = member.m_health + member.m_accuracy + member.m_dexterity + member.m_evasion;
            // 100 XP stays at Rank One and returns no trait changes.
            TraitChanges none = member.GiveXP(100);
            Assert.Equal(CharacterSave.Assessor.Rank.One, member.Assess.CurrentRank);
            Assert.Equal(0, none.m_health + none.m_accuracy + none.m_dexterity + none.m_evasion);

            // 2900 more makes 3000 in all, which must reach Rank Four, and the member's traits
            // must rise by exactly the sum that was returned.
            TraitChanges changes = member.GiveXP(2900);
            Assert.Equal(CharacterSave.Assessor.Rank.Four, member.Assess.CurrentRank);
            int gained = changes.m_health + changes.m_accuracy + changes.m_dexterity + changes.m_evasion;
            Assert.True(gained > 0);
            Assert.Equal(before + gained, member.m_health + member.m_accuracy + member.m_dexterity + member.m_evasion);
        }

        [Fact]
        public void CampaignUnlocksEveryMissionInOrderAndKeepsTheBestMedal()
        {
            using (new Session()) {
                Boomtown.Game.NewSave();
                GameSave save = Boomtown.Game.Save;
                save.m_characters.Add(Outlaw(Boomtown.Character.Gender.Male));
                save.m_missions.Add(new MissionSave { m_name = "Flashback" });
                // The Manifest is replaced with a new one before any mission is completed.
                Frontend.Manifest = new Manifest();
                Assert.Equal(24, Boomtown.Game.Campaign.Count);
                Assert.True(Boomtown.Game.Campaign.Last().Final);

                // The save starts with only Flashback, so each later mission is found in the save
                // only if completing the one before it added it.
                foreach (MissionData data in Boomtown.Game.Campaign) {
                    // Recruits join as the notoriety makes room, as the gang camp allows.
                    for (int i = 0; i < 24 && !data.HasMembers && save.Assess.CurrentNotoriety > save.m_characters.Count; i++) {
                        save.m_characters.Add(Outlaw(Boomtown.Character.Gender.Male));
                    }
                    Assert.Contains(save.m_missions, m => m.m_name == data.Name);
                    Assert.True(data.IsUnlocked, data.Name + " is locked");
                    Complete(data, Medal.Bronze, data.Rewards.m_bronzeBounty);
                }

                // Flashback is completed again, first with gold and a bounty of 100, then with
                // silver and 0. The medal stays gold, and the bounty becomes the sum of every
                // bronze bounty plus 100.
                Complete(Boomtown.Game.Campaign[0], Medal.Gold, 100);
                Complete(Boomtown.Game.Campaign[0], Medal.Silver, 0);
                Assert.Equal(Medal.Gold, save.m_missions.Find(m => m.m_name == "Flashback").m_receivedMedal);
                Assert.Equal(Boomtown.Game.Campaign.Sum(d => d.Rewards.m_bronzeBounty) + 100, save.m_bounty);
            }
        }

        /// <summary>A won mission, recorded as Game.Update records it.</summary>
        static void Complete(MissionData data, Medal medal, int bounty)
        {
            // The mission object is made and destroyed between BeginBuild and EndBuild.
            EngineLoop.BeginBuild();
            var mission = new GameObject(data.Name).AddComponent<Mission>();
            Host.Build.Set(mission, "m_data", data);
            // CompleteMission gets only the mission, so the medal and bounty reach it through
            // Game.State.MissionResults, which is set first.
            Boomtown.Game.State.MissionResults = new MissionResults { m_medal = medal, m_bounty = bounty };
            Boomtown.Game.Save.CompleteMission(mission);
            // Destroyed at once, so repeated calls do not leave mission objects piling up.
            Object.DestroyImmediate(mission.gameObject);
            EngineLoop.EndBuild();
        }
    }
}
