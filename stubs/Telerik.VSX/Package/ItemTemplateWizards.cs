// Stand-in for the extension framework's item template entry point (Telerik.VSX.VSPackage.ItemTemplateWizardBase) and the shell
// helpers the template wizards use (Telerik.VSX.Shell.Helpers): the once-only prompt and the assembly resolver of an edition that
// does not load the product's assemblies itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TemplateWizard;

namespace Telerik.VSX.VSPackage
{
    /// <summary>
    /// Base of a product's item template entry points: the item's wizard hands the template's replacements to the product's scenario
    /// manager, whose scenario adds the files; the entry point's template adds none of its own.
    /// </summary>
    public abstract class ItemTemplateWizardBase : WizardBase
    {
        public override void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            var serviceProvider = new ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)automationObject);
            this.LaunchScenarioManager(serviceProvider, replacementsDictionary);
        }

        protected abstract void LaunchScenarioManager(ServiceProvider serviceProvider, Dictionary<string, string> replacementsDictionary);
    }
}

namespace Telerik.VSX.Shell.Helpers
{
    /// <summary>The product's first-use prompt, which an edition that cannot show it marks as shown.</summary>
    public static class PromptHelper
    {
        public static bool IsPromptShown { get; private set; }

        public static void MarkPromptAsShown()
        {
            IsPromptShown = true;
        }
    }

    /// <summary>While subscribed, an assembly the runtime cannot find is loaded from the folder's file of that name, if there is one.</summary>
    public class RadControlsAssemblyResolver
    {
        private readonly string folderPath;

        public RadControlsAssemblyResolver(string folderPath)
        {
            this.folderPath = folderPath;
        }

        public void Subscribe()
        {
            AppDomain.CurrentDomain.AssemblyResolve += this.Resolve;
        }

        public void Unsubscribe()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= this.Resolve;
        }

        private Assembly Resolve(object sender, ResolveEventArgs args)
        {
            string file = Path.Combine(this.folderPath, new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(file) ? Assembly.LoadFrom(file) : null;
        }
    }
}
