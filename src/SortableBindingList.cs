using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// A BindingList that supports property search, sorting by one of two configured comparers,
    /// restoring the insertion order, and pending sort requests.
    /// </summary>
    public class SortableBindingList<T> : BindingList<T>, ISortableBindingList
    {
        #region constructors
        public SortableBindingList()
        {
        }

        public SortableBindingList(IList<T> list)
        {
            foreach (T item in list)
                Add(item);
        }
        #endregion

        #region methods
        protected override bool SupportsSearchingCore
        {
            get { return true; }
        }

        /// <summary>
        /// Search the BindingList for an item whose PropertyDescriptor specified matches the supplied key.
        /// </summary>
        /// <param name="prop">Column to sort on.</param>
        /// <param name="key">key to search for</param>
        /// <returns>The index in the List where the item is, -1 if not found.</returns>
        protected override int FindCore(PropertyDescriptor prop, object key)
        {
            return FindCore(prop, key, 0);
        }

        /// <summary>
        /// Linear search starting from startItemIdx using Equals. An item whose property is null
        /// is skipped, and a null key returns -1.
        /// </summary>
        protected int FindCore(PropertyDescriptor prop, object key, Int32 startItemIdx)
        {
            PropertyInfo propertyInfo = typeof(T).GetProperty(prop.Name);

            if (key != null)
            {
                T item;
                for (int i = startItemIdx; i < this.Count; ++i)
                {
                    item = this.Items[i];
                    propertyInfo.GetValue(item, null);
                    if (key.Equals(propertyInfo.GetValue(item, null)))
                        return i;
                }
            }
            return -1;
        }

        /// <summary> 
        /// Address way to call the Find method with a string as a key. - Works for strings and ints. 
        /// </summary> 
        /// <param name="property">Property to search on.</param>
        /// <param name="key">Key to search for.</param>
        /// <returns>The integer index of the position where the object was found.</returns>
        public int Find(string property, object key)
        {
            // Check the properties for a property with the specified name. 
            PropertyDescriptor prop = TypeDescriptor.GetProperties(typeof(T)).Find(property, true);
            // If there is not a match, return -1 otherwise pass search to FindCore. 
            return (prop == null) ? -1 : FindCore(prop, key);
        }

        /// <summary>
        /// Lets repeated matches be found by resuming after the previous hit.
        /// </summary>
        public int Find(string property, object key, Int32 startItemIdx)
        {
            // Check the properties for a property with the specified name. 
            PropertyDescriptor prop = TypeDescriptor.GetProperties(typeof(T)).Find(property, true);
            // If there is not a match, return -1 otherwise pass search to FindCore. 
            return (prop == null) ? -1 : FindCore(prop, key, startItemIdx);
        }
        #endregion

        #region properties

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        #endregion

        #region sorting
        bool isSortedValue = false;

        protected override bool IsSortedCore { get { return isSortedValue; } }

        /// <summary>
        /// Sorts in place on Items as a List&lt;T&gt;. Nullable value types count as comparable
        /// when their underlying type is. Other types throw NotSupportedException.
        /// </summary>
        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            /* Get list to sort */
            Type interfaceType = prop.PropertyType.GetInterface("IComparable");

            if (interfaceType == null && prop.PropertyType.IsValueType)
            {
                Type underlyingType = Nullable.GetUnderlyingType(prop.PropertyType);

                if (underlyingType != null)
                {
                    interfaceType = underlyingType.GetInterface("IComparable");
                }
            }

            if (interfaceType != null)
            {
                // The list must implement IComparable to execute this sort
                sortPropertyValue = prop;
                sortDirectionValue = direction;

                // Get list to sort
                System.Collections.Generic.List<T> listRef = this.Items as System.Collections.Generic.List<T>;    // Sort algorithm works from custom handler, but all compare methods call Mode 1 and Mode 2 functions.

                // The comparer is chosen from Config on every sort, so changing the setting only
                // affects later sorts.
                if (Config.TableSortMethod == TableSortMethods.BY_ORDERED_GROUP)
                    listRef.Sort(CompareMode1);
                else
                    listRef.Sort(CompareMode2);

                isSortedValue = true;

                // Let the bindings know that they should
                // refresh their views
                OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));

            }
            else
            {
                // If the property type does not implement
                // IComparable, let the user know.
                throw new NotSupportedException("Cannot sort by " + prop.Name +
                    ". This" + prop.PropertyType.ToString() +
                    " does not implement IComparable");
            }
        }

        /// <summary>
        /// Descending order is produced by negating the ascending result.
        /// </summary>
        private int CompareMode1(T lhs, T rhs)
        {
            int result = OnComparisonSortMode1(lhs, rhs);

            if (sortDirectionValue == ListSortDirection.Descending)
                result = -result;
            return result;
        }

        private int CompareMode2(T lhs, T rhs)
        {
            int result = OnComparisonSortMode2(lhs, rhs);
            if (sortDirectionValue == ListSortDirection.Descending)
                result = -result;
            return result;
        }

        /// <summary>
        /// Null values or null items order before non-null ones (-1), which is contrary to the
        /// inline notes.
        /// </summary>
        private int OnComparisonSortMode1(T lhs, T rhs)
        {
            Object lhsValue = lhs == null ? null : sortPropertyValue.GetValue(lhs);
            Object rhsValue = rhs == null ? null : sortPropertyValue.GetValue(rhs);

            if (lhsValue == null)
            {
                if (rhsValue != null)
                    return -1; // the nulls go after
                return 0; // both are null
            }
            if (rhsValue == null)
                return 1; // the nulls go after

            if (lhsValue.Equals(rhsValue))
                return 0; // both are equal

            // sort here if not equal
            return TokenSort.TokenSortCoreByOrderedGroup(lhsValue, rhsValue);
        }

        private int OnComparisonSortMode2(T lhs, T rhs)
        {
            Object lhsValue = lhs == null ? null : sortPropertyValue.GetValue(lhs);
            Object rhsValue = rhs == null ? null : sortPropertyValue.GetValue(rhs);

            if (lhsValue == null)
            {
                if (rhsValue != null)
                    return -1; // the nulls go after
                return 0; // both are null
            }
            if (rhsValue == null)
                return 1; // the nulls go after

            if (lhsValue.Equals(rhsValue))
                return 0; // both are equal

            // sort here if not equal
            return TokenSort.TokenSortCoreByOrderedSequence(lhsValue, rhsValue);
        }

        /// <summary>
        /// Rebuilds the insertion order by finding each remembered item, or else an item with its
        /// sort value, and swapping it into place. Items that are not found are dropped from
        /// unsortedItems. A match at index 0 is only possible for position 0, where it counts as
        /// found.
        /// </summary>
        protected override void RemoveSortCore()
        {
            ClearPendingSort();

            if (unsortedItems != null && sortPropertyValue != null)
            {
                int i;
                T bp;
                for (int j = 0; j < unsortedItems.Count; )
                {
                    PropertyInfo propertyInfo = typeof(T).GetProperty(sortPropertyValue.Name);
                    i = this.IndexOf((T)unsortedItems[j]);
                    if (i < 0)
                        i = this.Find(sortPropertyValue.Name, propertyInfo.GetValue(unsortedItems[j], null), j);

                    if (i > 0 && i != j)
                    {
                        bp = this[j];

                        this[j] = this[i];
                        this[i] = bp;
                        j++;
                    }
                    else if (i == j)
                    {
                        j++;
                    }
                    else
                    {
                        unsortedItems.RemoveAt(j);
                    }
                }
                isSortedValue = false;

                OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
        }

        public void RemoveSort()
        {
            RemoveSortCore();
        }

        PropertyDescriptor sortPropertyValue;
        protected override PropertyDescriptor SortPropertyCore
        {
            get { return sortPropertyValue; }
        }

        ListSortDirection sortDirectionValue;
        protected override ListSortDirection SortDirectionCore { get { return sortDirectionValue; } }

        public SortOrder CurrentSortOrder
        {
            get
            {
                if (IsSortedCore)
                {
                    if (SortDirectionCore == ListSortDirection.Ascending)
                        return SortOrder.Ascending;
                    else
                        return SortOrder.Descending;
                }
                return SortOrder.None;
            }
        }


        protected ArrayList unsortedItems = new ArrayList();

        /// <summary>
        /// Keeps unsortedItems in step so that RemoveSortCore has an insertion order to restore.
        /// </summary>
        protected override void InsertItem(int sortedIndex, T item)
        {
            // unsortedItems is updated first: a bound grid may add a row from the ListChanged
            // event that base.InsertItem raises (Mono's grid does), which inserts again.
            if (unsortedItems != null)
            {
                unsortedItems.Insert(Math.Min(sortedIndex, unsortedItems.Count), item);
            }
            base.InsertItem(sortedIndex, item);
        }

        /// <summary>
        /// Removes the first item equal to o, which may not be the one at this position when
        /// duplicates exist.
        /// </summary>
        protected override void RemoveItem(int sortedIndex)
        {
            object o = this[sortedIndex];
            base.RemoveItem(sortedIndex);
            if (unsortedItems != null)
            {
                unsortedItems.Remove(o);
            }
        }

        /// <summary>
        /// Overriden to clear un-sorted item list.
        /// </summary>
        protected override void ClearItems()
        {
            ClearPendingSort();
            if (unsortedItems != null)
            {
                unsortedItems.Clear();
            }
            isSortedValue = false;
            base.ClearItems();
        }

        /// <summary>
        /// This is a hack to work around the fact that ConstructionGrid will not
        /// accept an IList of unsorted items with a IList.RemoveSort()
        /// </summary>
        /// <returns></returns>
        public IList GetUnsortedList()
        {
            if (!IsSortedCore)
            {
                return this.ToList();
            }
            return unsortedItems;
        }

        /// <summary>
        /// Returns the name of the property the underlying data store is sorted by.
        /// </summary>
        public string SortPropertyName
        {
            // Throws when no sort has ever been applied, because sortPropertyValue is still null.
            get { return sortPropertyValue.Name; }
        }

        #region nuget_content_ported_here

        public bool HasPendingSortProperties()
        {
            if ((_pendingSortOrder != SortOrder.None) && !string.IsNullOrEmpty(_pendingSortPropertyName))
                return true;

            return false;
        }

        public virtual void SetPendingSortProperties(string sortMemberName, SortOrder sortOrder)
        {
            _pendingSortPropertyName = sortMemberName;
            _pendingSortOrder = sortOrder;
        }

        /// <summary>
        /// Nothing happens when the pending order is None.
        /// </summary>
        public void ApplyPendingSort()
        {
            ApplySort(_pendingSortPropertyName, _pendingSortOrder);
        }

        public void ClearPendingSort()
        {
            _pendingSortOrder = SortOrder.None;
            _pendingSortPropertyName = null;
        }

        /// <summary>
        /// An unknown member name is ignored silently.
        /// </summary>
        public void ApplySort(string sortMemberName, ListSortDirection sortDirection)
        {
            // Check the properties for a property with the specified name. 
            PropertyDescriptor prop = TypeDescriptor.GetProperties(typeof(T)).Find(sortMemberName, true);

            // If there is a match, sort asc/desc using the member name. 
            if (prop != null)
            {
                ApplySortCore(prop, sortDirection);
            }
        }

        public void ApplySort(string sortMemberName, SortOrder sortOrder)
        {
            if (sortOrder != SortOrder.None)
                ApplySort(sortMemberName, (sortOrder == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));

        }

        protected string _pendingSortPropertyName;
        protected System.Windows.Forms.SortOrder _pendingSortOrder;

        #endregion

        #endregion

        #region Dynamic Colum sort "queueing workaround" until able to refactor our database and 
        //        bind it in a way that supports "runtime dynamic sorting / ordering a.k.a pending sort order)
        //        Not ideal but a workaround for now
        bool _hasPendingDynamicSortProperties = false;
        int _dynamicColIndex;
        System.Windows.Forms.SortOrder _dynamicColSortOrder;

        public bool HasPendingDynamicSortProperties
        {
            get { return _hasPendingDynamicSortProperties; }
            set { _hasPendingDynamicSortProperties = value; }
        }

       public Int32 DynamicColSortPropIndex
        {
            get { return _dynamicColIndex; }
            set { _dynamicColIndex = value; }
        }

        public System.Windows.Forms.SortOrder DynamicColSortOrder
        {
            get { return _dynamicColSortOrder; }
            set { _dynamicColSortOrder = value; }
        }
        #endregion
    }
}
