/*
 * Holds the package and command-set GUIDs both as constant strings, which attributes require, and
 * as parsed Guid values. The main set string keeps its braces, and the Guid constructor accepts
 * that form.
 */
using System;

namespace Telerik.WindowsPhone.VSPackage {
	static class GuidList {
		public const string GuidTelerik_WindowsPhone_VSPackagePkgString = "4c432196-db4e-4995-8762-d03a3284f763";
		public const string GuidTelerik_WindowsPhone_VSPackageCmdSetString = "b5ab1a3c-ea64-4230-980c-a4e131e215cd";
		public const string MainCmdSetstring = "{7152c671-2b22-45dd-9381-7904cef5abeb}";
		public readonly static Guid MainCmdSet = new Guid(MainCmdSetstring);
		public readonly static Guid GuidTelerik_WindowsPhone_VSPackageCmdSet = new Guid(GuidTelerik_WindowsPhone_VSPackageCmdSetString);
	};
}
