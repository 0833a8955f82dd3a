/*
 * Holds shared constant names and values for the Windows Phone configuration, extending the base
 * configuration constants.
 */
using Telerik.VSX;

namespace Telerik.WindowsPhone.VSX
{
    class ConfigurationConstants : Telerik.VSX.ConfigurationConstants
    {
        /// <summary>
        /// These hold the same literals used directly by the reference actions and the distribution
        /// chooser.
        /// </summary>
        public const string WindowsPhoneAssemblyName = "Telerik.Windows.Core";
        public const string WindowsPhoneFileName = "Telerik.Windows.Core.dll";
        public const string TargetWPPropertyKey = "TargetWPVersion";
        /// <summary>
        /// This key string is also defined separately inside SupportedWPVersionsComboBox.
        /// </summary>
        public const string SupportedWPVersions = "SupportedWPVersions";
        public const int MaxAllowedSolutionDirectoryLength = 130;
    }
}
