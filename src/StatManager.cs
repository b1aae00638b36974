/*
 * Collects per-character and campaign-wide statistics during a mission, feeding each relevant
 * change to the nicknamer and to achievement unlocks. Characters must be registered through
 * AddPlayer or the indexer before any Record method counts for them; others are silently ignored.
 * RecordKill also logs a KillStat whose tag is drawn from lists picked by weapon, victim state,
 * distance and circumstance. Save folds the mission totals and used nickname rules into the save.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
  public class StatManager
  {
    /// <summary>
    /// Distances are compared squared: close is up to 3 (9), far is at least 6 (36), 15 (225) or
    /// more also unlocks an achievement, and anything between 3 and 6 counts as neither.
    /// </summary>
    private const float CLOSE_SQR_DISTANCE = 3f * 3f;
    private const float FAR_SQR_DISTANCE = 6f * 6f;
    private const float TRANSCONTINENTAL_SQR_DISTANCE = 15f * 15f;
    /// <summary>
    /// Fallback tags, used only when no reason tag applies and fewer than two circumstances
    /// matched.
    /// </summary>
    private static readonly List<string> m_normalKillTags = new List<string>()
      {
        "Gifted bullets",
        "Leaked too much blood",
        "Does not regenerate",
        "Chose the wrong occupation",
        "Bad at dodging",
        "Unsatisfied with life",
        "Programmed poorly",
        "Fields a generous hitbox",
        "Lived in a simulation",
        "Not lead repellent"
      };
    private static readonly List<string> m_closeKillTags = new List<string>()
      {
        "Claustrophobia",
        "Poor distance gauging",
        "Out-maneuvered",
        "Stood too close to the enemy",
        "Slow reaction time",
        "Could not think of a plan",
      };
    private static readonly List<string> m_farKillTags = new List<string>()
      {
        "Likes standing in the wrong place",
        "Deep thinker",
        "Right place at the right time",
        "On the wrong end of a bet",
        "Became target practice",
      };
    private static readonly List<string> m_assassinationKillTags = new List<string>()
      {
        "Short attention span",
        "Poor peripheral vision",
        "Dislikes surprises",
        "Faced the wrong direction",
        "Forgetful",
        "Goldfish memory",
        "Caught offguard",
        "Unaware of surroundings",
        "Hesitated",
      };
    private static readonly List<string> m_soloKillTags = new List<string>()
      {
        "Bad at duels",
        "Faced an unfair matchup",
        "Overestimated own skills",
        "Slowdraw",
        "Believed in honor",
        "Voted most likely to die",
        "Self-starter",
        "Never completed bucket list"
      };
    private static readonly List<string> m_fleeKillTags = new List<string>()
      {
        "Slower than friends",
        "Lost a foot race",
        "Poor decision maker",
        "Looked back",
        "Chose flight",
        "Poor manners",
        "Overweight",
        "Lagged behind",
      };
    private static readonly List<string> m_surrenderKillTags = new List<string>()
      {
        "Showed fear",
        "Bad judge of character",
        "Negotiated poorly",
        "Easily frightened",
        "Jumps to conclusions",
        "Asked too many questions",
        "Sympathetic to outlaws",
      };
    private static readonly List<string> m_reloadingKillTags = new List<string>()
      {
        "Butter fingers",
        "Failed reloading school",
        "Panicked while reloading",
        "Dropped bullets at a critical moment",
        "Ran out of bullets",
        "Never learned how to reload",
      };
    private static readonly List<string> m_trainKillTags = new List<string>()
      {
        "Fought a train and lost",
        "Crossed the road without looking both ways",
        "Train-racing hobby",
        "Dismembered",
        "Unrecognizable",
      };
    private static readonly List<string> m_knifeKillTags = new List<string>()
      {
        "Shanked",
        "Unable to catch knives",
        "Took a knife to the chest",
        "Met the sharp end",
        "Vulnerable to sharp objects",
      };

    // Total stats
    private GameStats m_gameStats = new GameStats();

    // Mission stats
    private Dictionary<Character, PlayerStats> m_playerStats = new Dictionary<Character, PlayerStats>();
    private Nicknamer m_nicknamer = new Nicknamer();
    private float m_tacticsStartTime;

    public GameStats GameStats { get { return m_gameStats; } }
    /// <summary>
    /// Unlike the Record methods, reading through the indexer registers an unknown character, which
    /// also offers it to the nicknamer.
    /// </summary>
    public PlayerStats this[Character player]
    {
      get
      {
        if(!m_playerStats.ContainsKey(player))
        {
          // Create new stat
          AddPlayer(player);
        }

        return m_playerStats[player];
      }
    }

    /// <summary>
    /// Sum adds rather than overwrites, so each call adds the current totals to the save again;
    /// characters without a save are skipped.
    /// </summary>
    public void Save()
    {
      Game.Save.m_stats.Sum(m_gameStats);
      foreach(var pair in m_playerStats)
      {
        if(pair.Key.m_save != null)
          pair.Key.m_save.m_stats.Sum(pair.Value);
      }

      // Persisting the used rules is what makes CheckRule refuse them in later sessions; Reset
      // empties this list, so Save must come first.
      Game.Save.m_usedNicknameRules.AddRange(m_nicknamer.UsedRules);
    }

    /// <summary>
    /// Pairs a start call with a stop call; realtimeSinceStartup ignores time scale. E.g. start at
    /// 100.0 and stop at 112.5 adds 12.5; a second start before stopping moves the start point.
    /// </summary>
    public void RecordTactics(bool start)
    {
      if(start)
      {
        m_tacticsStartTime = Time.realtimeSinceStartup;
      }
      else
      {
        m_gameStats.m_tacticsTime += Time.realtimeSinceStartup - m_tacticsStartTime;
      }
    }

    public void RecordWindowBroken()
    {
      ++m_gameStats.m_windowsBroken;
    }

    /// <summary>
    /// Duplicate calls are ignored, so the nicknamer is offered each character once, though it may
    /// reject it.
    /// </summary>
    public void AddPlayer(Character player)
    {
      if(m_playerStats.ContainsKey(player))
        return;

      m_playerStats.Add(player, new PlayerStats());
      m_nicknamer.AddPlayer(player);
    }

    private bool Check(Character player)
    {
      return m_playerStats.ContainsKey(player);
    }

    public void RecordKill(Character player, Character victim, DamageType damageType, float sqrDistance, bool fromCover, bool solo, bool assassination)
    {
      if(!Check(player))
        return;

      m_playerStats[player].m_kills++;
      // Counts how many of close/far, solo and assassination apply, from 0 to 3; at 2 or more the
      // normal tags are left out.
      int distanceScore = 0;

      // Reason tags come from weapon and victim state and win outright; during tags are drawn from
      // only when no reason tag exists.
      List<string> reasonTags = new List<string>();
      List<string> during = new List<string>();

      // Gun types only raise their weapon counter; knife and train add reason tags and raise no
      // weapon counter, and any other type does neither.
      switch(damageType)
      {
        case DamageType.Revolver:
          m_playerStats[player].m_revolverKills++;
          break;
        case DamageType.Shotgun:
          m_playerStats[player].m_shotgunKills++;
          break;
        case DamageType.Rifle:
          m_playerStats[player].m_rifleKills++;
          break;
        case DamageType.Knife:
          reasonTags.AddRange(m_knifeKillTags);
          break;
        case DamageType.Train:
          reasonTags.AddRange(m_trainKillTags);
          break;
      }

      if(victim.IsReloading)
      {
        reasonTags.AddRange(m_reloadingKillTags);
      }

      if(victim.AIController != null)
      {
        if(victim.AIController.Fleeing)
        {
          reasonTags.AddRange(m_fleeKillTags);
        }

        if(victim.AIController.Surrendered)
        {
          reasonTags.AddRange(m_surrenderKillTags);
        }
      }

      if(sqrDistance <= CLOSE_SQR_DISTANCE)
      {
        m_playerStats[player].m_closeKills++;
        during.AddRange(m_closeKillTags);
        ++distanceScore;
      }
      else if(sqrDistance >= FAR_SQR_DISTANCE)
      {
        m_playerStats[player].m_farKills++;
        during.AddRange(m_farKillTags);
        ++distanceScore;

        if(sqrDistance >= TRANSCONTINENTAL_SQR_DISTANCE)
          SteamAchievements.Unlock(SteamAchievements.TRANSCONTINENTAL);
      }

      // Cover feeds the stat and the Cover rule but adds no tag and no distanceScore.
      if(fromCover)
      {
        m_playerStats[player].m_killsFromCover++;
      }

      if(solo)
      {
        m_playerStats[player].m_soloKills++;
        during.AddRange(m_soloKillTags);
        ++distanceScore;
      }

      if(assassination)
      {
        m_playerStats[player].m_assassinations++;
        during.AddRange(m_assassinationKillTags);
        ++distanceScore;
      }

      // This keeps during non-empty whenever reasonTags is empty, since a score of 2 or more means
      // two lists were added. E.g. a revolver solo kill at 2 units on a victim neither reloading,
      // fleeing nor surrendered scores 2 and draws only from close and solo tags.
      if(reasonTags.Count == 0 && distanceScore < 2)
      {
        during.AddRange(m_normalKillTags);
      }

      m_nicknamer.CheckKill(player, m_playerStats[player]);

      KillStat stat = new KillStat();
      stat.m_name = victim.m_name.GetFullName();
      stat.m_occupation = victim.m_occupation.ToString();
      // Month name, day and year in the current culture, from local time at the moment of the
      // kill.
      stat.m_time = string.Format("{0:MMMM d, yyyy}", System.DateTime.Now);
      stat.m_location = Frontend.Manifest.m_town;
      // A knife kill on a reloading victim, for instance, picks from the 11 knife and reloading
      // tags and ignores every during tag.
      stat.m_tag = reasonTags.Count > 0
        ? reasonTags[Random.Range(0, reasonTags.Count)]
        : during[Random.Range(0, during.Count)];

      m_gameStats.m_kills.Add(stat);
    }

    public void RecordBulletFired(Character player)
    {
      if(!Check(player))
        return;

      m_playerStats[player].m_bulletsFired++;
    }

    public void RecordBulletLanded(Character player)
    {
      if(!Check(player))
        return;

      m_playerStats[player].m_bulletsLanded++;
    }

    public void RecordSecure(Character player)
    {
      if(!Check(player))
        return;

      m_playerStats[player].m_secures++;
    }

    public void RecordDeath(Character player)
    {
      if(!Check(player))
        return;

      m_playerStats[player].m_deaths++;
    }

    /// <summary>
    /// Evasion is the only damage record that runs a nickname check; received and dealt damage just
    /// update counts.
    /// </summary>
    public void RecordEvasion(Character player, int damage)
    {
      if(!Check(player))
        return;

      m_playerStats[player].m_damageEvaded += damage;
      m_nicknamer.CheckEvasion(player, m_playerStats[player]);
    }

    public void RecordDamageReceived(Character player, int damage)
    {
      if(!Check(player))
        return;

      m_playerStats[player].m_damageReceived += damage;
    }

    public void RecordDamageDealt(Character player, int damage)
    {
      if(!Check(player))
        return;

      m_playerStats[player].m_damageDealt += damage;
    }

    public void RecordAssist(Character player)
    {
      if(!Check(player))
        return;

      m_playerStats[player].m_assists++;
    }

    public void RecordKillSpree(Character player, int kills)
    {
      if(!Check(player))
        return;

      // Keeps the best spree, so a shorter later spree never lowers it, and the rules see that
      // best value.
      m_playerStats[player].m_killSpree = System.Math.Max(kills, m_playerStats[player].m_killSpree);
      m_nicknamer.CheckKillSpree(player, m_playerStats[player]);

      // Exact matches only: a spree reported as 4 and then 6 never unlocks the five-kill
      // achievement.
      if(kills == 5)
        SteamAchievements.Unlock(SteamAchievements.FIVE_KILLSPREE);
      else if(kills == 10)
        SteamAchievements.Unlock(SteamAchievements.TEN_KILLSPREE);
    }

    /// <summary>
    /// Resets only the nicknamer; per-character stats and game totals are kept.
    /// </summary>
    public void Reset()
    {
      m_nicknamer.Reset();
    }
  }
}
