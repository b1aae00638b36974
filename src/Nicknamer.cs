/*
 * Awards one-time nicknames to eligible characters during a mission. AddPlayer admits characters
 * into a pool, and the Check methods, called after stats change, test named rules in a fixed order
 * through CheckRule. The first rule whose condition holds sets the nickname, announces it, drops
 * the character from the pool and marks the rule used, so neither the character nor the rule earns
 * another. Reset undoes this session's state, so UsedRules has to be read before it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
  public class Nicknamer
  {
    /// <summary>
    /// Keys are the strings CheckRule receives, and a missing key makes the indexer throw; each
    /// rule loads its name list when constructed, so all lists load with the Nicknamer.
    /// </summary>
    private Dictionary<string, NicknameRule> m_rules = new Dictionary<string, NicknameRule>
    {
      {"Killer", new KillerRule()},
      {"Tough", new ToughRule()},
      {"Solo", new SoloRule()},
      {"Cover", new CoverRule()},
      {"Lucky", new LuckyRule()},
      {"Quickdraw", new QuickdrawRule()},
      {"Sniper", new SniperRule()},
      {"Crazy", new CrazyRule()},
      {"Evasive", new EvasiveRule()},
      {"Assassin", new AssassinRule()},
      {"Killspree", new KillspreeRule()}
    };

    private const CharacterSave.Assessor.Rank m_minRank = CharacterSave.Assessor.Rank.Veteran;
    private List<Character> m_players = new List<Character>();
    private List<Character> m_nameEarners = new List<Character>();
    private List<string> m_usedRules = new List<string>();

    public List<string> UsedRules { get { return m_usedRules; } }

    public void AddPlayer(Character player)
    {
      if(!CheckPlayer(player))
        return;

      m_players.Add(player);
    }

    /// <summary>
    /// Admits only characters with a save, a rank of at least m_minRank and an empty nick; the rest
    /// are never checked.
    /// </summary>
    private bool CheckPlayer(Character player)
    {
      return player.m_save != null
        && player.m_save.Assess.CurrentRank >= m_minRank
        && string.IsNullOrEmpty(player.m_name.Nick);
    }

    /// <summary>
    /// Order is priority: 6 kills with 3 from cover grants Killer, and Cover stays free for another
    /// character.
    /// </summary>
    public void CheckKill(Character player, PlayerStats stats)
    {
      CheckRule("Killer", player, stats);
      CheckRule("Cover", player, stats);
      CheckRule("Lucky", player, stats);
      CheckRule("Sniper", player, stats);
      CheckRule("Crazy", player, stats);
      CheckRule("Solo", player, stats);
      CheckRule("Assassin", player, stats);
      CheckRule("Tough", player, stats);
    }

    public void CheckEvasion(Character player, PlayerStats stats)
    {
      CheckRule("Evasive", player, stats);
    }

    public void CheckKillSpree(Character player, PlayerStats stats)
    {
      CheckRule("Quickdraw", player, stats);
      CheckRule("Killspree", player, stats);
    }

    /// <summary>
    /// All gates must pass: the character is still in the pool, the rule is in neither the save's
    /// used list nor this session's, and its condition holds, which is evaluated only when the
    /// others pass.
    /// </summary>
    private void CheckRule(string rule, Character player, PlayerStats stats)
    {
      if(m_players.Contains(player)
        && !Game.Save.m_usedNicknameRules.Contains(rule)
        && !m_usedRules.Contains(rule)
        && m_rules[rule].CheckCondition(player, stats))
      {
        // Give nickname
        string nick = m_rules[rule].GenerateName();
        player.m_save.m_name.Nick = nick;
        m_players.Remove(player);
        m_nameEarners.Add(player);
        m_usedRules.Add(rule);

        Game.UI.NicknameBanner.Announce(player, nick);
        player.NotifyNameChange();

        SteamAchievements.Unlock(SteamAchievements.MADE_THE_PAPERS);
      }
    }

    /// <summary>
    /// Blanks the nick of each character that earned one since the last reset and empties every
    /// list, so characters must be added again and UsedRules is lost.
    /// </summary>
    public void Reset()
    {
      m_nameEarners.ForEach(player => player.m_name.Nick = string.Empty);
      m_players.Clear();
      m_nameEarners.Clear();
      m_usedRules.Clear();
    }
  }

  public abstract class NicknameRule
  {
    private List<string> m_names;

    public NicknameRule(List<string> names)
    {
      m_names = names;
    }

    /// <summary>
    /// Rules draw from their shipped list, Resources/Data/Nicknames/ plus the class name without
    /// "Rule" (KillerRule reads Killer).
    /// </summary>
    protected NicknameRule()
    {
      m_names = NameGenerator.LoadList("Data/Nicknames/" + GetType().Name.Replace("Rule", ""));
    }

    /// <summary>
    /// The int Random.Range excludes its max, giving an index from 0 to Count-1; an empty list
    /// yields an out-of-range index.
    /// </summary>
    public string GenerateName()
    {
      return m_names[UnityEngine.Random.Range(0, m_names.Count)];
    }

    public abstract bool CheckCondition(Character player, PlayerStats stats);
  }

  public class KillerRule : NicknameRule
  {
    public const string Name = "Killer";

    public override bool CheckCondition(Character player, PlayerStats stats)
    {
      return stats.m_kills >= 6;
    }
  }

  public class ToughRule : NicknameRule
  {
    public const string Name = "Tough";

    public override bool CheckCondition(Character player, PlayerStats stats)
    {
      // Only CheckKill tests this, so damage taken counts toward it only when the next kill is
      // recorded.
      return stats.m_kills >= 3
        && player.m_save.m_health >= 30
        && stats.m_damageReceived >= 50;
    }
  }

  public class SoloRule : NicknameRule
  {
    public const string Name = "Solo";

    public override bool CheckCondition(Character player, PlayerStats stats)
    {
      return stats.m_soloKills >= 3;
    }
  }

  public class CoverRule : NicknameRule
  {
    public const string Name = "Cover";

    public override bool CheckCondition(Character player, PlayerStats stats)
    {
      return stats.m_killsFromCover >= 3;
    }
  }

  public class LuckyRule : NicknameRule
  {
    public const string Name = "Lucky";

    public override bool CheckCondition(Character player, PlayerStats stats)
    {
      // Tested on each kill, so it can fire from the fourth kill onward, and only while
      // m_damageReceived is still exactly zero.
      return stats.m_kills >= 4
        && stats.m_damageReceived == 0;
    }
  }

  public class QuickdrawRule : NicknameRule
  {
    public const string Name = "Quickdraw";

    public override bool CheckCondition(Character player, PlayerStats stats)
    {
      // Tested from CheckKillSpree, where m_killSpree already holds the best spree, e.g. dexterity
      // 40 and a 3-kill spree qualify.
      return player.m_save.m_dexterity >= 40
        && stats.m_killSpree >= 3;
    }
  }

  public class SniperRule : NicknameRule
  {
    public const string Name = "Sniper";

    public override bool CheckCondition(Character player, PlayerStats stats)
    {
      return player.m_save.m_accuracy >= 30
        && stats.m_farKills >= 3;
    }
  }

  public class CrazyRule : NicknameRule
  {
    public const string Name = "Crazy";

    public override bool CheckCondition(Character player, PlayerStats stats)
    {
      return stats.m_closeKills >= 4;
    }
  }

  public class EvasiveRule : NicknameRule
  {
    public const string Name = "Evasive";

    public override bool CheckCondition(Character player, PlayerStats stats)
    {
      return player.m_save.m_evasion >= 30
        && stats.m_damageEvaded >= 80;
    }
  }

  public class AssassinRule : NicknameRule
  {
    public const string Name = "Assassin";

    public override bool CheckCondition(Character player, PlayerStats stats)
    {
      return stats.m_assassinations >= 5;
    }
  }

  public class KillspreeRule : NicknameRule
  {
    public const string Name = "Killspree";

    public override bool CheckCondition(Character player, PlayerStats stats)
    {
      return stats.m_killSpree >= 4;
    }
  }
}
