// Stand-in for the A* Pathfinding Project's paths (Path, ABPath, FleePath): straight, computed at once.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        /// <summary>The world points to walk through, first to last.</summary>
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
        public OnPathDelegate callback;

        public bool IsDone() { return true; }

        public float GetTotalLength()
        {
            float length = 0f;
            for (int i = 1; i < vectorPath.Count; i++) length += Vector3.Distance(vectorPath[i - 1], vectorPath[i]);
            return length;
        }

        protected void Complete()
        {
            if (callback != null) callback(this);
        }
    }

    public class ABPath : Path
    {
        public Vector3 startPoint;
        public Vector3 endPoint;

        /// <summary>The straight path [start, end].</summary>
        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            var path = new ABPath();
            path.Setup(start, end, callback);
            return path;
        }

        protected void Setup(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            startPoint = start;
            endPoint = end;
            vectorPath.Add(start);
            vectorPath.Add(end);
            this.callback = callback;
            Complete();
        }
    }

    public class FleePath : ABPath
    {
        public float aimStrength;
        public int spread;

        /// <summary>
        /// The straight path from start directly away from avoid (on the ground plane), searchLength
        /// long in A* cost units (1000 per world unit).
        /// </summary>
        public static FleePath Construct(Vector3 start, Vector3 avoid, int searchLength, OnPathDelegate callback = null)
        {
            Vector3 away = start - avoid;
            away.y = 0f;
            var path = new FleePath();
            path.Setup(start, start + away.normalized * (searchLength / 1000f), callback);
            return path;
        }
    }
}
