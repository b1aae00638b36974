// Stand-in for CameraFilterPack's TV vignetting screen filter: a plain component.
using UnityEngine;

public class CameraFilterPack_TV_Vignetting : MonoBehaviour
{
    public float Vignetting = 1f;
}
