using System;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Defines a relation between two objects by specifying the related type and the primary key.
    /// </summary>
    public class RelationAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RelationAttribute" /> class.
        /// </summary>
        public RelationAttribute(Type relatedType, string primaryKey)
        {
            // No check is made here, so a null related type or key name is stored as given.
            this.RelatedType = relatedType;
            // Holds a property name, not a key value; readers must look up a property with this
            // name on the related type.
            this.PrimaryKeyProperty = primaryKey;
        }

        /// <summary>
        /// Gets the type of the related object;
        /// </summary>
        public Type RelatedType { get; private set; }

        /// <summary>
        /// Gets the name of the property that represents the primary key;
        /// </summary>
        /// <value>
        /// The primary key property.
        /// </value>
        public string PrimaryKeyProperty { get; private set; }
    }
}
