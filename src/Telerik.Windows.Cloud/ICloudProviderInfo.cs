/*
 * Read-only view of a provider's session: login state, current user and settings, the concrete
 * item Types it uses, and a native connection object.
 */
using System;

namespace Telerik.Windows.Cloud
{
    public interface ICloudProviderInfo
    {
        bool IsLoggedIn { get; }

        Type UserType { get; }
        Type SettingsType { get; }
        Type PicturesType { get; }

        ICloudUser CurrentUser { get; }
        ICloudSettings CurrentSettings { get; }

        object NativeConnection { get; }
    }
}
