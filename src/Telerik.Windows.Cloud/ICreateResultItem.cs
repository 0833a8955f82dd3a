/*
 * Assembly-internal contract that exposes the creation time of a create result.
 */
using System;

namespace Telerik.Windows.Cloud
{
    internal interface ICreateResultItem
    {
        DateTime CreatedAt { get; }
    }
}
