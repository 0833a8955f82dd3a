// Stand-in for Visual Studio's Microsoft.VisualStudio.TemplateWizard.WizardRunKind: what kind of template the host is running.
namespace Microsoft.VisualStudio.TemplateWizard
{
    public enum WizardRunKind
    {
        AsNewItem = 1,
        AsNewProject = 2,
        AsMultiProject = 3
    }
}
