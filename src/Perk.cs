/*
 * Base for character perks, both passive and active. Passive perks apply their effect in their
 * constructor. Active ones go through Activate, which either queues the effect at once or, for
 * targeted perks, primes the perk in the global PerkManager and waits for the player to pick a
 * character or view. ActivateWhenLive runs the subclass effect once the game is unpaused, and
 * Refresh makes a used perk available again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    public abstract class Perk
    {
        /// <summary>
        /// Static, so it is not overridden: each subclass declares its own Name, which PerkFactory
        /// uses as its key, while GetName asks the owner instead.
        /// </summary>
        public static string Name = "invalid";

        private static string TipFooter = "right-click to cancel";

        public Character m_owner { get; private set; }

        protected PipePerk m_pipe;

        public bool UsesFOV { get; protected set; }

        /// <summary>
        /// Set by active perks; within this class only IsActive reads it.
        /// </summary>
        protected bool m_active;

        /// <summary>
        /// Recomputed by subclasses in Update, and Activate does nothing while it is false.
        /// </summary>
        protected bool m_usable = true;

        protected bool m_used;

        /// <summary>
        /// None runs the effect without priming, while Character or View primes first and waits for
        /// a target.
        /// </summary>
        protected TargetMode m_targetMode = Perk.TargetMode.None;

        protected bool m_targetSet;

        protected Character m_target;

        protected AudioClip m_activateSFX;

        protected AudioClip m_targetSetSFX;

        /// <summary>
        /// Non-null only while Prime waits for a target, which is the only time the owner's death
        /// cancels the perk.
        /// </summary>
        private Coroutine m_primeRoutine;

        public Perk(Character owner)
        {
            m_owner = owner;
            // Death during priming releases the global prime slot, which would otherwise block
            // every other perk's Activate.
            m_owner.OnDeath += () =>
            {
                if (m_primeRoutine != null)
                {
                    Cancel();
                }
            };
        }

        public void SetPipe(PipePerk pipe)
        {
            m_pipe = pipe;
        }

        public string GetName()
        {
            return m_owner.GetPerkName(this);
        }

        public virtual string Hint
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string TargetLabel
        {
            get
            {
                return string.Empty;
            }
        }

        public bool IsActive
        {
            get
            {
                return m_active;
            }
        }

        public bool IsUsable
        {
            get
            {
                return m_usable;
            }
        }

        public bool IsUsed
        {
            get
            {
                return m_used;
            }
        }

        protected enum TargetMode
        {
            None,
            Character,
            View
        }

        protected virtual bool CanUseWhilePlayingDead
        {
            get
            {
                return false;
            }
        }

        public bool TargetsCharacter
        {
            get
            {
                return m_targetMode == TargetMode.Character;
            }
        }

        public bool TargetsView
        {
            get
            {
                return m_targetMode == TargetMode.View;
            }
        }

        public virtual void Update() { }

        public void Activate()
        {
            if (Game.PerkManager.HasPrimedPerk || !m_usable || m_used)
            {
                return;
            }
            // && binds tighter than ||, so a dead owner is always refused, and an owner playing
            // dead is refused only when the perk does not allow it.
            if (m_owner.IsDead || m_owner.IsPlayingDead && !CanUseWhilePlayingDead)
            {
                return;
            }
            // These flags stay set until ActivateWhenLive or Cancel clears them, and Refresh does
            // nothing meanwhile.
            m_owner.IsUsingPerk = true;
            m_owner.CurrentPerk = this;
            Game.SFX.Play(m_activateSFX);
            if (m_targetMode == TargetMode.None)
            {
                m_owner.StartCoroutine(ActivateWhenLive());
                // Marked used at once, so repeated Activate calls are refused before the effect
                // has run.
                m_used = true;
            }
            else
            {
                Game.PerkManager.SetPrimedPerk(this);
                m_primeRoutine = m_owner.StartCoroutine(Prime());
            }
        }

        private IEnumerator Prime()
        {
            if (Hint != string.Empty)
            {
                Game.UI.Tip.Show(string.Format("<b>{0}</b>\n<size=-16>{1}</size>", Hint, TipFooter));
            }
            if (m_targetMode == TargetMode.View)
            {
                Game.PlayerInput.SelectViewForPerk(this);
            }
            else
            {
                Game.PlayerInput.SelectCharacterForPerk(this);
            }
            // Polls each frame until a SetTarget overload raises m_targetSet.
            yield return new WaitUntil(() => m_targetSet);
            // Priming is over, so the owner's death no longer cancels it.
            m_primeRoutine = null;
            Game.SFX.Play(m_targetSetSFX);
            Game.PlayerInput.ClearPrimedPerk();
            Game.PerkManager.SetPrimedPerk(null);
            m_used = true;
            m_owner.StartCoroutine(ActivateWhenLive());
            if (Hint != string.Empty)
            {
                Game.UI.Tip.Hide();
            }
        }

        private IEnumerator ActivateWhenLive()
        {
            // Game.Time.IsPaused is passed as a delegate and rechecked until it is false, so a
            // perk triggered while paused fires on resume.
            yield return new WaitWhile(Game.Time.IsPaused);
            Activate_Internal();
            m_owner.IsUsingPerk = false;
            m_owner.CurrentPerk = null;
        }

        protected virtual void Activate_Internal() { }

        public virtual void ShowEffect() { }

        public virtual void HideEffect() { }

        public virtual HashSet<Character> FindTargets()
        {
            return null;
        }

        public void SetTarget(Character target)
        {
            m_target = target;
            m_targetSet = true;
        }

        public void SetTarget()
        {
            // Marks the target as set without changing m_target.
            m_targetSet = true;
        }

        public void Cancel()
        {
            m_owner.StopCoroutine(m_primeRoutine);
            m_primeRoutine = null;
            Game.PlayerInput.ClearPrimedPerk();
            if (Hint != string.Empty)
            {
                Game.UI.Tip.Hide();
            }
            Game.PerkManager.SetPrimedPerk(null);
            // m_used goes back to false, so the same perk can be activated again without a
            // Refresh.
            m_used = false;
            HideEffect();
            m_owner.IsUsingPerk = false;
            m_owner.CurrentPerk = null;
        }

        public virtual void Refresh()
        {
            // Skipped while the owner is mid-activation of any perk, so flags are not reset under
            // it.
            if (m_owner.IsUsingPerk)
            {
                return;
            }
            m_targetSet = false;
            m_used = false;
        }
    }
}
