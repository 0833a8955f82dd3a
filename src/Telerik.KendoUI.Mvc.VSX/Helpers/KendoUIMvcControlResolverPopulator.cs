/*
 * Registers assemblies with the shared TypeResolver: the base controls' registrations run first,
 * then this assembly and the assembly containing SetDefaultStartPageAction are added.
 */
using Telerik.VSX.Web.Actions;
using Telerik.VSX.Internal;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
    class KendoUIMvcControlResolverPopulator
    {
        public static void PopulateControlResolver()
        {
            Telerik.VSX.Controls.BaseControlResolverPopulator.PopulateControlResolver();
            TypeResolver.Instance.SafeAddAssembly(typeof (KendoUIMvcControlResolverPopulator).Assembly);
            TypeResolver.Instance.SafeAddAssembly(typeof (SetDefaultStartPageAction).Assembly);
        }
    }
}
