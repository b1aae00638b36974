/*
 * Moves a thrown knife by hand each physics step, adding speed times the fixed step to its
 * position along its forward direction. Init detaches it from its parent and TestHit casts ahead
 * for the nearest obstacle or door, so FixedUpdate can catch that wall by distance while
 * OnCollisionEnter handles real contacts. On a wall, both paths either reflect the knife and halve
 * its damage, when the thrower has Ricochet and fewer than two bounces are used, or call Stick,
 * which ends its flight. Characters struck take damage with a force from mass, forward and speed.
 */
using UnityEngine;

namespace Boomtown
{
    public class Knife : MonoBehaviour
    {
        [SerializeField] private float m_speed;
        /// <summary>
        /// Halved by integer division on each bounce, so 10 becomes 5, then 2.
        /// </summary>
        [SerializeField] private int m_damage;
        [SerializeField] private TrailRenderer m_trail = null;

        private Rigidbody m_body = null;
        private Character m_thrower = null;
        private SphereCollider m_collider = null;
        private int m_bounces;
        /// <summary>
        /// With m_bounces at 0 or 1 the knife bounces; at 2 it sticks.
        /// </summary>
        private const int MAX_BOUNCE = 2;

        /// <summary>
        /// Set only by Stick; once true, FixedUpdate's wall check and OnCollisionEnter both do
        /// nothing more.
        /// </summary>
        private bool m_stuck;
        /// <summary>
        /// Distance to the wall found by TestHit; 0 means no wall lay within range, which turns the
        /// distance check off.
        /// </summary>
        private float m_maxDistance;
        private float m_traveledDistance;

        private RaycastHit m_hit;

        private void Awake()
        {
            m_body = GetComponent<Rigidbody>();
            m_collider = GetComponent<SphereCollider>();
        }

        public void Init(Character thrower)
        {
            m_thrower = thrower;
            transform.SetParent(null);
            m_stuck = false;

            TestHit();
        }

        private void TestHit()
        {
            m_maxDistance = 0;
            m_traveledDistance = 0;

            // Ray of 64 units against the obstacle and door layers only; characters are not in the
            // mask and are left to OnCollisionEnter.
            if (Physics.Raycast(transform.position, transform.forward, out m_hit, 64, (1 << Game.ObstacleLayer) | (1 << Game.DoorLayer)))
            {
                m_maxDistance = m_hit.distance;
            }
        }

        private void FixedUpdate()
        {
            if (m_speed > 0)
            {
                float deltaDistance = m_speed * Time.fixedDeltaTime;
                transform.position += transform.forward * deltaDistance;
                m_traveledDistance += deltaDistance;
            }

            // The manual distance check catches a wall that a fast knife could pass through
            // between physics steps. A stuck knife has landed and is left where it is.
            if (!m_stuck && m_maxDistance > 0 && m_traveledDistance >= m_maxDistance)
            {
                if (m_thrower.Ricochet && m_bounces < MAX_BOUNCE)
                {
                    m_damage /= 2;
                    transform.forward = Vector3.Reflect(transform.forward, m_hit.normal);
                    TestHit();
                    m_bounces++;
                }
                else
                {
                    // Snaps the knife back to the recorded hit point, which it may have passed
                    // during the last step.
                    Stick(m_hit.collider.transform, m_hit.point);
                }
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (m_stuck) { return; }

            Collider collider = collision.collider;
            Vector3 point = collision.contacts[0].point;

            // World
            if (collider.gameObject.layer == Game.ObstacleLayer || collider.gameObject.layer == Game.DoorLayer)
            {
                if (m_thrower.Ricochet && m_bounces < MAX_BOUNCE)
                {
                    m_damage /= 2;
                    transform.forward = Vector3.Reflect(transform.forward, collision.contacts[0].normal);
                    TestHit();
                    m_bounces++;
                }
                else
                {
                    Stick(collider.transform, point);
                }
                return;
            }

            // Looks on the root object, so a hit on any child collider still finds the character.
            Character character = collider.transform.root.GetComponent<Character>();
            if (character == null || character.IsDead || character.IsFriendly || character == m_thrower)
            {
                return;   
            }

            // The force is taken before Stick, because Stick sets m_speed to 0 and the product
            // would then be zero.
            Vector3 force = m_body.mass * transform.forward * m_speed;
            Stick(character.GetSpriteTransform(), collision.contacts[0].point);
            character.ApplyDamage(m_damage, force, m_thrower, DamageType.Knife);
            WeaponHandler.Instance.SpawnEffect(EffectType.Blood, transform.position, transform.rotation);

            // Checked after ApplyDamage, so IsDead reflects this hit; only kills after at least
            // one bounce count.
            if (m_bounces > 0 && character.IsDead)
            {
                SteamAchievements.Unlock(SteamAchievements.CALCULATED);
            }
        }

        private void Stick(Transform victim, Vector3 contactPoint)
        {
            // With the collider off and the rigidbody removed, physics neither moves the knife nor
            // reports further contacts; parenting makes it follow the victim.
            m_collider.enabled = false;
            Object.Destroy(m_body);

            transform.SetParent(victim);
            transform.position = contactPoint;
            m_speed = 0;
            m_stuck = true;
        }
    }
}
