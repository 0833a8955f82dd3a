/*
 * Derives Kendo theme names from the file names of minified stylesheets in a folder. GetSkins
 * lists the files matching kendo.*.min.css and captures the middle part of each name with a named
 * regex group. It drops common, rtl and dataviz entries. For distributions from 2012.3 on, it also
 * requires a matching dataviz stylesheet unless the skin starts with "mobile.". GetNonMobileSkins
 * takes that result and removes names starting with mobile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
	class SkinLister
	{
		private const string RtlCssName = "rtl";
		private const string CommonCssName = "common";
		private const string DatavizCssFilterPattern = "dataviz";

		private static readonly string SkinGroupName = "skin";

		private static readonly string SkinGroupRegexPattern = string.Format("(?<{0}>.+)", SkinGroupName);

		private readonly string skinsFolder;

		public SkinLister(string skinsFolder, Version version)
		{
			this.skinsFolder = skinsFolder;
			this.DistributionVersion = version;
		}

		protected Version DistributionVersion
		{
			get;
			set;
		}

		public IList<string> GetSkins()
		{
			// A null or empty folder gives null rather than an empty list.
			if (string.IsNullOrEmpty(this.skinsFolder))
			{
				return null;
			}

			IList<string> skinFileNames = this.GetSkinFileNames(this.skinsFolder);
			return this.GetSkins(skinFileNames);
		}

		public IList<string> GetNonMobileSkins()
		{
			return this.FilterMobileSkins(this.GetSkins());
		}

		protected virtual IList<string> GetSkinFileNames(string skinsFolder)
		{
			string filterPattern = string.Format("kendo.{0}.min.css", "*");
			List<string> skinFileNames = new List<string>();
			foreach (string filteredFile in Directory.GetFiles(skinsFolder, filterPattern))
			{
				string filteredFileShort = Path.GetFileName(filteredFile);
				skinFileNames.Add(filteredFileShort);
			}

			return skinFileNames;
		}

		private IList<string> FilterMobileSkins(IList<string> skins)
		{
			List<string> nonMobileSkins = new List<string>();
			nonMobileSkins.AddRange(skins.Where(x => !x.StartsWith("mobile")));
			return nonMobileSkins;
		}

		private IList<string> GetSkins(IList<string> skinFileNames)
		{
			// The dots are escaped and the pattern is anchored, so only whole names match.
			// kendo.black.min.css yields black, and kendo.mobile.all.min.css yields mobile.all.
			string filterPattern = "\\A" + "kendo.{0}.min.css".Replace(".", "\\.") + "\\Z";
			string regexPattern = string.Format(filterPattern, SkinGroupRegexPattern);

			List<string> skins = new List<string>();

			foreach (string skinFileName in skinFileNames)
			{
				Match match = Regex.Match(skinFileName, regexPattern);
				if (match.Success)
				{
					string skin = match.Groups[SkinGroupName].Value;
					if (!skin.Equals(CommonCssName, StringComparison.InvariantCultureIgnoreCase) &&
						!skin.StartsWith(DatavizCssFilterPattern, StringComparison.InvariantCultureIgnoreCase) &&
						!skin.Equals(RtlCssName, StringComparison.InvariantCultureIgnoreCase))
					{
						// Example: for version 2013.1, black is kept only if
						// kendo.dataviz.black.min.css is also in the list; below 2012.3 every
						// remaining skin is kept.
						if (this.DistributionVersion < new Version(2012, 3) ||
						skin.StartsWith("mobile.") ||
						skinFileNames.Contains(string.Format("kendo.dataviz.{0}.min.css", skin)))
						{
							skins.Add(skin);
						}
					}
				}
			}

			return skins;
		}
	}
}
