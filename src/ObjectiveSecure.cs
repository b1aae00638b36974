using UnityEngine;
using System;

using Random = UnityEngine.Random;

namespace Boomtown
{
	/// <summary>
	/// Completes while the area reports itself secured. Because it is reversible, losing security
	/// makes it incomplete again.
	/// </summary>
	public class ObjectiveSecure : Objective
	{
		[SerializeField]
		private Area m_area;

		public override bool IsReversible()
		{
			return true;
		}

		public override string UpdatedText
		{
			get
			{
				// Security is a fraction that is floored, so 0.456 shows as "45% secured".
				return Mathf.FloorToInt(m_area.Security * 100f) + "% secured";
			}
		}

		public override bool UpdateComplete()
		{
			return m_area.IsSecured;
		}
	}
}
