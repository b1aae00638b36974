/*
 * Sends the owner to a coal item in the depot zone and picks it up. Think keeps heading for the
 * remembered item while its ID still resolves to a ResourceItem. Otherwise it picks a random coal
 * item from the depot and stores its ID. Execute waits for arrival, then takes the item, so Think
 * must have chosen a target before Execute can finish.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Boomtown {
    public sealed class Move_FindCoal : Move {

        public static string Name = "find coal";

        /// <summary>
        /// Kept between calls so later Think calls reuse the same item instead of picking a new
        /// random one each time.
        /// </summary>
        private ID<Item> m_targetItemID;

        public Move_FindCoal(Character owner) : base(owner) { }

        public static Move Create(Character owner) {
            return new Move_FindCoal(owner);
        }

        public override void Think() {

            Zone depotZone = Game.ZoneManager.GetZone(ZoneType.Depot);

            // If a tile is still valid, move to it
            if (m_targetItemID.Get(out Item item)) {
                ResourceItem tile = item as ResourceItem;
                if (tile != null) {
                    Game.Log(Game.DebugCategory.AI, m_owner, "Enroute to found coal");
                    m_owner.Controller.MoveTo(tile.GetWorldPosition());
                    return;
                }
            }

            // Else, find a new one
            IEnumerable<ID<Item>> items = depotZone.FindItems(Item.Type.Coal);
            // An empty depot leaves the target unset, so HasArrived stays false and Execute cannot
            // complete.
            if (items.Count() > 0) {

                // Unity's integer Random.Range excludes the upper bound, so with 3 items the index
                // is 0, 1 or 2.
                ID<Item> random = items.ElementAt(Random.Range(0, items.Count()));
                if (random.Get(out Item newTile)) {
                    Game.Log(Game.DebugCategory.AI, m_owner, "Found coal tile");
                    m_targetItemID = random;
                    m_owner.Controller.MoveTo(newTile.GetWorldPosition());
                }
            }
        }

        public override bool Execute() {

            if (!m_completed) {
                if (HasArrived()) {
                    Game.Log(Game.DebugCategory.AI, m_owner, "Taking coal item");
                    m_owner.StopMoving();

                    // An owner already holding coal with a full inventory counts as done without
                    // taking more; otherwise completion is whatever the take call returns.
                    if (m_owner.HasItem(Item.Type.Coal) && m_owner.IsInventoryFull()) {
                        m_completed = true;
                    } else {
                        m_completed = m_owner.TakeItemMaxCount(m_targetItemID);
                    }
                }
            }

            return base.Execute();
        }

        public bool HasArrived() {
            // False when the ID no longer resolves, so a vanished item never counts as arrival.
            return m_targetItemID.Get(out Item item) && m_owner.IsAtPosition(item.GetWorldPosition());
        }
    }
}
