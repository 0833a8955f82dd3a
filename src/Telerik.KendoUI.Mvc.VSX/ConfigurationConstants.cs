/*
 * Holds the extension's names, paths, URL patterns and wizard property keys as compile-time
 * constants. It derives from the shared configuration constants class, so callers reach both sets
 * through one type. The values here must match the strings other code uses directly: the assembly
 * name equals the one the reference and distribution searches look for, and TargetMvcPropertyKey
 * equals the action data key written by UpdateWebConfigAction.
 */
using Telerik.VSX.Web;
using Telerik.VSX.Web.Helpers;

namespace Telerik.KendoUI.Mvc.VSX
{
    internal class ConfigurationConstants : global::Telerik.VSX.ConfigurationConstants
    {
        /// <summary>
        /// Same text as the main assembly short name in UpdateReferencesAction and the identifier
        /// assembly in the distribution search info.
        /// </summary>
        public const string KendoUIMvcAssemblyName = "Kendo.Mvc";
        public const string KendoUIMvcAssemblyFileName = "Kendo.Mvc.dll";

        public const string ASPNETMVCAssemblyName = "System.Web.MVC";

        public const string CdnInfosXmlFilePath = @"Configuration\CdnInfos.xml";

        /// <summary>
        /// The entries from here on are names of wizard properties; a key that differs from the
        /// string the reading code uses leaves that setting unread.
        /// </summary>
        public const string ShouldBlockASPXMasterPageUpdatePropertyKey = "ShouldBlockASPXMasterPageUpdate";
        public const string ShouldBlockRazorMasterPageUpdatePropertyKey = "ShouldBlockRazorMasterPageUpdate";

        public const string ShouldCreateASPXMasterPagePropertyName = "ShouldCreateASPXMasterPage";
        public const string ShouldCreateRazorMasterPagePropertyName = "ShouldCreateRazorMasterPage";

        public const string MasterPageAvailableForConfigurationPropertyName = "MasterPageAvailableForConfiguration";
        public const string MasterPageCreatedPropertyName = "MasterPageCreated";

        public const string ShouldCreateMasterPagePropertyName = "ShouldCreateMasterPage";

        public const string SharedViewsFolderProjectRelativeLocation = @"Views\Shared";

        public const string EditorTemplatesFolderProjectRelativeLocation = @"Views\Shared\EditorTemplates";

        public const string Html5SemanticMarkupApplicablePropertyKey = "Html5SemanticMarkupApplicable";

        public const string UseCdnSupportPropertyKey = "UseCdnSupport";

        public const string SkinNamePropertyKey = "SkinName";

        public const string DefaultSkinNamePropertyKey = "DefaultSkinName";

        public const string DefaultSkinEntry = "default";

        /// <summary>
        /// {0} takes a version folder; in the versioned script format, {1} takes a script file
        /// name, e.g. 2014.3.1119 and kendo.all.min.js give the CDN root followed by
        /// /2014.3.1119/js/kendo.all.min.js.
        /// </summary>
        public const string KendoUIMvcCdnUrl = "http://cdn.kendostatic.com";

        public const string KendoUIMvcCdnUrlFormatString = "http://cdn.kendostatic.com/{0}";

        public const string KendoUIMvcCdnVersionedScriptUrlFormatString = "http://cdn.kendostatic.com/{0}/js/{1}";

        /// <summary>
        /// The pattern has no anchors, so it matches the first three number groups of a longer
        /// versioned URL and does not check what follows.
        /// </summary>
        public const string KendoUIMvcCdnUrlSearchPattern = @"http://cdn.kendostatic.com/[0-9]+\.[0-9]+\.[0-9]+";

        public const string KendoUIMvcFolderName = "kendo";

        /// <summary>
        /// Backslash form is a Windows-style relative folder path; the slash forms that follow are
        /// for URL-style paths.
        /// </summary>
        public const string KendoUIMvcVersionedFolderPathFormatString = @"kendo\{0}";

        public const string KendoUIMvcVersionedFolderPrefix = "kendo/";

        public const string KendoUIMvcVersionedFolderFormatString = "kendo/{0}";

        /// <summary>
        /// Matches a versioned local folder such as kendo/2014.3.1119.
        /// </summary>
        public const string KendoUIMvcVersionedFolderSearchPattern = @"kendo/[0-9]+\.[0-9]+\.[0-9]+";

        /// <summary>
        /// Relative to the located binaries folder; four levels up reaches the distribution root.
        /// </summary>
        public const string ContentFolderRelativeInstallLocation = @"..\..\..\..\styles";

        /// <summary>
        /// Resolved from the same binaries folder as the styles location, so all three folders sit
        /// side by side under the distribution root.
        /// </summary>
        public const string ScriptsFolderRelativeInstallLocation = @"..\..\..\..\js";

        public const string VsdocFolderRelativeInstallLocation = @"..\..\..\..\vsdoc";

        /// <summary>
        /// Two levels up from the binaries folder, e.g. from Binaries\Mvc5 back to
        /// wrappers\aspnetmvc.
        /// </summary>
        public const string EditorTemplatesFolderRelativeInstallLocationRazor = @"..\..\EditorTemplates\razor";
        /// <summary>
        /// ASCX counterpart of the Razor editor templates path, two levels above the binaries
        /// folder.
        /// </summary>
        public const string EditorTemplatesFolderRelativeInstallLocation = @"..\..\EditorTemplates\ascx";

        public const string ShouldCopyEditorTemplatesPropertyKey = "CopyEditorTemplates";
        public const string ShouldOnlyUpdateEditorTemplatesPropertyKey = "OnlyUpdateEditorTemplates";

        public const string ShouldEnsureOlderScriptsRemovedPropertyKey = "ShouldEnsureOlderScriptsRemoved";

        /// <summary>
        /// Matches the TargetMVCVersion key UpdateWebConfigAction writes, so reading with this
        /// constant gets that value.
        /// </summary>
        public const string TargetMvcPropertyKey = "TargetMVCVersion";

        public const string NewProjectSelectedViewEnginePropertyKey = "SelectedViewEngine";

        public const string SupportedMvcVersions = "SupportedMvcVersions";

        public const string OpenAccessLinkUrl = "http://www.vendor.example/products/orm.aspx?utm_source=VSX&utm_medium=project-wizard&utm_campaign=kendo-mvc";

        public const string UpdateExistingScriptsOnlyPropertyKey = "UpdateExistingScriptsOnly";
        public const string OnlyUpdateScriptsAndContentPropertyKey = "OnlyUpdateScriptsAndContent";
        public const string OnlyCopyScriptsAndContentIfUsingCdnPropertyKey = "OnlyCopyScriptsAndContentIfUsingCdn";
        public const string CopyGlobalResourcesPropertyKey = "CopyGlobalResources";

        public const string ShouldOnlyUpdateGlobalResourcesPropertyKey = "OnlyUpdateGlobalResources";

        /// <summary>
        /// Folder name for the global resource files that CopyGlobalResources refers to.
        /// </summary>
        public const string GlobalResourcesFolderName = "cultures";

        public const string ShouldShowSimplifiedWizardPropertyKey = "ShouldShowSimplifiedWizard";
        public const string ShouldAddCompatibilityCssPropertyKey = "ShouldAddCompatibilityCss";
        public const string RenderRtlPropertyKey = "RenderRtl";

        /// <summary>
        /// Property name under which the earlier skin is stored when the skin is switched.
        /// </summary>
        public const string PreviousSkin = "PreviousSkin";

        public const string AspxString = "Aspx";
        public const string RazorString = "Razor";
        public const string Mvc5String = "Mvc5";

        /// <summary>
        /// Upper limit on the length of a solution directory path.
        /// </summary>
        public const int MaxAllowedSolutionDirectoryLength = 200;
    }
}
