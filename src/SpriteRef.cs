/*
 * Exposes colors, marker sprites and building art assigned to a scene component through static
 * properties, so any code can read them without holding a reference. The first instance to run
 * Awake becomes the shared one and every static getter reads through it, so reading any property
 * before that Awake throws a NullReferenceException. Colors come back as copies since Color is a
 * struct, while arrays, the dictionary and Unity objects are returned as shared references.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
  public class SpriteRef : MonoBehaviour
  {
    /// <summary>
    /// Set once by the first Awake and never cleared here, so later instances are ignored.
    /// </summary>
    private static SpriteRef m_instance;
    /// <summary>
    /// PlayerColors returns this same array, so writing into an element changes it for every
    /// reader.
    /// </summary>
    public Color[] m_playerColors;
    public Color m_friendlyWorldColor;
    public Color m_hostileWorldColor;
    public Color m_friendlyWorldLightColor;
    public Color m_hostileWorldLightColor;
    public Color m_friendlyFOVColor;
    public Color m_hostileFOVColor;
    public Color m_markedColor;
    public Color m_bribedColor;
    public Color m_friendlyUILightColor;
    public Color m_friendlyUIDarkColor;
    public Color m_friendlyNonPlayerDarkColor;
    public Color m_hostileUILightColor;
    public Color m_hostileUIDarkColor;
    public Color m_enabledUITextColor;
    public Color m_disabledUITextColor;
    public Color m_completedUITextColor;
    public Color m_victoryFogColor;
    public Color m_defeatFogColor;
    public Color m_lowAmmoColor;
    public Color m_outOfAmmoColor;
    public Color m_bloodyBulletColor;
    public Sprite m_moveMarker;
    public Sprite m_coverMarker;
    public Sprite m_targetMarker;
    public Sprite m_objectiveIcon;
    public Sprite m_completedIcon;
    public Sprite m_selected;
    public Sprite m_marked;
    public Sprite m_normalCover;
    public Sprite m_diveCover;
    /// <summary>
    /// Unity does not serialize dictionaries, so unlike the fields around it this one is not set
    /// from the inspector and stays null until code assigns it.
    /// </summary>
    public Dictionary<BuildingSpriteLoader.Type, Dictionary<string, Sprite[]>> m_buildings;
    public BuildingSpriteRefs[] m_walls;
    public BuildingSpriteRefs[] m_floors;
    public Sprite[] m_fence;
    public Sprite m_jailDoorSide;
    public Sprite m_jailDoorTop;
    public Material m_defaultSpriteMaterial;

    private void Awake()
    {
      // Extra SpriteRef components do not replace the first; their inspector values are never
      // served by the static properties.
      if (SpriteRef.m_instance == null)
        SpriteRef.m_instance = this;
    }

    public static Color[] PlayerColors
    {
      get
      {
        // Throws NullReferenceException if no SpriteRef has run Awake yet, as do all the getters
        // below.
        return SpriteRef.m_instance.m_playerColors;
      }
    }

    /// <summary>
    /// Color is a struct, so this and the other color getters hand out copies; changing a returned
    /// value does not affect the component.
    /// </summary>
    public static Color FriendlyWorldColor
    {
      get
      {
        return SpriteRef.m_instance.m_friendlyWorldColor;
      }
    }

    public static Color HostileWorldColor
    {
      get
      {
        return SpriteRef.m_instance.m_hostileWorldColor;
      }
    }

    public static Color FriendlyWorldLightColor
    {
      get
      {
        return SpriteRef.m_instance.m_friendlyWorldLightColor;
      }
    }

    public static Color HostileWorldLightColor
    {
      get
      {
        return SpriteRef.m_instance.m_hostileWorldLightColor;
      }
    }

    public static Color FriendlyFOVColor
    {
      get
      {
        return SpriteRef.m_instance.m_friendlyFOVColor;
      }
    }

    public static Color HostileFOVColor
    {
      get
      {
        return SpriteRef.m_instance.m_hostileFOVColor;
      }
    }

    public static Color MarkedColor
    {
      get
      {
        return SpriteRef.m_instance.m_markedColor;
      }
    }

    public static Color BribedColor
    {
      get
      {
        return SpriteRef.m_instance.m_bribedColor;
      }
    }

    public static Color FriendlyUILightColor
    {
      get
      {
        return SpriteRef.m_instance.m_friendlyUILightColor;
      }
    }

    public static Color FriendlyUIDarkColor
    {
      get
      {
        return SpriteRef.m_instance.m_friendlyUIDarkColor;
      }
    }

    public static Color FriendlyNonPlayerDarkColor
    {
      get
      {
        return SpriteRef.m_instance.m_friendlyNonPlayerDarkColor;
      }
    }

    public static Color HostileUILightColor
    {
      get
      {
        return SpriteRef.m_instance.m_hostileUILightColor;
      }
    }

    public static Color HostileUIDarkColor
    {
      get
      {
        return SpriteRef.m_instance.m_hostileUIDarkColor;
      }
    }

    public static Color EnabledUITextColor
    {
      get
      {
        return SpriteRef.m_instance.m_enabledUITextColor;
      }
    }

    public static Color DisabledUITextColor
    {
      get
      {
        return SpriteRef.m_instance.m_disabledUITextColor;
      }
    }

    public static Color CompletedUITextColor
    {
      get
      {
        return SpriteRef.m_instance.m_completedUITextColor;
      }
    }

    public static Color VictoryFogColor
    {
      get
      {
        return SpriteRef.m_instance.m_victoryFogColor;
      }
    }

    public static Color DefeatFogColor
    {
      get
      {
        return SpriteRef.m_instance.m_defeatFogColor;
      }
    }

    public static Color LowAmmoColor
    {
      get
      {
        return SpriteRef.m_instance.m_lowAmmoColor;
      }
    }

    public static Color OutOfAmmoColor
    {
      get
      {
        return SpriteRef.m_instance.m_outOfAmmoColor;
      }
    }

    public static Color BloodyBulletColor
    {
      get
      {
        return SpriteRef.m_instance.m_bloodyBulletColor;
      }
    }

    /// <summary>
    /// Sprites and the material below are Unity objects returned by reference; the same asset
    /// instance is shared by all callers.
    /// </summary>
    public static Sprite MoveMarker
    {
      get
      {
        return SpriteRef.m_instance.m_moveMarker;
      }
    }

    public static Sprite CoverMarker
    {
      get
      {
        return SpriteRef.m_instance.m_coverMarker;
      }
    }

    public static Sprite TargetMarker
    {
      get
      {
        return SpriteRef.m_instance.m_targetMarker;
      }
    }

    public static Sprite ObjectiveIcon
    {
      get
      {
        return SpriteRef.m_instance.m_objectiveIcon;
      }
    }

    public static Sprite CompletedIcon
    {
      get
      {
        return SpriteRef.m_instance.m_completedIcon;
      }
    }

    public static Sprite Selected
    {
      get
      {
        return SpriteRef.m_instance.m_selected;
      }
    }

    public static Sprite Marked
    {
      get
      {
        return SpriteRef.m_instance.m_marked;
      }
    }

    public static Sprite NormalCover
    {
      get
      {
        return SpriteRef.m_instance.m_normalCover;
      }
    }

    public static Sprite DiveCover
    {
      get
      {
        return SpriteRef.m_instance.m_diveCover;
      }
    }

    /// <summary>
    /// Two-level lookup by building type, then by string key, yielding sprite arrays; null until
    /// assigned, per the field note.
    /// </summary>
    public static Dictionary<BuildingSpriteLoader.Type, Dictionary<string, Sprite[]>> Buildings
    {
      get
      {
        return SpriteRef.m_instance.m_buildings;
      }
    }

    /// <summary>
    /// Returns the serialized array itself, so edits to its elements are visible to all callers.
    /// </summary>
    public static Sprite[] Fence
    {
      get
      {
        return SpriteRef.m_instance.m_fence;
      }
    }

    public static Sprite JailDoorSide
    {
      get
      {
        return SpriteRef.m_instance.m_jailDoorSide;
      }
    }

    public static Sprite JailDoorTop
    {
      get
      {
        return SpriteRef.m_instance.m_jailDoorTop;
      }
    }

    /// <summary>
    /// Shared material asset; changing its properties through this reference changes it for every
    /// other holder of the reference.
    /// </summary>
    public static Material DefaultSpriteMaterial
    {
      get
      {
        return SpriteRef.m_instance.m_defaultSpriteMaterial;
      }
    }
  }
}
