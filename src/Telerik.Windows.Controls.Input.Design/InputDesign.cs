/*
 * Two design-time initializers whose InitializeDefaults overrides add nothing of their own, each
 * handing the model item straight to DefaultInitializer's base defaults.
 */
using Microsoft.Windows.Design.Model;

namespace Telerik.Windows.Controls.Input.Design
{
    public class DateTimePickerInitializer : DefaultInitializer
    {
        public override void InitializeDefaults(ModelItem item)
        {
            base.InitializeDefaults(item);
        }
    }

    public class NumericUpDownInitializer : DefaultInitializer
    {
        public override void InitializeDefaults(ModelItem item)
        {
            // Same pass-through as the date-time picker initializer above.
            base.InitializeDefaults(item);
        }
    }
}
