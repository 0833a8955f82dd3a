/*
 * Checks whether Visual Studio, the ASP.NET MVC runtime and tools, and NuGet meet the requirements
 * for a chosen MVC version. When they do not, it returns false and can show a message box.
 * CheckPrerequisitesMet picks one private check per MVC version. Each check compares the DTE
 * version string against exact values and asks the Registry helper for install folders or package
 * versions, treating null or empty as not installed. NuGet is checked separately by loading its
 * assemblies and comparing a version. The shouldShowWarnings flag, fixed at construction, controls
 * only whether messages appear, never the result.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EnvDTE;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
	class PrerequisitesHelper
	{
		/// <summary>
		/// Both placeholders take the same product name, e.g. "ASP.NET MVC 3 installation could not
		/// be detected. Please install ASP.NET MVC 3."
		/// </summary>
		private const string ErrorMessageFormatString = "{0} installation could not be detected. Please install {0}.";

		private const string AspNetMVC5ToolsForVS2015MissingErrorMessage = "Visual Studio 2015 and ASP.NET MVC 5 Tools are required.";
		private const string AspNetMVC5ToolsForVS2013MissingErrorMessage = "Visual Studio 2013 and ASP.NET MVC 5 Tools are required.";
		private const string AspNetMVC4ToolsForVS2013MissingErrorMessage = "Visual Studio 2013 and ASP.NET MVC 4 Tools are required.";
		private const string AspNetMVC4ToolsForVS2012MissingErrorMessage = "Visual Studio 2012 and ASP.NET MVC 4 Tools are required.";
		private const string AspNetMVC3ToolsForVS2012MissingErrorMessage = "Visual Studio 2012 and ASP.NET MVC 3 Tools are required.";
		private const string AspNetWebTools2013ForVS2012MissingErrorMessage = "ASP.NET and Web Tools 2013.1 for Visual Studio 2012 are required.";

		private const string AspNetMVC3ProductName = "ASP.NET MVC 3";
		private const string AspNetMVC4ProductName = "ASP.NET MVC 4";
		private const string AspNetMVC3Tools2010ProductName = "ASP.NET MVC 3 Tools for Visual Studio 2010";
		private const string AspNetMVC4Tools2010ProductName = "ASP.NET MVC 4 Tools for Visual Studio 2010";
		private const string NuGetProductName = "NuGet Package Manager";

		private const string NuGetFullyQualifiedName = "NuGet.VisualStudio.Interop, Version=1.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
		private const string NuGetApiAssemblyName = "NuGet.VisualStudio.dll";

		private const string JQueryPackageId = "jQuery";
		private const string JQueryPackageVersion = "1.8.2";

		private bool shouldShowWarnings;

		/// <summary>
		/// All four parts are compared, so 2.8.50126.399 fails while 2.8.50127.0 passes.
		/// </summary>
		public readonly Version NuGetMinimalRequiredVersion = new Version(2, 8, 50126, 400);

		/// <summary>
		/// Passing false makes every check silent: results stay the same but no message box is
		/// shown.
		/// </summary>
		public PrerequisitesHelper(bool shouldShowWarnings = true)
		{
			this.shouldShowWarnings = shouldShowWarnings;
		}

		/// <summary>
		/// Any target other than Mvc3, Mvc4 or Mvc5, such as None, passes with no check.
		/// </summary>
		public bool CheckPrerequisitesMet(DTE dte, TargetMvcVersion targetMVC)
		{
			if (targetMVC == TargetMvcVersion.Mvc3)
			{
				return this.CheckAspNetMVC3Installed(dte);
			}
			else if (targetMVC == TargetMvcVersion.Mvc4)
			{
				return this.CheckAspNetMVC4Installed(dte);
			}
			if (targetMVC == TargetMvcVersion.Mvc5)
			{
				return this.CheckAspNetMVC5Installed(dte);
			}
			return true;
		}

		public bool CheckNuGetMinimalRequiredVersionInstalled()
		{
			// Any exception along the way, such as the interop assembly failing to load or the API
			// DLL being absent from its folder, lands in the catch and is reported as NuGet not
			// installed.
			try
			{
				Assembly nugetInteropAssembly = Assembly.Load(PrerequisitesHelper.NuGetFullyQualifiedName);
				string nugetInteropAssemblyPath = Path.GetDirectoryName(nugetInteropAssembly.Location);
				string nugetApiAssemblyPath = Path.Combine(nugetInteropAssemblyPath, NuGetApiAssemblyName);
				// The API assembly is looked up in the same folder as the interop assembly and
				// loaded for reflection only, which is enough to read its version.
				Assembly nugetApiAssembly = Assembly.ReflectionOnlyLoadFrom(nugetApiAssemblyPath);
				AssemblyName nugetApiAssemblyName = nugetApiAssembly.GetName();
				Version nugetVersion = nugetApiAssemblyName.Version;
				if (nugetVersion < this.NuGetMinimalRequiredVersion)
				{
					NotifyForMissingProduct(NuGetProductName);
					return false;
				}

				return true;
			}
			catch
			{
				NotifyForMissingProduct(NuGetProductName);
				return false;
			}
		}

		private bool CheckAspNetMVC5Installed(DTE dte)
		{
			// DTE versions 9.0 and 10.0 fail without any message.
			if ((dte.Version == "9.0") || (dte.Version == "10.0"))
			{
				return false;
			}

			if ((dte.Version == "11.0") && string.IsNullOrEmpty(Registry.GetAspNetAndWebTools2013Q1PackageVersion()))
			{
				NotifyForMissingAspNetMVCTools(AspNetWebTools2013ForVS2012MissingErrorMessage);
				return false;
			}

			if ((dte.Version == "12.0") && string.IsNullOrEmpty(Registry.GetAspNetMVC5Tools2013Folder()))
			{
				NotifyForMissingAspNetMVCTools(AspNetMVC5ToolsForVS2013MissingErrorMessage);
				return false;
			}

			if ((dte.Version == "14.0") && string.IsNullOrEmpty(Registry.GetAspNetMVC5Tools2015Folder()))
			{
				NotifyForMissingAspNetMVCTools(AspNetMVC5ToolsForVS2015MissingErrorMessage);
				return false;
			}
			// A version not listed above, such as "15.0", passes without any registry check.
			return true;
		}

		private bool CheckAspNetMVC4Installed(DTE dte)
		{
			// 9.0 fails silently; other versions must then have the MVC 4 runtime folder before
			// the per-version tools checks run.
			if (dte.Version == "9.0")
			{
				return false;
			}

			if (String.IsNullOrEmpty(Registry.GetAspNetMVC4RuntimeFolder()))
			{
				NotifyForMissingProduct(AspNetMVC4ProductName);
				return false;
			}

			if ((dte.Version == "10.0") && string.IsNullOrEmpty(Registry.GetAspNetMVC4Tools2010Folder()))
			{
				NotifyForMissingProduct(AspNetMVC4Tools2010ProductName);
				return false;
			}

			if ((dte.Version == "11.0") && string.IsNullOrEmpty(Registry.GetAspNetMVC4Tools2012Folder()))
			{
				NotifyForMissingAspNetMVCTools(AspNetMVC4ToolsForVS2012MissingErrorMessage);
				return false;
			}

			if ((dte.Version == "12.0") && string.IsNullOrEmpty(Registry.GetAspNetMVC4Tools2013Folder()))
			{
				NotifyForMissingAspNetMVCTools(AspNetMVC4ToolsForVS2013MissingErrorMessage);
				return false;
			}

			// This is a parsed comparison, so "14.0", "15.0" and any later version that got past
			// the earlier checks are rejected here with the MVC 4 product message.
			if (new Version(dte.Version) >= new Version("14.0"))
			{
				NotifyForMissingProduct(AspNetMVC4ProductName);
				return false;
			}

			// Reached, for example, by "12.0" when the runtime folder and the 2013 tools folder
			// are both found.
			return true;
		}

		private bool CheckAspNetMVC3Installed(DTE dte)
		{
			if (dte.Version == "9.0")
			{
				return false;
			}

			// The runtime folder is required for every version other than 9.0, before any tools
			// check.
			if (String.IsNullOrEmpty(Registry.GetAspNetMVC3RuntimeFolder()))
			{
				NotifyForMissingProduct(AspNetMVC3ProductName);
				return false;
			}

			if ((dte.Version == "10.0") && string.IsNullOrEmpty(Registry.GetAspNetMVC3Tools2010Folder()))
			{
				NotifyForMissingProduct(AspNetMVC3Tools2010ProductName);
				return false;
			}

			if ((dte.Version == "11.0") && string.IsNullOrEmpty(Registry.GetAspNetMVC3Tools2012Folder()))
			{
				NotifyForMissingAspNetMVCTools(AspNetMVC3ToolsForVS2012MissingErrorMessage);
				return false;
			}

			// current DTE's Version is not supported, but since ASP.NET MVC 3 is installed, the whole
			// project creation should fail later on.
			if (new Version(dte.Version) >= new Version("12.0"))
			{
				NotifyForMissingProduct(AspNetMVC3ProductName);
				return false;
			}

			// Reached, for example, by "10.0" or "11.0" when the runtime and the matching tools
			// folder are found.
			return true;
		}

		private void NotifyForMissingProduct(string productName)
		{
			// When warnings are off, the caller still gets false, just without the box.
			if (this.shouldShowWarnings)
			{
				MessageBox.Show(string.Format(PrerequisitesHelper.ErrorMessageFormatString, productName));
			}
		}

		private void NotifyForMissingAspNetMVCTools(string errorMessage)
		{
			if (this.shouldShowWarnings)
			{
				MessageBox.Show(errorMessage);
			}
		}
	}
}
