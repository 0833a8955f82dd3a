// Stand-in for the designer framework's metadata API (Microsoft.Windows.Design.Metadata): the attribute table a design
// assembly builds, its builders and callbacks, and the assembly attribute by which the designer finds the registration.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Windows.Design.Metadata
{
    /// <summary>Names the class (an <see cref="IProvideAttributeTable"/>) that the designer creates to get the assembly's table.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ProvideMetadataAttribute : Attribute
    {
        public ProvideMetadataAttribute(Type metadataProviderType)
        {
            this.MetadataProviderType = metadataProviderType;
        }

        public Type MetadataProviderType { get; private set; }
    }

    public interface IProvideAttributeTable
    {
        AttributeTable AttributeTable { get; }
    }

    /// <summary>Fills in the attributes of one type when the designer first asks for that type.</summary>
    public delegate void AttributeCallback(AttributeCallbackBuilder builder);

    /// <summary>Collects the attributes of one type and its members; a null member name stands for the type itself.</summary>
    public class AttributeCallbackBuilder
    {
        private readonly Dictionary<string, List<Attribute>> attributes;

        internal AttributeCallbackBuilder(Dictionary<string, List<Attribute>> attributes)
        {
            this.attributes = attributes;
        }

        public void AddCustomAttributes(params Attribute[] attributes)
        {
            this.AddCustomAttributes(string.Empty, attributes);
        }

        public void AddCustomAttributes(string memberName, params Attribute[] attributes)
        {
            if (!this.attributes.TryGetValue(memberName, out List<Attribute> list))
            {
                this.attributes[memberName] = list = new List<Attribute>();
            }

            list.AddRange(attributes);
        }
    }

    /// <summary>The finished table: callbacks of a type run once, the first time the designer asks for it.</summary>
    public sealed class AttributeTable
    {
        private readonly Dictionary<Type, List<AttributeCallback>> callbacks;
        private readonly Dictionary<Type, Dictionary<string, List<Attribute>>> built = new Dictionary<Type, Dictionary<string, List<Attribute>>>();

        internal AttributeTable(Dictionary<Type, List<AttributeCallback>> callbacks)
        {
            this.callbacks = callbacks;
        }

        internal IEnumerable<KeyValuePair<Type, List<AttributeCallback>>> Callbacks
        {
            get { return this.callbacks; }
        }

        /// <summary>The attributes of a type (memberName null) or of one of its members.</summary>
        public IEnumerable<Attribute> GetCustomAttributes(Type type, string memberName = null)
        {
            if (!this.built.TryGetValue(type, out Dictionary<string, List<Attribute>> members))
            {
                members = new Dictionary<string, List<Attribute>>();
                if (this.callbacks.TryGetValue(type, out List<AttributeCallback> list))
                {
                    var builder = new AttributeCallbackBuilder(members);
                    foreach (AttributeCallback callback in list.ToList())
                    {
                        callback(builder);
                    }
                }

                this.built[type] = members;
            }

            return members.TryGetValue(memberName ?? string.Empty, out List<Attribute> found) ? found : Enumerable.Empty<Attribute>();
        }
    }

    /// <summary>Gathers the callbacks and attributes of many types, and tables made elsewhere, into one table.</summary>
    public class AttributeTableBuilder
    {
        private readonly Dictionary<Type, List<AttributeCallback>> callbacks = new Dictionary<Type, List<AttributeCallback>>();

        public void AddCallback(Type type, AttributeCallback callback)
        {
            if (!this.callbacks.TryGetValue(type, out List<AttributeCallback> list))
            {
                this.callbacks[type] = list = new List<AttributeCallback>();
            }

            list.Add(callback);
        }

        public void AddCustomAttributes(Type type, params Attribute[] attributes)
        {
            this.AddCallback(type, b => b.AddCustomAttributes(attributes));
        }

        public void AddTable(AttributeTable table)
        {
            foreach (var entry in table.Callbacks)
            {
                foreach (AttributeCallback callback in entry.Value)
                {
                    this.AddCallback(entry.Key, callback);
                }
            }
        }

        public AttributeTable CreateTable()
        {
            return new AttributeTable(this.callbacks.ToDictionary(e => e.Key, e => e.Value.ToList()));
        }
    }
}
