// Stand-in for Visual Studio's property bags (EnvDTE.Properties / EnvDTE.Property) of projects and project items: named values.
using System;
using System.Linq;

namespace VisualStudioHost
{
    public partial class HostProperties : EnvDTE.Properties
    {
        private readonly HostProperty[] properties;

        public HostProperties(params HostProperty[] properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// By 1-based position or by name; an unknown one throws ArgumentException, as in Visual Studio.
        /// </summary>
        public EnvDTE.Property Item(object index)
        {
            var property = index is int
                ? this.properties.ElementAtOrDefault((int)index - 1)
                : this.properties.FirstOrDefault(x => string.Equals(x.Name, index as string, StringComparison.OrdinalIgnoreCase));
            if (property == null)
            {
                throw new ArgumentException("No property " + index);
            }

            return property;
        }
    }

    public partial class HostProperty : EnvDTE.Property
    {
        private readonly object value;

        public HostProperty(string name, object value)
        {
            this.Name = name;
            this.value = value;
        }

        public string Name { get; }

        public object Value { get => this.value; set => throw new NotImplementedException(); }
    }
}
