/*
 * Campaign-wide counters and a kill log, serializable for saving; Sum folds another record into
 * this one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
  [Serializable]
  public class GameStats
  {
    public List<KillStat> m_kills = new List<KillStat>();
    public float m_tacticsTime;
    public int m_windowsBroken;

    public void Sum(GameStats other)
    {
      m_tacticsTime += other.m_tacticsTime;
      m_windowsBroken += other.m_windowsBroken;

      // AddRange copies references, so the KillStat entries end up shared by both lists rather
      // than cloned.
      m_kills.AddRange(other.m_kills);
    }
  }

  [Serializable]
  public class KillStat
  {
    public string m_name;
    public string m_time;
    public string m_occupation;
    public string m_location;
    public string m_tag;
  }
}
