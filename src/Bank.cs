/*
 * Bank area for robberies. If an ObjectiveRob was set through SetObjective before capture,
 * capturing it starts a robbery. From then on, once per interval, each friendly character inside
 * receives m_reward money (50 unless SetReward changed it) and a money sound plays, until the
 * objective reports complete.
 */
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Players gain the ability to steal from the bank
    /// </summary>
    public class Bank : Area
    {
        private ObjectiveRob m_objective;

        private int m_reward = 50;

        private float m_timer;

        private float m_interval = 1f;

        private bool m_robberyInProgress;

        [SerializeField]
        private AudioClip m_moneySound;

        public void SetObjective(ObjectiveRob objective)
        {
            m_objective = objective;
        }

        public override string GetNameString()
        {
            return "Bank";
        }

        public override string GetInstructionString()
        {
            return "Secure the <b>Bank</b> to steal money";
        }

        public override string GetBonusString()
        {
            return "keep outlaws inside to bag money";
        }

        public override string GetShortBonusString()
        {
            return "Stealing Money";
        }

        protected override void GiveBonus()
        {
            base.GiveBonus();

            // Without an objective the robbery never starts. Setting one after capture is too
            // late, because GiveBonus runs only once.
            if (m_objective == null)
            {
                return;
            }

            m_robberyInProgress = true;
        }

        protected override void Update()
        {
            base.Update();

            if (m_robberyInProgress)
            {
                // The timer keeps counting while nobody is inside, and payouts then skip that
                // tick. Resetting to 0 drops any overshoot, so with 0.4 s frames a payout lands
                // every 1.2 s.
                m_timer += Time.deltaTime;
                if (m_timer >= m_interval)
                {
                    m_timer = 0;
                    GiveMoney();
                }
            }
        }

        private void GiveMoney()
        {
            if (m_objective != null && !m_objective.IsComplete() && m_friendly.Count > 0)
            {
                m_friendly.ForEach(player =>
                {
                    player.GiveMoney(m_reward);
                });

                m_sfxAudio.clip = m_moneySound;

                m_sfxAudio.Play();
            }
        }

        public void SetReward(int reward)
        {
            m_reward = reward;
        }
    }
}
