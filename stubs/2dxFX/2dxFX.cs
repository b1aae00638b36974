// Stand-in for the 2dxFX sprite effects (outline, plasma shield, negative, destroyed): plain components.
using UnityEngine;

public class _2dxFX_Outline : MonoBehaviour
{
    public float _OutLineSpread = 0.004f;
    public Color _ColorX = Color.white;
}

public class _2dxFX_PlasmaShield : MonoBehaviour
{
    public Color _ColorX = Color.white;
}

public class _2dxFX_Negative : MonoBehaviour
{
    public float Negative = 1f;
}

public class _2dxFX_DestroyedFX : MonoBehaviour
{
    public float Destroyed;
}
