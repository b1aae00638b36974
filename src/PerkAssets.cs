/*
 * Inspector-filled holder for perk colors, effect prefabs and sounds, published as Game.PerkAssets
 * in Awake. The Perk_Bribery and Perk_Elixir constructors read Game.PerkAssets.Sounds, so this
 * component must have woken before those perks are created.
 */
using UnityEngine;

namespace Boomtown
{
    public class PerkAssets : MonoBehaviour
    {
        /// <summary>
        /// Serialized privately and exposed read-only, so values come from the inspector and code
        /// cannot replace them.
        /// </summary>
        [SerializeField]
        private PerkColors m_colors;
        public PerkColors Colors
        {
            get
            {
                return m_colors;
            }
        }

        [SerializeField]
        private PerkEffects m_effects;
        public PerkEffects Effects
        {
            get
            {
                return m_effects;
            }
        }

        [SerializeField]
        private PerkSounds m_sounds;
        public PerkSounds Sounds
        {
            get
            {
                return m_sounds;
            }
        }

        private void Awake()
        {
            Game.PerkAssets = this;
        }
    }

    [System.Serializable]
    public class PerkColors
    {
        public Color Remedy;

        public Color PocketSand;
        /// <summary>
        /// Perk_Bribery copies this color and sets its alpha to 0.6 for the owner's range finder.
        /// </summary>
        public Color Bribery;

        public Gradient KnifeThrow;
    }

    [System.Serializable]
    public class PerkEffects
    {
        public GameObject PocketSand;
        public GameObject KnifeThrow;
    }

    [System.Serializable]
    public class PerkSounds
    {
        public AudioClip RemedyOpen;
        public AudioClip RemedyPour;

        public AudioClip ElixirOpen;

        public AudioClip KnifeThrow;

        public AudioClip BribeGive;

        public AudioClip SandGrabbed;

        public AudioClip Adrenaline;
    }
}
