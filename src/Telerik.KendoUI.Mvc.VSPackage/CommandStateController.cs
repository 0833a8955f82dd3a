/*
 * Adds nothing to CommandStateControllerBase; VsPackage returns a new instance as its controller.
 */
using Telerik.KendoUI.Mvc.VSX;
using Telerik.VSX.CommandStateResolving;
using Telerik.VSX.ProjectManagement;


namespace Telerik.KendoUI.Mvc.VSPackage
{
    class CommandStateController : CommandStateControllerBase
    {
    }
}
