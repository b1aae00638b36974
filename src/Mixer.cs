/*
 * Maps 0..1 volume values onto exposed decibel parameters of the current master mixer: the in-game
 * music's mixer while a game is playing, otherwise the frontend's.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Boomtown
{
    public static class Mixer
    {
        public static AudioMixer MasterMixer 
        {
            get
            {
                return Game.IsPlaying
                    ? Game.Music.MasterMixer
                    : Frontend.Instance.Music.MasterMixer;
            }
        }

        /// <summary>
        /// Gain in dB; 0 -> -80dB; 1 -> 0dB
        /// </summary>
        public static void SetGameVolume(float volume)
        {
            MasterMixer.SetFloat("gameVol", ConvertScaleToDB(volume));
        }

        /// <summary>
        /// Gain in dB; 0 -> -80dB; 1 -> 0dB
        /// </summary>
        public static void SetMusicVolume(float volume)
        {
            MasterMixer.SetFloat("musicVol", ConvertScaleToDB(volume));
        }

        /// <summary>
        /// Two linear pieces: 0.25 gives -30 dB, 0.5 gives -15, 0.75 gives -7.5 and 1 gives 0. A
        /// tiny non-zero value gives about -45, and Mathf.Lerp's clamping maps values above 1 to 0
        /// dB.
        /// </summary>
        static float ConvertScaleToDB(float value)
        {
            if (value == 0f)
            {
                return -80f;
            }

            if (value > 0.5f)
            {
                return Mathf.Lerp(-15.0f, 0.0f, (value - 0.5f) * 2.0f);
            }
            else
            {
                return Mathf.Lerp(-45.0f, -15.0f, value * 2.0f);
            }
        }
    }
}
