using System;
using System.Linq;
using EnvDTE;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
	/// <summary>
	/// Project wrapper that decides whether a DTE project is an MVC web project this extension can
	/// configure.
	/// </summary>
	class ProjectWrap : ProjectWrapUIComponentsBase
	{
		internal const string KendoUIAssemblyName = "Kendo.Mvc";
		private const string AspNetMvcAssemblyName = "System.Web.MVC";

		private const string LightweightIISUniqueIdentifier = "{349C5851-65DF-11DA-9384-00065B846F21}";
		private const string WindowsFormsAppUniqueIdentifier = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		private const string WPFAppUniqueIdentifier = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		//ASP.NET MVC project
		private const string MvcProjectTypeGuid = "{E53F8FEA-EAE0-44A6-8774-FFD645390401}";
		private const string MvcAreaProjTypeGuid = "{E3E379DF-F4C6-4180-9B81-6769533ABE47}";

		private IFileOperator fileOperator;

		public ProjectWrap(EnvDTE.Project dteProject)
			: base(dteProject)
		{
		}

		/// <summary>
		/// Every condition must hold: a DTE project, a Windows Forms or WPF type, the lightweight
		/// IIS type, and a known MVC version.
		/// </summary>
		public override bool IsSupportedProject
		{
			get
			{
				if (this.DteProject == null)
				{
					return false;
				}

				if (!this.IsWindowsApplication)
				{
					return false;
				}

				if (!this.IsWebApplication)
				{
					return false;
				}

				if (this.GetMvcVersion() == TargetMvcVersion.None)
				{
					return false;
				}

				// Projects before MVC 5 must also carry an MVC or MVC area project type. MVC 5
				// projects skip this check.
				if (this.GetMvcVersion() < TargetMvcVersion.Mvc5)
				{
					// For projects before MVC 5, check if the types of the project contain any of the ASP.NET MVC project types.
					// VS2015 RC has removed MVC project type, thus this check is not valid for VS2015
					if (!this.IsMvcProjectType)
					{
						return false;
					}
				}

				return true;
			}
		}

		public override string TelerikControlsAssemblyName
		{
			get
			{
				return KendoUIAssemblyName;
			}
		}

		/// <summary>
		/// Maps the revision of the Kendo.Mvc reference to a framework. For example, 2013.1.319.340
		/// maps to .NET 4.0, and 135 or 235 map to .NET 3.5. Any other revision gives the empty
		/// version.
		/// </summary>
		public override Version DistributionTargetFramework
		{
			get
			{
				ProjectAssemblyReferenceBase controlsAssemblyReference = this.GetAssemblyReference(this.TelerikControlsAssemblyName);
				if (controlsAssemblyReference == null)
				{
					return TargetFrameworkConstants.EmptyTargetFrameworkVersion;
				}

				// new Version throws if the reference version string cannot be parsed.
				Version referenceVersion = new Version(controlsAssemblyReference.Version);
				switch (referenceVersion.Revision)
				{
					case 135:
					case 235:
						return TargetFrameworkConstants.Net35Version;
					case 340:
						return TargetFrameworkConstants.Net40Version;
				}
				return TargetFrameworkConstants.EmptyTargetFrameworkVersion;
			}
		}

		protected override string MainAssemblyName
		{
			get
			{
				return ProjectWrap.KendoUIAssemblyName;
			}
		}

		protected override void ResetReferenceDependencies()
		{
		}

		/// <summary>
		/// Gets or sets the file operator.
		/// </summary>
		/// <value>The file operator.</value>
		protected virtual IFileOperator FileOperator
		{
			// Creates a FileOperator the first time it is read, unless one was set earlier.
			get
			{
				if (this.fileOperator == null)
				{
					this.fileOperator = new FileOperator();
				}
				return this.fileOperator;
			}
			set
			{
				this.fileOperator = value;
			}
		}

		private bool IsWindowsApplication
		{
			get
			{
				return this.CheckIsProjectOfType(ProjectWrap.WindowsFormsAppUniqueIdentifier) || this.CheckIsProjectOfType(ProjectWrap.WPFAppUniqueIdentifier);
			}
		}

		private bool IsWebApplication
		{
			get
			{
				return this.CheckIsProjectOfType(ProjectWrap.LightweightIISUniqueIdentifier);
			}
		}

		private bool IsMvcProjectType
		{
			get
			{
				return this.CheckIsProjectOfType(ProjectWrap.MvcProjectTypeGuid) || this.CheckIsProjectOfType(ProjectWrap.MvcAreaProjTypeGuid);
			}
		}

		/// <summary>
		/// Returns the major version of the System.Web.MVC reference as the enum value. Versions
		/// above the highest enum value are clamped to it, so major 6 gives Mvc5 when Mvc5 is the
		/// maximum.
		/// </summary>
		public virtual TargetMvcVersion GetMvcVersion()
		{
			ProjectAssemblyReferenceBase mvcAssemblyReference = GetAssemblyReference(AspNetMvcAssemblyName);
			if (mvcAssemblyReference == null || mvcAssemblyReference.Version == null)
			{
				return TargetMvcVersion.None;
			}

			var possibleTargetMvcVersions = Enum.GetValues(typeof(TargetMvcVersion)).Cast<TargetMvcVersion>();
			TargetMvcVersion maxMvcVersion = possibleTargetMvcVersions.Max();

			int mvcAssemblyVersion = new Version(mvcAssemblyReference.Version).Major;
			// This assumes the enum values equal the MVC major numbers. A lower major with no
			// matching member is cast unchanged.
			if ((int)maxMvcVersion >= mvcAssemblyVersion)
			{
				return (TargetMvcVersion)mvcAssemblyVersion;
			}

			return maxMvcVersion;
		}
	}
}
