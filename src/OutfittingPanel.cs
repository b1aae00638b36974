/*
 * Lets the player choose which saved characters go on a mission and give each one a weapon from a
 * pool sized by the mission data. Init reads the slot count from Frontend.Manifest and builds the
 * weapon inventory and the character list. The list's OnSelect and OnDeselect callbacks add and
 * remove Outfit views in m_outfits, and SelectionChanged then updates the title, locks or unlocks
 * the other rows and enables the inventory. Update enables play once every slot is filled and
 * armed, and rebuilds the list if the roster size changes. ParseOutfits turns the selections into
 * manifest agents, and Unload tears the selections down.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UIWidgets;

namespace Boomtown
{
	public class OutfittingPanel : MonoBehaviour
    {
        /// <summary>
        /// Number of agents the mission takes, read from Frontend.Manifest in Init.
        /// </summary>
        private int m_playerSlots;
        private MissionData m_mission;
        [SerializeField]
        private Text m_title;
        [SerializeField]
        private ListViewIcons m_characterList;
        /// <summary>
        /// Keyed by list index, so iteration follows list order. An Outfit whose Weapon is -1 has
        /// no weapon yet.
        /// </summary>
        private SortedDictionary<int, Outfit> m_outfits = new SortedDictionary<int, Outfit>(); // Character outfitting
        [SerializeField]
        private ListViewIcons m_weaponInventory;
        [SerializeField]
        private Text m_weaponInventoryLabel;
        [SerializeField]
        private Image m_weaponInventoryBackground;
        [SerializeField]
        private Button m_playButton;

        /// <summary>
        /// True while the selection count equals m_playerSlots; the play button requires it.
        /// </summary>
        private bool m_locked;
        // The inventory is shown enabled until Init dims it.
        private bool m_inventoryEnabled = true;

        public void Init(MissionData mission)
        {
            m_mission = mission;
            m_playerSlots = Frontend.Manifest.m_numAgents;
            LoadWeapons();
            LoadCharacters();
            UpdateTitle();
            m_playButton.interactable = false;
            m_playButton.gameObject.SetActive(true);
            EnableInventory(false);
        }

        private void Update()
        {
            // Once m_locked is set the count already equals the slot count, so the button also
            // needs every selected outfit to hold a weapon.
            m_playButton.interactable = m_locked && m_outfits.All(outfit => outfit.Value.Weapon != -1);

            // If the roster size changes while the panel is open, all selections are dropped, their
            // weapons go back to the inventory and the list is rebuilt.
            if (m_characterList.GetItemsCount() != Game.Save.m_characters.Count)
            {
                // CreateWeapon ignores -1, so only armed outfits return a weapon to the inventory.
                foreach (var outfit in m_outfits.Values)
                {
                    CreateWeapon(outfit.Weapon);
                    outfit.StopOutfitting();
                }
                m_outfits.Clear();
                m_characterList.OnEnable();
                LoadCharacters();
                // With an empty selection, passing -1 resets the title, unlocks if locked and dims
                // the inventory.
                SelectionChanged(-1);
            }
        }

        public void ReleaseWeapon(WeaponSelection weaponSelection, PointerEventData eventData)
        {
            // The weapon goes back to the inventory through its drop handler before the slot is
            // cleared.
            m_weaponInventory.GetComponent<ListViewIconsDropSupport>().Drop(weaponSelection.Component.Item, eventData);
            weaponSelection.Clear();
        }
        public void QuickDropWeapon(QuickWeaponDrop quickWeaponDrop, PointerEventData eventData)
        {
            bool hasFreeSlot = m_outfits.Any(outfit => outfit.Value.Weapon == -1);
            if (hasFreeSlot)
            {
                // Keys iterate in ascending order, so the free slot with the lowest list index
                // gets the weapon. With no free slot the drop is ignored and the item stays in the
                // inventory.
                var freeSlot = m_outfits.First(outfit => outfit.Value.Weapon == -1).Value;
                freeSlot.WeaponSelection.Drop(quickWeaponDrop.Item, eventData);
                m_weaponInventory.Remove(quickWeaponDrop.Item);
            }
        }
        public void Unload()
        {
            foreach (var outfit in m_outfits.Values)
            {
                outfit.StopOutfitting();
            }
            m_outfits.Clear();
            m_characterList.ForEachComponent(c =>
            {
                // The same filter used in the other passes skips components with a negative index
                // and the list's DefaultItem.
                if (c.Index >= 0 && c != m_characterList.DefaultItem)
                {
                    c.GetComponent<Outfit>().Hide();
                }
            });
            m_locked = false;
            m_playButton.gameObject.SetActive(false);
        }

        private void LoadCharacters()
        {
            m_characterList.Clear();
            foreach (var cs in Game.Save.m_characters)
            {
                var item = new ListViewIconsItemDescription();
                item.Name = cs.m_name.GetFullName();
                item.Icon = cs.m_appearance.m_headSprites[1];
                // Value holds the character's position in Game.Save.m_characters;
                // LoadCharacterInfo and OnSelect use it to find the save again.
                item.Value = Game.Save.m_characters.FindIndex(x => x == cs);
                m_characterList.DataSource.Add(item);
            }
            LoadCharacterInfo();
        }
        private void LoadCharacterInfo()
        {
            m_characterList.ForEachComponent(c =>
            {
                if (c.Index >= 0 && c != m_characterList.DefaultItem)
                {
                    Debug.Log(c.gameObject.name + " locked, index: " + c.Index);
                    var characterInfo = c.GetComponent<CharacterInfo>();
                    // Lookup path is row index, then DataSource Value, then roster entry: a row
                    // whose Value is 2 shows Game.Save.m_characters[2].
                    var cs = Game.Save.m_characters[m_characterList.DataSource[c.Index].Value];
                    characterInfo.Set(cs);
                    c.GetComponent<Outfit>().Show();
                }
            });
        }
        public void SelectionChanged(int lastSelected)
        {
            UpdateTitle();
            int newSelectionCount = m_outfits.Count;
            // Example with 3 slots: picking a third member locks the list, and dropping back to
            // two unlocks it because m_locked is still set.
            if (newSelectionCount == m_playerSlots)
            {
                LockCharacters();
            }
            else if (m_locked)
            {
                UnlockCharacters(lastSelected);
            }
            if (newSelectionCount > 0)
            {
                // The inventory becomes usable as soon as one member is selected.
                EnableInventory(true);
            }
            else
            {
                EnableInventory(false);
            }
        }
        private void UpdateTitle()
        {
            // Example with 2 slots: 0 selected reads "select 2 members", 1 reads "selected 1 of
            // 2", and 2 reads "equip selected members".
            int newSelectionCount = m_outfits.Count;
            if (newSelectionCount == 0)
            {
                m_title.text = "select " + m_playerSlots + " members";
            }
            else if (newSelectionCount == m_playerSlots)
            {
                m_title.text = "equip selected members";
            }
            else
            {
                m_title.text = "selected " + newSelectionCount + " of " + m_playerSlots;
            }
        }
        private void LockCharacters()
        {
            m_locked = true;
            m_characterList.ForEachComponent(c =>
            {
                if (c.Index >= 0 && c != m_characterList.DefaultItem)
                {
                    var outfit = c.GetComponent<Outfit>();
                    // Hides every outfit view that is not selected, so no further member can be
                    // picked while all slots are full.
                    if (outfit != null && !m_outfits.ContainsValue(outfit))
                    {
                        outfit.Hide();
                    }
                }
            });
        }
        private void UnlockCharacters(int lastSelected)
        {
            m_locked = false;
            m_characterList.ForEachComponent(c =>
            {
                if (c.Index >= 0 && c != m_characterList.DefaultItem)
                {
                    var outfit = c.GetComponent<Outfit>();
                    // Unlocking shows every row again, selected or not.
                    outfit.Show();
                }
            });
        }

        public void OnSelect(int index, ListViewItem item)
        {
            var outfit = item.GetComponent<Outfit>();
            // SortedDictionary.Add throws on a key already present, so a row must be deselected
            // before it is selected again.
            m_outfits.Add(index, outfit);
            outfit.StartOutfitting();
            outfit.LoadCharacter(Game.Save.m_characters[m_characterList.DataSource[index].Value]);
            SelectionChanged(index);
        }

        public void OnDeselect(int index, ListViewItem item)
        {
            var outfit = item.GetComponent<Outfit>();
            // The outfit's weapon returns to the inventory before its entry is removed and
            // outfitting stops.
            CreateWeapon(outfit.Weapon);
            m_outfits.Remove(index);
            outfit.StopOutfitting();
            SelectionChanged(index);
        }

        private void LoadWeapons()
        {
            m_weaponInventory.Clear();
            // The inventory lists revolvers (index 0), then rifles (1), then shotguns (2). For
            // example, two revolvers and one shotgun give the items 0, 0, 2.
            for (int i = 0; i < m_mission.Weapons.m_revolvers; i++)
            {
                CreateWeapon(0);
            }
            for (int i = 0; i < m_mission.Weapons.m_rifles; i++)
            {
                CreateWeapon(1);
            }
            for (int i = 0; i < m_mission.Weapons.m_shotguns; i++)
            {
                CreateWeapon(2);
            }
        }

        private void CreateWeapon(int index)
        {
            // A negative value means no weapon and adds nothing. A valid index picks both the name
            // and the icon from tables in the same order.
            if (index < 0) { return; }
            var item = new ListViewIconsItemDescription();
            item.Name = Outfit.WeaponNames[index];
            item.Icon = Frontend.Icons.Weapons[index];
            item.Value = index;
            m_weaponInventory.DataSource.Add(item);
        }

        private void EnableInventory(bool value)
        {
            // A call with the current value does nothing. The field starts true, so Init's first
            // call with false does dim the inventory.
            if (m_inventoryEnabled == value) { return; }
            m_inventoryEnabled = value;
            if (value)
            {
                m_weaponInventoryLabel.color = Frontend.Colors.LightActiveText;
                // Later siblings draw over earlier ones, so the background sits behind the
                // inventory when enabled; when disabled, moving it last puts it over the
                // half-alpha items.
                m_weaponInventoryBackground.transform.SetAsFirstSibling();
                var inventoryCanvasRenders = m_weaponInventory.GetScrollRect().GetComponentsInChildren<CanvasRenderer>();
                inventoryCanvasRenders.ForEach(r => r.SetAlpha(1f));
            }
            else
            {
                m_weaponInventoryLabel.color = Frontend.Colors.LightDisabledText;
                m_weaponInventoryBackground.transform.SetAsLastSibling();
                var inventoryCanvasRenders = m_weaponInventory.GetScrollRect().GetComponentsInChildren<CanvasRenderer>();
                inventoryCanvasRenders.ForEach(r => r.SetAlpha(0.5f));
            }
        }

        public void ParseOutfits()
        {
            // ToList snapshots the selection. Agents are appended in list-index order after any
            // agents already in the manifest.
            foreach (var outfit in m_outfits.Values.ToList())
            {
                var agent = new Manifest.Agent();
                agent.m_id = outfit.Character.m_id;
                agent.m_weapon = outfit.Weapon;
                Frontend.Manifest.m_agents.Add(agent);
            }
        }
    }
}
