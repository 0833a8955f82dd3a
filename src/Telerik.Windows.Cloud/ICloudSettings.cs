/*
 * Cloud settings item that records the Guid of the user who created it.
 */
using System;

namespace Telerik.Windows.Cloud
{
    public interface ICloudSettings : ICloudDataItem
    {        
        Guid CreatedBy { get; set; }
    }
}
