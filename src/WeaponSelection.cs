/*
 * Makes one weapon slot in the outfitting UI both a drop target and a drag source. The slot is
 * empty when the component's Index is −1; an empty slot shows the tip and hides the icon and text.
 * Drop fills the slot from a list item description, copies its Value into Index and plays a weapon
 * sound. While a drag hovers, CanReceiveDrop shows a dotted preview and DropCanceled removes it. A
 * successful drag out of the slot clears it, and a right click passes the slot to the panel's
 * ReleaseWeapon.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;
using UIWidgets;
using UnityEngine.EventSystems;

namespace Boomtown
{
	public class WeaponSelection : ListViewIconsDragSupport, IDropSupport<ListViewIconsItemDescription>, IPointerDownHandler
	{
		[SerializeField]
		OutfittingPanel m_outfitter;
		[SerializeField]
		GameObject m_tip;

		ListViewIconsItemComponent m_component;

		public int Index { get { return m_component.Index; } }
		public ListViewIconsItemComponent Component { get { return m_component; } }

		void Awake()
		{
			m_component = GetComponent<ListViewIconsItemComponent>();
			m_component.Icon.enabled = false;
			m_component.Text.enabled = false;
			// −1 marks an empty slot, and the rest of the class tests for it.
			m_component.Index = -1;
			m_tip.SetActive(true);
		}

		public override bool CanDrag(PointerEventData eventData)
		{
			// Only a filled slot can be dragged out.
			return m_component.Index != -1;
		}

		public bool CanReceiveDrop(ListViewIconsItemDescription data, PointerEventData eventData)
		{
			// Refuses null data, a −1 value, and slots that are already filled. Accepting also
			// draws the preview, so this check changes what the slot shows.
			if (data == null || data.Value == -1 || m_component.Index != -1)
			{
				return false;
			}
			IndicateDrop(data);
			return true;
		}

		public void Drop(ListViewIconsItemDescription data, PointerEventData eventData)
		{
			m_component.SetData(data);
			// Index now holds the weapon value, for example 1 for the rifle.
			m_component.Index = data.Value;
			m_component.Icon.enabled = true;
			m_component.Text.enabled = true;
			m_tip.SetActive(false);

			// The sound cases follow WeaponNames: 0 revolver, 1 rifle, 2 shotgun.
			switch (data.Value)
			{
				case 0:
					Frontend.Instance.Music.PlayRevolverSlot();
					break;
				case 1:
					Frontend.Instance.Music.PlayRifleSlot();
					break;
				case 2:
					Frontend.Instance.Music.PlayShotgunSlot();
					break;
				default:
					break;
			}
		}

		public void DropCanceled(ListViewIconsItemDescription data, PointerEventData eventData)
		{
			// Uses the same guard as CanReceiveDrop, so the preview is removed only where it could
			// have been drawn.
			if (data == null || data.Value == -1 || m_component.Index != -1)
			{
				return;
			}
			UnindicateDrop();
		}

        public override void Dropped(bool success)
        {
            if (success)
            {
                // A successful drag out empties this slot before the base class handles the drop.
                Clear();
                Frontend.Instance.Music.PlayUnslot();
            }
			base.Dropped(success);
		}

		public void Clear()
		{
			m_component.SetData(null);
			m_component.Index = -1;
			m_component.Icon.enabled = false;
			m_component.Text.enabled = false;
			m_tip.SetActive(true);
		}

		void IndicateDrop(ListViewIconsItemDescription data)
		{
			// The preview sprite is chosen by weapon value, while Index stays −1, so the slot
			// still counts as empty.
			m_component.Icon.sprite = Frontend.Icons.DottedWeapons[data.Value];
			m_component.Icon.SetNativeSize();
			m_component.Icon.color = Color.white;
			m_component.Icon.enabled = true;
			m_tip.SetActive(false);
		}

		void UnindicateDrop()
		{
			// Index and Text are left as they were, since a preview changes neither.
			m_component.SetData(null);
			m_component.Icon.enabled = false;
			m_tip.SetActive(true);
		}

        public void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                m_outfitter.ReleaseWeapon(this, eventData);
                Frontend.Instance.Music.PlayUnslot();
            }
        }
    }
}
