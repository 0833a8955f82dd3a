/*
 * Event data for a failed login, carrying the LoginResult that gives the reason.
 */
using System;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Controls.Cloud
{
    public class LoginFailedEventArgs :EventArgs
    {
        public LoginFailedEventArgs(LoginResult result)
        {
            this.FailReason = result;
        }

        public LoginResult FailReason { get; set; }
    }
}
