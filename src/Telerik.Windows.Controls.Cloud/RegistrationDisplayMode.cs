using System;

namespace Telerik.Windows.Controls.Cloud
{
    /// <summary>
    /// The optional inputs RadCloudRegistration shows besides the user name and password.
    /// </summary>
    [Flags]
    public enum RegistrationDisplayMode
    {
        None = 0,
        RepeatPassword = 1,
        Email = 2,
    }
}
