using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown
{
    /// <summary>
    /// The map's statistics screen; WorldScreen shows and hides it with TransitionIn and
    /// TransitionOut. It shows the campaign's totals and each gang member's counters, as
    /// StatManager sums them into the save.
    /// </summary>
    public class StatsScreen : MenuScreen
    {
        [SerializeField]
        private Text m_stats;

        private static readonly string GANG_FORMAT = "Kills: {0}\nTime in tactics mode: {1}\nWindows broken: {2}\n";
        private static readonly string MEMBER_FORMAT = "\n<b>{0}</b>\nKills: {1}  Deaths: {2}  Assists: {3}  Accuracy: {4:P0} ({5} of {6} bullets)\n" +
                                                       "Damage dealt: {7}  received: {8}  evaded: {9}  Best kill spree: {10}  Secures: {11}\n" +
                                                       "Kills by revolver: {12}  shotgun: {13}  rifle: {14}  from cover: {15}  solo: {16}\n" +
                                                       "Assassinations: {17}  Close kills: {18}  Far kills: {19}\n";

        public override void TransitionIn()
        {
            base.TransitionIn();

            GameStats gang = Game.Save.m_stats;
            var text = new StringBuilder();
            text.AppendFormat(GANG_FORMAT, gang.m_kills.Count, TimeManager.ConvertLongTimeToString(gang.m_tacticsTime), gang.m_windowsBroken);
            foreach (CharacterSave member in Game.Save.m_characters)
            {
                PlayerStats stats = member.m_stats;
                // No bullet fired yet counts as no accuracy rather than dividing by zero.
                float accuracy = stats.m_bulletsFired > 0 ? (float)stats.m_bulletsLanded / stats.m_bulletsFired : 0f;
                text.AppendFormat(MEMBER_FORMAT, member.m_name.GetFullName(), stats.m_kills, stats.m_deaths, stats.m_assists,
                    accuracy, stats.m_bulletsLanded, stats.m_bulletsFired, stats.m_damageDealt, stats.m_damageReceived,
                    stats.m_damageEvaded, stats.m_killSpree, stats.m_secures, stats.m_revolverKills, stats.m_shotgunKills,
                    stats.m_rifleKills, stats.m_killsFromCover, stats.m_soloKills, stats.m_assassinations,
                    stats.m_closeKills, stats.m_farKills);
            }
            m_stats.text = text.ToString();
        }
    }
}
