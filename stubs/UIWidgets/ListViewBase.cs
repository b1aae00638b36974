// Stand-in for UIWidgets' ListViewBase and ListViewCustom<TComponent, TItem>: lists with selection.

// A data source shown as one component per item (copies of DefaultItem under its parent), selection by index.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UIWidgets
{
    [Serializable] public class ListViewBaseEvent : UnityEvent<int, ListViewItem> { }

    public abstract class ListViewBase : MonoBehaviour
    {
        /// <summary>Several rows may be selected at once; otherwise a new selection drops the old one.</summary>
        public bool Multiple;
        public ListViewBaseEvent OnSelect = new ListViewBaseEvent();
        public ListViewBaseEvent OnDeselect = new ListViewBaseEvent();

        [NonSerialized] protected List<int> selectedIndices = new List<int>();

        public abstract int GetItemsCount();
        protected abstract ListViewItem GetComponentAt(int index);

        public List<int> SelectedIndices { get { return new List<int>(selectedIndices); } }

        /// <summary>The last selected index, or -1. Setting it selects that row.</summary>
        public int SelectedIndex
        {
            get { return selectedIndices.Count == 0 ? -1 : selectedIndices[selectedIndices.Count - 1]; }
            set { if (value < 0) DeselectAll(); else Select(value); }
        }

        public bool IsSelected(int index) { return selectedIndices.Contains(index); }

        public virtual void Select(int index)
        {
            if (index < 0 || index >= GetItemsCount() || IsSelected(index)) return;
            if (!Multiple) DeselectAll();
            selectedIndices.Add(index);
            InvokeSelect(index);
        }

        public virtual void Deselect(int index)
        {
            if (!selectedIndices.Remove(index)) return;
            OnDeselect.Invoke(index, GetComponentAt(index));
        }

        /// <summary>Toggles a row, as a click on it does.</summary>
        public void Toggle(int index)
        {
            if (IsSelected(index)) Deselect(index); else Select(index);
        }

        public void DeselectAll()
        {
            foreach (int index in SelectedIndices) Deselect(index);
        }

        protected virtual void InvokeSelect(int index)
        {
            OnSelect.Invoke(index, GetComponentAt(index));
        }
    }

    public class ListViewCustom<TComponent, TItem> : ListViewBase where TComponent : ListViewItem
    {
        public TComponent DefaultItem;

        [NonSerialized] protected List<TComponent> components = new List<TComponent>();
        [NonSerialized] ObservableList<TItem> dataSource;
        [NonSerialized] List<TItem> shownItems = new List<TItem>();
        [NonSerialized] bool isInited;

        /// <summary>The row components, component i showing item i.</summary>
        public List<TComponent> Components { get { return components; } }

        public ObservableList<TItem> DataSource
        {
            get { Init(); return dataSource; }
            set
            {
                Init();
                dataSource.OnChange -= UpdateView;
                dataSource = value ?? new ObservableList<TItem>();
                dataSource.OnChange += UpdateView;
                UpdateView();
            }
        }

        public virtual void Init()
        {
            if (isInited) return;
            isInited = true;
            if (DefaultItem == null) DefaultItem = ListViewItem.NewChild<TComponent>(transform, "DefaultItem");
            DefaultItem.gameObject.SetActive(false);
            dataSource = new ObservableList<TItem>();
            dataSource.OnChange += UpdateView;
        }

        protected virtual void Awake() { Init(); }
        public virtual void OnEnable() { Init(); }

        public override int GetItemsCount() { return DataSource.Count; }

        public virtual int Add(TItem item)
        {
            DataSource.Add(item);
            return dataSource.Count - 1;
        }

        /// <summary>Removes the first equal item, deselecting it first; returns its former index or -1.</summary>
        public virtual int Remove(TItem item)
        {
            int index = DataSource.IndexOf(item);
            if (index >= 0) { Deselect(index); dataSource.RemoveAt(index); }
            return index;
        }

        public virtual void Clear() { DataSource.Clear(); }

        public void UpdateItems() { UpdateView(); }

        public void ForEachComponent(Action<TComponent> action) { components.ForEach(action); }

        public TItem SelectedItem { get { int i = SelectedIndex; return i < 0 ? default(TItem) : DataSource[i]; } }
        public List<TItem> SelectedItems { get { return selectedIndices.ConvertAll(i => DataSource[i]); } }
        public TComponent SelectedComponent { get { int i = SelectedIndex; return i < 0 || i >= components.Count ? null : components[i]; } }

        public ScrollRect GetScrollRect()
        {
            var scrollRect = GetComponentInChildren<ScrollRect>();
            return scrollRect != null ? scrollRect : gameObject.AddComponent<ScrollRect>();
        }

        protected override ListViewItem GetComponentAt(int index)
        {
            return index >= 0 && index < components.Count ? components[index] : null;
        }

        protected virtual void SetData(TComponent component, TItem item) { }

        /// <summary>
        /// Makes one component per item (reusing the existing ones in order) and keeps the selection
        /// on the same items; selections whose item is gone are dropped without events.
        /// </summary>
        protected virtual void UpdateView()
        {
            Init();
            for (int i = 0; i < dataSource.Count; i++)
            {
                if (i == components.Count)
                {
                    var component = Instantiate(DefaultItem, DefaultItem.transform.parent);
                    component.gameObject.SetActive(true);
                    components.Add(component);
                }
                components[i].Index = i;
                SetData(components[i], dataSource[i]);
            }
            while (components.Count > dataSource.Count)
            {
                Destroy(components[components.Count - 1].gameObject);
                components.RemoveAt(components.Count - 1);
            }
            var kept = new List<int>();
            foreach (int old in selectedIndices)
            {
                if (old >= shownItems.Count) continue;
                TItem item = shownItems[old];
                int now = old < dataSource.Count && Equals(dataSource[old], item) ? old : dataSource.IndexOf(item);
                if (now >= 0 && !kept.Contains(now)) kept.Add(now);
            }
            selectedIndices = kept;
            shownItems = new List<TItem>(dataSource);
        }
    }
}
