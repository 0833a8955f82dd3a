/*
 * Returns the full paths of a folder's direct subfolders whose names match a given regex. The
 * match is not anchored unless the pattern anchors itself, so a match anywhere in the name counts.
 * Nested folders are not searched.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
	internal class VersionedSubfolderRetriever
	{
		private readonly string folderFullPath;
		private readonly string pattern;

		internal VersionedSubfolderRetriever(string folderFullPath, string pattern)
		{
			this.folderFullPath = folderFullPath;
			this.pattern = pattern;
		}

		internal List<string> GetPreviousVersionedKendoSubFolders()
		{
			List<string> existingFolderFullPath = new List<string>();
			string[] allSubfolders = Directory.GetDirectories(this.folderFullPath);
			foreach (string folderFullPath in allSubfolders)
			{
				string folderName = new DirectoryInfo(folderFullPath).Name;
				Regex regex = new Regex(this.pattern);
				Match regexMatch = regex.Match(folderName);
				if (regexMatch.Success)
				{
					existingFolderFullPath.Add(folderFullPath);
				}
			}

			return existingFolderFullPath;
		}
	}
}
