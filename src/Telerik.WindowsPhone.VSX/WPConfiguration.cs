/*
 * Supplies the configuration base with the user settings, creating a new UserSettings instance on
 * each call.
 */
using Telerik.VSX;
using Telerik.VSX.UserSettings;
using Telerik.WindowsPhone.VSX.UserSettings;

namespace Telerik.WindowsPhone.VSX
{
    class WPConfiguration : ConfigurationBase
    {
        protected override GeneralUserSettings CreateUserSettings()
        {
            return new UserSettings.UserSettings();
        }
    }
}
