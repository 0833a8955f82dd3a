// Stand-in for the designer framework's toolbox attributes (Microsoft.Windows.Design): plain values the designer reads.
using System;

namespace Microsoft.Windows.Design
{
    /// <summary>Whether a type is listed in the toolbox.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class ToolboxBrowsableAttribute : Attribute
    {
        public static readonly ToolboxBrowsableAttribute Yes = new ToolboxBrowsableAttribute(true);
        public static readonly ToolboxBrowsableAttribute No = new ToolboxBrowsableAttribute(false);

        public ToolboxBrowsableAttribute(bool browsable)
        {
            this.Browsable = browsable;
        }

        public bool Browsable { get; private set; }
    }

    /// <summary>The toolbox path ("Tab/Sub-category") under which a type is listed.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ToolboxCategoryAttribute : Attribute
    {
        public ToolboxCategoryAttribute(string categoryPath, bool alwaysShows)
        {
            this.CategoryPath = categoryPath;
            this.AlwaysShows = alwaysShows;
        }

        public string CategoryPath { get; private set; }

        public bool AlwaysShows { get; private set; }
    }
}
