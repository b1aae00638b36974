// Stand-in for UIWidgets' ListView (a list of strings) and ListViewIcons (icon + name rows).
using System;
using UnityEngine.Events;

namespace UIWidgets
{
    [Serializable] public class ListViewEvent : UnityEvent<int, string> { }

    public class ListView : ListViewCustom<ListViewStringComponent, string>
    {
        public ListViewEvent OnSelectString = new ListViewEvent();

        protected override void SetData(ListViewStringComponent component, string item) { component.SetData(item); }

        protected override void InvokeSelect(int index)
        {
            base.InvokeSelect(index);
            OnSelectString.Invoke(index, DataSource[index]);
        }
    }

    public class ListViewIcons : ListViewCustom<ListViewIconsItemComponent, ListViewIconsItemDescription>
    {
        protected override void SetData(ListViewIconsItemComponent component, ListViewIconsItemDescription item) { component.SetData(item); }
    }
}
