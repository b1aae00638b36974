// Stand-in for the A* Pathfinding Project's Seeker and AIPath: a mover walking straight to its destination.

// AIPath walks on the ground plane at `speed`, stops within endReachedDistance and reports arrival.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class Seeker : MonoBehaviour
    {
        /// <summary>Called with every path this seeker completes, after the path's own callback.</summary>
        public OnPathDelegate pathCallback;
        Path currentPath;

        public Path GetCurrentPath() { return currentPath; }
        public bool IsDone() { return true; }

        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            return StartPath(ABPath.Construct(start, end), callback);
        }

        /// <summary>Hands an already computed path to the callbacks at once.</summary>
        public Path StartPath(Path p, OnPathDelegate callback = null)
        {
            currentPath = p;
            if (callback != null) callback(p);
            if (pathCallback != null) pathCallback(p);
            return p;
        }
    }

    [RequireComponent(typeof(Seeker))]
    public class AIPath : MonoBehaviour
    {
        public float speed = 3f;
        public float endReachedDistance = 0.2f;
        /// <summary>When false the agent stands still but keeps its path.</summary>
        public bool canMove = true;
        public bool canSearch = true;

        protected Seeker seeker;
        protected Transform tr;
        protected Path path;
        protected int currentWaypointIndex;

        /// <summary>The point SearchPath plans to.</summary>
        public Vector3 destination { get; set; }
        public bool hasPath { get { return path != null; } }
        /// <summary>True once the end of the current path is within endReachedDistance.</summary>
        public bool targetReached { get; protected set; }
        /// <summary>The movement of the last frame, per second.</summary>
        public Vector3 velocity { get; protected set; }

        protected virtual void Awake()
        {
            tr = transform;
            seeker = GetComponent<Seeker>();
            if (seeker == null) seeker = gameObject.AddComponent<Seeker>();
        }

        /// <summary>Plans a path from here to destination (when canSearch) and follows it.</summary>
        public virtual void SearchPath()
        {
            if (canSearch) seeker.StartPath(tr.position, destination, OnPathComplete);
        }

        public virtual void OnPathComplete(Path p)
        {
            if (p.error) return;
            SetPath(p);
        }

        /// <summary>Follows this path from its start; null clears the path.</summary>
        public void SetPath(Path p)
        {
            path = p;
            currentWaypointIndex = 0;
            targetReached = false;
            velocity = Vector3.zero;
        }

        public void Teleport(Vector3 newPosition)
        {
            tr.position = newPosition;
            SetPath(null);
        }

        /// <summary>Called once when the end of the path is reached.</summary>
        public virtual void OnTargetReached() { }

        protected virtual void Update()
        {
            velocity = Vector3.zero;
            if (!canMove || path == null || targetReached || path.vectorPath.Count == 0) return;
            List<Vector3> points = path.vectorPath;
            Vector3 start = tr.position;
            Vector3 position = start;
            float step = speed * Time.deltaTime;
            while (true)
            {
                bool last = currentWaypointIndex >= points.Count - 1;
                Vector3 toward = points[Mathf.Min(currentWaypointIndex, points.Count - 1)] - position;
                toward.y = 0f;
                float distance = toward.magnitude;
                if (last && distance <= endReachedDistance) { targetReached = true; break; }
                if (distance > step) { position += toward * (step / distance); break; }
                position += toward;
                step -= distance;
                if (last) { targetReached = true; break; }
                currentWaypointIndex++;
            }
            tr.position = position;
            if (Time.deltaTime > 0f) velocity = (position - start) / Time.deltaTime;
            if (targetReached) OnTargetReached();
        }
    }
}
