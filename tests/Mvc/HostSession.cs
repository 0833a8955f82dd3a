using System;
using System.IO;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.KendoUI.Mvc.VSPackage;
using VisualStudioHost;

namespace DeveloperTools.Tests.Mvc
{
    /// <summary>
    /// A copy of the sample MVC project opened and selected in the Visual Studio stand-in, with the package loaded as Visual Studio
    /// loads it, the extension's project templates installed, and the stand-in distributions of the build output found through the
    /// install folders variable.
    /// </summary>
    internal sealed class HostSession : IDisposable
    {
        internal const string InstallFoldersVariable = "TELERIK_VSX_INSTALL_KendoUIMvc";
        internal static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MvcData");
        internal static readonly string OlderDistribution = Path.Combine(Data, "KendoUI", "2015.1.224.545");
        internal static readonly string NewerDistribution = Path.Combine(Data, "KendoUI", "2015.2.805.545");
        internal static readonly string Mvc4Distribution = Path.Combine(Data, "KendoUI", "2014.3.1119.440");

        private readonly string work = Path.Combine(Path.GetTempPath(), "MvcHostTest-" + Guid.NewGuid().ToString("N"));
        private readonly string sample;

        /// <param name="sample">The sample project of MvcData to copy (folder and project file name).</param>
        /// <param name="visualStudioVersion">The version the Visual Studio stand-in reports.</param>
        public HostSession(string sample = "MvcApp", string visualStudioVersion = "17.0")
        {
            this.sample = sample;
            Environment.SetEnvironmentVariable(InstallFoldersVariable, OlderDistribution);
            string source = Path.Combine(Data, sample);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(this.ProjectFolder, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            this.VisualStudio = new VisualStudio(Path.Combine(this.work, sample + ".sln"), visualStudioVersion);
            this.VisualStudio.ProjectTemplateFolders.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProjectTemplates"));
            this.Project = this.VisualStudio.OpenProject(Path.Combine(this.ProjectFolder, sample + ".csproj"));
            this.VisualStudio.Select(this.Project);
            this.Package = new VsPackage();
            ((IVsPackage)this.Package).SetSite(this.VisualStudio);
        }

        public VisualStudio VisualStudio { get; }

        public HostProject Project { get; }

        public VsPackage Package { get; }

        public string ProjectFolder => Path.Combine(this.work, this.sample);

        /// <summary>
        /// The folder of the solution, where new projects go.
        /// </summary>
        public string Work => this.work;

        public int Exec(CommandIds.CommandName command) => this.Exec((uint)command);

        public int Exec(uint command)
        {
            Guid commandSet = GuidList.MainCmdSet;
            return ((IOleCommandTarget)this.Package).Exec(ref commandSet, command, 0, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// The command's state flags, as QueryStatus reports them.
        /// </summary>
        public uint QueryStatus(CommandIds.CommandName command)
        {
            Guid commandSet = GuidList.MainCmdSet;
            var commands = new[] { new OLECMD { cmdID = (uint)command } };
            ((IOleCommandTarget)this.Package).QueryStatus(ref commandSet, 1, commands, IntPtr.Zero);
            return commands[0].cmdf;
        }

        public string ReadFile(string relativePath) => File.ReadAllText(Path.Combine(this.ProjectFolder, relativePath));

        public void Dispose()
        {
            ((IVsPackage)this.Package).Close();
            Directory.Delete(this.work, true);
        }
    }
}
