/*
 * Static queries over every registered cover node that return fresh lists, empty when nothing
 * qualifies. FindCoverInRange keeps unclaimed nodes the inquirer has a clear ray to and whose use
 * position lies within the cover-seek distance. FindCoverForQuickDive ignores claims and uses the
 * shorter display distance, keeping only active window cover that has another usable node.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    public sealed class CoverDatabase : Database<CoverNode>
    {
        public static List<CoverNode> FindCoverInRange(Character inquirer)
        {
            List<CoverNode> covers = new List<CoverNode>();
            if (m_database.Count > 0)
            {
                // Squared distances are compared throughout, so no square root is taken.
                float sqrCoverRange = Character.MaxCoverSeekSqrDistance;
                foreach (CoverNode node in m_database.Values)
                {
                    // IsClaimed is also true for nodes that cannot be used, so those are dropped
                    // here too.
                    if (!node.IsClaimed(inquirer))
                    {
                        // The ray runs from the inquirer's vision position to the node, is limited
                        // to the standard view distance, and is blocked by obstacle and door
                        // layers.
                        if (Game.CharacterVisibility.HasSightTo(inquirer, node.GetPosition()))
                        {
                            // Range is measured to the use position, not to the node itself.
                            float sqrCoverDist = (node.GetUsePosition() - inquirer.GetPosition()).sqrMagnitude;
                            if(sqrCoverDist < sqrCoverRange)
                            {
                                covers.Add(node);
                            }
                        }
                    }
                }
            }
            return covers;
        }
        public static List<CoverNode> FindCoverForQuickDive(Character inquirer)
        {
            List<CoverNode> covers = new List<CoverNode>();

            if(m_database.Count > 0)
            {
                foreach(CoverNode node in m_database.Values)
                {
                    if(Game.CharacterVisibility.HasSightTo(inquirer, node.GetPosition()) && node.gameObject.activeInHierarchy)
                    {
                        // A value of 9.0 means within 3 units.
                        if ((node.GetUsePosition() - inquirer.GetPosition()).sqrMagnitude < CoverNode.SQR_DIST_TO_DISPLAY_COVER)
                        {
                            // GetAdjacentNode excludes this node, so the window cover must hold at
                            // least one other enabled, active node.
                            if (node.GetCover().IsWindow && node.GetCover().IsWindow && node.GetAdjacentNode() != null)
                            {
                                covers.Add(node);
                            }
                        }
                    }
                }
            }
            return covers;
        }
    }
}
