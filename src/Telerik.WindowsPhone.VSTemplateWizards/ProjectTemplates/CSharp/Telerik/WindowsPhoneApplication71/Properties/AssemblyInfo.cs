using System.Reflection;
using System.Resources;

[assembly: AssemblyTitle("$projectname$")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: NeutralResourcesLanguage("$currentVsCulture$")]
