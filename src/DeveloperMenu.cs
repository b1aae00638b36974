/*
 * Draws a developer IMGUI panel while the DebugOnly toggle is on. One column holds action buttons,
 * a second holds toggles for debug flags and settings, and cover scores can be drawn over the
 * cover nodes near the selected character. Each toggle compares the GUI result with the stored
 * value and acts only when it changed, so a category fires Game.Instance.ToggleDebug once per
 * click. Cover scores are drawn only when at least one hostile character with a weapon is in line
 * of sight.
 */
using UnityEngine;
using System.Linq;

namespace Boomtown
{
    public class DeveloperMenu : DebugOnly
    {
        /// <summary>
        /// Checkbox states for the debug categories; a change calls ToggleDebug with only the
        /// category, so each box shows this menu's own record of clicks.
        /// </summary>
        private bool m_enableDebugAI = false;
        private bool m_enableDebugCombat = false;
        private bool m_enableDebugMovement = false;
        private bool m_enableDebugInteraction = false;
        private bool m_showCoverScore = false;

        void OnGUI() {
            if (!m_enabled) {
                return;
            }

            // Fixed pixel columns at x 600 and x 760, each 128 wide and as tall as the main
            // camera.
            GUILayout.BeginArea(new Rect(600,0,128,Camera.main.pixelHeight));

            if (GUILayout.Button("Request Train")) {
                // Passes a text command to the game rather than calling the train code directly.
                Game.Instance.Command("TrainManager RequestTrain");
            }
            if (GUILayout.Button("Declare Victory")) {
                Game.Instance.ForceVictory();
            }

            GUILayout.EndArea();
            GUILayout.BeginArea(new Rect(760,0,128,Camera.main.pixelHeight));

            var is_deathless = GUILayout.Toggle(Game.Instance.DebugFlags.Deathless, "Deathless");
            if (Game.Instance.DebugFlags.Deathless != is_deathless) {
                Game.Instance.DebugFlags.Deathless = is_deathless;
            }

            var is_autotarget = GUILayout.Toggle(Game.Settings.m_autoTarget, "Enable Auto-Targeting");
            if (Game.Settings.m_autoTarget != is_autotarget) {
                Game.Settings.m_autoTarget = is_autotarget;
            }

            var top_show_cover = GUILayout.Toggle(m_showCoverScore, "Show Cover Score");
            if (m_showCoverScore != top_show_cover) {
                m_showCoverScore = top_show_cover;
            }

            bool top_enable_ai = GUILayout.Toggle(m_enableDebugAI, "Debug AI");
            if (m_enableDebugAI != top_enable_ai) {
                Game.Instance.ToggleDebug(Game.DebugCategory.AI);
                m_enableDebugAI = top_enable_ai;
            }
            bool top_enable_combat = GUILayout.Toggle(m_enableDebugCombat, "Debug Combat");
            if (m_enableDebugCombat != top_enable_combat) {
                Game.Instance.ToggleDebug(Game.DebugCategory.Combat);
                m_enableDebugCombat = top_enable_combat;
            }
            bool top_enable_move = GUILayout.Toggle(m_enableDebugMovement, "Debug Movement");
            if (m_enableDebugMovement != top_enable_move) {
                Game.Instance.ToggleDebug(Game.DebugCategory.Movement);
                m_enableDebugMovement = top_enable_move;
            }
            bool top_enable_interact = GUILayout.Toggle(m_enableDebugInteraction, "Debug Interaction");
            if (m_enableDebugInteraction != top_enable_interact) {
                Game.Instance.ToggleDebug(Game.DebugCategory.Interaction);
                m_enableDebugInteraction = top_enable_interact;
            }
            GUILayout.EndArea();

            if (m_showCoverScore && Game.PlayerInput.HasSelected) {
                var controller = Game.PlayerInput.SelectedController;
                var chr = controller.GetCharacter();
                var cover = controller.GetCoverInRange();
                // Keeps only characters in line of sight that are hostile to the selected one and
                // carry a weapon.
                var threats = Game.CharacterVisibility.WhoAreInLOS(chr).ToList();
                threats.RemoveAll((threat) => {
                    return !threat.IsHostileTo(chr) || threat.Weapon == null;
                });

                if (threats.Count > 0) {
                    foreach (var node in cover) {
                        var score = controller.GetCoverScore(node, threats);
                        var pos = Camera.main.WorldToScreenPoint(node.GetPosition());
                        // WorldToScreenPoint counts y from the bottom while GUILayout counts from
                        // the top, so y is flipped; at a pixel height of 1080, a point at y 200
                        // draws at 880.
                        pos.y = Camera.main.pixelHeight - pos.y;
                        // Centres a 60 by 30 box on the node's screen point.
                        GUILayout.BeginArea(new Rect(pos.x - 30, pos.y - 15, 60, 30));
                        GUILayout.Box(string.Format("{0:N2}", score));
                        GUILayout.EndArea();
                    }
                }
            }
        }
    }
}
