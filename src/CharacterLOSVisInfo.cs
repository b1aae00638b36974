/*
 * Tracks which other characters' FOV sources can see the Character this component sits on.
 * UpdateVisibleSources tests every registered FOV source against this character's center. If the
 * point is within the viewer's range and the ray is unobstructed, the viewer's owner joins
 * CharactersWithLOS. If the point is also inside the viewer camera's horizontal view angle, the
 * owner joins CharactersWithFOV too. The component registers with Game.CharacterVisibility while
 * it is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using LOS;

namespace Boomtown
{

    public sealed class CharacterLOSVisInfo : LOSVisibilityInfo
    {
        Character                 m_owner;
        HashSet<Character>        m_charactersWithLOS = new HashSet<Character>();
        HashSet<Character>        m_charactersWithFOV = new HashSet<Character>();
        public CharacterLOSVisInfo()
        {
        }
        public HashSet<Character> CharactersWithLOS
        {
            get { return m_charactersWithLOS; }
        }
        public HashSet<Character> CharactersWithFOV
        {
            get { return m_charactersWithFOV; }
        }
        public Character Owner
        {
            get { return m_owner; }
        }
        void Awake()
        {
            m_owner = GetComponent<Character>();
        }
        void OnEnable()
        {
            Game.CharacterVisibility.Register( this );
        }
        void OnDisable()
        {
            Game.CharacterVisibility.Unregister( this );
        }
        protected override void UpdateVisibleSources()
        {
            // The loop casts every entry of FOVSources to CharacterFOVSource, so that list must
            // hold only that type or the cast throws.
            foreach ( CharacterFOVSource source in LOSManager.Instance.FOVSources )
            {
                UpdateVisibility( source, m_owner.GetCenter(), m_RaycastLayerMask.value );
            }
        } // UpdateVisibleSources
        protected override void UpdateList( ILOSSource losSource, bool isVisible )
        {
            if ( isVisible )
            {
                VisibleSources.Add( losSource );
            }
            else
            {
                VisibleSources.Remove( losSource );
            }
        }
        private void UpdateVisibility( CharacterFOVSource fovSource, Vector3 point, int layerMask )
        {
            Camera camera = fovSource.SourceCamera;

            // Sources that are not visible or have no camera are skipped, and their owner's
            // entries in both sets stay as they were.
            if ( fovSource.IsVisible && camera != null )
            {
                Vector3 eye = fovSource.transform.position;

                Vector3 rayDir = point - eye;
                // Zeroing y makes both the range test and the view-angle test horizontal, while
                // the raycast below still uses the true 3D points.
                rayDir.y       = 0;
                if ( rayDir.sqrMagnitude > fovSource.Owner.ViewSqrDistance )
                {
                    m_charactersWithLOS.Remove( fovSource.Owner );
                    m_charactersWithFOV.Remove( fovSource.Owner );
                    return;
                }
                rayDir.Normalize();

                if ( LOSHelper.CheckRayConnect( point, eye, fovSource.Owner.ViewDistance, layerMask ) )
                {
                    m_charactersWithLOS.Add( fovSource.Owner );
                    // The point is inside the view when its angle to forward is under half the
                    // camera's field of view. With fieldOfView 60, cos 30° ≈ 0.866, so a target
                    // 45° off forward (dot ≈ 0.707) is in LOS but not in FOV.
                    if ( Vector3.Dot( rayDir, fovSource.transform.forward ) > Mathf.Cos( camera.fieldOfView * 0.5f * Mathf.Deg2Rad ) )
                    {
                        m_charactersWithFOV.Add( fovSource.Owner );
                    }
                    else
                    {
                        m_charactersWithFOV.Remove( fovSource.Owner );
                    }
                }
                else
                {
                    m_charactersWithLOS.Remove( fovSource.Owner );
                    m_charactersWithFOV.Remove( fovSource.Owner );
                }
            }
        }
    }

} // namespace Boomtown
