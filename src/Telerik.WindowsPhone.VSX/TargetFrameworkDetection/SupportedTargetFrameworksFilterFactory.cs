/*
 * Builds a SupportedTargetFrameworksFilter whose checkers depend on the hosting Visual Studio
 * version. Create sends the version string to one of three private builders. Each builder makes
 * registry value prerequisites plus a template wizard assembly prerequisite, groups them into one
 * TargetFrameworkSupportedChecker per phone platform version, and hands those checkers to the
 * filter. The filter then evaluates them through the checkers' CheckPrerequisitesMet and
 * GetMissingPrerequisites calls.
 */
namespace Telerik.WindowsPhone.VSX.TargetFrameworkDetection
{
    using Telerik.VSX;
    using System;
    using Telerik.VSX.Internal;

    /// <summary>
    /// All members are static and the class keeps no state, so every Create call builds fresh
    /// prerequisite and checker objects.
    /// </summary>
    internal class SupportedTargetFrameworksFilterFactory
    {
        // Registry Key Names
        private const string Silverlight4ToolsRegistryKey = @"SOFTWARE\Microsoft\Microsoft SDKs\Silverlight\v4.0";
        private const string WindowsPhone7ToolsRegistryKey = @"SOFTWARE\Microsoft\Microsoft SDKs\WindowsPhone\v7.0";
        private const string WindowsPhone71ToolsRegistryKey = @"SOFTWARE\Microsoft\Microsoft SDKs\WindowsPhone\v7.1";
        /// <summary>
        /// Unlike the 7.0 and 7.1 keys, which end at the version folder, this key goes one level
        /// deeper.
        /// </summary>
        private const string WindowsPhone8ToolsRegistryKey = @"SOFTWARE\Microsoft\Microsoft SDKs\WindowsPhone\v8.0\Install Path";

        // Registry Value Names
        private const string WindowsPhoneToolsVersionRegistryValue = "Version";
        /// <summary>
        /// Used only with the 8.0 key; the 7.0, 7.1 and Silverlight keys are all read through a
        /// value named "Version".
        /// </summary>
        private const string WindowsPhoneToolsInstallPathRegistryValue = "Install Path";
        private const string SilverlightToolsVersionRegistryValue = "Version";

        // Tool Names
        private const string Silverlight4ToolsName = "Silverlight 4 Tools";
        private const string WindowsPhone7ToolsName = "Windows Phone 7.0 Tools";
        private const string WindowsPhone71ToolsName = "Windows Phone 7.1 Tools";
        private const string WindowsPhone8ToolsName = "Windows Phone 8.0 Tools";

        // Error Messages
        private const string VisualStudioVersionNotSupportedErrorFormat = "Visual Studion version {0} not supported.";

        /// <summary>
        /// Picks the set of checkers by the Visual Studio version string; versions below 10.0 and
        /// 10.x other than 10.0 and 10.1 fall through and throw.
        /// </summary>
        public static SupportedTargetFrameworksFilter Create(string dteVersion, string dteRegistryRoot)
        {
            // Exact string comparison: "10.0" and "10.1" match here, while "10.2" skips this
            // branch and later parses below 12.0, so it throws.
            if (dteVersion == "10.0" || dteVersion == "10.1")
            {
                return SupportedTargetFrameworksFilterFactory.GetVs10WindowsPhoneToolsChecker(dteRegistryRoot);
            }

            // Checked before the numeric test because 11.0 lies below 12.0 and would otherwise be
            // rejected.
            if (dteVersion == "11.0")
            {
                return SupportedTargetFrameworksFilterFactory.GetVs11WindowsPhoneToolsChecker(dteRegistryRoot);
            }

            // Parsed numerically so that "14.0" compares above "12.0"; a string that is not a
            // version makes the Version constructor throw.
            if (new Version(dteVersion) >= new Version("12.0"))
            {
                // For example, "12.0" and "14.0" both parse to at least 12.0 and get the phone 8.0
                // only filter.
                return SupportedTargetFrameworksFilterFactory.GetVs12OrLaterWindowsPhoneToolsChecker(dteRegistryRoot);
            }

            // Reached by parsable versions below 12.0 that matched no exact string, such as "9.0"
            // or "11.5".
            throw new InvalidOperationException(string.Format(SupportedTargetFrameworksFilterFactory.VisualStudioVersionNotSupportedErrorFormat, dteVersion));
        }

        /// <summary>
        /// Visual Studio 10 can target phone 7.0 and 7.1; both need the Silverlight 4 tools, and
        /// 7.1 also needs the template wizard assembly.
        /// </summary>
        private static SupportedTargetFrameworksFilter GetVs10WindowsPhoneToolsChecker(string dteRegistryRoot)
        {
            var wp7Tools = new RegistryValuePrerequisite(SupportedTargetFrameworksFilterFactory.WindowsPhone7ToolsName, SupportedTargetFrameworksFilterFactory.WindowsPhone7ToolsRegistryKey, SupportedTargetFrameworksFilterFactory.WindowsPhoneToolsVersionRegistryValue);
            var wp71Tools = new RegistryValuePrerequisite(SupportedTargetFrameworksFilterFactory.WindowsPhone71ToolsName, SupportedTargetFrameworksFilterFactory.WindowsPhone71ToolsRegistryKey, SupportedTargetFrameworksFilterFactory.WindowsPhoneToolsVersionRegistryValue);
            var silverlight4Tools = new RegistryValuePrerequisite(SupportedTargetFrameworksFilterFactory.Silverlight4ToolsName, SupportedTargetFrameworksFilterFactory.Silverlight4ToolsRegistryKey, SupportedTargetFrameworksFilterFactory.SilverlightToolsVersionRegistryValue);
            // This is the only prerequisite that receives the Visual Studio registry root; the
            // others use fixed registry paths.
            var wp71Template = new WindowsPhoneTemplateWizardAssemblyPrerequisite(dteRegistryRoot);

            // The one silverlight4Tools instance is shared, so a missing Silverlight 4 install
            // makes both 7.0 and 7.1 unsupported.
            var wp7Checker = new TargetFrameworkSupportedChecker(TargetFrameworkConstants.SilverlightForWindowsPhone70, wp7Tools, silverlight4Tools);
            var wp71Checker = new TargetFrameworkSupportedChecker(TargetFrameworkConstants.SilverlightForWindowsPhone71, wp71Tools, silverlight4Tools, wp71Template);

            // Checker order is kept by GetSupportedTargetFrameworks, because Where, Select and
            // Distinct preserve order, so 7.0 is listed before 7.1.
            return new SupportedTargetFrameworksFilter(wp7Checker, wp71Checker);
        }

        /// <summary>
        /// Visual Studio 11 can target phone 7.1 and 8.0; the same template wizard prerequisite
        /// instance is shared by both checkers.
        /// </summary>
        private static SupportedTargetFrameworksFilter GetVs11WindowsPhoneToolsChecker(string dteRegistryRoot)
        {
            var wp71Tools = new RegistryValuePrerequisite(SupportedTargetFrameworksFilterFactory.WindowsPhone71ToolsName, SupportedTargetFrameworksFilterFactory.WindowsPhone71ToolsRegistryKey, SupportedTargetFrameworksFilterFactory.WindowsPhoneToolsVersionRegistryValue);
            // The 8.0 key already ends in "Install Path" and the value read is also named "Install
            // Path", so the lookup reads that value inside that subkey.
            var wp8Tools = new RegistryValuePrerequisite(SupportedTargetFrameworksFilterFactory.WindowsPhone8ToolsName, SupportedTargetFrameworksFilterFactory.WindowsPhone8ToolsRegistryKey, WindowsPhoneToolsInstallPathRegistryValue);
            var silverlight4Tools = new RegistryValuePrerequisite(SupportedTargetFrameworksFilterFactory.Silverlight4ToolsName, SupportedTargetFrameworksFilterFactory.Silverlight4ToolsRegistryKey, SupportedTargetFrameworksFilterFactory.SilverlightToolsVersionRegistryValue);
            var wp71Template = new WindowsPhoneTemplateWizardAssemblyPrerequisite(dteRegistryRoot);

            // Under Visual Studio 11, 7.1 needs the same three prerequisites as under Visual
            // Studio 10.
            var wp71Checker = new TargetFrameworkSupportedChecker(TargetFrameworkConstants.SilverlightForWindowsPhone71, wp71Tools, silverlight4Tools, wp71Template);
            // Unlike 7.1, the 8.0 checker does not require the Silverlight 4 tools.
            var wp8Checker = new TargetFrameworkSupportedChecker(TargetFrameworkConstants.SilverlightForWindowsPhone80, wp8Tools, wp71Template);

            // With no 7.0 checker here, a 7.0 project gets an empty not-supported message, because
            // the filter finds no matching checker.
            return new SupportedTargetFrameworksFilter(wp71Checker, wp8Checker);
        }

        /// <summary>
        /// Visual Studio 12 and later only offer phone 8.0.
        /// </summary>
        private static SupportedTargetFrameworksFilter GetVs12OrLaterWindowsPhoneToolsChecker(string dteRegistryRoot)
        {
            var wp8Tools = new RegistryValuePrerequisite(SupportedTargetFrameworksFilterFactory.WindowsPhone8ToolsName, SupportedTargetFrameworksFilterFactory.WindowsPhone8ToolsRegistryKey, SupportedTargetFrameworksFilterFactory.WindowsPhoneToolsInstallPathRegistryValue);
            var wp8Template = new WindowsPhoneTemplateWizardAssemblyPrerequisite(dteRegistryRoot);

            // The 8.0 checker needs the same tools key and value as under Visual Studio 11 but
            // gets its own template prerequisite instance.
            var wp8Checker = new TargetFrameworkSupportedChecker(TargetFrameworkConstants.SilverlightForWindowsPhone80, wp8Tools, wp8Template);
            // With a single checker, GetSupportedTargetFrameworks returns at most one version. Any
            // 7.x project is reported as unsupported but gets an empty message.
            return new SupportedTargetFrameworksFilter(wp8Checker);
        }
    }
}
