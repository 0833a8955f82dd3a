/*
 * A prerequisite met when the IDE install folder, read from the "InstallDir" value of the given
 * local machine registry key, contains a specific private assembly. The registry and file access
 * are injected through interfaces, and the public constructor supplies real implementations.
 */
using System;
using Telerik.VSX.Helpers;
using System.IO;
using Telerik.VSX.Internal;

namespace Telerik.WindowsPhone.VSX.TargetFrameworkDetection
{
    class WindowsPhoneTemplateWizardAssemblyPrerequisite : Prerequisite
    {
        const string WindowsPhoneTemplateWizardAssemblyPath = "PrivateAssemblies\\Microsoft.VisualStudio.SmartDevice.ProjectSystem.Base.dll";
        const string WindowsPhoneTemplateWizardAssemblyName = "WindowsPhone Template Wizard Assembly";
        const string VSInstallDirRegistryValueName = "InstallDir";

        readonly IRegistryOperator registryOperator;
        readonly IFileOperator fileOperator;
        readonly string vsrootRegistryKey;

        public WindowsPhoneTemplateWizardAssemblyPrerequisite(string vsrootRegistryKey)
            : this(vsrootRegistryKey, RegistryWrapper.LocalMachine, new FileOperator())
        {
        }

        internal WindowsPhoneTemplateWizardAssemblyPrerequisite(string vsrootRegistryKey, IRegistryOperator registryOperator, IFileOperator fileOperator)
            : base(WindowsPhoneTemplateWizardAssemblyName)
        {
            // Only the key is validated here. The registry and file operators are stored as given.
            if (string.IsNullOrEmpty(vsrootRegistryKey))
            {
                throw new ArgumentException("Visual Studio root registry key should not be null or empty.");
            }

            this.registryOperator = registryOperator;
            this.fileOperator = fileOperator;
            this.vsrootRegistryKey = vsrootRegistryKey;
        }

        /// <summary>
        /// The value must be a non-empty string. A missing value, a value of another type and an
        /// empty string all return false before any file check. Path.Combine joins the relative
        /// assembly path, so "D:\IDE\" becomes
        /// "D:\IDE\PrivateAssemblies\Microsoft.VisualStudio.SmartDevice.ProjectSystem.Base.dll",
        /// and the result is whether that file exists.
        /// </summary>
        protected override bool CheckIsPrerequisiteMet()
        {
            var visualStudioInstallationFolder = this.registryOperator.GetValue(this.vsrootRegistryKey, VSInstallDirRegistryValueName);
            if (!(visualStudioInstallationFolder is string))
            {
                return false;
            }

            var visualStudioInstallationFolderAsString = visualStudioInstallationFolder as string;
            if (string.IsNullOrEmpty(visualStudioInstallationFolderAsString))
            {
                return false;
            }

            var templateWizardAssemblyPath = Path.Combine(visualStudioInstallationFolderAsString, WindowsPhoneTemplateWizardAssemblyPath);

            return this.fileOperator.CheckExists(templateWizardAssemblyPath);
        }
    }
}
