// Stand-in for the extension framework's web helpers (Telerik.VSX.Web.*): MVC version and view engine names, the
// registry values the prerequisite checks read (from the environment), and the master/layout page locators.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using Telerik.VSX.Internal.ProjectManagement;

namespace Telerik.VSX
{
    public class ConfigurationConstants
    {
    }

    public class GlobalConstants
    {
    }
}

namespace Telerik.VSX.Web
{
    public class GlobalConstants
    {
    }
}

namespace Telerik.VSX.Internal
{
    /// <summary>The target frameworks the products name: .NET versions, and Silverlight for Windows Phone by phone OS version.</summary>
    public static class TargetFrameworkConstants
    {
        public static readonly Version EmptyTargetFrameworkVersion = new Version();
        public static readonly Version Net20Version = new Version(2, 0);
        public static readonly Version Net35Version = new Version(3, 5);
        public static readonly Version Net40Version = new Version(4, 0);
        public static readonly Version SilverlightForWindowsPhone70 = new Version(7, 0);
        public static readonly Version SilverlightForWindowsPhone71 = new Version(7, 1);
        public static readonly Version SilverlightForWindowsPhone80 = new Version(8, 0);
    }
}

namespace Telerik.VSX.Web.Helpers
{
    /// <summary>The numbers of the versions are their major versions; ToString() names the distribution's binaries folder.</summary>
    public enum TargetMvcVersion
    {
        None = 0,
        Unspecified = 1,
        Mvc3 = 3,
        Mvc4 = 4,
        Mvc5 = 5
    }

    public enum ViewEngine
    {
        Razor,
        Aspx,
        Both
    }

    /// <summary>
    /// Stand-in for the registry keys of the installed ASP.NET MVC runtimes and tools: each value is read from the
    /// environment variable TELERIK_VSX_REGISTRY_&lt;name&gt;, e.g. TELERIK_VSX_REGISTRY_AspNetMVC4RuntimeFolder; unset means not installed.
    /// </summary>
    public static class Registry
    {
        public static string GetAspNetMVC3RuntimeFolder() { return Read("AspNetMVC3RuntimeFolder"); }

        public static string GetAspNetMVC3Tools2010Folder() { return Read("AspNetMVC3Tools2010Folder"); }

        public static string GetAspNetMVC3Tools2012Folder() { return Read("AspNetMVC3Tools2012Folder"); }

        public static string GetAspNetMVC4RuntimeFolder() { return Read("AspNetMVC4RuntimeFolder"); }

        public static string GetAspNetMVC4Tools2010Folder() { return Read("AspNetMVC4Tools2010Folder"); }

        public static string GetAspNetMVC4Tools2012Folder() { return Read("AspNetMVC4Tools2012Folder"); }

        public static string GetAspNetMVC4Tools2013Folder() { return Read("AspNetMVC4Tools2013Folder"); }

        public static string GetAspNetMVC5Tools2013Folder() { return Read("AspNetMVC5Tools2013Folder"); }

        public static string GetAspNetMVC5Tools2015Folder() { return Read("AspNetMVC5Tools2015Folder"); }

        public static string GetAspNetAndWebTools2013Q1PackageVersion() { return Read("AspNetAndWebTools2013Q1PackageVersion"); }

        private static string Read(string name)
        {
            return Telerik.VSX.IO.StandInSettings.Read("TELERIK_VSX_REGISTRY_" + name);
        }
    }
}

namespace Telerik.VSX.Web.MasterPageProcessing.Locator
{
    using Telerik.VSX.Web.Helpers;

    public interface IMainMasterPageFilter
    {
        string Filter(IList<string> allMasterPages);
    }

    public interface IMasterPageLocator
    {
        ViewEngine ViewEngine { get; }

        bool GetMasterPagePresent();

        /// <summary>The project relative path of the page the filter picks.</summary>
        string GetMainMasterPage(IMainMasterPageFilter filter);
    }

    /// <summary>Finds a view engine's master or layout pages among the project's items.</summary>
    public abstract class MasterPageLocatorBase : IMasterPageLocator
    {
        private readonly IProjectWrap project;

        protected MasterPageLocatorBase(IProjectWrap project)
        {
            this.project = project;
        }

        public abstract ViewEngine ViewEngine { get; }

        public bool GetMasterPagePresent()
        {
            return this.GetMasterPages().Count > 0;
        }

        public string GetMainMasterPage(IMainMasterPageFilter filter)
        {
            return filter.Filter(this.GetMasterPages());
        }

        protected abstract bool IsMasterPage(string fullPath);

        private IList<string> GetMasterPages()
        {
            string folder = this.project.ProjectFolderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return ProjectFileLocator.GetFiles(this.project.DteProject.ProjectItems)
                .Select(Telerik.VSX.Internal.PathHelper.Normalize)
                .Where(path => path.StartsWith(folder, StringComparison.OrdinalIgnoreCase) && File.Exists(path) && this.IsMasterPage(path))
                .Select(path => path.Substring(folder.Length))
                .ToList();
        }
    }

    /// <summary>Web forms master pages: the project's .master files.</summary>
    public class AspxMasterPageLocator : MasterPageLocatorBase
    {
        public AspxMasterPageLocator(IProjectWrap project)
            : base(project)
        {
        }

        public override ViewEngine ViewEngine
        {
            get { return ViewEngine.Aspx; }
        }

        protected override bool IsMasterPage(string fullPath)
        {
            return string.Equals(Path.GetExtension(fullPath), ".master", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>Razor layouts: the project's .cshtml and .vbhtml views that render a body.</summary>
    public class RazorMasterPageLocator : MasterPageLocatorBase
    {
        public RazorMasterPageLocator(IProjectWrap project)
            : base(project)
        {
        }

        public override ViewEngine ViewEngine
        {
            get { return ViewEngine.Razor; }
        }

        protected override bool IsMasterPage(string fullPath)
        {
            string extension = Path.GetExtension(fullPath);
            return (string.Equals(extension, ".cshtml", StringComparison.OrdinalIgnoreCase) || string.Equals(extension, ".vbhtml", StringComparison.OrdinalIgnoreCase))
                && File.ReadAllText(fullPath).Contains("RenderBody()");
        }
    }
}
