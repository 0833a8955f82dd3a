// Plain stand-in for the Shell's ServiceProvider (Microsoft.VisualStudio.Shell.ServiceProvider) over the host's OLE service
// provider. The served one cannot run under Mono: every GetService first asks ThreadHelper.CheckAccess, whose code needs
// PresentationFramework (seen: FileNotFoundException), and Mono has none. Only the members the extensions call.
using System;
using System.Runtime.InteropServices;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Microsoft.VisualStudio.Shell
{
    public class ServiceProvider : IServiceProvider
    {
        private static readonly Guid IUnknownGuid = new Guid("00000000-0000-0000-C000-000000000046");
        private readonly IOleServiceProvider serviceProvider;

        public ServiceProvider(IOleServiceProvider sp)
        {
            this.serviceProvider = sp ?? throw new ArgumentNullException(nameof(sp));
        }

        /// <summary>
        /// The service the host registered under the type's GUID (QueryService for IUnknown), or null when it has none.
        /// </summary>
        public object GetService(Type serviceType)
        {
            Guid service = serviceType.GUID;
            Guid unknown = IUnknownGuid;
            IntPtr pointer;
            if (this.serviceProvider.QueryService(ref service, ref unknown, out pointer) != 0 || pointer == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                return Marshal.GetObjectForIUnknown(pointer);
            }
            finally
            {
                Marshal.Release(pointer);
            }
        }
    }
}
