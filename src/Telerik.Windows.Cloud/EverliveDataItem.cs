using System;
using SyriLin.Sdk.Core.Model.Base;
using SyriLin.Sdk.Core.Model.Interfaces;

namespace Telerik.Windows.Cloud
{
    /// <summary>
    /// Represents the base type of the data items stored through the Everlive provider.
    /// </summary>
    public class EverliveDataItem : DataItem, ICloudDataItem
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        public Guid GetId()
        {
            // Exposes the inherited DataItem Id through ICloudDataItem.
            return Id;
        }
    }
}
