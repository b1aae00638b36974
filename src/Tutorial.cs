/*
 * Runs the tutorial level. It sets module flags for a manual start, puts the player's character
 * hidden on a red two-car passenger train, and either plays the arrival (which holding spacebar
 * speeds up) or teleports the train straight in. When the train stops, or at once when the intro
 * is skipped, the character slides off over one second, the HUD appears, the game begins, and a
 * coroutine walks through numbered steps. Each step shows a tip and waits for a game condition.
 * Spawn events fill the brother and posse fields that later steps read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
	public class Tutorial : Module
	{
		/// <summary>
		/// m_controller and m_character are set in OnGameReady and used by the train and disembark
		/// code; the sequence looks the player up again.
		/// </summary>
		private PlayerController m_controller;
		private Character m_character;
		private Train m_train;

		[SerializeField]
		private AudioClip m_tutorialMusic = null;

		/// <summary>
		/// Static, so it keeps its value after this component is destroyed. It becomes true when
		/// the player disembarks, so the train ride plays only on the first tutorial run.
		/// </summary>
		public static bool SkipIntro = false;

		[SerializeField]
		private CharacterSpawn m_firstBrotherSpawn = null;
		/// <summary>
		/// Stays null until its spawn fires. Steps 5, 6 and 8 read it, so the spawn must have
		/// happened before the sequence gets there.
		/// </summary>
		private Character m_firstBrother = null;

		[SerializeField]
		private CharacterSpawn m_secondBrotherSpawn = null;
		/// <summary>
		/// Set by its spawn event. The sequence marks it as an objective after the reload step and
		/// waits for its death in step 14.
		/// </summary>
		private Character m_secondBrother = null;

		[SerializeField]
		private CharacterSpawn m_posseSpawn = null;
		/// <summary>
		/// Set by its spawn event. Step 13 waits until it is visible and then until it is out of
		/// view or dead.
		/// </summary>
		private Character m_posse = null;

		// Used internally to determine whether the user is allowed to
		// hold spacebar to skip the sequence.
		private bool m_skippable = false;

		private const string SKIP_TEXT = "Hold SPACEBAR to skip intro";

		protected override void Awake()
		{
			base.Awake();
			// These request manual start time, manual camera and manual HUD fade-in, line of sight
			// off at start, audible gunshots and a 2 second fade-in delay.
			m_manualStartTime = true;
			m_manualCamera = true;
			m_manualHUDFadeIn = true;
			m_losStartOff = true;
			m_inaudibleGunshots = false;
			m_fadeInDelay = 2f;

			m_firstBrotherSpawn.OnSpawn += delegate(Character character)
			{
				m_firstBrother = character;
			};
			m_secondBrotherSpawn.OnSpawn += delegate(Character character)
			{
				m_secondBrother = character;
			};
			m_posseSpawn.OnSpawn += delegate(Character character)
			{
				m_posse = character;
			};
		}

		private void Start()
		{
			Game.Music.SetMusic(m_tutorialMusic);
			Game.PlayerInput.LOSMask.enabled = true;
			// Player input starts paused. It is unpaused when the player disembarks and again when
			// the tutorial prompt is answered.
			Game.PlayerInput.Pause();
		}

		private void OnGameReady()
		{
			// SendPlayerOnTrain needs m_character, so the first controlled player's character must
			// be fetched before the call.
			m_controller = Game.PlayerInput.GetControlled()[0];
			m_character = m_controller.GetCharacter();

			SendPlayerOnTrain();
		}

		private void Update()
		{
			// True only while the train approaches. HandleTrainStatusChange clears it and resets
			// the scale to 1, so spacebar has no effect after that.
			if (m_skippable)
			{
				// Holding spacebar speeds up the intro.
				float targetScale = Input.GetKey(KeyCode.Space) ? 8f : 1f;
				Game.Time.SetScale(targetScale);
			}
		}

		private void LateUpdate()
		{
			// Refocuses on the gang each frame after the Update calls while the intro runs.
			// Disembarking clears this flag and hands the camera back.
			if (m_manualCamera)
			{
				Game.PlayerInput.FocusCameraOnGang();
			}
		}

		private void SendPlayerOnTrain()
		{
			m_train = Game.TrainManager.GetTrain();
			m_train.SetColor(TrainColor.Red);
			// Two passenger cars are added, but only the first one is used to place the character.
			TrainCar passengerCar0 = m_train.AddCar(TrainCar.Type.Passenger);
			m_train.AddCar(TrainCar.Type.Passenger);
			m_train.EnableBlocker(false);

			// The character sits at ground height, offset 1 on x and 0.5 on z from the first car.
			// Example: a car at (10, 2, 5) puts it at (11, 0, 5.5). Parenting it to the train
			// makes it ride along, hidden.
			Vector3 pos = passengerCar0.transform.position;
			pos.y = 0f;
			pos += new Vector3( 1f, 0f, 0.5f );
			m_character.transform.position = pos;
			m_character.transform.SetParent(m_train.transform);
			m_character.Visible = false;

			// Subscribed before the train is teleported or scheduled, so a Stopped status from
			// either path reaches the handler.
			m_train.OnStatusChanged += HandleTrainStatusChange;

			if (SkipIntro)
			{
				// In the skip path, time is unpaused and the character disembarks at once instead
				// of waiting for the Stopped status.
				Game.TrainManager.TeleportTrain();
				Game.Time.Unpause();

				DisembarkPlayer();
			}
			else
			{
				// A zero delay sends the train right away. m_skippable enables the spacebar
				// speed-up in Update.
				Game.TrainManager.ScheduleNextTrain(0f);
				// Wait for the train to get to the end of the screen
				m_skippable = true;

				// The skip hint appears 3 seconds into the ride and is hidden at 8 seconds.
				Game.Time.SetTimer(3f, delegate()
				{
					Game.UI.Tip.Show(SKIP_TEXT);
				});
				Game.Time.SetTimer(8f, delegate()
				{
					Game.UI.Tip.Hide();
				});
			}
		}

		private void HandleTrainStatusChange( Train.Status status )
		{
			// Only Stopped matters. The speed-up is turned off and the scale reset to 1 before
			// disembarking, so the slide and sequence run at normal speed.
			if (status == Train.Status.Stopped)
			{
				m_skippable = false;
				Game.Time.SetScale(1f);
				
				DisembarkPlayer();
			}
		}

		/// <summary>
		/// Length of the disembark slide in seconds, and also the divisor for its progress.
		/// </summary>
		private const float m_disembarkTime = 1f;
		/// <summary>
		/// Unparents the character, then over m_disembarkTime moves it from where it stands to the
		/// first passenger slot at ground height. The progress callback lerps by elapsed /
		/// m_disembarkTime, so 0.5 s puts it halfway. The completion callback turns and reveals the
		/// character, shows the HUD, re-enables the blocker, begins the game, returns the camera,
		/// sets SkipIntro, unpauses input and starts Sequence.
		/// </summary>
		private void DisembarkPlayer()
		{
			m_character.transform.SetParent(null);
			// The start position is captured after unparenting and before the timer, so the lerp
			// has a fixed world-space start.
			Vector3 originalPos = m_character.transform.position;
			Vector3 disembarkPos = m_train.GetPassengerSlots()[0].position;
			disembarkPos.y = 0f;
			Game.Time.SetTimer( m_disembarkTime, delegate()
			{
				m_character.ForceRotation(m_train.GetPassengerSlots()[0].rotation);
				m_character.Visible = true;
				// SkipIntro still holds this run's value here because it is set true only further
				// down, so the first run fades the HUD in gradually.
				if (SkipIntro)
				{
					Game.UI.HUD.InstantIn();
				}
				else
				{
					Game.UI.HUD.FadeIn();
				}
				m_train.EnableBlocker(true);
				Game.Instance.BeginGame();
				m_manualCamera = false;
				SkipIntro = true; //only show the intro at the start of the tutorial
				Game.PlayerInput.Unpause();
				StartCoroutine(Sequence());
			}, delegate(float elapsed)
			{
				float m = (elapsed / m_disembarkTime);
				m_character.transform.position = Smooth.Lerp(originalPos, disembarkPos, m);
			});
		}

		/// <summary>
		/// Coroutine started once after disembarking. Each step shows a tip, waits for a condition
		/// on input, the character or the spawned enemies, then hides the tip. ShowTip and HideTip
		/// are yielded as nested coroutines, so each one adds its realtime delay before the tip
		/// changes. Declining the prompt ends the coroutine right after step 0.
		/// </summary>
		private IEnumerator Sequence()
		{
			// ================================================================
			// Step 0: Ask if user wants to go through tutorial.
			// ================================================================
			bool skipTutorial = false;
			bool answeredPrompt = false;
			// Game time stays paused while the prompt is open. Both answers set the flags and
			// unpause time and input before the wait below ends.
			Game.Time.Pause();
			Game.Instance.ShowYesNoPrompt("Flashback",
				"You recall your first foray into the world of crime. " + Game.Save.m_gang +
				" had just been established and you have yet to recruit any new members. The law posted a bounty" +
				" on the Rattle River brothers, and you rode in on the next train.\n\n" +
				"Would you like to brush up on the controls?",
				delegate()
				{
					// Yes
					skipTutorial = false;
					answeredPrompt = true;
					Game.Time.Unpause();
					Game.PlayerInput.Unpause();
					return true;
				},
				delegate()
				{
					// No
					skipTutorial = true;
					answeredPrompt = true;
					Game.Time.Unpause();
					Game.PlayerInput.Unpause();
					return true;
				}
			);
			// Blocks until either button sets answeredPrompt, then exits early if the player
			// declined.
			yield return new WaitUntil(() => answeredPrompt);

			if (skipTutorial)
			{
				yield break;
			}

			// ================================================================
			// Step 1: Select a player.
			// ================================================================
			PlayerController controller = Game.PlayerInput.GetControlled()[0];
			// The first controlled player is looked up again, and its short name is inserted into
			// the tips.
			Character player = controller.GetCharacter();
			string name = player.m_name.GetShortName();

			yield return ShowTip("Select " + name + " by clicking on the character, avatar, or by pressing the <b>1</b> key.");

			// Any selected controller satisfies this, not only this player's.
			yield return new WaitUntil(() => Game.PlayerInput.SelectedController != null);

			yield return HideTip();

			// ================================================================
			// Step 2: Move.
			// ================================================================
			yield return ShowTip("Move " + name + " to the cursor's location by <b>right-clicking</b>.");

			// These waits poll the character's state every frame. If the state already holds when
			// the wait starts, the step passes at once.
			yield return new WaitUntil(() => player.IsMoving);

			yield return HideTip();

			// ================================================================
			// Step 3: Take Cover.
			// ================================================================
			yield return ShowTip("You take cover by the window by right-clicking on the <b>COVER</b> icon.\nBeing in cover will reduce damage of bullets that hit the cover first.");

			yield return new WaitUntil(() => controller.IsInCover());

			yield return HideTip();

			// ================================================================
			// Step 4: Dive through the window.
			// ================================================================
			yield return ShowTip("Once in a window cover, you can dive through the window\nto take cover on the other side by right-clicking the <b>DIVE</b> icon.");

			yield return new WaitUntil(() => player.IsDiving);

			yield return HideTip();

			// ================================================================
			// Step 5: Find the enemy.
			// ================================================================
			yield return ShowTip("Nice move. Walls and closed doors will block your vision.\nProceed to the adjacent room in the house.");

			// Needs m_firstBrother to have spawned. Waits until character visibility reports him.
			yield return new WaitUntil(() => Game.CharacterVisibility.AmIVisible(m_firstBrother));

			yield return HideTip();

			// ================================================================
			// Step 6: Mark the enemy.
			// ================================================================
			yield return ShowTip("It's one of the Rattle River brothers! Mark him by left-clicking on him.");

			yield return new WaitUntil(() => Game.PlayerInput.IsMarked(m_firstBrother));

			yield return HideTip();

			// Take cover variation pepper message.
			string tipVariation = (!controller.IsInCover()) ? "Take cover and draw " : "Draw ";

			// ================================================================
			// Step 7: Draw your Firearm.
			// ================================================================
			yield return ShowTip("A gang member will shoot any marked target in his vision if his weapon is drawn.\n" + tipVariation + name + "'s revolver by pressing the <b>C</b> key or the <b>DRAW</b> icon.");

			// The tip text depends on whether the player was in cover when the brother was marked.
			yield return new WaitUntil(() => player.IsWeaponDrawn);

			yield return HideTip();

			// ================================================================
			// Step 8: Kill the enemy.
			// ================================================================
			yield return new WaitUntil(() => m_firstBrother.IsDead);

			// ================================================================
			// Step 9: Reload.
			// ================================================================
			yield return ShowTip("Ace shooting. You can reload your revolver by pressing the <b>R</b> key or the <b>RELOAD</b> icon.");

			// Waits for a reload to start, not for it to finish.
			yield return new WaitUntil(() => player.IsReloading);

			yield return HideTip();

			// The second brother becomes an objective only after the first has died and the reload
			// has started, matching the tip that follows.
			m_secondBrother.SetObjective(true);

			// ================================================================
			// Step 10: Holster.
			// ================================================================
			yield return ShowTip("You remember that the other brother was already arrested, but you need to kill him regardless for the bounty.\n\nHolster your weapon before you head out by pressing the <b>V</b> key or the <b>HOLSTER</b> icon.");

			// Passes as soon as the weapon is holstered.
			yield return new WaitUntil(() => !player.IsWeaponDrawn);

			yield return HideTip();

			// Give the player a little breather before springing tactics mode on them.
			yield return new WaitForSeconds(2f);

			// ================================================================
			// Step 11: Tactics mode.
			// ================================================================
			yield return ShowTip("The final and most important control you have at your disposal is\nthe tactics mode. Enter the tactics mode by pressing <b>SPACEBAR</b>.");

			// Entering tactics mode ends this step. The next step's WaitWhile then holds until the
			// player leaves it.
			yield return new WaitUntil(() => Game.PlayerInput.IsInTacticsMode());

			yield return HideTip();

			// ================================================================
			// Step 12: Exit tactics mode.
			// ================================================================
			yield return ShowTip("This mode gives you better awareness while also freezing the time. You\ncan still issue commands and mark enemies even with the time frozen,\nmaking it a easier to handle surprises and firefight.");

			// Waits until the player leaves tactics mode.
			yield return new WaitWhile(() => Game.PlayerInput.IsInTacticsMode());

			yield return HideTip();

			// ================================================================
			// Step 13: Spot the Posse.
			// ================================================================
			yield return new WaitUntil(() => Game.CharacterVisibility.AmIVisible(m_posse));

			yield return ShowTip("You saw a Posse, a hired gun of the law. Any lawman can post a bounty\non you when threatened.");

			// The posse tip stays up until the posse is out of view or dead.
			yield return new WaitUntil(() => !Game.CharacterVisibility.AmIVisible(m_posse) || m_posse.IsDead);

			yield return HideTip();

			// ================================================================
			// Step 14: Kill the other brother.
			// ================================================================
			yield return new WaitUntil(() => m_secondBrother.IsDead);

			// ================================================================
			// Step 15: Exit the zone.
			// ================================================================
			yield return ShowTip("Excellent. Move to the designated <b>EMBARK</b> area to leave town.");

			// WaitForSeconds uses scaled time, so the exit tip stays for 5 game seconds. The
			// sequence then ends without waiting for the player to leave the zone.
			yield return new WaitForSeconds(5f);

			yield return HideTip();
		}

		private IEnumerator ShowTip(string text)
		{
			// Uses unscaled time, so the 0.25 s delay before a tip appears does not depend on the
			// time scale.
			yield return new WaitForSecondsRealtime(0.25f);

			Game.UI.Tip.Show(text);
		}

		private IEnumerator HideTip()
		{
			// Waits 0.75 s of unscaled time before hiding, so a tip stays briefly after its
			// condition is met.
			yield return new WaitForSecondsRealtime(0.75f);

			Game.UI.Tip.Hide();
		}
	}
}
