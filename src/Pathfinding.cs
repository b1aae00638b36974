using System;
using UnityEngine;
using Pathfinding;

namespace Boomtown
{
    /// <summary>
    /// The character's mover: plans paths, walks them at the speed the character sets, and tells
    /// the character when it nears and reaches the end of its path.
    /// </summary>
    public class Pathfinding : AIPath
    {
        /// <summary>
        /// Distance from the end of the path at which the near-arrival is reported once.
        /// </summary>
        public float m_nearTargetDistance = 0.6f;
        public bool m_nearTarget;

        /// <summary>
        /// Walking against the facing of the character's vision is slower, down to this scale when
        /// walking straight backwards.
        /// </summary>
        private const float MinFOVSpeedScale = 0.5f;

        private Character m_character;
        private Vector3 m_lastDirection = Vector3.forward;

        /// <summary>
        /// The scale last applied to speed for how the movement lines up with the vision.
        /// </summary>
        public float LastFOVSpeedScale { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            m_character = GetComponent<Character>();
            LastFOVSpeedScale = 1f;
        }

        /// <summary>
        /// The last direction moved in, or the forced facing; it stays after the character stops.
        /// </summary>
        public Vector3 GetLastDirection()
        {
            return m_lastDirection;
        }

        public void ForceRotation(Quaternion rotation)
        {
            Vector3 direction = rotation * Vector3.forward;
            direction.y = 0f;
            if (direction != Vector3.zero)
            {
                m_lastDirection = direction.normalized;
            }
        }

        /// <summary>
        /// Plans a path to the destination and follows it; onPathFound runs once the path is set.
        /// A forced destination makes the path end exactly there rather than at the closest point
        /// the graph reaches.
        /// </summary>
        public void TryPath(Vector3 destination, bool forceDestination, Action onPathFound)
        {
            this.destination = destination;
            seeker.StartPath(tr.position, destination, path =>
            {
                if (path.error || path.vectorPath.Count == 0)
                {
                    return;
                }
                if (forceDestination)
                {
                    path.vectorPath[path.vectorPath.Count - 1] = destination;
                }
                SetPath(path);
                if (onPathFound != null)
                {
                    onPathFound();
                }
            });
        }

        public void ForcePath(FleePath path)
        {
            SetPath(path);
        }

        public void ClearPath()
        {
            SetPath(null);
        }

        protected override void Update()
        {
            Vector3 vision = m_character.GetVisionDirection();
            vision.y = 0f;
            float alignment = Vector3.Dot(m_lastDirection, vision.normalized);
            LastFOVSpeedScale = Mathf.Lerp(MinFOVSpeedScale, 1f, (alignment + 1f) * 0.5f);

            // The character sets speed every frame, so the scale is applied around the step only.
            float baseSpeed = speed;
            speed = baseSpeed * LastFOVSpeedScale;
            base.Update();
            speed = baseSpeed;

            Vector3 moved = velocity;
            moved.y = 0f;
            if (moved != Vector3.zero)
            {
                m_lastDirection = moved.normalized;
            }

            if (path != null && !targetReached)
            {
                CheckNearTarget();
            }
        }

        public override void OnTargetReached()
        {
            // A step that lands on the end straight from afar still reports near-arrival first;
            // arrival is skipped if that callback already set or cleared the path.
            CheckNearTarget();
            if (targetReached)
            {
                m_character.NotifyArrival();
            }
        }

        private void CheckNearTarget()
        {
            if (m_nearTarget)
            {
                return;
            }
            Vector3 toEnd = path.vectorPath[path.vectorPath.Count - 1] - tr.position;
            toEnd.y = 0f;
            if (toEnd.magnitude <= m_nearTargetDistance)
            {
                m_nearTarget = true;
                m_character.NotifyNearArrival();
            }
        }
    }
}
