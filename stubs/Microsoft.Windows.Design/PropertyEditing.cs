// Stand-in for the designer framework's property-grid attributes (Microsoft.Windows.Design.PropertyEditing).
using System;

namespace Microsoft.Windows.Design.PropertyEditing
{
    /// <summary>A place in the property grid's order inside a category; a smaller one is listed first.</summary>
    public sealed class PropertyOrder
    {
        private readonly double rank;

        private PropertyOrder(double rank)
        {
            this.rank = rank;
        }

        public static PropertyOrder Early { get; } = new PropertyOrder(-1);

        public static PropertyOrder CreateBefore(PropertyOrder reference)
        {
            return new PropertyOrder(reference.rank - 0.5);
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(PropertyOrder order)
        {
            this.Order = order;
        }

        public PropertyOrder Order { get; private set; }
    }

    /// <summary>Marks a property whose value may be given as element content (e.g. text or any element).</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AlternateContentPropertyAttribute : Attribute
    {
    }
}
