/*
 * Decides whether a Visual Studio project is a phone project this tooling handles, and reports
 * which phone framework the project targets and which one the referenced Telerik.Windows.Core
 * build belongs to. Support needs a project that carries both type GUIDs of one of two pairs and
 * produces a XAP. The XAP flag and the target framework are read from DTE project properties on
 * first use and cached in fields. ResetReferenceDependencies does not clear them, so they stay as
 * first read while references change.
 */
namespace Telerik.WindowsPhone.VSX.Helpers
{
    using System;
    using System.Runtime.Versioning;
    using Telerik.VSX;
    using Telerik.VSX.Internal;
    using Telerik.VSX.Internal.Helpers;
    using Telerik.VSX.Internal.ProjectManagement;
    using Telerik.VSX.ProjectManagement;

    internal partial class ProjectWrap : ProjectWrapUIComponentsBase
    {
        /// <summary>
        /// Holds a meaningful value only once isProjectXapOutputsSet is true.
        /// </summary>
        private bool projectXapOutputs;
        private bool isProjectXapOutputsSet;
        /// <summary>
        /// A separate flag marks targetFramework as read, so the project property is parsed at most
        /// once.
        /// </summary>
        private bool targetFrameworkInitialized;
        private Version targetFramework;

        public override bool IsSupportedProject
        {
            get
            {
                if (DteProject == null)
                {
                    return false;
                }

                // Each check needs both GUIDs of its pair, so a project that carries only one GUID
                // of a pair is rejected.
                bool isCSharpWindowsPhoneProject = CheckIsProjectOfType("{C089C8C0-30E0-4E22-80C0-CE093F111A43}") && CheckIsProjectOfType("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}");
                bool isVBWindowsPhoneProject = CheckIsProjectOfType("{DB03555F-0C8B-43BE-9FF9-57896B3C5E56}") && CheckIsProjectOfType("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}");
                if (!isCSharpWindowsPhoneProject && !isVBWindowsPhoneProject)
                {
                    return false;
                }

                // The XAP flag is read only after the type check passes, so the property is not
                // queried for other project kinds.
                if (!this.ProjectXapOutputs)
                {
                    return false;
                }

                return true;
            }
        }

        public override string TelerikControlsAssemblyName
        {
            get
            {
                return "Telerik.Windows.Core";
            }
        }

        /// <summary>
        /// Only the revision part of the reference's version counts; major, minor and build are
        /// ignored. The result is Empty when there is no reference, or when the revision converts
        /// to anything other than the 7.0, 7.1 or 8.0 phone framework.
        /// </summary>
        public override Version DistributionTargetFramework
        {
            get
            {
                ProjectAssemblyReferenceBase reference = this.GetAssemblyReference(TelerikControlsAssemblyName);
                if (reference == null)
                {
                    return TargetFrameworkConstants.EmptyTargetFrameworkVersion;
                }

                Version referenceVersion = new Version(reference.Version);
                Version distributionTargetFramework = TargetFrameworkVersionConverter.FromRevision(referenceVersion.Revision);
                if (distributionTargetFramework == TargetFrameworkConstants.SilverlightForWindowsPhone70 ||
                    distributionTargetFramework == TargetFrameworkConstants.SilverlightForWindowsPhone71 ||
                    distributionTargetFramework == TargetFrameworkConstants.SilverlightForWindowsPhone80)
                {
                    return distributionTargetFramework;
                }
                else
                {
                    return TargetFrameworkConstants.EmptyTargetFrameworkVersion;
                }
            }
        }

        public override Version TargetFramework
        {
            get
            {
                if (!this.targetFrameworkInitialized)
                {
                    this.targetFramework = this.GetTargetWindowsPhoneFramework();
                    this.targetFrameworkInitialized = true;
                }

                return this.targetFramework;
            }
        }

        protected override string MainAssemblyName
        {
            get
            {
                return "Telerik.Windows.Core";
            }
        }

        /// <summary>
        /// A missing property or a value that is not a bool counts as false.
        /// </summary>
        protected virtual bool ProjectXapOutputs
        {
            get
            {
                if (!this.isProjectXapOutputsSet)
                {
                    // The flag is set before the read, so if GetProjectProperty throws, the
                    // exception reaches only the first caller, and later calls return false
                    // without reading again.
                    this.isProjectXapOutputsSet = true;
                    object value = GetProjectProperty(DteProject, "WindowsPhoneProject.XapOutputs");
                    if (value is bool)
                    {
                        this.projectXapOutputs = (bool)value;
                    }
                    else
                    {
                        this.projectXapOutputs = false;
                    }
                }

                return this.projectXapOutputs;
            }
        }

        /// <summary>
        /// Any failure to read or parse the moniker, including a value that is not a string, is
        /// swallowed and treated as phone 7.0. For example,
        /// "Silverlight,Version=v4.0,Profile=WindowsPhone71" has the profile "WindowsPhone71" and
        /// gives 7.1.
        /// </summary>
        private Version GetTargetWindowsPhoneFramework()
        {
            FrameworkName targetFrameworkMoniker = null;
            try
            {
                object targetFrameworkMonikerProperty = GetProjectProperty(DteProject, "TargetFrameworkMoniker");
                if (targetFrameworkMonikerProperty != null)
                {
                    targetFrameworkMoniker = new FrameworkName((string)targetFrameworkMonikerProperty);
                }
            }
            catch
            {
            }

            if (targetFrameworkMoniker == null)
            {
                return TargetFrameworkConstants.SilverlightForWindowsPhone70;
            }

            switch (targetFrameworkMoniker.Profile)
            {
                case "WindowsPhone":
                    return TargetFrameworkConstants.SilverlightForWindowsPhone70;
                case "WindowsPhone71":
                    return TargetFrameworkConstants.SilverlightForWindowsPhone71;
                case "WindowsPhone8":
                    return TargetFrameworkConstants.SilverlightForWindowsPhone80;
                // An unknown profile, or an empty one when the moniker has no profile part, is
                // treated as phone 8.0, not 7.0.
                default:
                    return TargetFrameworkConstants.SilverlightForWindowsPhone80;
            }
        }
    }
}
