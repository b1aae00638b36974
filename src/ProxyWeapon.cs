/*
 * Presents two copies of one weapon as a single dual weapon. Init keeps the given weapon as the
 * right one and clones it as the left. Queries such as range, sounds, icon, draw and holster time
 * come from the right weapon, with penalties added to draw and holster. Ammo and magazine size are
 * sums of both weapons. Firing tries the left weapon first, then the right, and blocks the pair
 * for a short delay. Reloads start with the left weapon and stagger the right one.
 */
using System.Collections;
using UnityEngine;

namespace Boomtown
{
    public class ProxyWeapon : Weapon
    {
        private Weapon m_rightWeapon = null;
        private Weapon m_leftWeapon = null;

        public Weapon RightWeapon { get { return m_rightWeapon; } }
        public Weapon LeftWeapon { get { return m_leftWeapon; } }
        
        public override bool IsReloading { get { return m_leftWeapon.IsReloading || m_rightWeapon.IsReloading; } }

        private const float SHOOT_DELAY = 0.125f;
        private const float DRAW_TIME_PENALTY = 0.25f;
        private const float HOLSTER_TIME_PENALTY = 0.25f;
        private const float RELOAD_TIME_PENALTY = 0.25f;

        /// <summary>
        /// Id of the timer that starts the right weapon's staggered reload; CancelReload cancels
        /// it.
        /// </summary>
        private uint m_delayedReloadTimer;

        public override Sprite Icon { get { return m_rightWeapon.DualIcon; } }

        /// <summary>
        /// Left empty, so the base class's Awake does not run for the proxy.
        /// </summary>
        protected override void Awake() { }

        public void Init(Weapon weapon)
        {
            // Auto reload is turned off on the source weapon before the clone is made.
            weapon.m_autoReload = false;

            m_rightWeapon = weapon;
            m_leftWeapon = GameObject.Instantiate(weapon);
        }

        public override void SetOwner(Character owner)
        {
            base.SetOwner(owner);

            m_leftWeapon.SetOwner(owner);
            m_rightWeapon.SetOwner(owner);
        }

        public override bool Fire()
        {
            if (m_ready && !IsReloading)
            {
                // Short-circuits, so one call fires at most one gun; the right gun fires only when
                // the left one cannot.
                if (m_leftWeapon.Fire() || m_rightWeapon.Fire())
                {
                    StartCoroutine(ShootDelay());
                    return true;
                }
                // Neither weapon could fire. Attempt reload
                else if (m_leftWeapon.IsReady && m_rightWeapon.IsReady)
                {
                    // Reloads only when neither gun fired and both report ready.
                    ManualReload();
                }
            }
            // Weapon is not ready to fire or is reloading
            return false;
        }

        IEnumerator ShootDelay()
        {
            // m_ready blocks Fire for 0.125 seconds after each shot.
            m_ready = false;
            yield return new WaitForSeconds(SHOOT_DELAY);
            m_ready = true;
        }

        public override string GetName()
        {
            return "Dual" + m_rightWeapon.GetName();
        }

        public override int GetAmmo()
        {
            return m_leftWeapon.GetAmmo() + m_rightWeapon.GetAmmo();
        }

        public override int GetMagazineSize()
        {
            return m_leftWeapon.GetMagazineSize() + m_rightWeapon.GetMagazineSize();
        }

        public override float GetIdealSqrRange()
        {
            return m_rightWeapon.GetIdealSqrRange();
        }

        public override float GetMaxRange()
        {
            return m_rightWeapon.GetMaxRange();
        }

        public override float GetMaxSqrRange()
        {
            return m_rightWeapon.GetMaxSqrRange();
        }

        public override bool IsAmmoLow()
        {
            return m_rightWeapon.IsAmmoLow() || m_leftWeapon.IsAmmoLow();
        }

        public override void ManualReload()
        {
            m_reloadStartTime = Game.Time.GetGameTime();

            float reloadTime = 0.0f;

            // Taken before the left weapon reloads, so the left weapon's new state cannot change
            // the decision.
            bool shouldDelay = m_leftWeapon.CanReload() && m_rightWeapon.CanReload();

            if (m_leftWeapon.CanReload())
            {
                m_leftWeapon.ManualReload();
                reloadTime = m_leftWeapon.GetReloadTotalTime();
            }

            if (shouldDelay)
            {
                m_delayedReloadTimer = Game.Time.SetTimer(RELOAD_TIME_PENALTY, m_rightWeapon.ManualReload);

                // The total time is the longer of the two reloads: left 1.5 and right 1.5 + 0.25
                // give 1.75.
                if (m_rightWeapon.GetReloadTotalTime() + RELOAD_TIME_PENALTY > reloadTime)
                {
                    reloadTime = m_rightWeapon.GetReloadTotalTime() + RELOAD_TIME_PENALTY;
                }
            }
            else if (m_rightWeapon.CanReload())
            {
                m_rightWeapon.ManualReload();

                if (m_rightWeapon.GetReloadTotalTime() > reloadTime)
                {
                    reloadTime = m_rightWeapon.GetReloadTotalTime();
                }
            }

            m_reloadTotalTime = reloadTime;
        }

        public override bool CanReload()
        {
            return m_leftWeapon.CanReload() || m_rightWeapon.CanReload();
        }

        public override void CancelReload()
        {
            m_leftWeapon.CancelReload();
            m_rightWeapon.CancelReload();
            Game.Time.CancelTimer(m_delayedReloadTimer);
        }

        public override float GetDrawTime()
        {
            return m_rightWeapon.GetDrawTime() + DRAW_TIME_PENALTY;
        }

        public override float GetHolsterTime()
        {
            return m_rightWeapon.GetHolsterTime() + HOLSTER_TIME_PENALTY;
        }

        public override void OnDrawn()
        {
            m_leftWeapon.OnDrawn();
            m_rightWeapon.OnDrawn();
        }

        public override void OnHolstered()
        {
            m_leftWeapon.OnHolstered();
            m_rightWeapon.OnHolstered();
        }

        public override void PlayDrawSounds(float drawTime)
        {
            m_rightWeapon.PlayDrawSounds(drawTime);
        }

        public override void PlayHolsterSounds(float holsterTime)
        {
            m_rightWeapon.PlayHolsterSounds(holsterTime);
        }

        public override void CancelDrawSounds()
        {
            m_rightWeapon.CancelDrawSounds();
        }
    }
}
