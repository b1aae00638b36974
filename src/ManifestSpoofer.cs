/*
 * Builds a Manifest from inspector values: the active scene's name as the town, the set mission,
 * and m_numAgents agents taken in order from the first saved characters. Each agent gets a random
 * weapon index of 0, 1 or 2, since the integer Range excludes its upper bound.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

namespace Boomtown
{
	public class ManifestSpoofer : MonoBehaviour
	{
		public string m_mission;
		public int m_numAgents;

		public Manifest CreateManifest()
		{
			var manifest = new Manifest();
			manifest.m_town = SceneManager.GetActiveScene().name;
			manifest.m_mission = m_mission;
			manifest.m_numAgents = m_numAgents;
			for(int i = 0; i < m_numAgents; ++i)
			{
				var agent = new Manifest.Agent();
				agent.m_id = Game.Save.m_characters[i].m_id;
				agent.m_weapon = UnityEngine.Random.Range(0,3);
				manifest.m_agents.Add(agent);
			}
			return manifest;
		}
	}
}
