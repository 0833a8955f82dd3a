using Telerik.VSX;

namespace Telerik.WindowsPhone.VSX
{
    class GlobalConstants : Telerik.VSX.GlobalConstants
    {
        /// <summary>
        /// Project type GUIDs used to recognise C# and VB Windows Phone projects.
        /// </summary>
        public const string WindowsPhoneCSProjectTypeGuid = "{C089C8C0-30E0-4E22-80C0-CE093F111A43}";
        public const string WindowsPhoneVBProjectTypeGuid = "{DB03555F-0C8B-43BE-9FF9-57896B3C5E56}";
        
        public const string XapOutputsProjectPropertyName = "WindowsPhoneProject.XapOutputs";
        
        /// <summary>
        /// This code has the same value that WPDistributionTokenFactory returns as
        /// DistributionName.
        /// </summary>
        public const string RadControlsForWindowsPhoneProductCode = "RCWP8";
        public const string SolutionDistributionProductDirectoryName = "RCWP";
        public const string RadControlsForWindowsPhoneProductName = "Telerik UI for Windows Phone";
        public const string WpVsExtensionsProductName = "Telerik Windows Phone VSExtensions";

        /// <summary>
        /// Keys for the per-version target frameworks and for whether each version's wizard page is
        /// shown, with one key for each of 7, 7.1 and 8.
        /// </summary>
        public const string WindowsPhone7TargetFrameworkKey = "WindowsPhone7TargetFramework";
        public const string WindowsPhone71TargetFrameworkKey = "WindowsPhone71TargetFramework";
        public const string WindowsPhone8TargetFrameworkKey = "WindowsPhone8TargetFramework";

        public const string ShouldShowWP7PageKey = "ShouldShowWP7Page";
        public const string ShouldShowWP71PageKey = "ShouldShowWP71Page";
        public const string ShouldShowWP8PageKey = "ShouldShowWP8Page";

        /// <summary>
        /// Profile names for the three Windows Phone versions.
        /// </summary>
        public const string WindowsPhone7Profile = "WindowsPhone";
        public const string WindowsPhone71Profile = "WindowsPhone71";
        public const string WindowsPhone8Profile = "WindowsPhone8";

        /// <summary>
        /// ScenarioUnfoldFilesAction uses these two as action data keys and fills them only when
        /// they are absent.
        /// </summary>
        public const string PropertyKeySelectedFolderRelativePath = "SelectedFolderRelativePath";
        public const string PropertyKeyProjectName = "ProjectName";
    }
}
