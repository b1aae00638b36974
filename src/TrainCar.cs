/*
 * One car of a train. It records the car kind, shows its sprite only while players can see a
 * checkpoint, tags its footprint in the A* graph, and damages characters it overlaps. SetTrain
 * must be called first, because the trigger handler ignores a car with no train.
 */
using Boomtown;
using Pathfinding;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Boomtown
{
	public class TrainCar : MonoBehaviour
	{
		public enum Type
	    {
			Passenger = 0,
			Coal = 1,
			Supply = 2,
			/// <summary>
			/// Count is the number of car kinds, not a kind itself.
			/// </summary>
			Count = 3,
	    }

		private Type m_type;

		public TrainCar(Type type)
	    {
			m_type = type;
	    }

		public Type GetCarType()
	    {
			return m_type;
	    }

		[SerializeField]
		private SpriteRenderer m_renderer;
		public SpriteRenderer Renderer
	    {
			get { return m_renderer; }
	    }

		[SerializeField]
		private int m_length;

		public int GetLength()
	    {
			return m_length;
	    }

		[SerializeField]
		private Transform m_loadTransform;
		public Transform GetLoadTransform()
	    {
			return m_loadTransform;
	    }

		[SerializeField]
		private BoxCollider m_pathCollision;

		[SerializeField]
		private GameObject m_blocker;

		[SerializeField]
		private Rigidbody m_body;
		[SerializeField]
		private List<Transform> m_losCheckpoints;
		private Train m_train;
		/// <summary>
		/// Taken from the car's own BoxCollider in Awake. It is separate from m_pathCollision,
		/// which is used for graph tagging.
		/// </summary>
		private BoxCollider m_killCollision;

	    private void Awake()
	    {
	        m_killCollision = GetComponent<BoxCollider>();
	    }

	    public void SetTrain(Train train)
	    {
			m_train = train;
		}

		private void LateUpdate()
		{
			// Exists is false on an empty checkpoint list, so such a car stays on layer 0.
			bool isVisible = m_losCheckpoints.Exists(t => Game.CharacterVisibility.IsVisibleToPlayers(t.position));
			m_renderer.gameObject.layer = !isVisible ? 0 : Game.CharacterLayer;
		}

		public void UpdatePath()
	    {
			GraphUpdateObject guo = new GraphUpdateObject(m_pathCollision.bounds);
			guo.modifyTag = true;
			// Only the tags of nodes inside the path collider's bounds change. With updatePhysics
			// false, walkability is not recomputed.
			guo.setTag = (int)SeekPathChecker.RequiredTags.Locomotive;
			guo.updatePhysics = false;
			AstarPath.active.UpdateGraphs(guo);
		}

		public void EnableBlocker(bool value)
	    {
			m_blocker.SetActive(value);
	    }

		private void OnTriggerStay(Collider other)
		{
			if (Game.Time.IsPaused() ||
				m_train == null ||
				!m_train.Kills)
	        {
				return;
	        }
			if (m_train.IsKillingSpeed && 
				other.gameObject.layer == Game.CharacterLayer)
			{
				Character character = other.GetComponent<Character>();
				if (character != null)
				{
					if (m_killCollision.bounds.Contains(character.GetPosition()))
					{
						// The push runs along z, chosen by which side of the car's centre the
						// character is on, and scales with body mass and train speed. Damage is
						// deltaTime × 300, rounded: a deltaTime of 0.02 gives 6.
						var collisionDirection = character.GetPosition().z > transform.position.z ? Vector3.back : Vector3.forward;
						var collisionForce = m_body.mass * m_train.CurrentSpeed * collisionDirection;
						character.ApplyDamage(Mathf.RoundToInt(UnityEngine.Time.deltaTime * 300), collisionForce, null, DamageType.Train, 0);
					}
				}
			}
		}
	}
}
