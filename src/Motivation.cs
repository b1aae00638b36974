/*
 * Abstract base for one AIController's motivations. Subclasses update their state, report whether
 * they are triggered and offer a best plan. A shared helper picks the first plan, in the order
 * given, whose preconditions hold and which has not failed within the last three seconds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    public abstract class Motivation
    {
        public enum Type
        {
            None,
            // Related to what is needed to stay alive
            Survival,
            // Corruption becomes so dominant as to bypass rules
            Justice,
            // Allegiances outweigh rules
            Infamy,
            Defensive
        }
        private Type m_type;

        protected AIController m_controller;
        protected bool m_triggered;

        protected const float m_failedTimeoutSeconds = 3.0F;

        public Motivation(Type type, AIController controller)
        {
            m_type = type;
            m_controller = controller;
        }

        public abstract void Update();

        public bool IsTriggered()
        {
            return m_triggered;
        }

        public abstract PlanData FindBestPlan();

        protected PlanData FirstNonRecentlyFailedPlan(List<PlanData> ordered)
        {
            float now = Game.Time.GetGameTime();
            Character character = m_controller.GetCharacter();
            foreach (PlanData p in ordered)
            {
                if (!p.CheckPreconditions(character))
                {
                    continue;
                }
                float lastFail = m_controller.CheckLastFailedTime(p.m_name);
                // A last-fail time of 1 or below counts as never failed. For example, a failure at
                // 20.0 skips the plan at 22.5 but allows it again at 23.5.
                if (lastFail > 1.0F && now - lastFail <= m_failedTimeoutSeconds)
                {
                    continue;
                }
                return p;
            }
            return null;
        }
    }
}
