/*
 * Options dialog. Init builds the resolution and anti-aliasing dropdowns and copies the current
 * screen, quality and game settings into the controls. Apply writes every control back and saves
 * the settings. Close only closes the prompt, so changes not yet applied are dropped. Apply needs
 * Init to have run first, because the dropdown indices line up with the lists that Init fills.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
    public class OptionsBox : MonoBehaviour
    {
        [SerializeField]
        private Dropdown m_resolution;
        [SerializeField]
        private Dropdown m_antialiasing;
        [SerializeField]
        private Toggle m_fullscreen;
        [SerializeField]
        private Toggle m_snowFX;
        [SerializeField]
        private Toggle m_softParticles;
        [SerializeField]
        private Toggle m_ambientOcclusion;
        [SerializeField]
        private Slider m_gameVolume;
        [SerializeField]
        private Slider m_musicVolume;
        [SerializeField]
        private Toggle m_edgeScrolling;
        [SerializeField]
        private Toggle m_autoTargeting;

        /// <summary>
        /// Distinct width and height pairs in Screen.resolutions order. Dropdown entry i is list
        /// entry i.
        /// </summary>
        private List<GameResolution> m_availableResolutions = new List<GameResolution>();
        // The dropdown entry Init showed; Apply changes the resolution only when another is chosen.
        private int m_shownResolution;
        private List<string> m_availableAA = new List<string>() { "Off", "2x", "4x", "8x" };
        /// <summary>
        /// Maps the anti-aliasing dropdown index to a sample count, matching the labels above.
        /// </summary>
        private Dictionary<int,int> m_aaLookup = new Dictionary<int, int>()
        {
            { 0, 0 },
            { 1, 2 },
            { 2, 4 },
            { 3, 8 }
        };

        public void Init()
        {
            // Only heights from 720 to 1200 are offered. The same size can appear several times,
            // once per refresh rate, and the Any check collapses those to one entry.
            var options = Screen.resolutions.Where(res => (res.height >= 720 && res.height <= 1200));
            foreach (var res in options)
            {
                if (m_availableResolutions.Any(ar => ar.width == res.width && ar.height == res.height))
                {
                    continue;
                }
                m_availableResolutions.Add(new GameResolution()
                {
                    width = res.width,
                    height = res.height
                });
            }

            

            m_resolution.ClearOptions();
            m_resolution.AddOptions(m_availableResolutions.Select(res => res.width + " x " + res.height).ToList<string>());
            // FindIndex gives -1 when the current size is not in the list, for instance a height
            // outside the filtered range; the dropdown then shows its first entry.
            m_resolution.value = m_availableResolutions.FindIndex(res => res.height == Screen.height && res.width == Screen.width);
            m_shownResolution = m_resolution.value;

            m_antialiasing.ClearOptions();
            m_antialiasing.AddOptions(m_availableAA);
            // Finds the dropdown index for the current sample count. A count missing from the
            // table yields the default pair, whose Key 0 shows "Off".
            m_antialiasing.value = m_aaLookup.FirstOrDefault(x => x.Value == QualitySettings.antiAliasing).Key;
            m_fullscreen.isOn = Screen.fullScreen;
            m_snowFX.isOn = Game.Settings.m_snowFX;
            m_softParticles.isOn = QualitySettings.softParticles;
            m_ambientOcclusion.isOn = Game.Settings.m_ambientOcclusion;
            m_gameVolume.value = Game.Settings.m_gameVolume;
            m_musicVolume.value = Game.Settings.m_musicVolume;
            m_edgeScrolling.isOn = Game.Settings.m_edgeScrolling;
            m_autoTargeting.isOn = Game.Settings.m_autoTarget;
        }

        public void Apply()
        {
            // Reads the list entry for the chosen dropdown index.
            GameResolution res = m_availableResolutions[m_resolution.value];
            // The resolution changes only when the player picked a different entry than the one
            // shown and that size differs from the current screen.
            if (m_resolution.value != m_shownResolution && (Screen.width != res.width || Screen.height != res.height))
            {
                // The resolution is set in full-screen mode here. The line below then sets
                // full-screen from the toggle.
                Screen.SetResolution(res.width, res.height, true);
                Game.Broadcast(Messages.OnResolutionChange, null);
            }

            
            // For example, dropdown index 2 sets 4 samples.
            QualitySettings.antiAliasing = m_aaLookup[m_antialiasing.value];
            Screen.fullScreen = m_fullscreen.isOn;

            Game.Settings.m_snowFX = m_snowFX.isOn;
            Game.Settings.m_ambientOcclusion = m_ambientOcclusion.isOn;
            QualitySettings.softParticles = m_softParticles.isOn;

            Game.Settings.m_gameVolume = m_gameVolume.value;
            Game.Settings.m_musicVolume = m_musicVolume.value;
            // The volumes are stored first, so UpdateVolume works with the new values.
            Frontend.Instance.Music.UpdateVolume();
            Game.Settings.m_edgeScrolling = m_edgeScrolling.isOn;
            Game.Settings.m_autoTarget = m_autoTargeting.isOn;
            // Saving happens last, after every setting has been written.
            Game.SaveSettings();
        }

        public void Close()
        {
            Frontend.Instance.ClosePrompt();
        }
    }
}
