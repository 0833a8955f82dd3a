// Stand-in for the maker's data source types (phone control library): groups, group/sort descriptors over lambdas.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Data
{
    /// <summary>
    /// Sort and group descriptors wrap a key lambda, and Order sorts items by that key in the
    /// descriptor's sort mode; a DataGroup holds its key, items and parent group, and returns
    /// itself as its Value.
    /// </summary>
    public enum ListSortMode
    {
        Ascending,
        Descending,
    }

    public interface IDataSourceItem
    {
        object Value { get; }
    }

    public interface IDataSourceGroup : IDataSourceItem
    {
        IDataSourceGroup ParentGroup { get; }
    }

    /// <summary>A group of items that share a key; Value of an IDataSourceGroup item is its DataGroup.</summary>
    public class DataGroup : IDataSourceGroup
    {
        public DataGroup(object key, IEnumerable<object> items, bool hasChildGroups, IDataSourceGroup parentGroup)
        {
            this.Key = key;
            this.Items = items;
            this.HasChildGroups = hasChildGroups;
            this.ParentGroup = parentGroup;
        }

        public object Key { get; private set; }

        public IEnumerable<object> Items { get; private set; }

        public bool HasChildGroups { get; private set; }

        public IDataSourceGroup ParentGroup { get; private set; }

        public object Value
        {
            get { return this; }
        }
    }

    public abstract class DataDescriptor
    {
        public ListSortMode SortMode { get; set; }

        public abstract object GetKey(object item);

        /// <summary>Orders the items by this descriptor's key in its sort mode.</summary>
        public IEnumerable<object> Order(IEnumerable<object> items)
        {
            return this.SortMode == ListSortMode.Descending ? items.OrderByDescending(this.GetKey) : items.OrderBy(this.GetKey);
        }
    }

    public class GenericSortDescriptor<TElement, TKey> : DataDescriptor
    {
        private readonly Func<TElement, TKey> keySelector;

        public GenericSortDescriptor(Func<TElement, TKey> keySelector)
        {
            this.keySelector = keySelector;
        }

        public override object GetKey(object item)
        {
            return this.keySelector((TElement)item);
        }
    }

    public class GenericGroupDescriptor<TElement, TKey> : GenericSortDescriptor<TElement, TKey>
    {
        public GenericGroupDescriptor(Func<TElement, TKey> keySelector)
            : base(keySelector)
        {
        }
    }
}
