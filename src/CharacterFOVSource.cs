/*
 * Keeps the component listed in LOSManager's FOV sources while it is enabled. On enable, it
 * switches itself off if it has no camera. Otherwise it prepares the camera and computes the
 * camera's bounds and frustum planes once.
 */
using UnityEngine;
using LOS;

namespace Boomtown
{
    public sealed class CharacterFOVSource : CharacterLOSSource
    {
        public CharacterFOVSource()
        {
        }
        protected override void OnEnable()
        {
            LOSManager.Instance.AddFOVSource( this );

            enabled &= Assert.Verify( m_Camera != null, "Camera Component missing" );

            if ( enabled )
            {
                LOSHelper.InitSourceCamera( m_Camera );
                m_CameraBounds = LOSHelper.CalculateSourceBounds( m_Camera );
                LOSHelper.ExtractFrustumPlanes( m_FrustumPlanes, m_Camera );
            }
        }
        protected override void OnDisable()
        {
            LOSManager.Instance.RemoveFOVSource( this );
        }
    }

} // namespace Boomtown
