// Stand-in for the Visual Studio shell service (SVsShell / IVsShell): which packages are installed and loaded. A package is installed
// by RegisterPackage; LoadPackage creates it and sites it on the host, as Visual Studio does, or fails for one not installed.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudioHost
{
    public partial class HostShell : IVsShell
    {
        private readonly VisualStudio host;
        private readonly Dictionary<Guid, Func<IVsPackage>> installed = new Dictionary<Guid, Func<IVsPackage>>();
        private readonly Dictionary<Guid, IVsPackage> loaded = new Dictionary<Guid, IVsPackage>();

        public HostShell(VisualStudio host)
        {
            this.host = host;
        }

        public void RegisterPackage(Guid guid, Func<IVsPackage> create)
        {
            this.installed[guid] = create;
        }

        public int IsPackageLoaded(ref Guid guidPackage, out IVsPackage ppPackage)
        {
            return this.loaded.TryGetValue(guidPackage, out ppPackage) ? 0 : 1;
        }

        public int LoadPackage(ref Guid guidPackage, out IVsPackage ppPackage)
        {
            Func<IVsPackage> create;
            if (this.IsPackageLoaded(ref guidPackage, out ppPackage) == 0)
            {
                return 0;
            }

            if (!this.installed.TryGetValue(guidPackage, out create))
            {
                return unchecked((int)0x80004005); // E_FAIL: not installed
            }

            ppPackage = create();
            ppPackage.SetSite(this.host);
            this.loaded[guidPackage] = ppPackage;
            return 0;
        }
    }
}
