/*
 * Spins the object about a serialized axis by m_speed degrees every physics step, and stops while
 * the time scale is zero.
 */
using UnityEngine;

namespace Boomtown
{
    public class RotateAxis : MonoBehaviour
    {
        [SerializeField] private Vector3 m_axis;
        [SerializeField] private float m_speed;

        private void FixedUpdate() {
            if (Time.timeScale == 0) {
                return;
            }
            transform.Rotate(m_axis, m_speed);
        }
    }
}
