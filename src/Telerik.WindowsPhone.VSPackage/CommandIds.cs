namespace Telerik.WindowsPhone.VSPackage {
	internal static class CommandIds {
		/// <summary>
		/// Values must equal the command ids in the command table, since Execute casts the raw uint
		/// id to this enum. The context menu variants have ids of their own, e.g. ConvertProject 4624
		/// and ConvertProjectContext 8464.
		/// </summary>
		internal enum CommandName : uint {
			CreateProject = 4368,
			ConvertProject = 4624,
			ConfigureProject = 4640,
			UpgradeProject = 4656,
			AddRadControlsScenario = 4880,
			LaunchToolboxConfigurator = 5136,
			ConvertProjectContext = 8464,
			ConfigureProjectContext = 8480,
			UpgradeProjectContext = 8496,
			AddRadControlsScenarioContext = 8720,
		}
	}
}
