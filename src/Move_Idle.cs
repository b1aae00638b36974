/*
 * Keeps the owner idle for a number of game seconds, either standing or sitting on a nearby free
 * seat. Think sets the end time on its first call and, once only, either stops the owner or walks
 * it to a seat it can see. Execute completes after the end time, facing the seat direction if
 * sitting and scanning first.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_Idle : Move {

        public static string Name = "idle";
        public static string Stand = "stand";

        private Seat m_seat;
        /// <summary>
        /// Zero means the end time is not set yet, so Execute cannot complete before Think has run.
        /// </summary>
        private float m_endTime;

        private float m_seconds = 10f;
        private bool m_stand;
        private bool m_started;

        public Move_Idle(Character owner, float seconds, bool stand) : base(owner) {
            m_seconds = seconds;
            // An AI that never sits always stands, whatever the caller passes.
            m_stand = stand || owner.AIController.DoesntSit;
        }

        public static Move Create(Character owner, float seconds = 10f, bool stand = false) {
            return new Move_Idle(owner, seconds, stand);
        }

        public override void Think() {

            if (m_endTime == 0f) {
                // At game time 100 with 10 seconds, the end is 110; Execute completes on the first
                // call after time passes 110.
                m_endTime = Game.Time.GetGameTime() + m_seconds;
            }

            if (!m_started) {
                if (m_stand) {
                    m_owner.StopMoving();
                } else if (!m_owner.IsSitting) {
                    Seat seat = FindSeat();
                    // Seats the AI cannot see are ignored.
                    if (seat != null && m_owner.AIController.HasSightTo(seat.GetUsePosition())) {
                        m_owner.Controller.MoveTo(seat.GetUsePosition(), delegate () {
                            bool didSeat = seat.Use(m_owner);
                            // The owner only sits if the seat accepts it on arrival; a refused
                            // seat leaves it standing there.
                            if (didSeat) {
                                m_seat = seat;
                                m_owner.SitDown(seat);
                                Game.Log(Game.DebugCategory.AI, m_owner, "Sat on an empty seat");
                            }
                        });
                        Game.Log(Game.DebugCategory.AI, m_owner, "Moving to an empty seat");
                    } else {
                        Game.Log(Game.DebugCategory.AI, m_owner, "Cannot find an empty seat");
                    }
                } 
                m_started = true;
            }
        }

        public override bool Execute() {
            if (m_endTime > 0 && m_endTime < Game.Time.GetGameTime()) {
                if (m_owner.IsSitting) {
                    m_owner.ForceVisionRotation(m_owner.Seat.GetFaceDirection());
                }

                m_owner.AIController.Scan(5f);
                m_completed = true;
            }
            return base.Execute();
        }

        private Seat FindSeat() {
            // Later we can add lookups for specific seat, but for now we just find the closest empty seat
            return SeatDatabase.FindClosestEmptySeat(m_owner.GetPosition(), 8f);
        }
    }
}
