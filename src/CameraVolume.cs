/*
 * Gives a DungeonArchitect volume its own gizmo colours, a blue wire and a translucent blue fill,
 * set just before the base gizmo draws.
 */
using UnityEngine;
using DungeonArchitect;

namespace Boomtown
{
    public class CameraVolume : Volume
    {
        private bool m_colorsSet;

        private void SetColors() {
            if (m_colorsSet) {
                return;
            }
            COLOR_WIRE = new Color(0f, 0.125f, 1f, 1f);
            // An alpha of zero leaves the fill invisible while the volume is deselected.
            COLOR_SOLID_DESELECTED = new Color(0.25f, 0.5f, 1f, 0f);
            COLOR_SOLID = new Color(0.25f, 0.5f, 1f, 0.1f);
        }

        protected override void DrawGizmo(bool selected) {
            SetColors();
            base.DrawGizmo(selected);
        }
    }
}
