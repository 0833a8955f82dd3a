// Stand-in for the extension framework's access to the host machine (Telerik.VSX.Helpers.IRegistryOperator/RegistryWrapper,
// Telerik.VSX.Internal.IEnvironmentWrapper) and its rule that reads a target framework from a distribution's revision
// (Telerik.VSX.Internal.Helpers.TargetFrameworkVersionConverter).
using System;
using System.Linq;
using Telerik.VSX.IO;

namespace Telerik.VSX.Helpers
{
    public interface IRegistryOperator
    {
        object GetValue(string keyName, string valueName);
    }

    /// <summary>
    /// Stand-in for a registry hive: the value valueName of the key keyName is the environment variable
    /// TELERIK_VSX_REGISTRY_&lt;keyName\valueName&gt; with each character that is not a letter or digit written as '_'
    /// (e.g. TELERIK_VSX_REGISTRY_SOFTWARE_Microsoft_Microsoft_SDKs_WindowsPhone_v7_1_Version); unset means missing.
    /// </summary>
    public class RegistryWrapper : IRegistryOperator
    {
        public const string VariablePrefix = "TELERIK_VSX_REGISTRY_";

        public static readonly RegistryWrapper LocalMachine = new RegistryWrapper();

        public static string GetVariableName(string keyName, string valueName)
        {
            return VariablePrefix + new string((keyName + "\\" + valueName).Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
        }

        public object GetValue(string keyName, string valueName)
        {
            return StandInSettings.Read(GetVariableName(keyName, valueName));
        }
    }
}

namespace Telerik.VSX.Internal
{
    public interface IEnvironmentWrapper
    {
        Version OperatingSystemVersion { get; }
    }

    public class EnvironmentWrapper : IEnvironmentWrapper
    {
        public Version OperatingSystemVersion
        {
            get { return Environment.OSVersion.Version; }
        }
    }
}

namespace Telerik.VSX.Internal.Helpers
{
    /// <summary>
    /// A distribution's assembly revision names the framework it is built for in its last two digits, major then minor:
    /// 71 is 7.1 (phone OS 7.1), 80 is 8.0, 45 is 4.5 (e.g. 2015.2.610.71, 2015.1.224.545). No revision gives the empty version.
    /// </summary>
    public static class TargetFrameworkVersionConverter
    {
        public static Version FromRevision(int revision)
        {
            if (revision < 0)
            {
                return TargetFrameworkConstants.EmptyTargetFrameworkVersion;
            }

            int framework = revision % 100;
            return new Version(framework / 10, framework % 10);
        }
    }
}
