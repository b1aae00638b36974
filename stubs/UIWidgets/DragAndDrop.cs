// Stand-in for UIWidgets' drag and drop support: DragSupport<T>, IDropSupport<T>, ListViewIcons drag/drop.

// No pointer drags happen here: the host completes one with DragSupport.DragTo(target, eventData).
using UnityEngine;
using UnityEngine.EventSystems;

namespace UIWidgets
{
    public interface IDropSupport<T>
    {
        bool CanReceiveDrop(T data, PointerEventData eventData);
        void Drop(T data, PointerEventData eventData);
        void DropCanceled(T data, PointerEventData eventData);
    }

    public class DragSupport<T> : MonoBehaviour
    {
        /// <summary>The dragged data, taken by InitDrag when a drag starts.</summary>
        public T Data;

        public virtual bool CanDrag(PointerEventData eventData) { return true; }
        protected virtual void InitDrag(PointerEventData eventData) { }
        public virtual void Dropped(bool success) { }

        /// <summary>
        /// A whole drag from this object onto the target object: the first IDropSupport&lt;T&gt; on the
        /// target receives the data if it accepts it, otherwise the drop is canceled. Returns success.
        /// </summary>
        public bool DragTo(GameObject target, PointerEventData eventData)
        {
            if (!CanDrag(eventData)) return false;
            InitDrag(eventData);
            IDropSupport<T> receiver = null;
            foreach (var component in target.GetComponents<MonoBehaviour>())
            {
                if (component is IDropSupport<T>) { receiver = (IDropSupport<T>)component; break; }
            }
            bool success = receiver != null && receiver.CanReceiveDrop(Data, eventData);
            if (success) receiver.Drop(Data, eventData);
            else if (receiver != null) receiver.DropCanceled(Data, eventData);
            Dropped(success);
            return success;
        }
    }

    /// <summary>Drags the row's item; after a successful drop the item leaves the list the row is in.</summary>
    public class ListViewIconsDragSupport : DragSupport<ListViewIconsItemDescription>
    {
        public bool DeleteAfterDrop = true;

        protected override void InitDrag(PointerEventData eventData)
        {
            var component = GetComponent<ListViewIconsItemComponent>();
            Data = component != null ? component.Item : null;
        }

        public override void Dropped(bool success)
        {
            if (success && DeleteAfterDrop)
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    var list = t.GetComponent<ListViewIcons>();
                    if (list != null) { list.Remove(Data); break; }
                }
            }
        }
    }

    /// <summary>Adds a dropped item to the ListViewIcons on the same object.</summary>
    public class ListViewIconsDropSupport : MonoBehaviour, IDropSupport<ListViewIconsItemDescription>
    {
        public bool CanReceiveDrop(ListViewIconsItemDescription data, PointerEventData eventData) { return data != null; }
        public void Drop(ListViewIconsItemDescription data, PointerEventData eventData) { GetComponent<ListViewIcons>().Add(data); }
        public void DropCanceled(ListViewIconsItemDescription data, PointerEventData eventData) { }
    }
}
