using System;

namespace Telerik.Windows.Core.Cloud.Synchronization
{
    /// <summary>
    /// Specifies if a property of a domain object that inherits from <see cref="ICloudUser"/> should be 
    /// synchronized from the local instance to the server, and back. 
    /// </summary>
    public class ReflectionHelperIgnoreAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReflectionHelperIgnoreAttribute"/> class.
        /// </summary>
        public ReflectionHelperIgnoreAttribute() 
        {

        }
    }
}
