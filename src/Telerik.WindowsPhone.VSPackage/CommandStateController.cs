/*
 * Adds nothing to the base controller, so all command state handling is inherited.
 */
using Telerik.VSX.CommandStateResolving;

namespace Telerik.WindowsPhone.VSPackage {
	internal class CommandStateController : CommandStateControllerBase {
		public CommandStateController() {
		}
	}
}
