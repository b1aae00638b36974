// Stand-in for UIWidgets' ObservableList<T>: a list that raises OnChange whenever it changes.
using System.Collections;
using System.Collections.Generic;

namespace UIWidgets
{
    public delegate void OnChange();

    public class ObservableList<T> : IList<T>
    {
        readonly List<T> items = new List<T>();
        int updating;
        bool changed;

        public event OnChange OnChange;

        public ObservableList() { }
        public ObservableList(IEnumerable<T> source) { items.AddRange(source); }

        public T this[int index] { get { return items[index]; } set { items[index] = value; Changed(); } }
        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(T item) { items.Add(item); Changed(); }
        public void AddRange(IEnumerable<T> source) { items.AddRange(source); Changed(); }
        public void Insert(int index, T item) { items.Insert(index, item); Changed(); }
        public bool Remove(T item) { bool removed = items.Remove(item); if (removed) Changed(); return removed; }
        public void RemoveAt(int index) { items.RemoveAt(index); Changed(); }
        public void Clear() { items.Clear(); Changed(); }
        public bool Contains(T item) { return items.Contains(item); }
        public int IndexOf(T item) { return items.IndexOf(item); }
        public void CopyTo(T[] array, int arrayIndex) { items.CopyTo(array, arrayIndex); }
        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }

        /// <summary>Holds OnChange back until the matching EndUpdate, then raises it once.</summary>
        public void BeginUpdate() { updating++; }
        public void EndUpdate() { if (--updating <= 0) { updating = 0; if (changed) Changed(); } }

        void Changed()
        {
            changed = updating > 0;
            if (!changed && OnChange != null) OnChange();
        }
    }
}
