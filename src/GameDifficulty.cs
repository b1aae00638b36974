/*
 * Immutable set of tuning numbers chosen once from a Difficulty value: the constructor's switch
 * writes every readonly field, so changing level needs a new instance.
 */
using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Avoid loading a difficulty while the game is already going
    /// </summary>
    public class GameDifficulty
    {
        public readonly float m_friendlyHealthScale;
        public readonly float m_hostileHealthScale;
        public readonly float m_hostileFiringSpeedScale;
        public readonly float m_acquireSpeedAtMinDistance;
        public readonly float m_acquireSpeedAtMaxDistance;
        public readonly float m_recognitionTime;
        public readonly float m_shareThreatTime;

        public GameDifficulty(Difficulty difficulty)
        {
            // Each branch assigns all seven fields; a case that skipped one would leave it at 0,
            // the default for a float field.
            switch(difficulty)
            {
                case Difficulty.Easy:
                    m_friendlyHealthScale = 1.2f;
                    m_hostileHealthScale = 0.75f;
                    m_hostileFiringSpeedScale = 0.75f;
                    // In every level the min-distance acquire speed is above the max-distance one:
                    // 3.5 vs 1.25 here, 5 vs 1.5 on Normal, 10 vs 2 on Hard.
                    m_acquireSpeedAtMinDistance = 3.5f;
                    m_acquireSpeedAtMaxDistance = 1.25f;
                    m_recognitionTime = 0.5f;
                    m_shareThreatTime = 3f;
                break;

                case Difficulty.Normal:
                // Normal doubles as the fallback, so any Difficulty value without its own case
                // gets these numbers.
                default:
                    m_friendlyHealthScale = 1f;
                    m_hostileHealthScale = 1f;
                    m_hostileFiringSpeedScale = 1f;
                    m_acquireSpeedAtMinDistance = 5f;
                    m_acquireSpeedAtMaxDistance = 1.5f;
                    // 3/8 evaluates to 0.375, between Hard's 0.25 and Easy's 0.5.
                    m_recognitionTime = (3.0f / 8.0f);
                    m_shareThreatTime = 2f;
                break;

                case Difficulty.Hard:
                    m_friendlyHealthScale = 1f;
                    m_hostileHealthScale = 1.25f;
                    m_hostileFiringSpeedScale = 1f;
                    m_acquireSpeedAtMinDistance = 10f;
                    m_acquireSpeedAtMaxDistance = 2f;
                    m_recognitionTime = 0.25f;
                    m_shareThreatTime = 1f;
                break;
            }
        }

    }
}
