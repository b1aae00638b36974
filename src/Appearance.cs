/*
 * Holds one character's look: head height, whether the head draws on top, handedness, head and
 * body sprite lists, and for outlaws the gender, set and head/body indices. Only the plain values
 * go through GetObjectData. The sprite lists are marked NonSerialized, so the deserialization
 * constructor rebuilds them by asking Game.AppearanceGenerator for the sprites at the saved
 * indices, which means outlaw sprite sets must already be loaded when a saved Appearance is read
 * back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Boomtown
{
    [System.Serializable]
    public class Appearance : ISerializable
    {
        public float m_headHeight;
        public bool m_headStaysOnTop;
        public bool m_leftHanded;

        [System.NonSerialized]
        public List<Sprite> m_headSprites;
        [System.NonSerialized]
        public List<Sprite> m_bodySprites;

        // /////// Outlaw-specific /////// //

        public Character.Gender m_gender;
        public int m_set;
        public int m_headId;
        public int m_bodyId;

        // /////// Serialization /////// //

        public Appearance() { }

        /// <summary>
        /// Deserialization constructor called through ISerializable; each key read here must match
        /// a key written in GetObjectData.
        /// </summary>
        public Appearance(SerializationInfo info, StreamingContext context)
        {
            m_headHeight = info.GetSingle("head_height");
            m_headStaysOnTop = info.GetBoolean("head_stays_on_top");
            m_leftHanded = info.GetBoolean("left_handed");
            m_gender = (Character.Gender)info.GetValue("gender", typeof(Character.Gender));
            m_set = info.GetInt32("set");
            m_headId = info.GetInt32("head_id");
            m_bodyId = info.GetInt32("body_id");

            // The sprites were never stored, so they are looked up again from gender, set and ids;
            // if those indices no longer exist in the loaded sets, the lookup throws.
            Game.AppearanceGenerator.GetOutlawSprites(m_gender, m_set, m_headId, m_bodyId, out m_headSprites, out m_bodySprites);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("head_height", m_headHeight);
            info.AddValue("head_stays_on_top", m_headStaysOnTop);
            info.AddValue("left_handed", m_leftHanded);
            info.AddValue("gender", m_gender);
            info.AddValue("set", m_set);
            info.AddValue("head_id", m_headId);
            info.AddValue("body_id", m_bodyId);
        }
    }
}
