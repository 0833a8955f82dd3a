/*
 * Makes the extension's configuration create the Kendo UI MVC user settings object.
 */
using Telerik.VSX;
using Telerik.VSX.UserSettings;

namespace Telerik.KendoUI.Mvc.VSX
{
	class KendoUIMvcConfiguration : ConfigurationBase
	{
		protected override GeneralUserSettings CreateUserSettings()
		{
			return new UserSettings.UserSettings();
		}
	}
}
