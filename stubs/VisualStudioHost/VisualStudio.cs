// Stand-in for Visual Studio itself (devenv): the automation object (EnvDTE.DTE / EnvDTE80.DTE2) over the projects it opens, and the
// service provider (System.IServiceProvider and the OLE IServiceProvider) through which a package gets DTE and IVsShell.
// Plain stand-in: only the members the extension calls do work; every other member throws NotImplementedException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudioHost
{
    public partial class VisualStudio : EnvDTE.DTE, EnvDTE._DTE, EnvDTE80.DTE2, System.IServiceProvider, Microsoft.VisualStudio.OLE.Interop.IServiceProvider
    {
        private readonly Dictionary<Guid, object> services = new Dictionary<Guid, object>();
        private readonly HostSolution solution;

        /// <summary>
        /// Opens an empty solution whose file would be solutionFullName (the file need not exist).
        /// </summary>
        public VisualStudio(string solutionFullName, string version = "17.0")
        {
            this.Version = version;
            this.NewProjectDialog = new HostNewProjectDialog(this);
            this.solution = new HostSolution(this, System.IO.Path.GetFullPath(solutionFullName));
            this.Shell = new HostShell(this);
            this.SourceControl = new HostSourceControl();
            this.SelectedItems = new HostSelectedItems();
            foreach (var type in new[] { typeof(EnvDTE.DTE), typeof(EnvDTE._DTE), typeof(EnvDTE80.DTE2), typeof(SDTE) })
            {
                this.AddService(type, this);
            }

            this.AddService(typeof(SVsShell), this.Shell);
            this.AddService(typeof(IVsShell), this.Shell);
        }

        /// <summary>
        /// Commands run through ExecuteCommand, in order: the New Project dialog request is File.NewProject.
        /// </summary>
        public List<KeyValuePair<string, string>> ExecutedCommands { get; } = new List<KeyValuePair<string, string>>();

        public HostShell Shell { get; }

        /// <summary>
        /// The version Visual Studio reports (10.0 is 2010, 11.0 2012, 12.0 2013, 14.0 2015, 17.0 2022).
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Where the installed project templates are: each folder holding a .vstemplate file, at any depth below these folders.
        /// </summary>
        public List<string> ProjectTemplateFolders { get; } = new List<string>();

        /// <summary>
        /// The framework chosen in the New Project dialog, the template's $targetframeworkversion$.
        /// </summary>
        public string TargetFrameworkVersion { get; set; } = "4.5";

        /// <summary>
        /// The New Project dialog: what its user enters (project name and location) is set here by the caller.
        /// </summary>
        public HostNewProjectDialog NewProjectDialog { get; }

        public EnvDTE.Solution Solution => this.solution;

        public EnvDTE.SelectedItems SelectedItems { get; }

        public EnvDTE.SourceControl SourceControl { get; }

        public HostProject OpenProject(string projectFullName)
        {
            return this.solution.AddProject(System.IO.Path.GetFullPath(projectFullName));
        }

        /// <summary>
        /// Selects the given projects in Solution Explorer; no argument clears the selection.
        /// </summary>
        public void Select(params EnvDTE.Project[] projects)
        {
            ((HostSelectedItems)this.SelectedItems).Items = projects.Select(x => new HostSelectedItem(x)).ToList();
        }

        /// <summary>
        /// Records the command; File.NewProject opens the New Project dialog on the template its arguments name.
        /// </summary>
        public void ExecuteCommand(string CommandName, string CommandArgs = "")
        {
            this.ExecutedCommands.Add(new KeyValuePair<string, string>(CommandName, CommandArgs));
            if (CommandName == "File.NewProject")
            {
                this.NewProjectDialog.Show(CommandArgs);
            }
        }

        private void AddService(Type serviceType, object service)
        {
            this.services[serviceType.GUID] = service;
        }

        public object GetService(Type serviceType)
        {
            object service;
            return this.services.TryGetValue(serviceType.GUID, out service) ? service : null;
        }

        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            ppvObject = IntPtr.Zero;
            object service;
            if (!this.services.TryGetValue(guidService, out service))
            {
                return unchecked((int)0x80004002); // E_NOINTERFACE
            }

            IntPtr unknown = Marshal.GetIUnknownForObject(service);
            try
            {
                return Marshal.QueryInterface(unknown, ref riid, out ppvObject);
            }
            finally
            {
                Marshal.Release(unknown);
            }
        }
    }
}
