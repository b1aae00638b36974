using System.Collections.Generic;
using System.Linq;

namespace Boomtown {
    /// <summary>
    /// Keeps the town's AI controllers and switches the game music into combat while any of them
    /// faces a threat at combat level or worse, and out of it once none does. The state is looked
    /// at again on every threat detection, whenever a controller comes or goes, and every half
    /// second of the mission's clock, as threats are also forgotten without any detection.
    /// </summary>
    public static class CombatDetector {

        private static List<AIController> m_controllers = new List<AIController>();
        private static TimeManager m_clock;

        public static void Register(AIController controller) {
            m_controllers.RemoveAll(c => c == null);
            if (m_clock != Game.Time) {
                m_clock = Game.Time;
                m_clock.SetTimer(0.5f, () => Evaluate(), null, true);
            }
            m_controllers.Add(controller);
            controller.OnThreatDetected += (threat, level) => Evaluate(level >= ThreatLevel.Combat);
        }

        public static void Unregister(AIController controller) {
            m_controllers.Remove(controller);
            Evaluate();
        }

        private static void Evaluate(bool detectedCombat = false) {
            bool fighting = detectedCombat || m_controllers.Any(c => c != null && c.Threat.GetWorstThreatLevel() >= ThreatLevel.Combat);
            if (fighting != Game.Music.InCombat) {
                if (fighting) {
                    Game.Music.EnterCombat();
                }
                else {
                    Game.Music.ExitCombat();
                }
            }
        }
    }
} // Boomtown namespace
