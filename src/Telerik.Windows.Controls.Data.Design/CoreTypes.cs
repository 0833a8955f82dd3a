using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Data.Design
{
    /// <summary>
    /// The type lists that the registration groups into toolbox categories: the control it registers.
    /// The group picker parts it hides from the toolbox get no category.
    /// </summary>
    public static class CoreTypes
    {
        private static IEnumerable<Type> controlTypes = new List<Type>()
        {
            typeof(RadJumpList),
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
