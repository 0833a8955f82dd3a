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

        public string Version { get; }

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

        public void ExecuteCommand(string CommandName, string CommandArgs = "")
        {
            this.ExecutedCommands.Add(new KeyValuePair<string, string>(CommandName, CommandArgs));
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
