/*
 * Describes a content entry that is found by a regex and meant to be removed, so the regex is the
 * only thing it carries. It passes nulls and false to the base Entry. Asking it for either entry
 * format string throws NotSupportedException.
 */
using System;
using System.Text.RegularExpressions;
using Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater.ContentEntries;

namespace Telerik.KendoUI.Mvc.VSX.MasterPageProcessing.Updater
{
	/// <summary>
	/// Represents an Entry that will be removed from the content
	/// </summary>
	public class RemoveContentEntry : Entry
	{
		public RemoveContentEntry(Regex detectionRegex)
			: base(null, null, detectionRegex, false)
		{
			this.EntryDetectorRegex = detectionRegex;
		}

		public Regex EntryDetectorRegex
		{
			get;
			private set;
		}

		#region Entry overriden members

		protected override string CdnEntryFormatString
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		protected override string LocalEntryFormatString
		{
			get
			{
				throw new NotSupportedException();
			}
		}
		#endregion
	}
}
