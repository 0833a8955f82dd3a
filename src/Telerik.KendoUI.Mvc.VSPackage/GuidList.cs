/*
 * Holds the package GUID as a constant for VsPackage's Guid attribute, and the main command set
 * GUID, which is parsed once into a Guid.
 */
using System;

namespace Telerik.KendoUI.Mvc.VSPackage
{
    static class GuidList
    {
        public const string GuidTelerik_KendoUIMvc_VSPackagePkgString = "04dee904-467f-4b23-bc85-f6dbe3b799d2";
        public const string MainCmdSetGuidString = "913b3fe4-db2e-4365-a18d-ef5631009c6c";

        public static readonly Guid MainCmdSet = new Guid(MainCmdSetGuidString);
    }
}
