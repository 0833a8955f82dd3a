using System;

namespace DALRORO.Analytics.Monitor
{
	/// <summary>
	/// Event arguments received when there is a new version available
	/// </summary>
	public class VersionAvailableEventArgs : EventArgs
	{
		/// <summary>
		/// Get the version of the newest version
		/// </summary>
		public Version OfficialVersion
		{
			get;
			private set;
		}
		/// <summary>
		/// The download path of the newest version
		/// </summary>
		public string DownloadUri
		{
			// Unlike the other properties, this one has a public setter, so handlers may rewrite
			// the link.
			get;
			set;
		}
		/// <summary>
		/// The release notes for the newest version
		/// </summary>
		public string VersionDescription
		{
			get;
			private set;
		}

		/// <summary>
		/// True if the current running version is deprecated
		/// </summary>
		public bool CurrentVersionDeprecated
		{
			get;
			private set;
		}

		/// <summary>
		/// The release date for the newest version
		/// </summary>
		public DateTime ReleaseDate
		{
			get;
			private set;
		}
		/// <summary>
		/// The version of the current running application
		/// </summary>
		public Version CurrentVersion
		{
			get;
			private set;
		}

		/// <summary>
		/// Additional information about the newest version
		/// </summary>
		public string AdditionalInfo
		{
			get;
			private set;
		}

		/// <summary>
		/// Only internal code creates these; consumers get read-only data apart from DownloadUri.
		/// </summary>
		internal VersionAvailableEventArgs(Version officialVersion, string downloadUri, string description, Version currentVersion, bool currentVersionDeprecated, DateTime releaseDate, string additionalInformation)
		{
			OfficialVersion = officialVersion;
			DownloadUri = downloadUri;
			VersionDescription = description;
			CurrentVersion = currentVersion;
			CurrentVersionDeprecated = currentVersionDeprecated;
			ReleaseDate = releaseDate;
			AdditionalInfo = additionalInformation;
		}
	}
}
