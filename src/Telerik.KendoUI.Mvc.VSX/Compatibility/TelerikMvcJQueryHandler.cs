using System;
using System.Reflection;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telerik.KendoUI.Mvc.VSX.Compatibility
{
    public class TelerikMvcJQueryHandler
    {
        /// <summary>
        /// Telerik MVC vs. package dynamic disable jQuery method name to invoke.
        /// </summary>
        const string DisableJQueryMethodName = "DisableJQuery";

        /// <summary>
        /// Telerik MVC vs. package guid
        /// </summary>
        const string GuidTelerikMvcVsPackagePkgString = "0c0a0dfe-3485-470c-8830-1b6064e10d0f";

        readonly IServiceProvider serviceProvider;

        /// <summary>
        /// serviceProvider must be able to supply SVsShell. Otherwise GetPackage fails with a null
        /// reference, which DisableJQuery then wraps.
        /// </summary>
        public TelerikMvcJQueryHandler(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Every failure is rethrown as InvalidOperationException, with the original exception kept
        /// as the inner exception.
        /// </summary>
        public void DisableJQuery()
        {
            try
            {
                DisableJQueryForPackage(Guid.Parse(GuidTelerikMvcVsPackagePkgString));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Failed to disable Telerik MVC embedded jQuery.", ex);
            }
        }

        /// <summary>
        /// Disable jQuery for Telerik MVC package.
        /// </summary>
        /// <param name="guid">The guid.</param>
        /// <exception cref="System.Exception">
        /// Package not loaded!
        /// or
        /// Method not found!
        /// </exception>
        private void DisableJQueryForPackage(Guid guid)
        {
            var package = GetPackage(guid);

            if (package == null)
            {
                throw new Exception("Could not find package with id: " + guid.ToString());
            }

            // The method is found by name through reflection, so only a public instance method
            // called DisableJQuery with no parameters will be invoked.
            var disableJqueryMethod = package.GetType().GetMethod(DisableJQueryMethodName);
            if (disableJqueryMethod == null)
            {
                throw new Exception("Could not find method: " + TelerikMvcJQueryHandler.DisableJQueryMethodName);
            }

            disableJqueryMethod.Invoke(package, null);
        }

        /// <summary>
        /// Gets the package with the specified guid, loading it when it is not loaded yet.
        /// </summary>
        private IVsPackage GetPackage(Guid guid)
        {
            var shell = serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
            IVsPackage package = null;
            // A nonzero HRESULT means the package is not loaded, so it is loaded on demand. If
            // loading fails, package stays null and the caller throws.
            if (shell.IsPackageLoaded(ref guid, out package) != 0)
            {
                shell.LoadPackage(ref guid, out package);
            }

            return package;
        }
    }
}
