/*
 * Simulates a bullet whose hits are worked out in advance and then played back over time. Fire
 * activates the object, spawns a trail and resets the bounce and distance counters. TestHit takes
 * an origin and direction: a hostile character within 0.25 of the origin becomes an instant hit,
 * otherwise RecursiveRaycast walks the ray, filling m_hits in the order found and m_hitCover with
 * any cover passed. TestHit then turns each hit point into a distance from the projectile.
 * FixedUpdate drives the body forward, adds up the distance travelled and resolves each hit once
 * that distance passes it. The last hit may ricochet off an obstacle up to twice.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    public class Projectile : MonoBehaviour
    {
        /// <summary>
        /// A trail cloned as a child on each Fire; Deactivate unparents it, so it stays in the
        /// world after the bullet is disabled.
        /// </summary>
        private TrailRenderer m_trailInstance = null;

        public AudioClip[] m_flyBlySounds;
        public TrailRenderer m_bulletTrail = null;

        public float m_speed { get; set; }
        public int m_penetrationForce { get; set; }

        public Character m_shooter { get; set; }
        public int m_damage { get; set; }
        public DamageType m_damageType { get; set; }
        public int m_batchId { get; set; }
        /// <summary>
        /// Multiplier curve evaluated at the distance travelled when damage is calculated.
        /// </summary>
        public AnimationCurve m_damageFalloff { get; set; }

        private Rigidbody m_body = null;
        private float m_traveledDistance = 0;

        private const float m_minRaycastDistance = 0.1f;
        /// <summary>
        /// Serves both as the ray length and as the distance after which a shot that hits nothing
        /// is deactivated.
        /// </summary>
        private const float m_maxTravelDistance = 50.0f;
        /// <summary>
        /// Radius of the overlap test that catches characters already touching the origin.
        /// </summary>
        private const float m_guaranteeHitDistance = 0.25f;
        private bool m_willHit = false;
        private Vector3 m_origin;
        private int m_bounces;
        private const int MAX_BOUNCE = 2;

        private List<Cover> m_hitCover = new List<Cover>();
        /// <summary>
        /// m_hits and m_hitDistances are kept parallel, so the nth distance belongs to the nth hit;
        /// FixedUpdate removes their first entries together.
        /// </summary>
        private LinkedList<RaycastHit> m_hits = new LinkedList<RaycastHit>();
        private LinkedList<float> m_hitDistances = new LinkedList<float>();

        private int m_layerMask;
        private bool m_instantHit = false;
        private Character m_instantVictim;

        private void Awake()
        {
            m_body = GetComponent<Rigidbody>();
            m_layerMask = (1 << Game.CharacterLayer) | (1 << Game.BreakableLayer) | (1 << Game.CoverLayer) | (1 << Game.ObstacleLayer);
        }

        public void Fire()
        {
            gameObject.SetActive(true);
            m_trailInstance = GameObject.Instantiate(m_bulletTrail, transform);
            Vector3 position = transform.position;
            // The trail starts at the fire position but at a fixed height of 2.0.
            position.y = 2.0f;
            m_trailInstance.transform.position = position;
            m_bounces = 0;
            m_traveledDistance = 0;
            Game.Stats.RecordBulletFired(m_shooter);
        }

        public void TestHit(Vector3 origin, Vector3 direction)
        {
            direction.Normalize();

            // Cleared so that a re-test after a ricochet starts from empty lists.
            m_hits.Clear();
            m_hitDistances.Clear();
            m_hitCover.Clear();

            // First, test for any actors we're clipping against
            Collider[] colliders = Physics.OverlapSphere(origin, m_guaranteeHitDistance, 1 << Game.CharacterLayer);

            m_instantHit = false;
            m_instantVictim = null;

            if (colliders.Length > 0)
            {
                foreach (Collider c in colliders)
                {
                    Character character = c.GetComponent<Character>();

                    // Skips the shooter, dead characters and characters the shooter is not hostile
                    // to; the first one that remains is taken.
                    if (character == null || character == m_shooter || character.IsDead || !m_shooter.IsHostileTo(character))
                    {
                        continue;
                    }
                    
                    m_instantVictim = character;
                    m_instantHit = true;
                    break;
                }
            }
            
            // Recurse looking for hits if the shot didn't start buried within a character
            if (!m_instantHit)
            {
                // On an instant hit, m_willHit keeps its old value, which FixedUpdate never reads
                // because it checks m_instantHit first.
                m_willHit = RecursiveRaycast(origin, direction, m_maxTravelDistance);
            }
            
            // Distances, and the distance travelled, are measured from the projectile's own
            // position, which can differ from the origin passed in after a ricochet.
            m_origin = transform.position;
            m_traveledDistance = 0;
            transform.forward = direction;
            
            // Flyby sound plays 15 units along the shot, half a second later, and only on a miss.
            Vector3 flyByPosition = origin + (direction * 15.0f);

            if (m_willHit)
            {
                foreach (RaycastHit hit in m_hits)
                {
                    m_hitDistances.AddLast(Vector3.Distance(hit.point, m_origin));
                }
            }
            else
            {
                // Flyby audio
                Game.Time.SetTimer(0.5f, () => { WeaponHandler.Instance.PlayAudio(flyByPosition, AudioHelper.Random(m_flyBlySounds)); });
            }
        }

        /// <summary>
        /// Gathers the ordered hits along the ray. Returns true when the chain ends on something
        /// solid or recorded hits on its way. Each step starts 0.1 further along, so it does not
        /// hit the same surface again.
        /// </summary>
        private bool RecursiveRaycast(Vector3 origin, Vector3 direction, float maxDistance, HashSet<Character> exclude = null)
        {
            // A single set is passed down the whole chain, so a character who evaded is skipped at
            // every later step.
            if (exclude == null)
            {
                exclude = new HashSet<Character>();
            }

            origin += m_minRaycastDistance * direction;
            RaycastHit hit;
            // QueryTriggerInteraction.Collide makes trigger colliders count as hits too.
            if (Physics.Raycast(origin, direction, out hit, maxDistance, m_layerMask, QueryTriggerInteraction.Collide))
            {
                if (hit.collider.gameObject.layer == Game.CharacterLayer)
                {
                    Character character = hit.collider.GetComponent<Character>();

                    if (character == null || character == m_shooter || character.IsDead || !m_shooter.IsHostileTo(character) || exclude.Contains(character))
                    {
                        // Characters that are not valid targets are passed through; the remaining
                        // range shrinks by the hit distance, so 50 with a hit at 12 leaves 38.
                        return RecursiveRaycast(hit.point, direction, maxDistance - hit.distance, exclude);
                    }

                    // A player-owned character that evades records the damage it avoided, computed
                    // from the horizontal distance between the projectile and the hit point.
                    if (character.IsPlayerOwned() && character.TryEvade())
                    {
                        Vector3 delta = transform.position - hit.point;
                        delta.y = 0.0f;

                        Game.Stats.RecordEvasion(character, CalculateDamage(character, delta.magnitude));
                        exclude.Add(character);

                        return RecursiveRaycast(hit.point, direction, maxDistance - hit.distance, exclude);
                    }

                    // With Penetration the character is recorded and the ray goes on; without it,
                    // the code falls through to the final record and the chain stops there.
                    if (m_shooter.Penetration)
                    { 
                        m_hits.AddLast(hit);
                        return RecursiveRaycast(hit.point, direction, maxDistance - hit.distance, exclude);
                    }
                }

                else if (hit.collider.gameObject.layer == Game.BreakableLayer)
                {
                    Breakable breakable = hit.collider.GetComponent<Breakable>();
                    // Only unbroken breakables are recorded, but the ray continues through broken
                    // and unbroken ones alike.
                    if(breakable != null && !breakable.IsBroken())
                    {
                        m_hits.AddLast(hit);
                    }
                    
                    return RecursiveRaycast(hit.point, direction, maxDistance - hit.distance, exclude);
                }

                else if (hit.collider.gameObject.layer == Game.CoverLayer)
                {
                    // Cover is never put in m_hits; it is kept only for CalculateDamage, and the
                    // ray continues past it.
                    Cover cover = hit.collider.GetComponent<Cover>();
                    if (cover != null)
                    {
                        m_hitCover.Add(cover);
                    }
                    return RecursiveRaycast(hit.point, direction, maxDistance - hit.distance, exclude);
                }

                else if (hit.collider.gameObject.layer == Game.ObstacleLayer &&
                         m_shooter != null && m_shooter.Controller != null &&
                         m_shooter.Controller.IsInCover() &&
                         m_shooter.Controller.GetCover().IsWindow &&
                         Vector3.SqrMagnitude(m_shooter.GetCenter() - hit.point) < 1.0f)
                {
                    return RecursiveRaycast(hit.point, direction, maxDistance - hit.distance, exclude);
                }

                // Anything else ends the chain: an obstacle, or a valid target when the shooter
                // lacks Penetration.
                m_hits.AddLast(hit);
                
                return true;
            }

            // Nothing was hit in range, so the result is true only if earlier steps recorded hits.
            return m_hits.Count > 0;
        }

        private void FixedUpdate()
        {
            // Velocity is set every step from forward, so a new direction after a ricochet takes
            // effect on the next step.
            m_body.velocity = transform.forward * m_speed;
            m_traveledDistance += m_speed * Time.fixedDeltaTime;

            // An instant hit deals full m_damage without falloff or cover, then deactivates the
            // bullet at once.
            if (m_instantHit)
            {
                if (m_instantVictim != null && !m_instantVictim.IsDead)
                {
                    WeaponHandler.Instance.SpawnEffect(EffectType.Blood, m_instantVictim.GetCenter(), transform.rotation);

                    m_instantVictim.ApplyDamage(m_damage, m_body.mass * m_body.velocity, m_shooter, m_damageType);

                    if (m_instantVictim.AIController != null)
                    {
                        m_instantVictim.AIController.Threat.ForceSee(m_shooter);
                        m_instantVictim.AIController.Threat.InformThreat(m_shooter, ThreatLevel.Fatal);
                    }
                }

                Deactivate();

                return;
            }
            else if (!m_willHit)
            {
                if (m_traveledDistance > m_maxTravelDistance)
                {
                    Deactivate();
                }
            }
            else if (m_hits.Count == 0 || m_hitDistances.Count == 0)
            {
                Deactivate();
                return;
            }
            else if (m_traveledDistance > m_hitDistances.First.Value)
            {
                ResolveHit(m_hits.First.Value);

                // Penetrate to the next hit
                if (m_hits.Count == 1)
                {
                    RaycastHit hit = m_hits.First.Value;
                    // Only the last hit can ricochet, and only on the obstacle layer; TestHit
                    // resets the distance travelled and rebuilds both lists from the hit point.
                    if (m_shooter.Ricochet && m_bounces < MAX_BOUNCE && hit.collider.gameObject.layer == Game.ObstacleLayer)
                    {
                        TestHit(m_hits.First.Value.point, Vector3.Reflect(transform.forward, m_hits.First.Value.normal));
                        m_bounces++;
                    }
                    else
                    {
                        m_hits.Clear();
                        m_hitDistances.Clear();

                        Deactivate();
                    }
                }
                else
                {
                    // Penetrating shots drop the resolved hit and its distance and wait for the
                    // next one.
                    m_hits.RemoveFirst();
                    m_hitDistances.RemoveFirst();
                }
            }
        }

        /// <summary>
        /// Scales damage by the falloff curve; cover reduction applies only when the victim is in
        /// cover, the shooter lacks Penetration and the ray passed that same cover.
        /// </summary>
        private int CalculateDamage(Character victim, float distanceTraveled)
        {
            // Get percent of damage to what to do based on distance
            float damage = m_damage * m_damageFalloff.Evaluate(distanceTraveled);

            // Check to see if victim was hit through cover
            if (victim.Controller.IsInCover() && !m_shooter.Penetration)
            {
                Cover cover = victim.Controller.GetCover();
                if (m_hitCover.Contains(cover))
                {
                    damage *= cover.GetDamageReduction(victim);
                }
            }

            // RoundToInt rounds halves to even, so damage 20 with falloff 0.75 and a cover factor
            // of 0.5 gives 7.5, which rounds to 8.
            return Mathf.RoundToInt(damage);
        }

        private void ResolveHit(RaycastHit hit)
        {
            Character character = hit.collider.GetComponent<Character>();
            Breakable breakable = hit.collider.GetComponent<Breakable>();

            // A dead character falls through to the else branch and gets the breakable or sparks
            // effect instead.
            if (character != null && !character.IsDead)
            {
                WeaponHandler.Instance.SpawnEffect(EffectType.Blood, hit.point, transform.rotation);

                // Damage uses the distance travelled at the moment of resolution, not the exact
                // distance to the hit.
                character.ApplyDamage(CalculateDamage(character, m_traveledDistance), m_body.mass * m_body.velocity, m_shooter, m_damageType, m_batchId);
                Game.Stats.RecordBulletLanded(m_shooter);

                if (character.AIController != null)
                {
                    character.AIController.Threat.ForceSee(m_shooter);
                    character.AIController.Threat.InformThreat(m_shooter, ThreatLevel.Fatal);
                }
            }
            else
            {
                if (breakable != null)
                {
                    if (!breakable.IsBroken())
                    {
                        // Each unbroken breakable takes a fixed 1 damage, regardless of the
                        // weapon's damage.
                        breakable.DealDamage(m_shooter, 1);
                        WeaponHandler.Instance.SpawnEffect(EffectType.Glass, hit.point, transform.rotation);
                    }
                }
                else
                {
                    WeaponHandler.Instance.SpawnEffect(EffectType.Sparks, hit.point, Quaternion.Inverse(transform.rotation));
                }
            }
        }

        private void OnBecameInvisible()
        {
            // Fires when no camera renders the object any longer.
            Deactivate();
        }

        private void Deactivate()
        {
            if (m_trailInstance != null)
            {
                // The trail is unparented so it is not disabled along with the bullet.
                m_trailInstance.transform.SetParent(null);
            }
            gameObject.SetActive(false);
        }
    }
}
