/*
 * Checks the gang camp screen and the gang status panel on the campaign map. Most tests start from
 * CampaignMapTests.Load, open the lineup, click figures and buttons by object name, then read
 * private widget fields through Host.Build.Get. They also check the save, in memory or reloaded
 * from disk. Two tests skip the UI and check recruitability and the notoriety thresholds straight
 * on a GameSave. Whether a prospect can be recruited depends on the money, the free spots left by
 * notoriety, and the cost.
 */
using System.Linq;
using Boomtown;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The gang camp (details, recruit, rename, talent tips) and the gang status.</summary>
    public class GangCampTests
    {
        /// <summary>
        /// Looked up again on every read, so it returns whichever LineupDetails is live when it is
        /// used.
        /// </summary>
        static LineupDetails Details { get { return Host.Program.FindObject("LineupDetails").GetComponent<LineupDetails>(); } }

        /// <summary>
        /// Reads the text of a private UI Text field, named by field, from the given component.
        /// </summary>
        static string Text(Component owner, string field) { return Host.Build.Get<Text>(owner, field).text; }

        [Fact]
        public void RecruitPaysSavesAndTheNextProspectIsRefused()
        {
            // Notoriety 3 with two members: one spot; the two rank One prospects can be recruited,
            // the two of rank Two are shown short of notoriety, the rest are not shown.
            using (var session = CampaignMapTests.Load()) {
                // The 6 figures are the two members, the two recruitable rank One prospects and
                // the two rank Two prospects.
                session.Run("pointer LineupButton click", "wait 1");
                var gang = Object.FindObjectOfType<GangScreen>();
                Assert.Equal(6, Object.FindObjectsOfType<LineupAnimator>().Length);
                Assert.Equal("1 spot left", Text(gang, "m_slotsAvailable"));

                // Figure #2 comes right after the two members, so its details are those of
                // m_prospects[0].
                session.Run("pointer GoRecruit click", "wait 1", "pointer OutlawTemplate(Clone)#2 click", "wait 1");
                CharacterSave prospect = Boomtown.Game.Save.m_prospects[0];
                Assert.Equal(prospect.m_name.GetFullName(), Text(Details, "m_name"));
                Assert.Equal("One", Text(Details, "m_rank"));
                Assert.Equal("notoriety 3+", Text(Details, "m_notoriety"));
                // The talent labels must list the prospect's perks in the same order.
                Assert.Equal(prospect.m_perks, Host.Build.Get<System.Collections.Generic.List<Text>>(Details, "m_talentNames").Select(t => t.text));

                session.Run("pointer Recruit click", "wait 2");
                // The save is reloaded from disk to show that the recruit was written. 500 money
                // is left, the prospects drop from 10 to 9, and the new member's tag starts with
                // "Recruited on".
                GameSave saved = SaveSystem.LoadGame("Red River");
                Assert.Equal(500, saved.m_money);
                Assert.StartsWith("Recruited on", saved.m_characters.Last().m_tag);
                Assert.Equal(9, saved.m_prospects.Count);
                Assert.Equal("gang is full", Text(gang, "m_slotsAvailable"));
                Assert.StartsWith(prospect.m_name.GetFullName(), Host.Build.Get<TMPro.TMP_Text>(Object.FindObjectOfType<RecruitBanner>(), "m_text").text);

                // After the recruit the prospects have shifted, so the figure clicked now shows
                // the new m_prospects[0].
                session.Run("pointer OutlawTemplate(Clone)#3 click", "wait 1");
                Assert.Equal(Boomtown.Game.Save.m_prospects[0].m_name.GetFullName(), Text(Details, "m_name"));
                // With the gang full this recruit is refused: the member count stays at 3 and the
                // money at 500.
                session.Run("pointer Recruit click", "wait 1");
                Assert.Equal(3, Boomtown.Game.Save.m_characters.Count);
                Assert.Equal(500, Boomtown.Game.Save.m_money);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void EachFigureStandsInASlotOfItsGroup()
        {
            using (var session = CampaignMapTests.Load()) {
                session.Run("pointer LineupButton click", "wait 1");
                var gang = Object.FindObjectOfType<GangScreen>();
                // Members fill the member slots in order.
                Assert.Equal(new[] { "MemberSlot0", "MemberSlot1" },
                    Host.Build.Get<System.Collections.Generic.List<LineupAnimator>>(gang, "m_memberOutlaws").Select(f => f.transform.parent.name));
                Assert.All(Host.Build.Get<System.Collections.Generic.List<LineupAnimator>>(gang, "m_prospectOutlaws"),
                    f => Assert.StartsWith("ProspectSlot", f.transform.parent.name));
            }
        }

        [Fact]
        public void BackWhileAFigureMovesIsIgnored()
        {
            using (var session = CampaignMapTests.Load()) {
                // WorldBack is clicked two frames after a figure is picked, while it is still
                // moving, so the click is dropped and the camp stays open with all 6 figures.
                session.Run("pointer LineupButton click", "wait 1", "pointer OutlawTemplate(Clone)#0 click", "frames 2",
                    "pointer WorldBack click", "wait 1");
                Assert.True(Host.Program.FindObject("GangBack").activeInHierarchy);
                Assert.Equal(6, Object.FindObjectsOfType<LineupAnimator>().Length);
            }
        }

        [Fact]
        public void AProspectIsRecruitableOnlyWithItsCostInHandAndAFreeSpot()
        {
            // Notoriety 3 and two members: one spot; a rank One prospect costs 1000.
            Boomtown.Game.NewSave();
            GameSave save = Boomtown.Game.Save;
            save.m_bounty = 3000;
            save.m_money = 999;
            save.m_characters.AddRange(new[] { new CharacterSave(), new CharacterSave() });
            var prospect = new CharacterSave { m_xp = 200, m_cost = 1000 };
            // 999 is one short of the 1000 cost, which is refused. At 1000 the prospect can be
            // recruited, until a third member takes the one spot.
            Assert.False(prospect.IsRecruitable);
            save.m_money = 1000;
            Assert.True(prospect.IsRecruitable);
            save.m_characters.Add(new CharacterSave());
            Assert.False(prospect.IsRecruitable);
        }

        [Fact]
        public void RenameRefusesNamesShorterThanThreeLetters()
        {
            using (var session = CampaignMapTests.Load()) {
                CharacterSave member = Boomtown.Game.Save.m_characters[0];
                string last = member.m_name.Last;
                session.Run("pointer LineupButton click", "wait 1", "pointer OutlawTemplate(Clone)#0 click", "wait 1",
                    "pointer EditName click", "text FirstName Al", "pointer ConfirmName click");
                Assert.NotEqual("Al", member.m_name.First);

                // "Alvin" is accepted. The last name is kept, the details panel updates and the
                // name dialog closes.
                session.Run("text FirstName Alvin", "pointer ConfirmName click", "frames 2");
                Assert.Equal("Alvin " + last, member.m_name.GetFullName());
                Assert.Equal("Alvin " + last, Text(Details, "m_name"));
                Assert.False(Host.Program.FindObject("NameChanger").activeSelf);
            }
        }

        [Fact]
        public void TalentIconOpensItsTipAndEscapeClosesIt()
        {
            using (var session = CampaignMapTests.Load()) {
                session.Run("pointer LineupButton click", "wait 1", "pointer OutlawTemplate(Clone)#0 click", "wait 1",
                    "pointer TalentTip0 click", "frames 1");
                string perk = Boomtown.Game.Save.m_characters[0].m_perks[0];
                // Single also proves that exactly one tip is open.
                PopupTip tip = Object.FindObjectsOfType<PopupTip>().Single();
                Assert.Equal("Talent : " + perk, tip.Title);
                // The message comes from FindPerkTip and must not be empty, so the perk has tip
                // text.
                Assert.Equal(Frontend.Instance.FindPerkTip(perk), tip.Message);
                Assert.NotEmpty(tip.Message);

                session.Run("key Escape", "frames 1");
                Assert.Empty(Object.FindObjectsOfType<PopupTip>());
            }
        }

        [Fact]
        public void GangStatusShowsTheBountyAndNotorietyOnTheMap()
        {
            using (var session = CampaignMapTests.Load()) {
                var status = Object.FindObjectOfType<GangStatus>();
                Assert.Equal("Red River", Host.Build.Get<TMPro.TMP_Text>(status, "m_name").text);
                // The expected text is built with the same currency format, so the check holds
                // under any current culture.
                Assert.Equal(string.Format("Bounty set at {0:C0}", 3000), Text(status, "m_bounty"));
                Assert.Equal("3", Text(status, "m_notoriety"));
                var progress = Host.Build.Get<Progressbar>(status, "m_notorietyProgress");
                // The notoriety bar shows the 3000 bounty against a maximum of 5000.
                Assert.Equal(3000, progress.Value);
                Assert.Equal(5000, progress.Max);
            }
        }

        [Fact]
        public void NotorietyRisesAtEachBountyThresholdUpToTen()
        {
            // A bounty of 2499 gives notoriety 2, with the next threshold at 2500. Exactly 2500
            // gives 3, so a threshold counts as reached on equality. 200000 stops at the top
            // level, 10.
            var save = new GameSave { m_bounty = 2499 };
            Assert.Equal(2, save.Assess.CurrentNotoriety);
            Assert.Equal(2500, save.Assess.NextBounty);
            save.m_bounty = 2500;
            Assert.Equal(3, save.Assess.CurrentNotoriety);
            save.m_bounty = 200000;
            Assert.Equal(10, save.Assess.CurrentNotoriety);
            Assert.True(save.Assess.IsMaxNotoriety);
        }
    }
}
