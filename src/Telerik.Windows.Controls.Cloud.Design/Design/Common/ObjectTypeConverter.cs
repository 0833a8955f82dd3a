/*
 * Accepts a value of any source type and returns it unchanged, and reports every value as valid. A
 * designer property using it never rejects input, while conversion to other types keeps the base
 * TypeConverter behavior.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Telerik.Windows.Controls.Design.Common
{
    public class ObjectTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value;
        }

        public override bool IsValid(ITypeDescriptorContext context, object value)
        {
            return true;
        }
    }
}
