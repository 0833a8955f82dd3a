/*
 * Builds the design-time attribute table that the designer reads through IProvideAttributeTable.
 * Each read of AttributeTable builds a fresh table from several sources: optional description
 * attributes parsed from an embedded XML documentation resource, toolbox categories for the
 * control, item and part types that derived classes supply, attributes added by derived classes,
 * and the tables of AttributeTableBuilder subclasses in the executing assembly. The constructor
 * captures the target assembly's names and the three type lists once. TargetAssembly and the
 * GetXxxTypes overrides are therefore invoked from the base constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Metadata;

namespace Telerik.Windows.Controls.Design.Common
{
    public abstract class MetadataRegistrationBase : IProvideAttributeTable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MetadataRegistrationBase"/> class
        /// </summary> 
        protected MetadataRegistrationBase()
            : this(shouldAddDescriptions: true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MetadataRegistrationBase"/> class
        /// </summary> 
        protected MetadataRegistrationBase(bool shouldAddDescriptions)
        {
            ShouldAddDescriptions = shouldAddDescriptions;
            // Without a target assembly both names stay null, so no descriptions are added.
            AssemblyName assemblyName = TargetAssembly?.GetName();
            // The leading comma and space let this be appended to a namespace-qualified type name,
            // giving an assembly-qualified name for Type.GetType in AddDescriptions; "Ns.Type"
            // becomes "Ns.Type, " followed by the full assembly name.
            this.AssemblyFullName = assemblyName == null ? null : ", " + assemblyName.FullName;
            // For an assembly whose simple name is X this is
            // "Telerik.Windows.Controls.Design.X.xml", and AddDescriptions looks it up in the
            // executing assembly.
            this.XmlResourceName = assemblyName == null ? null : "Telerik.Windows.Controls.Design." + assemblyName.Name + ".xml";

            // These virtual calls reach overrides before a derived constructor body has run, so
            // overrides must not rely on fields that body sets.
            this.ControlTypes = GetControlTypes();
            this.ControlItemTypes = GetControlItemTypes();
            this.ControlPartTypes = GetControlPartTypes();
        }

        /// <summary>
        /// Gets the table of attributes.
        /// </summary>
        /// <returns>A Microsoft.Windows.Design.Metadata.AttributeTable object.</returns>
        public AttributeTable AttributeTable
        {
            get
            {
                // Nothing is cached: every read rebuilds the whole table, reparsing the XML and
                // rescanning the assembly's types.
                return BuildAttributeTable();
            }
        }

        /// <summary>
        /// Gets the assembly for which the attributes should be added.
        /// </summary>
        protected virtual Assembly TargetAssembly
        {
            get
            {
                // The default null turns off both descriptions (both names stay null) and toolbox
                // categorization (CategorizeControls returns early).
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the xml resource used for providing descriptions.
        /// </summary>
        protected string XmlResourceName { get; set; }

        /// <summary>
        /// Gets or sets the full name of the assembly.
        /// </summary>
        protected string AssemblyFullName { get; set; }

        /// <summary>
        /// Fixed at construction; when false, BuildAttributeTable skips AddDescriptions entirely.
        /// </summary>
        private bool ShouldAddDescriptions
        {
            get;
            set;
        }

        private IEnumerable<Type> ControlTypes { get; set; }

        private IEnumerable<Type> ControlItemTypes { get; set; }

        private IEnumerable<Type> ControlPartTypes { get; set; }

        /// <summary>
        /// Attaches the same attribute instance to each named property through one callback
        /// builder; with no property names it does nothing.
        /// </summary>
        protected static void AddAtributeToMany(AttributeCallbackBuilder c, Attribute attribute, params string[] properties)
        {
            foreach (string property in properties)
            {
                c.AddCustomAttributes(property, new Attribute[] { attribute });
            }
        }

        /// <summary>
        /// Creates and fills in the attribute table. That table can be passed to the RegisterAttributeTable method.
        /// </summary>
        /// <returns>Returns the attribute table that has been created.</returns>
        protected virtual AttributeTable BuildAttributeTable()
        {
            // All sources register into this one builder in the order below, and CreateTable at
            // the end produces the table from everything registered.
            AttributeTableBuilder builder = new AttributeTableBuilder();

            if (this.ShouldAddDescriptions)
            {
                AddDescriptions(builder);
            }

            HideControlsFromToolbox(builder);

            this.CategorizeControls(builder);

            this.AddAttributes(builder);

            AddTables(builder);

            return builder.CreateTable();
        }

        protected virtual IEnumerable<Type> GetControlTypes()
        {
            return Enumerable.Empty<Type>();
        }

        protected virtual IEnumerable<Type> GetControlItemTypes()
        {
            return Enumerable.Empty<Type>();
        }

        protected virtual IEnumerable<Type> GetControlPartTypes()
        {
            return Enumerable.Empty<Type>();
        }

        private static void AddTables(AttributeTableBuilder builder)
        {
            // Scans the assembly containing this code, not TargetAssembly. Each
            // AttributeTableBuilder subclass is created through its public parameterless
            // constructor and its table is added; a type that cannot be created, or whose table
            // throws, is skipped silently.
            Assembly assembly = Assembly.GetExecutingAssembly();
            foreach (Type type in assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(AttributeTableBuilder)))
                {
                    try
                    {
                        var attributeBuilder = (AttributeTableBuilder)Activator.CreateInstance(type);
                        builder.AddTable(attributeBuilder.CreateTable());
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void HideControlsFromToolbox(AttributeTableBuilder builder)
        {
        }

        private void AddDescriptions(AttributeTableBuilder builder)
        {
            // Both names are null when TargetAssembly is null, so this guard is what keeps
            // descriptions off in that case.
            if (string.IsNullOrEmpty(this.XmlResourceName) || string.IsNullOrEmpty(this.AssemblyFullName))
            {
                return;
            }

            // The XML must be embedded in the executing assembly under exactly XmlResourceName;
            // when it is missing, no descriptions are added.
            Stream xmlResource = Assembly.GetExecutingAssembly().GetManifestResourceStream(this.XmlResourceName);
            if (xmlResource == null)
            {
                return;
            }

            var descriptions = XDocument.Load(new StreamReader(xmlResource));
            xmlResource.Dispose();
            if (descriptions == null)
            {
                return;
            }

            // Member names follow the C# XML documentation format, prefixed "T:" for types and
            // "P:" for properties; other prefixes such as "M:" are ignored. An exception for one
            // member, such as a missing name attribute giving a null name, is swallowed and the
            // loop moves on.
            foreach (XElement member in descriptions.Descendants("member"))
            {
                try
                {
                    string name = (string)member.Attribute("name");
                    bool isClass = name.StartsWith("T:", StringComparison.OrdinalIgnoreCase);
                    if (isClass || name.StartsWith("P:", StringComparison.OrdinalIgnoreCase))
                    {
                        string typeName;
                        int lastPropertyPosition = name.Length;
                        if (isClass)
                        {
                            // class
                            typeName = name.Substring(2);
                        }
                        else
                        {
                            // property
                            lastPropertyPosition = name.LastIndexOf('.');
                            // For "P:A.B.C" the last dot is at index 5, so Substring(2, 3) yields
                            // the type "A.B", and Substring(6) later yields the property "C".
                            typeName = name.Substring(2, lastPropertyPosition - 2);
                        }

                        typeName += this.AssemblyFullName;

                        // Type.GetType returns null when the type cannot be found in that
                        // assembly, so such members are skipped.
                        Type type = Type.GetType(typeName);
                        // IsPublic is false for nested types, so only top-level public classes
                        // deriving from FrameworkElement receive descriptions.
                        if (type != null &&
                            type.IsPublic && type.IsClass && type.IsSubclassOf(typeof(FrameworkElement)))
                        {
                            string desc = ParseDescription(member);
                            if (desc == null)
                            {
                                continue;
                            }

                            desc = desc.Trim();
                            // Collapses every run of spaces, tabs and line breaks into one space,
                            // so "  Gets\n    the value. " becomes "Gets the value.".
                            desc = string.Join(" ", desc.Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));

                            if (isClass)
                            {
                                // desc is declared inside the loop body, so each callback captures
                                // its own description rather than the last one parsed.
                                builder.AddCallback(
                                    type,
                                    // BuildTable
                                    (b) =>
                                    {
                                        b.AddCustomAttributes(new DescriptionAttribute(desc));
                                    });
                            }
                            else
                            {
                                // DeclaredOnly matches only properties declared on that type
                                // itself, so documentation for an inherited or static property
                                // adds nothing.
                                PropertyInfo pi = type.GetProperty(name.Substring(lastPropertyPosition + 1), BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                                if (pi != null)
                                {
                                    string propName = name.Substring(lastPropertyPosition + 1);

                                    builder.AddCallback(
                                        type,
                                        // BuildTable
                                        (b) =>
                                        {
                                            b.AddCustomAttributes(propName, new DescriptionAttribute(desc));
                                        });
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Concatenates the content of the first summary element found under the member, in
        /// document order; returns null when there is no summary or it holds no usable nodes.
        /// </summary>
        private static string ParseDescription(XElement member)
        {
            string desc = null;
            XElement xElem = member.Descendants("summary").FirstOrDefault();
            if (xElem != null)
            {
                IEnumerable<XNode> xNodes = xElem.DescendantNodes();
                if (xNodes != null)
                {
                    foreach (var node in xNodes)
                    {
                        if (node.NodeType == System.Xml.XmlNodeType.Text)
                        {
                            // DescendantNodes walks the whole subtree, so text nested inside child
                            // elements is appended here as well.
                            desc += node.ToString();
                        }
                        else
                        {
                            string val = node.ToString();

                            // this formats links in the documentation strings
                            // e.g. <see cref="T:Telerik.Windows.Controls.RadPanelBar">
                            int startIndex = val.LastIndexOf('.');
                            int endIndex = val.LastIndexOf('\"');
                            // For a see element whose cref is "T:A.B.Widget", the last dot
                            // precedes "Widget" and the last quote follows it, so only "Widget" is
                            // appended; an element with no quote after its last dot adds nothing.
                            if (endIndex > startIndex)
                            {
                                desc += val.Substring(startIndex + 1, endIndex - startIndex - 1);
                            }
                        }
                    }
                }
            }

            return desc;
        }

        /// <summary>
        /// Hook for derived classes; runs after toolbox categorization and before the other
        /// builders' tables are added.
        /// </summary>
        protected virtual void AddAttributes(AttributeTableBuilder builder)
        {
        }

        protected void CategorizeControls(AttributeTableBuilder builder)
        {
            // Without a target assembly there is no name or version to build category paths from,
            // so no toolbox categories are added.
            if (this.TargetAssembly == null)
            {
                return;
            }

            foreach (Type type in this.ControlPartTypes)
            {
                builder.AddCallback(
                type,
                b =>
                {
                    // Part types go under the main category followed by "/Control Parts"; the path
                    // is computed inside the callback, reading TargetAssembly again.
                    b.AddCustomAttributes(new ToolboxCategoryAttribute(ToolboxCategoryPaths.GetControlPartCategory(this.TargetAssembly), true));
                });
            }

            // Union drops duplicates, so a type listed as both a control and an item gets one
            // callback; a type that is also a part type gets a second one.
            foreach (Type type in this.ControlTypes.Union(this.ControlItemTypes))
            {
                builder.AddCallback(
                type,
                b =>
                    b.AddCustomAttributes(new ToolboxCategoryAttribute(ToolboxCategoryPaths.GetCategory(this.TargetAssembly), true)));
            }
        }
    }
}
