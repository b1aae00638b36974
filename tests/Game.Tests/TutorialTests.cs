using System.Linq;
using Boomtown;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The tutorial mission "Flashback", from a new campaign.</summary>
    public class TutorialTests
    {
        static Character Founder() { return Boomtown.Game.PlayerInput.GetControlled()[0].GetCharacter(); }

        static Character Spawned(string field) { return Host.Build.Get<Character>(Object.FindObjectOfType<Tutorial>(), field); }

        /// <summary>The tip line's text while it shows, else "".</summary>
        static string Tip()
        {
            var tip = Host.Build.Get<TMPro.TMP_Text>(Boomtown.Game.UI.Tip, "m_tip");
            return tip.canvasRenderer.GetAlpha() > 0f ? tip.text : "";
        }

        /// <summary>A right-click on the ground (or the cover icon) at x, z, held for a moment.</summary>
        static string[] RightClick(float x, float z)
        {
            return new[] { "mouseworld " + x + " 0 " + z, "buttondown Secondary", "frames 3", "buttonup Secondary" };
        }

        /// <summary>A left-click on what lies at x, z.</summary>
        static string[] LeftClick(float x, float z)
        {
            return new[] { "mouseworld " + x + " 0 " + z, "frames 2", "button Primary", "frames 2" };
        }

        /// <summary>Scrolls the camera with the arrow keys.</summary>
        static string[] Pan(string axis, int direction)
        {
            return new[] { "axis " + axis + " " + direction, "frames 20", "axis " + axis + " 0", "frames 20" };
        }

        [Fact]
        public void NewCampaignRidesInAndTheGuidedSequenceRunsToVictoryAndTheMap()
        {
            using (var session = new Session()) {
                session.NewCampaign(difficulty: 0);
                // The first brother's duel is fought with the game's dice; fixed, it is won.
                Random.InitState(2);
                Train train = Boomtown.Game.TrainManager.GetTrain();
                Assert.Equal(Train.Status.Arriving, train.GetStatus());
                Assert.False(Founder().Visible);

                session.Run("wait 13");
                Assert.Equal(Train.Status.Stopped, train.GetStatus());
                Assert.True(Founder().Visible);
                Assert.Equal("Flashback", UIWidgets.Dialog.Current.Title);
                Assert.True(Boomtown.Game.Time.IsPaused());

                // Yes; the founder is already selected (all on screen are at the start), so the
                // select step passes at once.
                session.Run("dialog Yes", "wait 2");
                Assert.StartsWith("Move", Tip());
                session.Run(RightClick(56, 12)).Run("frames 10");
                Assert.True(Founder().IsMoving);
                session.Run("wait 5").Run(Pan("Vertical", 1));
                Assert.Contains("<b>COVER</b>", Tip());

                session.Run(RightClick(60, 23.4f)).Run("wait 6");
                Assert.True(Founder().Controller.IsInCover());
                Assert.Contains("<b>DIVE</b>", Tip());
                session.Run(RightClick(60, 24.6f)).Run("frames 5");
                Assert.True(Founder().IsDiving);

                session.Run("wait 3").Run(Pan("Vertical", 1)).Run(RightClick(58, 34)).Run("wait 8");
                Character first = Spawned("m_firstBrother");
                Assert.True(Boomtown.Game.CharacterVisibility.AmIVisible(first));
                Assert.Contains("Mark him", Tip());
                // Marked while out of cover, the draw tip asks for cover first.
                session.Run(LeftClick(61, 37)).Run("wait 1");
                Assert.True(Boomtown.Game.PlayerInput.IsMarked(first));
                Assert.Contains("Take cover and draw", Tip());

                session.Run("key C", "wait 6");
                Assert.True(first.IsDead);
                Assert.Contains("<b>R</b>", Tip());
                session.Run("key R", "frames 5");
                Assert.True(Founder().IsReloading);
                session.Run("wait 3", "key V", "wait 4");
                Assert.False(Founder().IsWeaponDrawn);
                Assert.Contains("SPACEBAR", Tip());
                session.Run("key Space", "wait 1.5");
                Assert.True(Boomtown.Game.Time.IsPaused());
                Assert.Contains("freezing the time", Tip());
                session.Run("wait 1", "key Space", "wait 2");

                session.Run(Pan("Horizontal", -1)).Run(RightClick(45, 24)).Run("wait 6")
                    .Run("axis Vertical -1", "frames 10").Run(Pan("Horizontal", -1)).Run(RightClick(30, 17)).Run("wait 8");
                Assert.Contains("Posse", Tip());
                session.Run("wait 3").Run(RightClick(24, 13)).Run("wait 6").Run(LeftClick(19, 10)).Run("key C", "wait 6");
                Assert.True(Spawned("m_secondBrother").IsDead);
                Assert.Contains("<b>EMBARK</b>", Tip());
                Assert.False(Boomtown.Game.IsGameEnded);
                // The EMBARK area is at the station, where the founder rode in.
                session.Run(RightClick(48, 6)).Run("wait 10");
                Assert.True(Boomtown.Game.IsGameEnded);
                Assert.Contains("Mission Complete", session.Log);

                session.Run("wait 15", "key Return", "frames 5");
                Assert.Equal("Frontend", SceneManager.GetActiveScene().name);
                Assert.True(Object.FindObjectOfType<WorldScreen>().gameObject.activeInHierarchy);
                Assert.True(SaveSystem.LoadGame("Red River").m_missions.Single(m => m.m_name == "Flashback").m_completed);
                Assert.Empty(session.Errors);
            }
        }

        [Fact]
        public void SpaceSpeedsTheRideNoEndsTheSequenceAndARetryArrivesAtOnce()
        {
            using (var session = new Session()) {
                session.NewCampaign().Run("keydown Space", "frames 2");
                Assert.Equal(8f, UnityEngine.Time.timeScale);
                // At 8x the ride is over in two seconds; the stop puts the scale back.
                session.Run("wait 2", "keyup Space", "frames 90");
                Assert.Equal(Train.Status.Stopped, Boomtown.Game.TrainManager.GetTrain().GetStatus());
                Assert.Equal(0f, UnityEngine.Time.timeScale);

                session.Run("dialog No", "wait 3");
                Assert.Equal(1f, UnityEngine.Time.timeScale);
                Assert.False(Boomtown.Game.PlayerInput.m_paused);
                Assert.Equal("", Tip());
                Assert.True(Tutorial.SkipIntro);

                // Retried after a defeat, the train is already in and the founder steps off.
                Founder().ApplyDamage(1000, Vector3.zero, null, DamageType.Revolver);
                session.Run("wait 3", "click Restart", "frames 5");
                Assert.Equal(Train.Status.Stopped, Boomtown.Game.TrainManager.GetTrain().GetStatus());
                session.Run("wait 2");
                Assert.True(Founder().Visible);
                Assert.Equal("Flashback", UIWidgets.Dialog.Current.Title);
                Assert.Empty(session.Errors);
            }
        }
    }
}
