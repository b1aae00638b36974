/*
 * Gives characters spoken reactions. A static library, filled once by Load from Resources folders,
 * maps each gender and reaction type to its clips and is shared by every Voice. Init binds an
 * instance to its character, and Play picks a random clip for that character's gender at a random
 * pitch. Load must run before any Play, since the library is null until then.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
    [RequireComponent(typeof(AudioSource))]
    public class Voice : MonoBehaviour
    {
        AudioSource m_audio;
        Character m_owner;
        bool m_locked;

        float m_minPitch;
        float m_maxPitch;

        const float m_pitchVariation = 0.2f;

        public enum Type
        {
            Alert,
            Hit,
            Death,
            Bribed
        }

        static bool m_loaded;

        const string MALE_ALERT_PATH = "Male/Alert";
        const string MALE_HIT_PATH = "Male/Hit";
        const string MALE_DEATH_PATH = "Male/Death";
        const string MALE_BRIBED_PATH = "Male/Bribed";

        const string FEMALE_ALERT_PATH = "Female/Alert";
        const string FEMALE_HIT_PATH = "Female/Hit";
        const string FEMALE_DEATH_PATH = "Female/Death";
        const string FEMALE_BRIBED_PATH = "Female/Bribed";

        static Dictionary<Character.Gender, Dictionary<Type, AudioClip[]>> LIBRARY;

        public static void Load()
        {
            // Later calls return at once; the flag is set only after every folder has been loaded.
            if (m_loaded)
                return;

            LIBRARY = new Dictionary<Character.Gender, Dictionary<Type, AudioClip[]>>();
            // Each gender needs an inner dictionary first, because the indexed assignments below
            // read the outer entry and would throw KeyNotFoundException without it.
            foreach (Character.Gender gender in System.Enum.GetValues(typeof(Character.Gender))) 
            {
                LIBRARY[gender] = new Dictionary<Type, AudioClip[]>();
            }

            LIBRARY[Character.Gender.Male][Type.Alert] = LoadVoices(MALE_ALERT_PATH);
            LIBRARY[Character.Gender.Male][Type.Hit] = LoadVoices(MALE_HIT_PATH);
            LIBRARY[Character.Gender.Male][Type.Death] = LoadVoices(MALE_DEATH_PATH);
            LIBRARY[Character.Gender.Male][Type.Bribed] = LoadVoices(MALE_BRIBED_PATH);

            LIBRARY[Character.Gender.Female][Type.Alert] = LoadVoices(FEMALE_ALERT_PATH);
            LIBRARY[Character.Gender.Female][Type.Hit] = LoadVoices(FEMALE_HIT_PATH);
            LIBRARY[Character.Gender.Female][Type.Death] = LoadVoices(FEMALE_DEATH_PATH);
            LIBRARY[Character.Gender.Female][Type.Bribed] = LoadVoices(FEMALE_BRIBED_PATH);

            m_loaded = true;
        }

        static AudioClip[] LoadVoices(string path) 
        {
            // Resources.LoadAll returns every AudioClip under that folder, or an empty array if
            // there are none, so the logged count can be zero.
            var audios = Resources.LoadAll<AudioClip>(ResourcePath.VOICES + path);
            Debug.Log($"Loading {audios.Length} voices...");
            return audios;
        }

        public void Init(Character owner)
        {
            // The source is fetched here rather than in Awake, so Init must be called before Play.
            m_audio = GetComponent<AudioSource>();
            m_owner = owner;

            // With the 0.2 pitch variation, pitch falls in 0.8..1.2.
            m_minPitch = 1.0f - m_pitchVariation;
            m_maxPitch = 1.0f + m_pitchVariation;
        }

        public void Play(Type type)
        {
            m_audio.clip = FindAudio(type);
            m_audio.pitch = Random.Range(m_minPitch, m_maxPitch);
            m_audio.Play();
        }

        AudioClip FindAudio(Type type)
        {
            // The owner's gender is read on every call, so the clip set follows the character's
            // current m_gender.
            var sound = LIBRARY[m_owner.m_gender][type];
            return AudioHelper.Random(sound);
        }
    }
}
