/*
 * Forwards right-button presses on a list item to the outfitting panel's QuickDropWeapon and
 * passes itself. Item exposes the data of the sibling ListViewIconsItemComponent cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UIWidgets;
using UnityEngine.EventSystems;

namespace Boomtown
{
	public class QuickWeaponDrop : MonoBehaviour, IPointerDownHandler
	{
		[SerializeField]
		OutfittingPanel m_outfitter;

		ListViewIconsItemComponent m_component;

		public ListViewIconsItemDescription Item { get { return m_component.Item; } }
		void Awake()
		{
			m_component = GetComponent<ListViewIconsItemComponent>();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Right)
			{
				m_outfitter.QuickDropWeapon(this, eventData);
			}
		}
	}
}
