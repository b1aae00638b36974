/*
 * A piece of cover links each of its listed nodes back to itself, forces its collider to be solid,
 * and copies its window flag onto an attached breakable. Coverage is a base percentage that
 * friendly users raise with a global gameplay bonus and their own modifier. Damage reduction turns
 * that percentage into a damage multiplier. Nodes ask their cover for a sibling node through
 * GetAdjacentNode.
 */
using UnityEngine;

namespace Boomtown
{
    public class Cover : MonoBehaviour
    {
        [SerializeField]
        [Range(10, 80)]
        private int m_coverage;

        [SerializeField]
        private CoverNode[] m_nodes;

        [SerializeField]
        private bool m_isWindow;

        [SerializeField]
        private Breakable m_window;

        /// <summary>
        /// Unity runs this before the Start of scene objects, so nodes already know their cover
        /// when CoverNode.Start compares overlapping colliders against it.
        /// </summary>
        private void Awake()
        {
            var nodeCount = m_nodes.Length;
            for (var i = 0; i < nodeCount; ++i)
            {
                var node = m_nodes[i];
                // Empty array slots are skipped, so unused entries in the inspector are harmless.
                if (node == null)
                {
                    continue;
                }
                node.SetCover(this);
            }

            // The collider is made non-trigger whatever the scene set it to.
            var collider = GetComponent<Collider>();
            collider.isTrigger = false;
        }
        private void Start()
        {
            // Only runs when a breakable is linked; the inspector flag is pushed onto it.
            if(m_window != null)
            {
                m_window.IsWindow = m_isWindow;
            }
        }

        /// <summary>
        /// Non-friendly users get only the base value; for friendly ones, for example, 40 base plus
        /// a bonus of 10 and a modifier of 0 gives 50.
        /// </summary>
        public int GetCoverage(Character user)
        {
            int amount = m_coverage;
            if (user.IsFriendly)
            {
                amount += Game.Instance.GameplayMods.m_coverBonus;
                amount += user.CoverMod;
            }
            return amount;
        }
        public float GetDamageReduction(Character victim)
        {
            // Coverage is read as a percentage: 50 gives 1.0 - 0.5 = 0.5, so half the damage gets
            // through.
            return 1.0f - (GetCoverage(victim) * 0.01f);
        }
        public bool IsWindow
        {
            get
            {
                return m_isWindow;
            }
        }
        public Breakable GetWindow()
        {
            return m_window;
        }

        // Summary: Find anotehr cover node that isn't this one on this piece of cover.
        public CoverNode GetAdjacentNode(CoverNode instigator)
        {
            // Returns the first enabled, active node other than the caller; node order decides
            // when several qualify. Empty slots are skipped, as in Awake.
            foreach (CoverNode node in m_nodes)
            {
                if (node != null && node.gameObject.activeInHierarchy && node.enabled && node != instigator)
                {

                    return node;
                }
            }

            return null;
        }
    }
}
