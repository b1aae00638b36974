/*
 * Think picks a drop point in the depot zone: a random coal resource item that is not yet full, or
 * a random depot tile if there is none. It sends the owner there holding coal. Execute drops the
 * coal once HasArrived reports arrival, and completes only when the drop succeeds.
 */
using UnityEngine;
using Pathfinding;
using System.Linq;

namespace Boomtown
{
	public sealed class Move_DeliverCoal : Move
	{
		public static string Name = "deliver coal";

		/// <summary>
		/// Compared with Tile.Invalid in HasArrived, so it only counts once TryGetRandomTile has
		/// set it.
		/// </summary>
		private Tile m_destination;

		/// <summary>
		/// Checked with Get in HasArrived, so an item that no longer resolves simply doesn't count
		/// as an arrival.
		/// </summary>
		private ID<Item> m_targetItemID;

		public Move_DeliverCoal(Character owner) : base(owner)
		{
		}

		public static Move Create(Character owner)
		{
			return new Move_DeliverCoal(owner);
		}

		public override void Think()
		{
			// Think runs every tick: a destination is picked only while the owner stands (at the
			// start, or after a drop that failed).
			if (m_owner.IsMoving)
			{
				return;
			}
			var depot = Game.ZoneManager.GetZone(ZoneType.Depot);
			// Matches coal resource items inside the depot zone that still have room, so coal is
			// added to an existing pile before a new tile is used.
			var coalItems = Database<Item>.Find(item => item.m_type == Item.Type.Coal && item.m_zone == depot && item as ResourceItem != null && !(item as ResourceItem).IsFull());
			if (coalItems.Count() > 0)
			{
				// Unity's integer Random.Range excludes the maximum, so with 3 items the index is
				// 0, 1 or 2.
				ID<Item> itemID = coalItems.ElementAt(Random.Range(0, coalItems.Count()));
				Item item; 
				// If the ID no longer resolves, nothing is chosen this tick and Think tries again
				// on the next one.
				if (itemID.Get(out item))
				{
					Game.Log(Game.DebugCategory.AI, m_owner, "Delivering to existing coal tile");
					m_targetItemID = itemID;
					m_owner.Controller.MoveTo(item.GetWorldPosition());
					m_owner.HoldItem(Item.Type.Coal);
				}
			}
			else
			{
				// If the depot has no tile to offer, the owner stays put and Think retries.
				if (depot.TryGetRandomTile(out m_destination))
				{
					Game.Log(Game.DebugCategory.AI, m_owner, "Delivering to empty tile");
					m_owner.Controller.MoveTo(m_destination.ToWorld());
					m_owner.HoldItem(Item.Type.Coal);
				}
			}
		}

		public override bool Execute()
		{
			if (!m_completed && HasArrived())
			{
				var dropResult = m_owner.DropItem(Item.Type.Coal);
				Game.Log(Game.DebugCategory.AI, m_owner, "Delivered coal of result " + dropResult);
				// Any other drop result leaves the move open; once the owner stops, Think chooses
				// a new destination.
				if (dropResult == Inventory.DropItemResult.Success)
				{
					m_completed = true;
				}
			}
			return base.Execute();
		}

		public bool HasArrived()
		{
			bool arrivedToTargetedItem = false;

			Item item;
			if (m_targetItemID.Get(out item))
			{
				arrivedToTargetedItem = m_owner.IsAtPosition(item.GetWorldPosition());
			}

			bool hasArrivedToTile = m_destination != Tile.Invalid && m_owner.IsAtPosition(m_destination);

			// Reaching either the targeted item or the chosen tile counts as arrival.
			return arrivedToTargetedItem ? true : hasArrivedToTile;
		}
	}
}
