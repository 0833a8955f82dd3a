using System;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Controls.Cloud
{
	/// <summary>
	/// Provides data about a failed registration.
	/// </summary>
	public class RegistrationFailedEventArgs : EventArgs
	{
		/// <summary>
		/// Creates a new instance of the <see cref="RegistrationFailedEventArgs"/> class.
		/// </summary>
		/// <param name="result"> Represents the registration result from the server.</param>
		public RegistrationFailedEventArgs( RegistrationResult result )
		{
			// The server's result is kept as the reason for the failure.
			this.FailReason = result;
		}

		/// <summary>
		/// Gets or sets a RegistrationResult enumeration value.
		/// </summary>
		public RegistrationResult FailReason
		{
			get;
			// Settable, so handlers can replace the reported reason.
			set;
		}
	}
}
