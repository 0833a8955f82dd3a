namespace Telerik.WindowsPhone.VSX.Helpers
{
    using EnvDTE;

    /// <summary>
    /// The other half of the phone project wrap: the constructor ProjectWrapFactory calls, and what the base asks of it.
    /// </summary>
    internal partial class ProjectWrap
    {
        public ProjectWrap(Project dteProject)
            : base(dteProject)
        {
        }

        /// <summary>
        /// Nothing this wrap caches (the XAP output flag, the target framework) depends on the references.
        /// </summary>
        protected override void ResetReferenceDependencies()
        {
        }
    }
}
