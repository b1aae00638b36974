// Stand-in for the A* Pathfinding Project's AstarPath, GraphUpdateObject and RVO namespace.

// Paths are straight here, so scans and graph updates change nothing.
using UnityEngine;
using Pathfinding;

public class AstarPath : MonoBehaviour
{
    /// <summary>The live AstarPath of the scene.</summary>
    public static AstarPath active;

    void Awake() { active = this; }
    void OnDestroy() { if (active == this) active = null; }

    public void Scan() { }
    public void UpdateGraphs(GraphUpdateObject update) { }
    public void UpdateGraphs(Bounds bounds) { UpdateGraphs(new GraphUpdateObject(bounds)); }
}

namespace Pathfinding
{
    public class GraphUpdateObject
    {
        public Bounds bounds;
        public bool updatePhysics = true;
        public bool modifyTag;
        public int setTag;

        public GraphUpdateObject() { }
        public GraphUpdateObject(Bounds b) { bounds = b; }
    }
}

namespace Pathfinding.RVO
{
    /// <summary>Local avoidance is not simulated; the type only keeps the namespace.</summary>
    public class RVOController : MonoBehaviour { }
}
