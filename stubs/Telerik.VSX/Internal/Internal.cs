// Stand-in for the extension framework's internal helpers (Telerik.VSX.Internal, Telerik.VSX.IO): type resolver,
// assembly wraps, file operator and the installation registry, whose keys are read from the environment.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Telerik.VSX.Internal
{
    /// <summary>Resolves the type names a scenario names (controls, conditions, actions) in the assemblies added to it.</summary>
    public class TypeResolver
    {
        private static readonly TypeResolver instance = new TypeResolver();
        private readonly List<Assembly> assemblies = new List<Assembly>();

        public static TypeResolver Instance
        {
            get { return instance; }
        }

        /// <summary>Adds the assembly once; adding it again does nothing. Two products' wizards may use the resolver at once.</summary>
        public void SafeAddAssembly(Assembly assembly)
        {
            lock (this.assemblies)
            {
                if (!this.assemblies.Contains(assembly))
                {
                    this.assemblies.Add(assembly);
                }
            }
        }

        /// <summary>Takes a full type name, or a short one when it is unique; throws when no added assembly holds it.</summary>
        public Type Resolve(string typeName)
        {
            Assembly[] assemblies;
            lock (this.assemblies)
            {
                assemblies = this.assemblies.ToArray();
            }

            foreach (var assembly in assemblies)
            {
                var type = assembly.GetType(typeName, false);
                if (type != null)
                {
                    return type;
                }
            }

            var byShortName = assemblies.SelectMany(a => a.GetTypes()).Where(t => t.Name == typeName).ToList();
            if (byShortName.Count == 1)
            {
                return byShortName[0];
            }

            throw new TypeLoadException("The wizard type '" + typeName + "' is not registered.");
        }
    }

    /// <summary>An assembly file known by its path; its name is read from the file without loading it.</summary>
    public class AssemblyWrap
    {
        private AssemblyName assemblyName;

        public AssemblyWrap(string loadInformation)
        {
            this.LoadInformation = loadInformation;
        }

        public string LoadInformation { get; private set; }

        public AssemblyName AssemblyName
        {
            get
            {
                if (this.assemblyName == null)
                {
                    this.assemblyName = AssemblyName.GetAssemblyName(PathHelper.Normalize(this.LoadInformation));
                }

                return this.assemblyName;
            }
        }
    }

    public class AssemblyWrapFactory
    {
        private static readonly AssemblyWrapFactory instance = new AssemblyWrapFactory();

        public static AssemblyWrapFactory Instance
        {
            get { return instance; }
        }

        public AssemblyWrap GetAssembly(string loadInformation)
        {
            return new AssemblyWrap(loadInformation);
        }
    }

    public interface IFileOperator
    {
        bool CheckExists(string path);

        bool CheckDirectoryExists(string path);

        string[] GetDirectories(string path);

        string ReadAllText(string path);

        void WriteAllText(string path, string content);
    }

    public class FileOperator : IFileOperator
    {
        public bool CheckExists(string path)
        {
            return File.Exists(PathHelper.Normalize(path));
        }

        public bool CheckDirectoryExists(string path)
        {
            return Directory.Exists(PathHelper.Normalize(path));
        }

        /// <summary>Sorted by name, newest version folder last for dated names.</summary>
        public string[] GetDirectories(string path)
        {
            var directories = Directory.GetDirectories(PathHelper.Normalize(path));
            Array.Sort(directories, StringComparer.OrdinalIgnoreCase);
            return directories;
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(PathHelper.Normalize(path));
        }

        public void WriteAllText(string path, string content)
        {
            File.WriteAllText(PathHelper.Normalize(path), content);
        }
    }

    /// <summary>The code names paths with Windows separators; on other systems they are turned into the local one.</summary>
    public static class PathHelper
    {
        public static string Normalize(string path)
        {
            return path == null ? null : path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }
    }
}

namespace Telerik.VSX.IO
{
    /// <summary>
    /// The stand-in's settings of the host machine (its registry, its installation keys): each is the environment variable of that
    /// name, compared without case.
    /// </summary>
    internal static class StandInSettings
    {
        internal static string Read(string variableName)
        {
            foreach (DictionaryEntry variable in Environment.GetEnvironmentVariables())
            {
                if (string.Equals((string)variable.Key, variableName, StringComparison.OrdinalIgnoreCase))
                {
                    return (string)variable.Value;
                }
            }

            return null;
        }
    }
}

namespace Telerik.VSX.DistributionListing.DistributionDiscovery
{
    using Telerik.VSX.Internal;
    using Telerik.VSX.IO;

    /// <summary>
    /// Stand-in for the installation keys in the Windows registry: the key value is read from the environment variable
    /// TELERIK_VSX_INSTALL_&lt;key&gt; (key compared without case), a list of folders separated by Path.PathSeparator.
    /// </summary>
    public static class InstallationRegistrySearcher
    {
        public const string VariablePrefix = "TELERIK_VSX_INSTALL_";

        public static IList<string> GetInstallFolders(string productInstallationKeyName)
        {
            var value = StandInSettings.Read(VariablePrefix + productInstallationKeyName);
            if (string.IsNullOrEmpty(value))
            {
                return new List<string>();
            }

            return value.Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(PathHelper.Normalize)
                .Where(Directory.Exists)
                .ToList();
        }
    }
}
