/*
 * Registers this assembly and the assembly that holds ProjectLister with the shared type resolver,
 * then runs the base populator.
 */
namespace Telerik.WindowsPhone.VSX.Helpers
{
    using Telerik.VSX.Controls;
    using Telerik.VSX.Internal;

    internal class WPControlResolverPopulator
    {
        public static void PopulateControlResolver()
        {
            TypeResolver.Instance.SafeAddAssembly(typeof(WPControlResolverPopulator).Assembly);
            TypeResolver.Instance.SafeAddAssembly(typeof(Telerik.WindowsPhone.VSX.Controls.ProjectLister).Assembly);

            BaseControlResolverPopulator.PopulateControlResolver();
        }
    }
}
