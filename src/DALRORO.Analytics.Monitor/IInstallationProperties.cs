/*
 * Dual COM interface for building the key-value pairs sent with SetInstallationInfoAndProperties;
 * Add replaces an existing key.
 */
namespace DALRORO.Analytics.Monitor
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("C1D88DE9-7C2F-4ACB-AAA6-166C2F20DA00")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IInstallationProperties
    {
        [ComVisible(true)]
        [DispId(1)]
        void Clear();

        [ComVisible(true)]
        [DispId(2)]
        void Add(string key, string value);
    }
}
