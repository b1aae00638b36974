/*
 * Turns the spawned target into a permanent gang member when executed. It builds a character save
 * from the target's name, gender and appearance, plus new perks, a cost and 50 XP. It then
 * attaches the save to the target, adds it to the game save, lists it in the frontend manifest,
 * and adds the target to the stats.
 */
using UnityEngine;
using System;

namespace Boomtown
{
	public class InstructionRecruit : Instruction
	{
		[SerializeField]
		private CharacterSpawn m_targetSpawn;

		private Character m_target = null;

		private void Awake()
		{
			m_targetSpawn.OnSpawn += delegate(Character target)
			{
				m_target = target;
			};
		}

		public override void Execute()
		{
			// m_jailbroke makes this a once-per-save recruitment. It is set only after a recruit
			// succeeds, so a dead or unspawned target leaves the recruitment available.
			if (Game.Save.m_jailbroke)
			{
				return;
			}

			if (m_target != null && !m_target.IsDead)
			{
				CharacterSave save = new CharacterSave();
				save.m_name = m_target.m_name;
				save.m_gender = m_target.m_gender;
				save.m_appearance = m_target.m_appearance;
				save.m_perks = Game.GeneratePerks();
				save.m_cost = 1000;
				// The tag uses the current local date as full month name, day, and four-digit
				// year.
				save.m_tag = string.Format("Rescued on {0:MMMM d, yyyy}", System.DateTime.Now);
				save.GiveXP(50);
				m_target.SetSave(save);
				Game.Save.m_characters.Add(save);

				Manifest manifest = Frontend.Manifest;
				// The manifest entry holds the new save's id, and m_numAgents is incremented along
				// with the list.
				Manifest.Agent agent = new Manifest.Agent();
				agent.m_id = save.m_id;
				manifest.m_agents.Add(agent);
				manifest.m_numAgents++;
				Game.Stats.AddPlayer(m_target);
				Game.Save.m_jailbroke = true;
			}
		}
	}
}
