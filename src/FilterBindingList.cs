/*
 * Keeps every added item in allItems while the bound list holds only the items that pass the
 * current predicate. The overridden insert, remove, clear and set methods copy each change into
 * allItems. Filter rebuilds the visible list from allItems and raises a Reset event, so any change
 * to the predicate or the enable flag re-runs it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TallyConsoleApplication
{
    public class FilterBindingList<T> : SortableBindingList<T>
    {
        private Predicate<T> predicate;
        private bool filterEnable;
        /// <summary>
        /// Holds the full set; GetUnfilteredList returns this same instance, not a copy.
        /// </summary>
        private SortableBindingList<T> allItems = new SortableBindingList<T>();

        public void ApplyFilter()
        {
            Filter();
        }

        public SortableBindingList<T> GetUnfilteredList()
        {
            return allItems;
        }

        public void SetFilterEnable(Boolean enable)
        {
            filterEnable = enable;
            Filter();
        }

        public Boolean FilterEnabled()
        {
            return filterEnable;
        }

        public void Filter(Predicate<T> Predicate)
        {
            predicate = Predicate;
            // A null predicate leaves filterEnable unchanged, and Filter then lets every item
            // through.
            if (predicate != null) filterEnable = true;
            Filter();
        }

        private void Filter()
        {
            // unsortedItems is cleared and refilled in step with Items, so both hold the same
            // filtered items in allItems order.
            Items.Clear();
            unsortedItems.Clear();
            foreach (T item in allItems)
            {
                if (!filterEnable || predicate == null || predicate(item))
                {
                    Items.Add(item);
                    unsortedItems.Add(item);
                }
            }

            // A Reset with index -1 tells bound controls to reload the whole list.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }


        #region Overridden methods: handle all underlying items
        protected override void InsertItem(int index, T item)
        {
            // Always appended to the end of allItems, whatever the index.
            allItems.Add(item);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // Remove drops the first equal item, so with duplicate values a different copy may
            // leave allItems.
            allItems.Remove(Items[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            allItems.Clear();
            base.ClearItems();
        }

        protected override void SetItem(int index, T item)
        {
            // IndexOf finds the first equal item, so with duplicates the first copy is the one
            // replaced.
            allItems[allItems.IndexOf(Items[index])] = item;
            base.SetItem(index, item);
        }
        #endregion //overridden methods
    }


}
