namespace Telerik.WindowsPhone.VSX.Helpers
{
    using Telerik.VSX.Internal.ProjectManagement;
    using Telerik.VSX.ProjectListing;

    /// <summary>
    /// Identifies projects by their reference to the Telerik.Windows.Core assembly.
    /// </summary>
    internal class ProjectSearcher : Telerik.VSX.ProjectListing.ProjectSearcher
    {
        protected override ProjectAssemblyReferenceBase GetMainAssemblyReference(IProjectWrapUIComponents projectWrap)
        {
            return projectWrap.GetAssemblyReference("Telerik.Windows.Core");
        }
    }
}
