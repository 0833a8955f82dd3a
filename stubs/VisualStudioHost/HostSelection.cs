// Stand-in for Visual Studio's Solution Explorer selection (EnvDTE.SelectedItems / EnvDTE.SelectedItem) and source control
// (EnvDTE.SourceControl: nothing is under source control here). VisualStudio.Select sets the selection.
using System.Collections;
using System.Collections.Generic;

namespace VisualStudioHost
{
    public partial class HostSelectedItems : EnvDTE.SelectedItems
    {
        public List<HostSelectedItem> Items { get; internal set; } = new List<HostSelectedItem>();

        public int Count => this.Items.Count;

        public IEnumerator GetEnumerator() => this.Items.GetEnumerator();
    }

    public partial class HostSelectedItem : EnvDTE.SelectedItem
    {
        public HostSelectedItem(EnvDTE.Project project)
        {
            this.Project = project;
        }

        public EnvDTE.Project Project { get; }

        public EnvDTE.ProjectItem ProjectItem { get; }
    }

    public partial class HostSourceControl : EnvDTE.SourceControl
    {
        public bool IsItemUnderSCC(string ItemName) => false;

        public bool IsItemCheckedOut(string ItemName) => false;
    }
}
