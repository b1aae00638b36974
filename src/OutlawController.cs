/*
 * Makes outlaws act as a gang. Each starts with its weapon drawn and Infamy as its motive. When
 * one with no target notices a threat, it targets the worst one and, after ALERT_TIME_DELAY,
 * alerts living outlaws within five units. Shots at ten or more units are ignored.
 */
using System;
using UnityEngine;

namespace Boomtown
{
    public class OutlawController : AIController
    {
        public static PlanData Vigilant = new PlanData("Vigilant", Motivation.Type.None, 0, new string[]
        {
            "draw weapon",
            "idle 10 seconds"
        });

        /// <summary>
        /// Compared against squared distance to skip a square root, so 25 means a five-unit radius.
        /// </summary>
        private const float ALERT_SQR_DISTANCE = 25f;

        private const float ALERT_TIME_DELAY = 0.5f;

        public OutlawController() : base() { }

        protected override void Start()
        {
            base.Start();
            Threat.SetSharedMemory(false);
            Threat.SetAwarenessDistance(Character.StandardViewDistance);
            AddMotivation(Motivation.Type.Infamy);
            m_character.DrawWeapon();
        }

        public override bool IsHostileToPlayer()
        {
            return true;
        }

        protected override PlanData FindRegimenPlan()
        {
            PlanData plan = base.FindRegimenPlan();
            if (plan == null)
            {
                plan = OutlawController.Vigilant;
            }
            return plan;
        }

        protected override void UpdateCombatLogic()
        {
            Character target = GetTarget();
            if (target == null)
            {
                ThreatLevel level = Threat.GetWorstThreatLevel();
                if (level != ThreatLevel.None)
                {
                    Character worst = Threat.GetWorstThreat();
                    SetTarget(worst);
                    // worst and level are captured now, so the alert passes on the threat seen at
                    // this moment even if the target changes during the delay.
                    Game.Time.SetTimer(ALERT_TIME_DELAY, () => AlertNearbyOutlaws(worst, level));
                }
            }
            base.UpdateCombatLogic();
        }

        private void AlertNearbyOutlaws(Character threat, ThreatLevel level)
        {
            // The timer still fires if this outlaw died during the delay, but a dead outlaw sends
            // no alert.
            if (IsDead)
            {
                return;
            }
            var outlaws = Database<Character>.Find(character => character.AIController is OutlawController);
            foreach (var outlaw in outlaws)
            {
                // This outlaw passes the radius test itself at zero distance, so it receives its
                // own alert too.
                if (outlaw.Get(out Character c) && !c.IsApparentlyDead && WithinAlertRadius(c))
                {
                    (c.Controller as OutlawController).OnLocalAlerted(threat, level);
                }
            }
        }

        private bool WithinAlertRadius(Character outlaw)
        {
            return (outlaw.GetPosition() - m_character.GetPosition()).sqrMagnitude < ALERT_SQR_DISTANCE;
        }

        private const float m_overrideHearShotSqrDistance = 100f;

        public override void HearShot(Character shooter, Vector3 position)
        {
            // Example: a shot 8 units away gives 64, under 100, and reaches the base handler; a
            // shot 12 units away gives 144 and is ignored.
            if ((position - GetPosition()).sqrMagnitude < m_overrideHearShotSqrDistance)
            {
                base.HearShot(shooter, position);
            }
        }
    }
}
