/*
 * Describes the phone suite to shared code through one eagerly created instance. It gives the
 * display name, the RCWP8 product key and the product icon.
 */
namespace Telerik.WindowsPhone.VSX.Helpers
{
    using Telerik.VSX.Helpers;
    using Telerik.VSX.Internal.ProjectManagement;

    internal class WPProductInfo : ProductInfo
    {
        private static WPProductInfo instance = new WPProductInfo();

        private WPProductInfo()
            : base("Telerik UI for Windows Phone", "RCWP8", ProjectResources.ProductIcon)
        {
        }

        public override string SolutionDirectory
        {
            get
            {
                // The solution directory name is RCWP, without the 8 that the product key has.
                return "RCWP";
            }
        }

        public static ProductInfo Get()
        {
            return WPProductInfo.instance;
        }
    }
}
