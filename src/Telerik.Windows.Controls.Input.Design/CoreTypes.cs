using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Input.Design
{
    /// <summary>
    /// The type lists that the registration groups into toolbox categories: the controls it registers
    /// as toolbox-browsable. The parts it hides from the toolbox get no category.
    /// </summary>
    public static class CoreTypes
    {
        private static IEnumerable<Type> controlTypes = new List<Type>()
        {
            typeof(DateTimePicker),
            typeof(DateTimeSelector),
            typeof(RadNumericUpDown),
            typeof(RadListPicker),
            typeof(RadCalendar),
            typeof(RadAutoCompleteBox),
            typeof(RadRating),
            typeof(RadDataForm),
            typeof(RadTimeSpanPicker),
        };

        private static IEnumerable<Type> controlPartsTypes = new List<Type>()
        {
        };

        public static IEnumerable<Type> ControlPartTypes
        {
            get { return controlPartsTypes; }
        }

        public static IEnumerable<Type> ControlTypes
        {
            get { return controlTypes; }
        }
    }
}
