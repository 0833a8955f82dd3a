/*
 * Declares a COM automation interface for a Visual Studio solution that extends the base solution
 * members with creating a project from a template file and resolving a template's path by template
 * name and language.
 */
namespace EnvDTE80
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using EnvDTE;

    /// <summary>
    /// TypeIdentifier with this Guid makes the local declaration equivalent at run time to the
    /// interop type carrying the same Guid, and each DispId must match the COM dispatch ID.
    /// </summary>
    [TypeIdentifier]
    [DefaultMember("Item"), ComImport, Guid("FA238614-FBB1-4314-A7F7-49AE8BB6C6BA")]
    public interface Solution2 : _Solution, IEnumerable
    {
        [DispId(0xf)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Project AddFromTemplate([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In, MarshalAs(UnmanagedType.BStr)] string Destination, [In, MarshalAs(UnmanagedType.BStr)] string ProjectName, [In] bool Exclusive = false);
        [DispId(0x67)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetProjectTemplate([MarshalAs(UnmanagedType.BStr)] string TemplateName, [MarshalAs(UnmanagedType.BStr)] string Language);
    }
}
