// Stand-in for the maker's phone jump list members that only the design-time metadata (006) names: the group picker
// parts, plain WPF-derived classes, and the jump list properties the registration names; no behaviour of their own.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public partial class RadJumpList
    {
        public bool IsGroupPickerEnabled { get; set; }
        public bool IsGroupPickerOpen { get; set; }
        public ItemsPanelTemplate GroupPickerItemsPanel { get; set; }
        public RadAnimation GroupPickerOpenAnimation { get; set; }
        public RadAnimation GroupPickerCloseAnimation { get; set; }
        public DataTemplate GroupPickerItemTemplate { get; set; }
        public System.Windows.Controls.DataTemplateSelector GroupPickerItemTemplateSelector { get; set; }
        public System.Windows.Controls.DataTemplateSelector GroupHeaderTemplateSelector { get; set; }
        public IEnumerable GroupPickerItemsSource { get; set; }
        public object Header { get; set; }
        public DataTemplate HeaderTemplate { get; set; }
        public object Footer { get; set; }
        public DataTemplate FooterTemplate { get; set; }
        public object GroupHeader { get; set; }
        public Style GroupHeaderStyle { get; set; }
        public Style GroupPickerItemStyle { get; set; }
        public ObservableCollection<DataDescriptor> FilterDescriptors { get; } = new ObservableCollection<DataDescriptor>();
    }
}

namespace Telerik.Windows.Controls.JumpList
{
    public class JumpListGroupPicker : System.Windows.Controls.ItemsControl
    {
    }

    public class JumpListGroupPickerItem : System.Windows.Controls.ContentControl
    {
    }
}
