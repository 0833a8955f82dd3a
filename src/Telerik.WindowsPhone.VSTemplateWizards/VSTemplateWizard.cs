/*
 * Inner project-template wizard that runs while VSTemplateEntryPointWizard unfolds its template.
 * It reads the target version from the configurator that the outer wizard stored in a static
 * field. From that version it fills tokens for culture, target framework profile, platform
 * version, an mscorlib.extensions reference and extra capabilities. It stores the generated
 * project in a static field, which the outer wizard takes once through GetProject.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using Microsoft.VisualStudio.TemplateWizard;
using Telerik.VSX.Internal;
using Telerik.VSX.VSPackage;
using Telerik.WindowsPhone.VSX.ProjectConfigurators;

namespace Telerik.WindowsPhone.VSTemplateWizards
{
    public class VSTemplateWizard : WizardBase
    {
        private const string AdditionalCapabilities =
            "\r\n      <Capability Name=\"ID_CAP_ISV_CAMERA\"/>" +
            "\r\n      <Capability Name=\"ID_CAP_CONTACTS\"/>" +
            "\r\n      <Capability Name=\"ID_CAP_APPOINTMENTS\"/>";

        /// <summary>
        /// Null until SetProjectConfigurator runs, so running this template without the outer
        /// wizard makes RunStarted throw.
        /// </summary>
        private static NewProjectConfigurator newProjectConfigurator;

        public static Project project = null;

        public override void ProjectFinishedGenerating(Project project)
        {
            VSTemplateWizard.project = project;
        }

        /// <summary>
        /// Take-and-clear: a second call returns null, so a stale project cannot reach a later run.
        /// </summary>
        public static Project GetProject()
        {
            var result = VSTemplateWizard.project;
            VSTemplateWizard.project = null;
            return result;
        }

        public override void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            var targetFrameworkVersion = newProjectConfigurator.GetTargetWPVersion();
            this.PopulateReplacementsDictionary(targetFrameworkVersion, replacementsDictionary);
        }

        internal static void SetProjectConfigurator(NewProjectConfigurator newProjectConfigurator)
        {
            VSTemplateWizard.newProjectConfigurator = newProjectConfigurator;
        }

        /// <summary>
        /// Mapping: 7.0 gives WindowsPhone and "7.0", 7.1 gives WindowsPhone71 and "7.1", 8.0 gives
        /// WindowsPhone8 and "8.0". Any other version cancels.
        /// </summary>
        private void PopulateReplacementsDictionary(Version version, Dictionary<string, string> replacementsDictionary)
        {
            string targetFrameworkProfile = string.Empty;
            string appPlatformVersion = string.Empty;

            if (version == TargetFrameworkConstants.SilverlightForWindowsPhone70)
            {
                targetFrameworkProfile = "WindowsPhone";
                appPlatformVersion = "7.0";
            }
            else if (version == TargetFrameworkConstants.SilverlightForWindowsPhone71)
            {
                targetFrameworkProfile = "WindowsPhone71";
                appPlatformVersion = "7.1";
            }
            else if (version == TargetFrameworkConstants.SilverlightForWindowsPhone80)
            {
                targetFrameworkProfile = "WindowsPhone8";
                appPlatformVersion = "8.0";
            }
            else
            {
                throw new WizardCancelledException();
            }

            var cultureName = System.Globalization.CultureInfo.CurrentCulture.Name;
            // Dictionary.Add throws ArgumentException if the key already exists, so these tokens
            // must not be set earlier.
            replacementsDictionary.Add("$currentVsCulture$", cultureName);
            replacementsDictionary.Add("$targetframeworkprofile$", targetFrameworkProfile);
            replacementsDictionary.Add("$app_platformversion$", appPlatformVersion);

            // Only 7.0 gets an empty reference, while 7.1 and 8.0 get the mscorlib.extensions
            // Reference element.
            if (appPlatformVersion == "7.0")
            {
                replacementsDictionary.Add("$mscorlibExtensionReference$", string.Empty);
            }
            else
            {
                replacementsDictionary.Add("$mscorlibExtensionReference$", "<Reference Include=\"mscorlib.extensions\" />");
            }

            // Only 7.1 gets the three capability elements, each starting with CRLF and indentation
            // to fit where the token sits. 7.0 and 8.0 get an empty string.
            if (appPlatformVersion == "7.1")
            {
                replacementsDictionary.Add("$wp7dot1capabilities$", AdditionalCapabilities);
            }
            else
            {
                replacementsDictionary.Add("$wp7dot1capabilities$", string.Empty);
            }
        }
    }
}
