using Boomtown;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The editor's values for a town's music and its nickname banner: the ambient tracks, the
    /// looping combat track, the stinger sets and the fade times; the banner's slide and hold
    /// times. Clips are blank placeholders named after what they hold.
    /// </summary>
    public static class TownRenown
    {
        public static void WireMusic(GameMusicController music)
        {
            Build.Set(music, "m_ambienceSelection", new[] { Clip("Music/Ambient1"), Clip("Music/Ambient2") });
            Build.Set(music, "m_alertStingers", new[] { Clip("Stingers/Alert") });
            Build.Set(music, "m_dangerStingers", new[] { Clip("Stingers/Danger") });
            Build.Set(music, "m_combatStingers", new[] { Clip("Stingers/Combat") });
            Build.Set(music, "m_defeatStingers", new[] { Clip("Stingers/Defeat") });
            Build.Set(music, "m_combatTransitionInTime", 1f);
            Build.Set(music, "m_combatTransitionOutTime", 2f);
            var ambient = Build.Get<AudioSource>(music, "m_ambientAudio");
            var combat = Build.Get<AudioSource>(music, "m_combatAudio");
            combat.clip = Clip("Music/Combat");
            ambient.loop = combat.loop = true;
        }

        public static void WireNicknameBanner(NicknameBanner banner)
        {
            Build.Set(banner, "m_slideInTime", 0.5f);
            Build.Set(banner, "m_bannerDuration", 3f);
            Build.Set(banner, "m_slideOutTime", 0.5f);
        }

        static AudioClip Clip(string path)
        {
            return Resources.Load<AudioClip>("Sounds/" + path);
        }
    }
}
