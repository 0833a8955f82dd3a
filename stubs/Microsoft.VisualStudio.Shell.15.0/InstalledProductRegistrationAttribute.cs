// Plain stand-in for the Shell's registration attribute of a package's product (Help/About entry): it only carries its values.
using System;

namespace Microsoft.VisualStudio.Shell
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class InstalledProductRegistrationAttribute : Attribute
    {
        public InstalledProductRegistrationAttribute(string productName, string productDetails, string productId)
        {
            this.ProductName = productName;
            this.ProductDetails = productDetails;
            this.ProductId = productId;
        }

        public string ProductName { get; }

        public string ProductDetails { get; }

        public string ProductId { get; }

        public short IconResourceID { get; set; }

        public string LanguageIndependentName { get; set; }
    }
}
