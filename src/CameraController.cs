/*
 * Keeps an orthographic camera inside the bounds of the scene's CameraVolume. Start finds the
 * volume once, stores its bounds, and sets the player input's minimum zoom to the larger of the
 * two zooms at which the view exactly spans the volume's width or depth. Each Update recomputes
 * the orthographic size from Zoom and PixelToUnits. It then clamps the camera's x and z position,
 * unless a mission has taken manual control of the camera.
 */
using UnityEngine;
using System;

namespace Boomtown
{
    [RequireComponent(typeof(Camera))]
    public class CameraController : MonoBehaviour
    {
        public Camera Camera { get; private set; }
        public Bounds Bounds { get { return m_boundingBox; } }

        private CameraVolume m_volume;
        private Bounds m_boundingBox;
        public float Zoom = 1;
        public float PixelToUnits = 100;

        void Awake()
        {
            Camera = GetComponent<Camera>();
        }

        void Start()
        {
            m_volume = FindObjectOfType<CameraVolume>();
            // Turns the component off when no volume exists, so Update never clamps against empty
            // bounds.
            enabled &= LOS.Assert.Verify(m_volume != null, "CameraVolume missing.");
            if (m_volume == null) {
                return;
            }
            m_boundingBox = m_volume.GetBounds();
            {
                // A 1920-pixel-wide view at 100 pixels per unit over bounds 38.4 units wide gives
                // 0.5; at that zoom the view covers 1920 / (100 * 0.5) = 38.4 units.
                var zoom_horizontal = Camera.pixelRect.width / PixelToUnits / Bounds.size.x;
                var zoom_vertical = Camera.pixelRect.height / PixelToUnits / Bounds.size.z;
                Game.PlayerInput.SetCameraZoomMin(Math.Max(zoom_horizontal, zoom_vertical));
            }
        }

        void Update()
        {
            // Autozoom
            AdjustZoom();
            // Block camera movement during scripted sequences
            if (Game.Instance.MissionModule != null && Game.Instance.MissionModule.ManualCamera) {
                return;
            }
            // Force position in bounds
            ForceInbounds();
        }

        void AdjustZoom()
        {
            // Orthographic size is half the visible height in world units; a height of 1080 at
            // Zoom 1 and 100 pixels per unit gives 5.4, so the view shows 10.8 units.
            Camera.orthographicSize = (Camera.pixelRect.height / (2 * Zoom * PixelToUnits));
        }

        void ForceInbounds()
        {
            // N.B. x/z are intentional. This is effectively 2D, but 3D world.
            var screen_width = Screen.width / (PixelToUnits * Zoom);
            var screen_height = Screen.height / (PixelToUnits * Zoom);
            // Shrinks the allowed range by half the visible span on each side, so the view's edges
            // stay inside the bounds rather than just its centre.
            var max_x = m_boundingBox.max.x - screen_width * 0.5f;
            var min_x = m_boundingBox.min.x + screen_width * 0.5f;
            var max_z = m_boundingBox.max.z - screen_height * 0.5f;
            var min_z = m_boundingBox.min.z + screen_height * 0.5f;
            var pos = transform.position;
            pos.x = Mathf.Clamp(pos.x, min_x, max_x);
            pos.z = Mathf.Clamp(pos.z, min_z, max_z);
            transform.position = pos;
        }
    }
}
