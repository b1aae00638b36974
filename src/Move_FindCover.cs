/*
 * Moves the owner into a cover node chosen from those in range. Think does its work once: it may
 * skip moving when already in cover, otherwise it picks a node and starts the move. Execute then
 * completes as soon as the AI reports being in cover.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown {
    public sealed class Move_FindCover : Move {

        public static string Name = "find cover";

        private bool m_started;

        public Move_FindCover(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_FindCover(owner);
        }

        /// <summary>
        /// Uses Controller's cover query, while Think queries AIController.
        /// </summary>
        public static bool Precondition(Character owner) {
            return owner.Controller.GetCoverInRange().Count > 0;
        }

        public override void Think() {
            if (m_started) {
                return;
            }
            m_started = true;
            // Already in cover: a coin flip (Random.value above 0.5) ends the move without moving.
            if (m_owner.AIController.IsInCover() && Random.value > 0.5f) {
                m_completed = true;
                return;
            }

            List<CoverNode> cover = m_owner.AIController.GetCoverInRange();
            if (cover.Count > 0) {
                // The random pick is the default and stands only when no dangerous threat is
                // known.
                CoverNode best = cover[Random.Range(0, cover.Count)];

                List<Character> threats = m_owner.AIController.Threat.GetThreats(minThreatLevel: ThreatLevel.Dangerous);
                if (threats.Count > 0) {
                    // Starting at zero means only positive scores replace the pick; scores of 1
                    // and 3 choose the 3, while scores of 0 and -2 leave score at 0 and fail.
                    float score = 0;
                    foreach (CoverNode c in cover) {
                        float s = m_owner.AIController.GetCoverScore(c, threats);
                        if (s > score) {
                            best = c;
                            score = s;
                        }
                    }

                    if (score <= 0) {
                        m_failed = true;
                        return;
                    }
                }
                m_owner.StopMoving();
                if (m_owner.Controller.MoveToCover(best)) {
                    m_owner.AIController.GoingToCover = true;
                } else {
                    m_failed = true;
                }

            } else {
                m_failed = true;
            }
        }

        public override bool Execute() {
            if (m_owner.AIController.IsInCover()) {
                m_owner.AIController.GoingToCover = false;
                m_completed = true;
            }
            return base.Execute();
        }
    }
}
