/*
 * Sets up one test's environment and removes it again. Setup creates a version 11.0 VisualStudio
 * host whose solution lives in a new temporary folder, registers the phone tools under its
 * registry root and installs the older 7.1 and 8.0 distributions. It then opens copies of the
 * named sample projects, selects the first one and sites a VsPackage on the host. Exec and
 * IsEnabled send commands in the main command set through the package's IOleCommandTarget. Dispose
 * closes the package and deletes the whole folder, so every session is used inside a using block.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using PhoneExtensionData;
using Telerik.WindowsPhone.VSPackage;
using VisualStudioHost;

namespace DeveloperTools.Tests.Phone
{
    /// <summary>
    /// Copies of the sample phone projects opened in a solution of the Visual Studio stand-in (version 11.0, with the phone tools
    /// registered and the build output's project and item templates installed), the first selected, with the phone package loaded as
    /// Visual Studio loads it.
    /// </summary>
    internal sealed class PhoneSession : IDisposable
    {
        /// <summary>
        /// For each phone version, the Newer distribution is later than the Older one, and the last
        /// part of each version string matches the phone version.
        /// </summary>
        internal const string Older71 = "2015.1.225.71";
        internal const string Newer71 = "2015.2.610.71";
        internal const string Older80 = "2015.1.225.80";
        internal const string Newer80 = "2015.3.1020.80";

        /// <summary>
        /// The item templates folder in the build output is exposed so that tests can build paths
        /// to individual templates.
        /// </summary>
        internal static readonly string ItemTemplates = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ItemTemplates");

        /// <summary>
        /// Each session gets its own folder, named with a 32-digit hex GUID, so sessions never
        /// share files.
        /// </summary>
        private readonly string work = Path.Combine(Path.GetTempPath(), "PhoneHostTest-" + Guid.NewGuid().ToString("N"));

        public PhoneSession(params string[] projectNames)
        {
            this.VisualStudio = new VisualStudio(Path.Combine(this.work, "Phone.sln"), "11.0");
            this.VisualStudio.ProjectTemplateFolders.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProjectTemplates"));
            this.VisualStudio.ItemTemplateFolders.Add(ItemTemplates);
            // Tools and distributions are in place before the projects open and before the package
            // is sited at the end of the constructor.
            PhoneData.InstallPhoneTools(this.VisualStudio.RegistryRoot);
            PhoneData.Install(Older71, Older80);
            // Projects keeps the order of the names passed in; at least one name is required,
            // because the first project is selected.
            this.Projects = projectNames.Select(this.Open).ToArray();
            this.VisualStudio.Select(this.Projects[0]);
            // The package is created last and sited through IVsPackage.SetSite, the same call the
            // host makes.
            this.Package = new VsPackage();
            ((IVsPackage)this.Package).SetSite(this.VisualStudio);
        }

        public VisualStudio VisualStudio { get; }

        public HostProject[] Projects { get; }

        public VsPackage Package { get; }

        public string SolutionFolder => this.work;

        public string ReadFile(string relativePath) => File.ReadAllText(Path.Combine(this.work, relativePath));

        public int Exec(CommandIds.CommandName command)
        {
            // Exec and QueryStatus take the command set by ref, so the GUID is first copied into a
            // local.
            Guid commandSet = GuidList.MainCmdSet;
            // No execution options or arguments are passed, and the package's HRESULT is returned
            // as is.
            return ((IOleCommandTarget)this.Package).Exec(ref commandSet, (uint)command, 0, IntPtr.Zero, IntPtr.Zero);
        }

        public bool IsEnabled(CommandIds.CommandName command)
        {
            Guid commandSet = GuidList.MainCmdSet;
            // A single OLECMD is passed, and QueryStatus fills in its cmdf flags.
            var commands = new[] { new OLECMD { cmdID = (uint)command } };
            ((IOleCommandTarget)this.Package).QueryStatus(ref commandSet, 1, commands, IntPtr.Zero);
            // Only the enabled bit is tested, so a command that is supported but disabled counts
            // as not enabled.
            return (commands[0].cmdf & (uint)OLECMDF.OLECMDF_ENABLED) != 0;
        }

        /// <summary>
        /// The project's reference of that name, or null.
        /// </summary>
        public static VSLangProj.Reference Reference(HostProject project, string name = "Telerik.Windows.Core") =>
            ((VSLangProj.VSProject)project.Object).References.Find(name);

        public void Dispose()
        {
            ((IVsPackage)this.Package).Close();
            // The temporary folder is deleted recursively only after the package has been closed.
            Directory.Delete(this.work, true);
        }

        /// <summary>
        /// The sample folder is copied file by file into the session folder, keeping its structure.
        /// </summary>
        private HostProject Open(string name)
        {
            string source = Path.Combine(PhoneData.Folder, name);
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // The relative part skips the source path and its separator. For example, a file
                // ending in PhoneApp71\Properties\WMAppManifest.xml becomes
                // Properties\WMAppManifest.xml under the copy.
                string copy = Path.Combine(this.work, name, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            // The project file must be named after its folder.
            return this.VisualStudio.OpenProject(Path.Combine(this.work, name, name + ".csproj"));
        }
    }
}
