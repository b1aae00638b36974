/*
 * Animates a ghost sprite that floats upward after its owner, fading body and face together and
 * deactivating after m_fade seconds of game time. Init must run first to set the start time and
 * detach it.
 */
using UnityEngine;

namespace Boomtown
{
    public class Ghost : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer m_body;
        [SerializeField] private SpriteRenderer m_face;

        private float m_startTime;
        private float m_speed = 1;
        private float m_fade = 2;
        private Color m_color = Color.white;

        public void Init(Character owner) {
            m_startTime = Game.Time.GetGameTime();

            transform.SetParent(null);
            // Detaches from the owner so it moves on its own, and tilts 90 degrees about x to lie
            // in the x/z plane the camera views.
            transform.rotation = Quaternion.Euler(90, 0, 0);
            transform.position = owner.GetCenter();
        }

        private void Update() {
            // Translate works in local space, so after the tilt this moves along world z.
            transform.Translate(Vector3.up * m_speed * Time.deltaTime);

            var color = m_color;
            var time = Game.Time.GetGameTime() - m_startTime;
            // PingPong over 1 raises alpha from 0 to 1 in the first second and lowers it back by
            // two seconds, when the object hides; at 1.5 s alpha is 0.5.
            var pingpong = Mathf.PingPong(time, 1);
            color.a = Mathf.Lerp(0, 1, pingpong);
            m_body.color = color;
            m_face.color = color;

            if (time > m_fade) {
                gameObject.SetActive(false);
            }
        }
    }
}
