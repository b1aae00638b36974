using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// A chair or bench that an idle townsperson sits on; one sitter at a time.
    /// </summary>
    public class Seat : Usable, IDatabaseObject
    {
        private ID<Seat> m_id;

        private void Awake()
        {
            m_id = Database<Seat>.Register(this);
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// The way a sitter faces: the seat's own forward on the ground plane.
        /// </summary>
        public Vector3 GetFaceDirection()
        {
            Vector3 direction = transform.forward;
            direction.y = 0f;
            return direction;
        }

        /// <summary>
        /// Releasing also stands the sitter up, so the character no longer counts as sitting.
        /// </summary>
        public override void Release(Character user)
        {
            base.Release(user);
            if (user.Seat == this)
            {
                user.SitDown(null);
            }
        }
    }
}
