/*
 * Numeric ids that CommandExecutor and VsPackage use for this package's commands, with paired ids
 * for the convert, configure and upgrade actions.
 */
namespace Telerik.KendoUI.Mvc.VSPackage
{
    class CommandIds
    {
        internal enum CommandName: uint
        {
            CreateProject = 4368,
            ConvertProject = 4624,
            ConfigureProject = 4640,
            UpgradeProject = 4656,
            ConvertProjectContext = 8464,
            ConfigureProjectContext = 8480,
            UpgradeProjectContext = 8496
        }
    }
}
