/*
 * Chooses a group header template. A group whose first item is a placeholder PartialAppointment
 * with no original gets NoAppointmentsTemplate. Groups with subgroups get RootGroupTemplate, and
 * leaf groups get NestedGroupTemplate.
 */
using System.Linq;
using System.Windows;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Cloud.Calendar.Helpers
{
    public class HeaderTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The item must be a DataGroup; any other item leaves dataGroup null.
            DataGroup dataGroup = item as DataGroup;

            // Only the first item is inspected, so one placeholder at the front marks the whole
            // group as having no appointments.
            if (dataGroup.Items != null && dataGroup.Items.Count() > 0 && dataGroup.Items.ElementAt(0) is PartialAppointment && (dataGroup.Items.ElementAt(0) as PartialAppointment).OriginalAppointment == null)
            {
                return this.NoAppointmentsTemplate;
            }

            if (dataGroup.HasChildGroups)
            {
                return this.RootGroupTemplate;
            }
            else
            {
                return this.NestedGroupTemplate;
            }
        }

        public DataTemplate NoAppointmentsTemplate
        {
            get;
            set;
        }

        public DataTemplate RootGroupTemplate
        {
            get;
            set;
        }

        public DataTemplate NestedGroupTemplate
        {
            get;
            set;
        }
    }
}
