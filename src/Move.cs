/*
 * Base for a single plan step. Subclasses mark the move done or failed through the two protected
 * flags from Think or an overridden Execute, and Execute reports the state and runs the matching
 * hook.
 */
using UnityEngine;
using Pathfinding;

namespace Boomtown
{
	public abstract class Move
	{
		/// <summary>
		/// Each subclass hides this with its own static Name; those names are the keys used by
		/// MoveFactory and MovePreconditions.
		/// </summary>
		public static string Name = "invalid";

		protected Character m_owner;

		protected bool m_completed = false;
		public bool Completed { get { return m_completed; } }

		protected bool m_failed = false;
		public bool Failed { get { return m_failed; } }

		public Move(Character owner)
		{
			m_owner = owner;
		}

		public abstract void Think();

		/// <summary>
		/// Failure is checked first, so a move with both flags set reports false. The hooks run on
		/// every call while their flag is set, not just once.
		/// </summary>
		public virtual bool Execute()
		{
			if (m_failed)
			{
				OnFailed();
				return false;
			}

			if (m_completed)
			{
				OnComplete();
			}

			return m_completed;
		}

		public virtual float GetCost()
		{
			return 0.0f;
		}

		public virtual void OnComplete() { }
		public virtual void OnFailed() { }
	}

}
