// Stand-in for the extension framework's distribution discovery (Telerik.VSX.DistributionListing.*): installed
// distributions are found under the install folders of the installation registry stand-in and read from their files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telerik.VSX.Internal;
using Telerik.VSX.Internal.ProjectManagement;

namespace Telerik.VSX.DistributionListing.DistributionDiscovery
{
    public enum DistributionKind
    {
        Installed,
        Misc
    }

    public enum DistributionConfiguration
    {
        Release
    }

    public class DistributionSearchInfo
    {
        public DistributionSearchInfo()
        {
            this.BinaryFileFolderNames = new List<string>();
            this.DistributionIdentifierAssemblyNames = new List<string>();
        }

        public string ProductInstallationKeyName { get; set; }

        public List<string> BinaryFileFolderNames { get; private set; }

        public List<string> DistributionIdentifierAssemblyNames { get; private set; }
    }

    public class DistributionToken
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public Version Version { get; set; }

        public DistributionKind Kind { get; set; }

        /// <summary>The folder that holds the distribution's identifier assemblies.</summary>
        public string FolderPath { get; set; }

        public string MainAssemblyPath { get; set; }

        /// <summary>What a chooser hands on to load the distribution: its main assembly's path.</summary>
        public string GetLoadInformation()
        {
            return this.MainAssemblyPath;
        }
    }

    public abstract class DistributionTokenFactory
    {
        protected DistributionTokenFactory(DistributionSearchInfo searchInfo)
        {
            this.SearchInfo = searchInfo;
        }

        protected DistributionSearchInfo SearchInfo { get; private set; }

        protected abstract string DistributionName { get; }

        public DistributionToken Create(string assemblyFolder, DistributionKind kind)
        {
            string mainAssemblyPath = Path.Combine(assemblyFolder, this.SearchInfo.DistributionIdentifierAssemblyNames[0] + ".dll");
            AssemblyWrap assemblyWrap = AssemblyWrapFactory.Instance.GetAssembly(mainAssemblyPath);
            return new DistributionToken
            {
                Name = this.DistributionName,
                Kind = kind,
                FolderPath = assemblyFolder,
                MainAssemblyPath = mainAssemblyPath,
                Version = assemblyWrap.AssemblyName.Version,
                Title = this.GetDistributionTitle(assemblyWrap, kind, DistributionConfiguration.Release)
            };
        }

        protected virtual string GetDistributionTitle(AssemblyWrap assemblyWrap, DistributionKind kind, DistributionConfiguration configuration)
        {
            return string.Format("{0}, v.{1} [{2}]", this.DistributionName, assemblyWrap.AssemblyName.Version, kind);
        }
    }

    /// <summary>Finds the distribution folders below one installed package folder.</summary>
    public class FileBasedDistributionSearcher
    {
        private IFileOperator fileOperator;

        public FileBasedDistributionSearcher(DistributionSearchInfo distributionSearchInfo)
        {
            this.DistributionSearchInfo = distributionSearchInfo;
        }

        public DistributionSearchInfo DistributionSearchInfo { get; private set; }

        protected IFileOperator FileOperator
        {
            get { return this.fileOperator ?? (this.fileOperator = new FileOperator()); }
        }

        /// <summary>Each binaries folder of the search info that holds the identifier assemblies gives one token.</summary>
        public virtual IList<DistributionToken> GetPackageDistributions(string packageFolder, Func<string, DistributionToken> fileBasedDistributionTokenCreator)
        {
            var result = new List<DistributionToken>();
            foreach (string folderName in this.DistributionSearchInfo.BinaryFileFolderNames)
            {
                string folder = PathHelper.Normalize(Path.Combine(packageFolder, folderName));
                if (this.CheckFolderContainsDistribution(folder) && this.CheckIsSupportedVersion(folder))
                {
                    result.Add(fileBasedDistributionTokenCreator(folder));
                }
            }

            return result;
        }

        protected bool CheckFolderContainsDistribution(string folder)
        {
            return this.FileOperator.CheckDirectoryExists(folder) &&
                this.DistributionSearchInfo.DistributionIdentifierAssemblyNames.All(name => this.FileOperator.CheckExists(Path.Combine(PathHelper.Normalize(folder), name + ".dll")));
        }

        /// <summary>A folder counts when its identifier assemblies are .NET assemblies whose version can be read.</summary>
        protected bool CheckIsSupportedVersion(string folder)
        {
            try
            {
                return this.DistributionSearchInfo.DistributionIdentifierAssemblyNames
                    .All(name => AssemblyWrapFactory.Instance.GetAssembly(Path.Combine(PathHelper.Normalize(folder), name + ".dll")).AssemblyName.Version != null);
            }
            catch (BadImageFormatException)
            {
                return false;
            }
        }
    }

    public abstract class DistributionSearcher
    {
        internal abstract DistributionTokenFactory DistributionTokenFactory { get; }

        /// <summary>The main assembly a user last picked by hand ("misc" distribution); empty when none.</summary>
        internal abstract string LastSelectedMiscDistributionPath { get; }

        internal virtual FileBasedDistributionSearcher FileBasedDistributionSearcher
        {
            get { return new FileBasedDistributionSearcher(this.SearchInfo); }
        }

        protected abstract DistributionSearchInfo SearchInfo { get; }

        /// <summary>The installed and misc distributions, newest first.</summary>
        public IList<DistributionToken> GetDistributions()
        {
            var result = new List<DistributionToken>();
            foreach (string installFolder in this.FindInstallFolders())
            {
                result.AddRange(this.FileBasedDistributionSearcher.GetPackageDistributions(installFolder, folder => this.DistributionTokenFactory.Create(folder, DistributionKind.Installed)));
            }

            string misc = PathHelper.Normalize(this.LastSelectedMiscDistributionPath);
            if (!string.IsNullOrEmpty(misc) && File.Exists(misc))
            {
                result.Add(this.DistributionTokenFactory.Create(Path.GetDirectoryName(misc), DistributionKind.Misc));
            }

            return result.OrderByDescending(t => t.Version).ToList();
        }

        protected virtual IList<string> FindInstallFolders()
        {
            return InstallationRegistrySearcher.GetInstallFolders(this.SearchInfo.ProductInstallationKeyName);
        }
    }

    public interface IDistributionFilter
    {
        bool ShouldRemoveItem(IList<DistributionToken> distributions, int itemIndex);
    }

    public abstract class DistributionFilterBase : IDistributionFilter
    {
        public abstract bool ShouldRemoveItem(IList<DistributionToken> distributions, int itemIndex);
    }

    /// <summary>Applies its filters in order; each removes items from the last to the first.</summary>
    public class CompositeFilter
    {
        private readonly List<IDistributionFilter> filters = new List<IDistributionFilter>();

        protected virtual List<IDistributionFilter> Filters
        {
            get { return this.filters; }
        }

        /// <summary>A filtered copy; the given list stays as it is.</summary>
        public IList<DistributionToken> GetFilteredDistributions(IList<DistributionToken> distributions)
        {
            var result = distributions.ToList();
            this.ApplyTo(result);
            return result;
        }

        public void ApplyTo(IList<DistributionToken> distributions)
        {
            foreach (var filter in this.Filters)
            {
                for (int i = distributions.Count - 1; i >= 0; i--)
                {
                    if (filter.ShouldRemoveItem(distributions, i))
                    {
                        distributions.RemoveAt(i);
                    }
                }
            }
        }
    }

    /// <summary>Drops a distribution that an earlier one repeats (same main assembly file).</summary>
    public class DistinctAssemblyWrapFilterer : CompositeFilter
    {
        public DistinctAssemblyWrapFilterer()
        {
            this.Filters.Add(new DistinctDistributionFilter());
        }
    }

    /// <summary>Removes a distribution that an earlier one repeats (same main assembly file).</summary>
    public class DistinctDistributionFilter : DistributionFilterBase
    {
        public override bool ShouldRemoveItem(IList<DistributionToken> distributions, int itemIndex)
        {
            var token = distributions[itemIndex];
            return distributions.Take(itemIndex).Any(t => string.Equals(Path.GetFullPath(t.MainAssemblyPath), Path.GetFullPath(token.MainAssemblyPath), StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>Keeps the installed distributions only: a hand-picked assembly says nothing about what is installed.</summary>
    public class UpdateCheckerAssemblyFilter : CompositeFilter
    {
        public UpdateCheckerAssemblyFilter()
        {
            this.Filters.Add(new InstalledOnlyFilter());
        }

        private class InstalledOnlyFilter : DistributionFilterBase
        {
            public override bool ShouldRemoveItem(IList<DistributionToken> distributions, int itemIndex)
            {
                return distributions[itemIndex].Kind != DistributionKind.Installed;
            }
        }
    }
}

namespace Telerik.VSX.DistributionListing.Serialization
{
    public class Skin
    {
        public string Name { get; set; }

        public string CommonStyles { get; set; }
    }

    public class ComponentReleaseInfo
    {
        public Version Version { get; set; }

        public List<Skin> Skins { get; set; }
    }

    /// <summary>
    /// Stand-in for the product's release listing: a release is the installed distribution whose assemblies carry the
    /// version, and its skins are the kendo.&lt;skin&gt;.min.css files of its styles folder.
    /// </summary>
    public class DistributionInfo
    {
        private readonly IList<string> installFolders;

        public DistributionInfo(IList<string> installFolders)
        {
            this.installFolders = installFolders;
        }

        public ComponentReleaseInfo FindReleaseByVersion(Version version)
        {
            foreach (string folder in this.installFolders)
            {
                bool holdsVersion = Directory.GetFiles(folder, "*.dll", SearchOption.AllDirectories).Any(file => ReadVersion(file) == version);
                if (holdsVersion)
                {
                    return new ComponentReleaseInfo { Version = version, Skins = ReadSkins(Path.Combine(folder, "styles")) };
                }
            }

            return null;
        }

        private static Version ReadVersion(string file)
        {
            try
            {
                return System.Reflection.AssemblyName.GetAssemblyName(file).Version;
            }
            catch (BadImageFormatException)
            {
                return null;
            }
        }

        /// <summary>A skin's common styles are kendo.common-&lt;skin&gt; when the release has them, else kendo.common.</summary>
        private static List<Skin> ReadSkins(string stylesFolder)
        {
            var skins = new List<Skin>();
            if (!Directory.Exists(stylesFolder))
            {
                return skins;
            }

            var names = Directory.GetFiles(stylesFolder, "kendo.*.min.css").Select(f => Path.GetFileName(f)).ToList();
            foreach (string fileName in names)
            {
                string name = fileName.Substring("kendo.".Length, fileName.Length - "kendo.".Length - ".min.css".Length);
                if (name.StartsWith("common") || name.StartsWith("dataviz") || name.StartsWith("mobile") || name == "rtl")
                {
                    continue;
                }

                string common = names.Contains("kendo.common-" + name + ".min.css") ? "common-" + name : "common";
                skins.Add(new Skin { Name = name, CommonStyles = common });
            }

            return skins;
        }
    }
}

namespace Telerik.VSX.Helpers
{
    using Telerik.VSX.DistributionListing.DistributionDiscovery;
    using Telerik.WizardFramework;

    /// <summary>Finds the distribution a project's main assembly reference comes from.</summary>
    public class DistributionRedirectionHelperBase
    {
        private readonly IProjectWrap project;
        private readonly DistributionSearcher searcher;
        private bool resolved;
        private string mainAssemblyLoadInfo;
        private bool isDistributionRedirected;
        private bool isDistributionInstalled;

        public DistributionRedirectionHelperBase(IProjectWrap project, DistributionSearcher searcher)
        {
            this.project = project;
            this.searcher = searcher;
        }

        /// <summary>True when the referenced file lies outside the installed distributions and one of the same version is installed.</summary>
        public bool IsDistributionRedirected
        {
            get { this.Resolve(); return this.isDistributionRedirected; }
        }

        public bool IsDistributionInstalled
        {
            get { this.Resolve(); return this.isDistributionInstalled; }
        }

        /// <summary>The installed main assembly of the referenced version, or the referenced file itself; null without a reference.</summary>
        public string GetMainAssemblyLoadInfo()
        {
            this.Resolve();
            return this.mainAssemblyLoadInfo;
        }

        private void Resolve()
        {
            if (this.resolved)
            {
                return;
            }

            this.resolved = true;
            var reference = this.project.GetMainAssemblyReference();
            if (reference == null)
            {
                return;
            }

            var distributions = this.searcher.GetDistributions();
            string referencedPath = PathHelper.Normalize(reference.Path);
            bool referencesInstalled = distributions.Any(d => !string.IsNullOrEmpty(referencedPath) &&
                string.Equals(Path.GetFullPath(d.MainAssemblyPath), Path.GetFullPath(referencedPath), StringComparison.OrdinalIgnoreCase));
            var sameVersion = distributions.FirstOrDefault(d => d.Version.ToString() == reference.Version);

            this.mainAssemblyLoadInfo = referencedPath;
            this.isDistributionInstalled = referencesInstalled || sameVersion != null;
            if (!referencesInstalled && sameVersion != null)
            {
                this.mainAssemblyLoadInfo = sameVersion.MainAssemblyPath;
                this.isDistributionRedirected = true;
            }
        }
    }

    /// <summary>Tells the wizard whether the distribution can be copied into the solution's folder.</summary>
    public class AddDistributionToSolutionHelper
    {
        public const string CanAddDistributionToSolutionKey = "CanAddDistributionToSolution";

        public void CheckSolutionDistribution(IPropertyDataDictionary predata, string solutionDirectory, int maxAllowedSolutionDirectoryLength, string suppressReasonKey)
        {
            bool canAdd = !string.IsNullOrEmpty(solutionDirectory) && solutionDirectory.Length <= maxAllowedSolutionDirectoryLength;
            predata[CanAddDistributionToSolutionKey] = PropertyData.Create(canAdd);
            if (!canAdd)
            {
                predata[suppressReasonKey] = PropertyData.Create(string.IsNullOrEmpty(solutionDirectory)
                    ? "The solution is not saved."
                    : string.Format("The solution directory path is longer than {0} characters.", maxAllowedSolutionDirectoryLength));
            }
        }
    }
}
