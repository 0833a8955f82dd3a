/*
 * Base contract for cloud items: each one exposes its identity as a Guid through GetId.
 */
using System;

namespace Telerik.Windows.Cloud
{
    public interface ICloudDataItem
    {
        Guid GetId();
    }
}
