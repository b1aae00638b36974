/*
 * Takes the owner's coal to the first coal car with capacity. Think picks the car, starts the move
 * and makes the owner hold coal. On arrival Execute loads coal into the car, up to the car's
 * available capacity, and completes only when the owner has no coal left.
 */
using UnityEngine;

namespace Boomtown {
    public sealed class Move_LoadCoal : Move {

        public static string Name = "load coal";

        private CoalCar m_destinationCar;

        public Move_LoadCoal(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_LoadCoal(owner);
        }

        /// <summary>
        /// No guard, so each call re-picks the first car with capacity and issues a fresh MoveTo.
        /// </summary>
        public override void Think() {
            
            // Check for valid CoalCars
            CoalCar carWithCapacity = Game.TrainManager.GetFirstCoalCarWithCapacity();
            // With no car, no destination is set, so HasArrived stays false and Execute does not
            // load.
            if (carWithCapacity != null) {
                Game.Log(Game.DebugCategory.AI, m_owner, "Delivering to coal car");
                m_destinationCar = carWithCapacity;
                m_owner.Controller.MoveTo(m_destinationCar.GetLoadTransform().position);

                // Hold item in Job "Think" so we're ready to deliver at target time
                m_owner.HoldItem(Item.Type.Coal);
            
                return;
            }
        }

        public override bool Execute() {

            if (!m_completed) {

                // Deliver coal when we arrive
                if (HasArrived()) {
                    // The car's available capacity is passed as the amount to transfer.
                    m_destinationCar.LoadCoalItem(m_owner.TransferItem(Item.Type.Coal, m_destinationCar.GetAvailableCapacity()));
                    Game.Log(Game.DebugCategory.AI, m_owner, "Loading coal car");
                    // If coal is still held, the move stays open and a later Think can pick
                    // another car with capacity.
                    m_completed = !m_owner.HasItem(Item.Type.Coal); // Mark complete
                }
            }

            return base.Execute();
        }

        public bool HasArrived() {
            return (m_destinationCar != null) && m_owner.IsAtPosition(m_destinationCar.GetLoadTransform().position);
        }
    }
}
