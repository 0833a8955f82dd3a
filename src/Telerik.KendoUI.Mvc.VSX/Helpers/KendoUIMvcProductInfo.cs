/*
 * Single shared ProductInfo for this product. It is created once in a static field, and the
 * private constructor means Get is the only way to reach it.
 */
using Telerik.VSX.Helpers;
using Telerik.VSX.Internal.ProjectManagement;

namespace Telerik.KendoUI.Mvc.VSX.Helpers
{
    public class KendoUIMvcProductInfo : ProductInfo
    {
        private static KendoUIMvcProductInfo instance = new KendoUIMvcProductInfo();

        public static ProductInfo Get()
        {
            return KendoUIMvcProductInfo.instance;
        }

        private KendoUIMvcProductInfo()
            : base("Telerik UI for ASP.NET MVC", "KENDOUIMVC", ProjectResources.ProductIcon)
        {
        }

        /// <summary>
        /// Returns the same code that is passed as the second base constructor argument.
        /// </summary>
        public override string SolutionDirectory
        {
            get
            {
                return "KENDOUIMVC";
            }
        }
    }
}
