/*
 * Per-character counters for a mission, serializable; Sum folds one set into another, adding every
 * counter except m_killSpree.
 */
using System;
using UnityEngine;

namespace Boomtown
{
  [Serializable]
  public class PlayerStats
  {
    public int m_kills;
    public int m_assists;
    public int m_deaths;
    public int m_damageDealt;
    public int m_damageReceived;
    public int m_damageEvaded;
    public int m_killSpree;
    public int m_secures;
    public int m_bulletsFired;
    public int m_bulletsLanded;
    public int m_revolverKills;
    public int m_shotgunKills;
    public int m_rifleKills;
    public int m_killsFromCover;
    public int m_soloKills;
    public int m_assassinations;
    public int m_closeKills;
    public int m_farKills;

    /// <summary>
    /// Each call adds the other's counts again, so summing the same stats twice counts them twice.
    /// </summary>
    public void Sum(PlayerStats other)
    {
      m_kills += other.m_kills;
      m_assists += other.m_assists;
      m_deaths += other.m_deaths;
      m_damageDealt += other.m_damageDealt;
      m_damageReceived += other.m_damageReceived;
      m_damageEvaded += other.m_damageEvaded;
      // A spree is a best run, not a total, so merging keeps the larger: 3 and 5 give 5, not 8.
      m_killSpree= Math.Max(m_killSpree, other.m_killSpree);
      m_secures += other.m_secures;
      m_bulletsFired += other.m_bulletsFired;
      m_bulletsLanded += other.m_bulletsLanded;
      m_revolverKills += other.m_revolverKills;
      m_shotgunKills += other.m_shotgunKills;
      m_rifleKills += other.m_rifleKills;
      m_killsFromCover += other.m_killsFromCover;
      m_soloKills += other.m_soloKills;
      m_assassinations += other.m_assassinations;
      m_closeKills += other.m_closeKills;
      m_farKills += other.m_farKills;
    }
  }
}
