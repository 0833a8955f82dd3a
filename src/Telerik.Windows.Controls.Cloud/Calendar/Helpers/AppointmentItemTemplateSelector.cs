/*
 * Returns EmptyTemplate for a placeholder PartialAppointment with no original appointment, the
 * same item the header selector treats as "no appointments". Every other item goes to the base
 * selection.
 */
using System.Windows;

namespace Telerik.Windows.Controls.Cloud.Calendar.Helpers
{
    public class AppointmentItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EmptyTemplate
        {
            get;
            set;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is PartialAppointment && (item as PartialAppointment).OriginalAppointment == null)
            {
                return this.EmptyTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
