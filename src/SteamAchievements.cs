/*
 * Wraps achievement calls to the Steam client, guarding each against a missing Client.Instance;
 * the constants are passed unchanged as achievement identifiers.
 */
using Facepunch.Steamworks;
using UnityEngine;

namespace Boomtown
{
  public static class SteamAchievements
  {
    /// <summary>
    /// Values are used as given, so each must match an identifier the client knows, or Find returns
    /// null and IsUnlocked reports false.
    /// </summary>
    public static readonly string COMPLETE_CAMPAIGN = "COMPLETE_CAMPAIGN";
    public static readonly string COMPLETE_CAMPAIGN_HARD_PERMADEATH = "COMPLETE_CAMPAIGN_HARD_PERMADEATH";
    public static readonly string ESCAPE_ARTIST = "ESCAPE_ARTIST";
    public static readonly string NATURAL_INSTINCT = "NATURAL_INSTINCT";
    public static readonly string PARTTIME_PACIFIST = "PARTTIME_PACIFIST";
    public static readonly string MADE_THE_PAPERS = "MADE_THE_PAPERS";
    public static readonly string SOLDIER_OF_MISFORTUNE = "SOLDIER_OF_MISFORTUNE";
    public static readonly string FIVE_KILLSPREE = "5_KILLSPREE";
    public static readonly string TEN_KILLSPREE = "TEN_KILLSPREE";
    public static readonly string TRANSCONTINENTAL = "TRANSCONTINENTAL";
    public static readonly string AVIAN_TWIN = "AVIAN_TWIN";
    public static readonly string CALCULATED = "CALCULATED";

    /// <summary>
    /// Logs an error and returns false when no client exists; otherwise returns whatever Trigger
    /// reports.
    /// </summary>
    public static bool Unlock(string name)
    {
      if(Client.Instance == null)
      {
        Debug.LogError("Achievement unlock failed. Not connected to Steam.");
        return false;
      }

      return Client.Instance.Achievements.Trigger(name, true);
    }

    /// <summary>
    /// Returns false in three cases: no client, no achievement with that name (both logged), or the
    /// achievement's State being false; so false alone cannot tell them apart.
    /// </summary>
    public static bool IsUnlocked(string name)
    {
      if(Client.Instance == null)
      {
        Debug.LogError("Achievement checking failed. Not connected to Steam.");
        return false;
      }

      Achievement achievement = Client.Instance.Achievements.Find(name);

      if(achievement == null)
      {
        Debug.LogError("Achievement " + name + " does not exist.");
        return false;
      }

      return achievement.State;
    }
  }
}
