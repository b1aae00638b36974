/*
 * Holds the definition a Plan is built from. CheckPreconditions is true only when
 * MovePreconditions.Check accepts every named move, and it is true for an empty move list.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Boomtown
{

    public class PlanData
    {
		public PlanData( string name, Motivation.Type motivation, int priority, string[] moves, Action<Character> onInterrupt = null )
		{
			m_name = name;
			m_moves = moves;
			m_motivation = motivation;
			m_priority = priority;
            m_onInterrupt = onInterrupt;
		}
		public bool CheckPreconditions( Character character )
		{
			return m_moves.All( ( string move ) => 
			{
				return MovePreconditions.Check( move, character );
			} );
		}
		public string m_name;
		public string[] m_moves;
		public Motivation.Type m_motivation;
		public int m_priority;
        public Action<Character> m_onInterrupt;
    }

} // namespace Boomtown
