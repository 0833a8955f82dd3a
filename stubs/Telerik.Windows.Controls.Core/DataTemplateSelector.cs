// Stand-in for the maker's template selector (phone control library): WPF's selector, so it plugs into ItemTemplateSelector.
namespace Telerik.Windows.Controls
{
    public class DataTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
    }
}
