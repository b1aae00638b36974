/*
 * A single spot on a piece of cover that characters claim and then use. It registers in the node
 * database on Awake and starts hidden and unclickable, and in Start it deactivates itself if it
 * overlaps any collider other than its own cover's. Each frame it shows its sprite and click box
 * for the selected player character. Claims are kept as a list of incoming users: player-owned
 * characters are blocked by any other player-owned claimant, AIs are blocked by any claimant that
 * is not hostile to them, and a successful Use drops every claim.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Boomtown
{
    [RequireComponent(typeof(LOS.LOSCuller))]
    public class CoverNode : Usable, IDatabaseObject
    {
        public static readonly float SQR_DIST_TO_DISPLAY_COVER = 9.0f;

        private SpriteRenderer m_renderer;
        private BoxCollider m_clickbox;
        private Cover m_cover;
        private LOS.LOSCuller m_culler;
        private ID<CoverNode> m_id;
        private List<Character> m_incomingUser = new List<Character>();

        private void Awake()
        {
            m_id = Database<CoverNode>.Register(this);

            m_renderer = GetComponent<SpriteRenderer>();
            // The quarter alpha matches the colour OnMouseExit restores.
            m_renderer.enabled = false;
            m_renderer.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);

            m_clickbox = GetComponent<BoxCollider>();
            m_clickbox.enabled = false;
            m_clickbox.isTrigger = false;

            m_culler = GetComponent<LOS.LOSCuller>();
            m_culler.enabled = false;
        }
        private void Start()
        {
            // Probe radius 0.025 on cover and obstacle layers only.
            var colliders = Physics.OverlapSphere(transform.position, 0.025f, ((1 << Game.CoverLayer) | (1 << Game.ObstacleLayer)));
            var colliderCount = colliders.Length;
            for (var i = 0; i < colliderCount; ++i)
            {
                var collider = colliders[i];
                // With no cover assigned, nothing here deactivates the node; otherwise any hit
                // besides the cover's own collider does.
                if (m_cover != null && collider != m_cover.GetComponent<Collider>())
                {
                    // Hide culled nodes from view.
                    gameObject.SetActive(false);
                    break;
                }
            }
        }

        public void Destroy()
        {
            // This cover crumbles.
            Destroy(gameObject);
        }
        public void SetCover(Cover cover)
        {
            m_cover = cover;
        }

        private void Update()
        {
            bool showCover = false;
            bool showDiveCover = false;
            bool inCoverRange = false;
            bool friendlyClaimed = false;

            if (CanUse())
            {
                PlayerController controller = Game.PlayerInput.SelectedController;
                // Hidden from a player when another player-owned character has claimed it.
                showCover = controller != null && !IsClaimedByFriendly(controller.GetCharacter());
                if (showCover)
                {
                    showDiveCover = controller.WillDiveToCover(this);
                    // Within 3 units of the use point, since the threshold is 9 squared.
                    inCoverRange = (controller.GetPosition() - m_usePoint.position).sqrMagnitude < SQR_DIST_TO_DISPLAY_COVER;
                    // The selected character's own claim.
                    friendlyClaimed = m_incomingUser.Contains(controller.GetCharacter());

                    m_renderer.sprite = !showDiveCover ? SpriteRef.NormalCover : SpriteRef.DiveCover;
                }
            }

            // The click box follows showCover alone, so a node claimed by the selected character
            // stays clickable while its sprite is hidden.
            m_renderer.enabled = showCover && !friendlyClaimed && (showDiveCover || inCoverRange || Game.PlayerInput.IsInTacticsMode());
            m_clickbox.enabled = showCover;
        }

        public bool IsClaimed(Character user)
        {
            if (!CanUse())
            {
                // Unusable nodes count as claimed, so ClaimCover refuses them and range searches
                // skip them.
                return true;
            }

            // Summary: For the eyes of players, AIs don't claim cover,
            // so it's possible for other characters to use the same cover node at the same time,
            // but for AI, it's possible that they could use cover at the same time.
            return (user.IsPlayerOwned()) ? IsClaimedByFriendly(user) : IsClaimedForAI(user);
        }

        private bool IsClaimedByFriendly(Character user)
        {
            // The asking character's own claim never blocks it.
            return m_incomingUser.Any(other => other.IsPlayerOwned() && other != user);
        }
        private bool IsClaimedForAI(Character user)
        {
            // AI respect claims of characters that aren't hostile to them; their own claim never
            // blocks them.
            return m_incomingUser.Any(other => other != user && !other.IsHostileTo(user));
        }
        

        public bool ClaimCover(Character user)
        {
            // A refused claim leaves the list unchanged and returns false.
            if(IsClaimed(user))
            {
                return false;
            }
            m_incomingUser.Add(user);
            return true;
        }
        public void UnclaimCover(Character user)
        {
            m_incomingUser.Remove(user);
        }

        public override bool Use(Character user)
        {
            if (base.Use(user))
            {
                // A successful use drops every pending claim, the user's included.
                m_incomingUser.Clear();
                return true;
            }
            return false;
        }

        private void OnMouseEnter()
        {
            // Full white on hover; leaving restores the faint tint.
            m_renderer.color = Color.white;
            Game.SFX.PlayHover();
        }
        private void OnMouseExit()
        {
            m_renderer.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
        }
        public Cover GetCover()
        {
            return m_cover;
        }
        public CoverNode GetAdjacentNode()
        {
            // The owning cover picks the first other enabled, active node.
            return m_cover.GetAdjacentNode(this);
        }
    }
}
