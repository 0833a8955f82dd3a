#region Using Directives
using System.ComponentModel;
using Telerik.Windows.Cloud;
#endregion

namespace Telerik.Windows.Controls.Cloud
{
	/// <summary>
	/// RegistrationEventArgs describe a registration that can be cancelled.
	/// </summary>
	public class RegistrationEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Creates new instance of RegistrationEventArgs.
		/// </summary>
		/// <param name="user">Registration user object.</param>
		public RegistrationEventArgs( ICloudUser user )
		{
			// The user is stored as passed, including null.
			this.User = user;
		}

		/// <summary>
		/// Gets the user object used for registration.
		/// </summary>
		public ICloudUser User
		{
			get;
			// Set only by the constructor, so handlers cannot swap the user.
			private set;
		}
	}
}
