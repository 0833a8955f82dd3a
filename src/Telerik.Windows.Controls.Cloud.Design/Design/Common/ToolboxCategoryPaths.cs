/*
 * Builds toolbox category paths from an assembly's name and version. Each path is a fixed prefix
 * plus "Q<minor> <major>", followed by a slash and either the last dot-separated segment of the
 * assembly name or "Control Parts".
 */
using System.Linq;
using System.Reflection;

namespace Telerik.Windows.Controls.Design.Common
{
    internal static class ToolboxCategoryPaths
    {
        public const string MainCategoryPrefixSL = "Telerik RadControls for Windows Phone ";
        public const string Controls = "";
        public const string ControlParts = "Control Parts";
        public const string Theming = "Theming";
        
        private static string GetMainCategory(Assembly assembly)
        {
            return MainCategoryPrefixSL + GetMainCategorySuffix(assembly);
        }

        private static string GetMainCategorySuffix(Assembly assembly)
        {
            var assemblyName = assembly.GetName();
            // A version with major 5 and minor 2 gives "Q2 5".
            return string.Format("Q{0} {1}", assemblyName.Version.Minor, assemblyName.Version.Major);
        }

        private static string GetSpecificCategory(Assembly assembly)
        {
            var assemblyName = assembly.GetName();
            // For an assembly named "A.B.Cloud" this yields "Cloud"; a name without dots is
            // returned whole.
            return assemblyName.Name.Split('.').Last();
        }

        internal static string GetCategory(Assembly assembly)
        {
            // Continuing the examples, this returns the prefix followed by "Q2 5/Cloud".
            return GetMainCategory(assembly) + "/" + GetSpecificCategory(assembly);
        }

        internal static string GetControlPartCategory(Assembly assembly)
        {
            return GetMainCategory(assembly) + "/" + ControlParts;
        }
    }
}
