/*
 * Exposes one version-available notification to COM clients by wrapping a
 * VersionAvailableEventArgs behind a dual interface. Each property reads the wrapped object when
 * called and turns non-string values into strings, so scripting clients only see strings and a
 * bool.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace DALRORO.Analytics.Monitor
{
	[Guid("C4606BC6-AB3A-476f-BB7D-F48F011F289D")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class VersionAvailableEventArgsCOM : IVersionAvailableEventArgsCOM
	{
		/// <summary>
		/// Every getter reads through this reference on each call, so the COM view reflects the
		/// wrapped object's current values rather than a snapshot.
		/// </summary>
		private VersionAvailableEventArgs _args;
		public VersionAvailableEventArgsCOM(VersionAvailableEventArgs args)
		{
			_args = args;
		}

		[ComVisible(true)]
		public string OfficialVersion
		{
			get { return _args.OfficialVersion.ToString(); }
		}

		[ComVisible(true)]
		public string DownloadUri
		{
			get { return _args.DownloadUri; }
		}

		[ComVisible(true)]
		public string VersionDescription
		{
			get { return _args.VersionDescription; }
		}

      [ComVisible(true)]
      public bool CurrentVersionDeprecated
      {
         get { return _args.CurrentVersionDeprecated; }
      }

		[ComVisible(true)]
		public string ReleaseDate
		{
			// A fixed 24-hour pattern with the invariant culture gives the same text whatever the
			// client machine's regional settings are.
			get { return _args.ReleaseDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
		}

		[ComVisible(true)]
		public string CurrentVersion
		{
			get { return _args.CurrentVersion.ToString(); }
		}

		[ComVisible(true)]
		public string AdditionalInfo
		{
			get { return _args.AdditionalInfo; }
		}
	}

	/// <summary>
	/// A dual interface lets COM clients bind early through the vtable or late through IDispatch,
	/// as scripting hosts do.
	/// </summary>
	[Guid("4A160010-E82E-4a14-83A6-897271283AFA")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IVersionAvailableEventArgsCOM
	{
		[ComVisible(true)]
		string OfficialVersion { get; }

		[ComVisible(true)]
		string DownloadUri { get; }

		[ComVisible(true)]
		string VersionDescription { get; }

      [ComVisible(true)]
      bool CurrentVersionDeprecated { get; }

		[ComVisible(true)]
		string ReleaseDate { get; }

		[ComVisible(true)]
		string CurrentVersion { get; }

		[ComVisible(true)]
		string AdditionalInfo { get; }
	}
}
