/*
 * Lets one character at a time claim an object. Use succeeds only when CanUse allows it, stores
 * the user's ID and hands that user the use point. Release clears the claim only when the caller
 * is the current user. GetUsePosition flattens the use point to height 0.
 */
using UnityEngine;

namespace Boomtown
{
    public class Usable : MonoBehaviour
    {
        [SerializeField] protected Transform m_usePoint = null;
        private ID<Character> m_userId;

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        public Vector3 GetUsePosition()
        {
            Vector3 position = m_usePoint.position;
            position.y = 0;
            return position;
        }

        public virtual bool CanUse()
        {
            Character user;
            // Free when the stored ID resolves to no character, or when the user it resolves to is
            // dead, so a dead user's claim can be taken over.
            return !m_userId.Get(out user) || user.IsDead;
        }

        public Character GetUser()
        {
            Character user;
            if(m_userId.Get(out user))
            {
                return user;
            }
            return null;    
        }

        public virtual bool Use(Character user)
        {
            if (CanUse())
            {
                m_userId = user.GetID();
                user.SetUsePoint(m_usePoint);
                return true;
            }
            return false;
        }

        public virtual void Release(Character user)
        {
            if (m_userId == user.GetID())
            {
                m_userId = ID<Character>.Invalid;
                user.SetUsePoint(null);
            }
        }

        public virtual bool MeetsRequirements(Character user)
        {
            return true;
        }
    }
}
