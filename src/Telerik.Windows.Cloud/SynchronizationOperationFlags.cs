/*
 * Bit flags that choose which stages a staged synchronization run performs; the values can be
 * combined.
 */
using System;

namespace Telerik.Windows.Cloud
{
    [Flags]
    public enum SynchronizationOperationFlags
    {
        Download = 1,
        Delete = 2,
        Upload = 4,
        LoadLocalDatabase = 8
    }
}
