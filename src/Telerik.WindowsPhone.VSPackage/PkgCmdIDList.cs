/*
 * Holds a single uint command id constant.
 */
namespace Telerik.WindowsPhone.VSPackage {
	static class PkgCmdIDList {
		public const uint cmdidMyCommand = 0x100;
	}
}
