// Stand-in for UIWidgets' ListViewItem and the item components (string and icons): one row of a list.
using UnityEngine;
using UnityEngine.UI;

namespace UIWidgets
{
    public class ListViewItem : MonoBehaviour
    {
        /// <summary>The row's position in its list (set by the list).</summary>
        public int Index { get; set; }

        /// <summary>A new child object carrying a T, standing in for a part nobody wired.</summary>
        internal static T NewChild<T>(Transform parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            return child.AddComponent<T>();
        }
    }

    public class ListViewStringComponent : ListViewItem
    {
        [SerializeField] Text text;
        /// <summary>The label; a blank one is made when none was wired.</summary>
        public Text Text { get { if (text == null) text = NewChild<Text>(transform, "Text"); return text; } set { text = value; } }

        public virtual void SetData(string text)
        {
            Text.text = text == null ? string.Empty : text;
        }
    }

    [System.Serializable]
    public class ListViewIconsItemDescription
    {
        public Sprite Icon;
        public string Name;
        public int Value;
    }

    public class ListViewIconsItemComponent : ListViewItem
    {
        [SerializeField] Image icon;
        [SerializeField] Text text;

        /// <summary>The icon and the label; blank ones are made when none were wired.</summary>
        public Image Icon { get { if (icon == null) icon = NewChild<Image>(transform, "Icon"); return icon; } set { icon = value; } }
        public Text Text { get { if (text == null) text = NewChild<Text>(transform, "Text"); return text; } set { text = value; } }

        public ListViewIconsItemDescription Item { get; protected set; }

        protected virtual void Awake() { }

        /// <summary>Shows the item's icon and name; null empties the row.</summary>
        public virtual void SetData(ListViewIconsItemDescription item)
        {
            Item = item;
            Icon.sprite = item == null ? null : item.Icon;
            Text.text = item == null ? string.Empty : item.Name;
        }
    }
}
