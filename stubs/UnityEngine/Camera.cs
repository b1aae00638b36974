// Stand-in for Unity's Camera (UnityEngine): camera settings and a plain orthographic projection (screen (0,0) bottom-left); nothing rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static Camera s_main;
        private static int s_mainFrame = -1;

        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        /// <summary>Normalized viewport rectangle on the screen.</summary>
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The enabled camera tagged "MainCamera", else the first enabled camera (looked up once a frame).</summary>
        public static Camera main
        {
            get
            {
                if (s_main != null && s_mainFrame == Time.frameCount && s_main.IsLive) {
                    return s_main;
                }
                Camera first = null;
                s_main = null;
                foreach (Camera c in Object.FindObjectsOfType<Camera>()) {
                    if (c == null || !c.IsLive) {
                        continue;
                    }
                    if (c.gameObject.tag == "MainCamera") {
                        s_main = c;
                        break;
                    }
                    if (first == null) {
                        first = c;
                    }
                }
                if (s_main == null) {
                    s_main = first;
                }
                s_mainFrame = Time.frameCount;
                return s_main;
            }
        }

        private bool IsLive { get { return enabled && gameObject.activeInHierarchy; } }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        public float aspect
        {
            get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
        }

        // --- Projection: camera space x right, y up, z forward; the view is 2*orthographicSize high ---

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = orthographicSize, w = orthographicSize * aspect;
            return new Vector3(local.x / (2f * w) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = orthographicSize * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * w, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        /// <summary>z of the result is the distance along the camera's forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        /// <summary>z of the argument is the distance along the camera's forward.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        /// <summary>A ray along the camera's forward from the near plane under the point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            position.z = nearClipPlane;
            return new Ray(ViewportToWorldPoint(position), transform.rotation * Vector3.forward);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
