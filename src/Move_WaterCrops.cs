/*
 * A move that walks a farmer to the next unwatered tile of its farm and waters it. Think picks the
 * tile and issues the walk, and Execute starts a watering timer of 3f once the owner is in
 * interact range. Each watering spends one water item, and the move completes when the owner has
 * none left.
 */
using System;

namespace Boomtown
{
    public sealed class Move_WaterCrops : Move
    {
        public static string Name = "water crops";

        /// <summary>
        /// Kept across Think calls, and while it is unwatered Think keeps walking to it without
        /// advancing the cursor.
        /// </summary>
        private FarmTile m_targetCrop;

        private bool m_isWatering;

        public Move_WaterCrops(Character owner) : base(owner) { }

        public static Move Create(Character owner)
        {
            return new Move_WaterCrops(owner);
        }

        public override void Think()
        {
            Farming farm = m_owner.GetComponent<Farming>();
            if (farm != null && farm.m_currentTile != null)
            {
                // Skips watered tiles; once the cursor comes round to where it began, every tile
                // is watered and the move fails.
                FarmTile start = null;
                // Example: with tiles A, B and C all watered, Next gives A (kept as start), then
                // B, then C, then A again, which equals start. A null first Next also fails, since
                // it equals the null start.
                while (m_targetCrop == null || m_targetCrop.m_watered)
                {
                    m_targetCrop = farm.m_currentTile.Next();
                    if (m_targetCrop == start)
                    {
                        m_failed = true;
                        return;
                    }
                    start = start ?? m_targetCrop;
                }
                m_owner.Controller.MoveTo(m_targetCrop.m_position.ToWorld());
            }
        }

        public override bool Execute()
        {
            if (!m_completed && !m_isWatering && m_targetCrop != null && !m_targetCrop.m_watered
                && m_owner.IsWithinInteractRange(m_targetCrop.m_position))
            {
                Game.Log(Game.DebugCategory.AI, m_owner, "Arrived at unwatered crop");
                // Set before the timer so that later Execute calls start no second watering while
                // this one is pending.
                m_isWatering = true;
                Game.Time.SetTimer(3f, () =>
                {
                    m_owner.TransferItem(Item.Type.Water, 1).Destroy();
                    m_targetCrop.m_watered = true;
                    m_isWatering = false;
                    if (!m_owner.HasItem(Item.Type.Water))
                    {
                        m_completed = true;
                    }
                });
            }
            return base.Execute();
        }

        public override void OnComplete() { }
    }
}
