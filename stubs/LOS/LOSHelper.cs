// Stand-in for the LOS asset's LOSHelper: sight by distance, view cone and ray casts on blocking layers.

// The source camera set-up (bounds, frustum) is plain.
using UnityEngine;

namespace LOS
{
    public static class LOSHelper
    {
        /// <summary>True when b is within maxDistance of a and no collider on the mask lies between them.</summary>
        public static bool CheckRayConnect(Vector3 a, Vector3 b, float maxDistance, int layerMask)
        {
            float distance = Vector3.Distance(a, b);
            if (distance > maxDistance) return false;
            if (distance <= 0f) return true;
            return !Physics.Raycast(a, (b - a) / distance, distance, layerMask);
        }

        /// <summary>The source sees the point: it is live, the point is in its camera's range and cone,
        /// and the ray is not blocked.</summary>
        public static bool CheckVisibility(LOSSource source, Vector3 point, int layerMask)
        {
            Camera camera = source.SourceCamera;
            if (!source.IsVisible || camera == null) return false;
            Vector3 eye = source.transform.position;
            Vector3 direction = point - eye;
            if (direction.sqrMagnitude > 0f && Vector3.Angle(source.transform.forward, direction) > camera.fieldOfView * 0.5f) return false;
            return CheckRayConnect(eye, point, camera.farClipPlane, layerMask);
        }

        /// <summary>Source cameras only define range and cone; they do not render.</summary>
        public static void InitSourceCamera(Camera camera) { camera.enabled = false; }

        public static Bounds CalculateSourceBounds(Camera camera)
        {
            return new Bounds(camera.transform.position, Vector3.one * (2f * camera.farClipPlane));
        }

        public static void ExtractFrustumPlanes(Plane[] planes, Camera camera) { }
    }
}
