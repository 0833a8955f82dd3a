// Stand-in for the maker's data-bound list box and jump list (phone control library): a WPF list box whose items
// raise ItemTap when clicked and Hold on a right click; the jump list sorts its view by its sort descriptors and
// groups the items by its first group descriptor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public enum ScrollState
    {
        NotScrolling,
        Scrolling,
        Flicking,
    }

    public class ScrollStateChangedEventArgs : EventArgs
    {
        public ScrollStateChangedEventArgs(ScrollState newState)
        {
            this.NewState = newState;
        }

        public ScrollState NewState { get; private set; }
    }

    public class ListBoxItemTapEventArgs : EventArgs
    {
        public ListBoxItemTapEventArgs(RadDataBoundListBoxItem item)
        {
            this.Item = item;
        }

        public RadDataBoundListBoxItem Item { get; private set; }
    }

    public class RadDataBoundListBoxItem : ListBoxItem
    {
        public IDataSourceItem AssociatedDataItem { get; internal set; }
    }

    internal class DataSourceItem : IDataSourceItem
    {
        internal DataSourceItem(object value)
        {
            this.Value = value;
        }

        public object Value { get; private set; }
    }

    public class RadDataBoundListBox : ListBox
    {
        public RadDataBoundListBox()
        {
            this.Loaded += this.OnLoaded;
            // Every scroll change is reported as NotScrolling in this stub, so Scrolling and
            // Flicking never arrive, unlike the real list box, which reports when scrolling starts
            // and when it stops.
            this.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler((sender, e) => this.OnScrollStateChanged(new ScrollStateChangedEventArgs(ScrollState.NotScrolling))));
        }

        public event EventHandler<ListBoxItemTapEventArgs> ItemTap;

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        public event EventHandler<GestureEventArgs> Hold;

        /// <summary>
        /// Setting this changes nothing in this stub, unlike the real list box, which then shows a
        /// check box beside each item.
        /// </summary>
        public bool IsCheckModeActive { get; set; }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        protected T GetTemplatePart<T>(string name, bool throwException) where T : class
        {
            return TemplateParts.Find<T>(this, this.GetTemplateChild(name), name, throwException);
        }

        protected virtual void OnItemTap(RadDataBoundListBoxItem item, UIElement container, UIElement originalSource, Point hitPoint)
        {
            EventHandler<ListBoxItemTapEventArgs> handler = this.ItemTap;
            if (handler != null)
            {
                handler(this, new ListBoxItemTapEventArgs(item));
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadDataBoundListBoxItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((RadDataBoundListBoxItem)element).AssociatedDataItem = item as IDataSourceItem ?? new DataSourceItem(item);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            var source = e.OriginalSource as DependencyObject;
            var container = source as RadDataBoundListBoxItem ?? source.FindVisualAncestor<RadDataBoundListBoxItem>();
            if (container != null)
            {
                this.OnItemTap(container, container, source as UIElement, e.GetPosition(container));
            }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            EventHandler<GestureEventArgs> handler = this.Hold;
            if (handler != null)
            {
                handler(this, new GestureEventArgs(e, e.OriginalSource));
            }
        }

        protected virtual void OnScrollStateChanged(ScrollStateChangedEventArgs args)
        {
            EventHandler<ScrollStateChangedEventArgs> handler = this.ScrollStateChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }

    public partial class RadJumpList : RadDataBoundListBox
    {
        public RadJumpList()
        {
            this.SortDescriptors = new ObservableCollection<DataDescriptor>();
            this.GroupDescriptors = new ObservableCollection<DataDescriptor>();
        }

        public ObservableCollection<DataDescriptor> SortDescriptors { get; private set; }

        public ObservableCollection<DataDescriptor> GroupDescriptors { get; private set; }

        public DataTemplate GroupHeaderTemplate { get; set; }

        /// <summary>The top-level groups: the items grouped by the first group descriptor, in that descriptor's order.</summary>
        public IEnumerable<DataGroup> Groups
        {
            get
            {
                var items = this.ItemsSource == null ? new List<object>() : this.ItemsSource.Cast<object>().ToList();
                if (this.GroupDescriptors.Count == 0)
                {
                    return Enumerable.Empty<DataGroup>();
                }

                DataDescriptor descriptor = this.GroupDescriptors[0];
                return descriptor.Order(items).GroupBy(descriptor.GetKey)
                    .Select(group => new DataGroup(group.Key, this.Sort(group), this.GroupDescriptors.Count > 1, null))
                    .ToList();
            }
        }

        /// <summary>
        /// This returns the first group whatever the scroll position, unlike the real jump list,
        /// which gives the item shown at the top of its viewport.
        /// </summary>
        public object TopVisibleItem
        {
            get { return this.Groups.FirstOrDefault(); }
        }

        public object TopVisibleListSourceItem
        {
            get { return this.Groups.FirstOrDefault(); }
        }

        public void BringIntoView(object item)
        {
            var group = item as DataGroup;
            object target = group == null ? item : group.Items.FirstOrDefault();
            if (target != null)
            {
                this.ScrollIntoView(target);
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            var view = newValue == null ? null : CollectionViewSource.GetDefaultView(newValue) as ListCollectionView;
            if (view != null && this.SortDescriptors.Count > 0)
            {
                view.CustomSort = Comparer<object>.Create((x, y) => Comparer<object>.Default.Compare(this.SortDescriptors[0].GetKey(x), this.SortDescriptors[0].GetKey(y)));
            }
        }

        private IEnumerable<object> Sort(IEnumerable<object> items)
        {
            return this.SortDescriptors.Count == 0 ? items.ToList() : this.SortDescriptors[0].Order(items).ToList();
        }
    }
}
