using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Telerik.VSX.Helpers;

namespace PhoneExtensionData
{
    /// <summary>
    /// Test and example data of the phone extension. The sample phone projects (PhoneApp71: phone OS 7.1, PhoneApp80: 8.0) are copied
    /// to PhoneData/ in the output folder by PhoneData.targets. The stand-in distributions are made here when first asked for (no binary
    /// is committed): &lt;install folder&gt;\Binaries\WindowsPhone\ holds empty assemblies Telerik.Windows.Core and
    /// Telerik.Windows.Controls.Primitives of the version, and Design\ their design-time assemblies. A version's revision tells its
    /// phone OS (71: 7.1, 80: 8.0); 7.x builds are installed under the key RadControlsForWindowsPhone, 8.0 builds under
    /// RadControlsForWindowsPhone8.
    /// </summary>
    public static class PhoneData
    {
        public const string InstallVariable = "TELERIK_VSX_INSTALL_RadControlsForWindowsPhone";
        public const string InstallVariable8 = "TELERIK_VSX_INSTALL_RadControlsForWindowsPhone8";
        public static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PhoneData");
        private static readonly string[] AssemblyNames = { "Telerik.Windows.Core", "Telerik.Windows.Controls.Primitives" };
        private static readonly object Lock = new object();

        /// <summary>
        /// The install folder of the stand-in distribution of that version, made once.
        /// </summary>
        public static string Distribution(string version)
        {
            string folder = Path.Combine(Folder, "Distributions", version);
            string binaries = Path.Combine(folder, "Binaries", "WindowsPhone");
            lock (Lock)
            {
                foreach (string name in AssemblyNames.Where(x => !File.Exists(Path.Combine(binaries, x + ".dll"))))
                {
                    Emit(Path.Combine(binaries, "Design"), name + ".Design", version);
                    Emit(binaries, name, version);
                }
            }

            return folder;
        }

        /// <summary>
        /// Installs exactly these stand-in distributions (the installation keys' values).
        /// </summary>
        public static void Install(params string[] versions)
        {
            Environment.SetEnvironmentVariable(InstallVariable, string.Join(Path.PathSeparator.ToString(), versions.Where(x => !x.EndsWith(".80")).Select(Distribution)));
            Environment.SetEnvironmentVariable(InstallVariable8, string.Join(Path.PathSeparator.ToString(), versions.Where(x => x.EndsWith(".80")).Select(Distribution)));
        }

        /// <summary>
        /// Registers the phone development tools (Silverlight 4, phone SDKs 7.1 and 8.0) and the phone project system of the host whose
        /// registry root is given, in the registry stand-in.
        /// </summary>
        public static void InstallPhoneTools(string hostRegistryRoot)
        {
            string ide = Path.Combine(Folder, "IDE");
            string projectSystem = Path.Combine(ide, "PrivateAssemblies", "Microsoft.VisualStudio.SmartDevice.ProjectSystem.Base.dll");
            Directory.CreateDirectory(Path.GetDirectoryName(projectSystem));
            File.WriteAllText(projectSystem, string.Empty);
            SetRegistryValue(@"SOFTWARE\Microsoft\Microsoft SDKs\Silverlight\v4.0", "Version", "4.0.60310.0");
            SetRegistryValue(@"SOFTWARE\Microsoft\Microsoft SDKs\WindowsPhone\v7.1", "Version", "7.1.0.0");
            SetRegistryValue(@"SOFTWARE\Microsoft\Microsoft SDKs\WindowsPhone\v8.0\Install Path", "Install Path", Path.Combine(Folder, "SDK80"));
            SetRegistryValue(hostRegistryRoot, "InstallDir", ide);
        }

        public static void SetRegistryValue(string key, string valueName, string value)
        {
            Environment.SetEnvironmentVariable(RegistryWrapper.GetVariableName(key, valueName), value);
        }

        private static void Emit(string folder, string name, string version)
        {
            Directory.CreateDirectory(folder);
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name) { Version = new Version(version) }, AssemblyBuilderAccess.Save, folder);
            assembly.DefineDynamicModule(name, name + ".dll");
            assembly.Save(name + ".dll");
        }
    }
}
