using UnityEngine;

namespace Boomtown
{
    public class MapManager
    {
        /// <summary>
        /// Enum order sets height: each layer's value is its y depth, so reordering or inserting
        /// entries moves everything above it.
        /// </summary>
        public enum MapLayer
        {
            Ground = 0,
            Floor,
            MountainBase,
            MountainMid,
            MountainPeak,
            Zone,
            Wall,
            Object,
            Brush,
        }

        public MapManager()
        {
        }

        public void Init()
        {

        }

        public void Update()
        {

        }

        /// <summary>
        /// Get the appropriate y-height for the given map layer
        /// </summary>
        public float GetLayerDepth(MapLayer layer)
        {
            // Example: Wall is 6, so it sits at y = 6 and Brush at y = 8.
            return (int)layer;
        }

        /// <summary>
        /// Return a copy position pushed to the appropriate depth level
        /// </summary>
        public Vector3 PushToDepth(Vector3 position, MapLayer layer)
        {
            // Vector3 is a struct, so the caller's position is unchanged.
            var output = position;
            output.y = GetLayerDepth(layer);

            return output;
        }

        /// <summary>
        /// Return a copy position pushed to the appropriate depth level
        /// </summary>
        public Vector3 PushToDepth(Vector3 position, float depth)
        {
            var output = position;
            output.y = depth;

            return output;
        }
    }
}
