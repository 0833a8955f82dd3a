using System;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Reports a misuse of the cloud library, such as reading CloudProvider.Current before Init.
    /// </summary>
    public class CloudException : Exception
    {
        public CloudException(string message)
            : base(message)
        {
        }
    }
}
