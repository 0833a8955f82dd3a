// The members of the served EnvDTE, EnvDTE80, VSLangProj and Shell.Interop interfaces that the Visual Studio stand-in does not serve:
// nothing in the extension calls them, so each throws NotImplementedException.
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudioHost
{
    public partial class HostProject
    {
        public EnvDTE.CodeModel CodeModel { get => throw new NotImplementedException(); }
        public EnvDTE.Projects Collection { get => throw new NotImplementedException(); }
        public EnvDTE.ConfigurationManager ConfigurationManager { get => throw new NotImplementedException(); }
        public void Delete() => throw new NotImplementedException();
        public object get_Extender(string ExtenderName) => throw new NotImplementedException();
        public string ExtenderCATID { get => throw new NotImplementedException(); }
        public object ExtenderNames { get => throw new NotImplementedException(); }
        public string FileName { get => throw new NotImplementedException(); }
        public EnvDTE.Globals Globals { get => throw new NotImplementedException(); }
        public bool IsDirty { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public EnvDTE.ProjectItem ParentProjectItem { get => throw new NotImplementedException(); }
        public void Save(string FileName) => throw new NotImplementedException();
        public void SaveAs(string NewFileName) => throw new NotImplementedException();
        public bool Saved { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    }

    public partial class HostProjectItem
    {
        public EnvDTE.ProjectItems Collection { get => throw new NotImplementedException(); }
        public EnvDTE.ConfigurationManager ConfigurationManager { get => throw new NotImplementedException(); }
        public EnvDTE.DTE DTE { get => throw new NotImplementedException(); }
        public EnvDTE.Document Document { get => throw new NotImplementedException(); }
        public void ExpandView() => throw new NotImplementedException();
        public object get_Extender(string ExtenderName) => throw new NotImplementedException();
        public string ExtenderCATID { get => throw new NotImplementedException(); }
        public object ExtenderNames { get => throw new NotImplementedException(); }
        public EnvDTE.FileCodeModel FileCodeModel { get => throw new NotImplementedException(); }
        public short FileCount { get => throw new NotImplementedException(); }
        public bool IsDirty { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool get_IsOpen(string ViewKind) => throw new NotImplementedException();
        public object Object { get => throw new NotImplementedException(); }
        public EnvDTE.Window Open(string ViewKind) => throw new NotImplementedException();
        public void Save(string FileName) => throw new NotImplementedException();
        public bool SaveAs(string NewFileName) => throw new NotImplementedException();
        public bool Saved { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public EnvDTE.Project SubProject { get => throw new NotImplementedException(); }
    }

    public partial class HostProjectItems
    {
        public EnvDTE.ProjectItem AddFolder(string Name, string Kind) => throw new NotImplementedException();
        public EnvDTE.ProjectItem AddFromDirectory(string Directory) => throw new NotImplementedException();
        public EnvDTE.ProjectItem AddFromFileCopy(string FilePath) => throw new NotImplementedException();
        public EnvDTE.ProjectItem AddFromTemplate(string FileName, string Name) => throw new NotImplementedException();
        public EnvDTE.Project ContainingProject { get => throw new NotImplementedException(); }
        public EnvDTE.DTE DTE { get => throw new NotImplementedException(); }
        public string Kind { get => throw new NotImplementedException(); }
        public object Parent { get => throw new NotImplementedException(); }
    }

    public partial class HostProjects
    {
        public int Count { get => throw new NotImplementedException(); }
        public EnvDTE.DTE DTE { get => throw new NotImplementedException(); }
        public EnvDTE.Project Item(object index) => throw new NotImplementedException();
        public string Kind { get => throw new NotImplementedException(); }
        public EnvDTE.DTE Parent { get => throw new NotImplementedException(); }
        public EnvDTE.Properties Properties { get => throw new NotImplementedException(); }
    }

    public partial class HostProperties
    {
        public object Application { get => throw new NotImplementedException(); }
        public int Count { get => throw new NotImplementedException(); }
        public EnvDTE.DTE DTE { get => throw new NotImplementedException(); }
        public System.Collections.IEnumerator GetEnumerator() => throw new NotImplementedException();
        public object Parent { get => throw new NotImplementedException(); }
    }

    public partial class HostProperty
    {
        public object Application { get => throw new NotImplementedException(); }
        public EnvDTE.Properties Collection { get => throw new NotImplementedException(); }
        public EnvDTE.DTE DTE { get => throw new NotImplementedException(); }
        public object get_IndexedValue(object Index1, object Index2, object Index3, object Index4) => throw new NotImplementedException();
        public void set_IndexedValue(object Index1, object Index2, object Index3, object Index4, object value) => throw new NotImplementedException();
        public short NumIndices { get => throw new NotImplementedException(); }
        public object Object { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public EnvDTE.Properties Parent { get => throw new NotImplementedException(); }
        public void let_Value(object lppvReturn) => throw new NotImplementedException();
    }

    public partial class HostReference
    {
        public int BuildNumber { get => throw new NotImplementedException(); }
        public VSLangProj.References Collection { get => throw new NotImplementedException(); }
        public EnvDTE.Project ContainingProject { get => throw new NotImplementedException(); }
        public bool CopyLocal { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string Culture { get => throw new NotImplementedException(); }
        public EnvDTE.DTE DTE { get => throw new NotImplementedException(); }
        public string Description { get => throw new NotImplementedException(); }
        public object get_Extender(string ExtenderName) => throw new NotImplementedException();
        public string ExtenderCATID { get => throw new NotImplementedException(); }
        public object ExtenderNames { get => throw new NotImplementedException(); }
        public int MajorVersion { get => throw new NotImplementedException(); }
        public int MinorVersion { get => throw new NotImplementedException(); }
        public string PublicKeyToken { get => throw new NotImplementedException(); }
        public int RevisionNumber { get => throw new NotImplementedException(); }
        public EnvDTE.Project SourceProject { get => throw new NotImplementedException(); }
        public bool StrongName { get => throw new NotImplementedException(); }
        public VSLangProj.prjReferenceType Type { get => throw new NotImplementedException(); }
    }

    public partial class HostReferences
    {
        public VSLangProj.Reference AddActiveX(string bstrTypeLibGuid, int lMajorVer, int lMinorVer, int lLocaleId, string bstrWrapperTool) => throw new NotImplementedException();
        public VSLangProj.Reference AddProject(EnvDTE.Project pProject) => throw new NotImplementedException();
        public EnvDTE.Project ContainingProject { get => throw new NotImplementedException(); }
        public int Count { get => throw new NotImplementedException(); }
        public EnvDTE.DTE DTE { get => throw new NotImplementedException(); }
        public object Parent { get => throw new NotImplementedException(); }
    }

    public partial class HostSelectedItem
    {
        public EnvDTE.SelectedItems Collection { get => throw new NotImplementedException(); }
        public EnvDTE.DTE DTE { get => throw new NotImplementedException(); }
        public object get_Info(short index) => throw new NotImplementedException();
        public short InfoCount { get => throw new NotImplementedException(); }
        public string Name { get => throw new NotImplementedException(); }
    }

    public partial class HostSelectedItems
    {
        public EnvDTE.DTE DTE { get => throw new NotImplementedException(); }
        public EnvDTE.SelectedItem Item(object index) => throw new NotImplementedException();
        public bool MultiSelect { get => throw new NotImplementedException(); }
        public EnvDTE.DTE Parent { get => throw new NotImplementedException(); }
        public EnvDTE.SelectionContainer SelectionContainer { get => throw new NotImplementedException(); }
    }

    public partial class HostShell
    {
        public int AdviseBroadcastMessages(IVsBroadcastMessageEvents pSink, out uint pdwCookie) => throw new NotImplementedException();
        public int AdviseShellPropertyChanges(IVsShellPropertyEvents pSink, out uint pdwCookie) => throw new NotImplementedException();
        public int GetPackageEnum(out IEnumPackages ppenum) => throw new NotImplementedException();
        public int GetProperty(int propid, out object pvar) => throw new NotImplementedException();
        public int IsPackageInstalled(ref Guid guidPackage, out int pfInstalled) => throw new NotImplementedException();
        public int LoadPackageString(ref Guid guidPackage, uint resid, out string pbstrOut) => throw new NotImplementedException();
        public int LoadUILibrary(ref Guid guidPackage, uint dwExFlags, out IntPtr phinstOut) => throw new NotImplementedException();
        public int SetProperty(int propid, object var) => throw new NotImplementedException();
        public int UnadviseBroadcastMessages(uint dwCookie) => throw new NotImplementedException();
        public int UnadviseShellPropertyChanges(uint dwCookie) => throw new NotImplementedException();
    }

    public partial class HostSolution
    {
        public EnvDTE.Project AddFromFile(string FileName, bool Exclusive) => throw new NotImplementedException();
        public EnvDTE.Project AddSolutionFolder(string Name) => throw new NotImplementedException();
        public EnvDTE.AddIns AddIns { get => throw new NotImplementedException(); }
        public void Close(bool SaveFirst) => throw new NotImplementedException();
        public int Count { get => throw new NotImplementedException(); }
        public void Create(string Destination, string Name) => throw new NotImplementedException();
        public EnvDTE.DTE DTE { get => throw new NotImplementedException(); }
        public object get_Extender(string ExtenderName) => throw new NotImplementedException();
        public string ExtenderCATID { get => throw new NotImplementedException(); }
        public object ExtenderNames { get => throw new NotImplementedException(); }
        public string FileName { get => throw new NotImplementedException(); }
        public EnvDTE.ProjectItem FindProjectItem(string FileName) => throw new NotImplementedException();
        public System.Collections.IEnumerator GetEnumerator() => throw new NotImplementedException();
        public string GetProjectItemTemplate(string TemplateName, string Language) => throw new NotImplementedException();
        public EnvDTE.Globals Globals { get => throw new NotImplementedException(); }
        public bool IsDirty { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsOpen { get => throw new NotImplementedException(); }
        public EnvDTE.Project Item(object index) => throw new NotImplementedException();
        public void Open(string FileName) => throw new NotImplementedException();
        public EnvDTE.DTE Parent { get => throw new NotImplementedException(); }
        public string ProjectItemsTemplatePath(string ProjectKind) => throw new NotImplementedException();
        public EnvDTE.Properties Properties { get => throw new NotImplementedException(); }
        public void Remove(EnvDTE.Project proj) => throw new NotImplementedException();
        public void SaveAs(string FileName) => throw new NotImplementedException();
        public bool Saved { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public EnvDTE.SolutionBuild SolutionBuild { get => throw new NotImplementedException(); }
        public string get_TemplatePath(string ProjectType) => throw new NotImplementedException();
    }

    public partial class HostSourceControl
    {
        public bool CheckOutItem(string ItemName) => throw new NotImplementedException();
        public bool CheckOutItems(ref object[] ItemNames) => throw new NotImplementedException();
        public EnvDTE.DTE DTE { get => throw new NotImplementedException(); }
        public void ExcludeItem(string ProjectFile, string ItemName) => throw new NotImplementedException();
        public void ExcludeItems(string ProjectFile, ref object[] ItemNames) => throw new NotImplementedException();
        public EnvDTE.DTE Parent { get => throw new NotImplementedException(); }
    }

    public partial class HostVSProject
    {
        public EnvDTE.ProjectItem AddWebReference(string bstrUrl) => throw new NotImplementedException();
        public VSLangProj.BuildManager BuildManager { get => throw new NotImplementedException(); }
        public void CopyProject(string bstrDestFolder, string bstrDestUNCPath, VSLangProj.prjCopyProjectOption copyProjectOption, string bstrUsername, string bstrPassword) => throw new NotImplementedException();
        public EnvDTE.ProjectItem CreateWebReferencesFolder() => throw new NotImplementedException();
        public EnvDTE.DTE DTE { get => throw new NotImplementedException(); }
        public VSLangProj.VSProjectEvents Events { get => throw new NotImplementedException(); }
        public void Exec(VSLangProj.prjExecCommand command, int bSuppressUI, object varIn, out object pVarOut) => throw new NotImplementedException();
        public void GenerateKeyPairFiles(string strPublicPrivateFile, string strPublicOnlyFile) => throw new NotImplementedException();
        public string GetUniqueFilename(object pDispatch, string bstrRoot, string bstrDesiredExt) => throw new NotImplementedException();
        public VSLangProj.Imports Imports { get => throw new NotImplementedException(); }
        public EnvDTE.Project Project { get => throw new NotImplementedException(); }
        public void Refresh() => throw new NotImplementedException();
        public string TemplatePath { get => throw new NotImplementedException(); }
        public EnvDTE.ProjectItem WebReferencesFolder { get => throw new NotImplementedException(); }
        public bool WorkOffline { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
    }

    public partial class VisualStudio
    {
        public EnvDTE.Document ActiveDocument { get => throw new NotImplementedException(); }
        public object ActiveSolutionProjects { get => throw new NotImplementedException(); }
        public EnvDTE.Window ActiveWindow { get => throw new NotImplementedException(); }
        public EnvDTE.AddIns AddIns { get => throw new NotImplementedException(); }
        public EnvDTE.DTE Application { get => throw new NotImplementedException(); }
        public object CommandBars { get => throw new NotImplementedException(); }
        public string CommandLineArguments { get => throw new NotImplementedException(); }
        public EnvDTE.Commands Commands { get => throw new NotImplementedException(); }
        public EnvDTE.ContextAttributes ContextAttributes { get => throw new NotImplementedException(); }
        public EnvDTE.DTE DTE { get => throw new NotImplementedException(); }
        public EnvDTE.Debugger Debugger { get => throw new NotImplementedException(); }
        public EnvDTE.vsDisplay DisplayMode { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public EnvDTE.Documents Documents { get => throw new NotImplementedException(); }
        public string Edition { get => throw new NotImplementedException(); }
        public EnvDTE.Events Events { get => throw new NotImplementedException(); }
        public string FileName { get => throw new NotImplementedException(); }
        public EnvDTE.Find Find { get => throw new NotImplementedException(); }
        public string FullName { get => throw new NotImplementedException(); }
        public object GetObject(string Name) => throw new NotImplementedException();
        public EnvDTE.Globals Globals { get => throw new NotImplementedException(); }
        public bool get_IsOpenFile(string ViewKind, string FileName) => throw new NotImplementedException();
        public EnvDTE.ItemOperations ItemOperations { get => throw new NotImplementedException(); }
        public EnvDTE.wizardResult LaunchWizard(string VSZFile, ref object[] ContextParams) => throw new NotImplementedException();
        public int LocaleID { get => throw new NotImplementedException(); }
        public EnvDTE.Macros Macros { get => throw new NotImplementedException(); }
        public EnvDTE.DTE MacrosIDE { get => throw new NotImplementedException(); }
        public EnvDTE.Window MainWindow { get => throw new NotImplementedException(); }
        public EnvDTE.vsIDEMode Mode { get => throw new NotImplementedException(); }
        public string Name { get => throw new NotImplementedException(); }
        public EnvDTE.ObjectExtenders ObjectExtenders { get => throw new NotImplementedException(); }
        public EnvDTE.Window OpenFile(string ViewKind, string FileName) => throw new NotImplementedException();
        public EnvDTE.Properties get_Properties(string Category, string Page) => throw new NotImplementedException();
        public void Quit() => throw new NotImplementedException();
        public string RegistryRoot { get => throw new NotImplementedException(); }
        public string SatelliteDllPath(string Path, string Name) => throw new NotImplementedException();
        public EnvDTE.StatusBar StatusBar { get => throw new NotImplementedException(); }
        public bool SuppressUI { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public EnvDTE.UndoContext UndoContext { get => throw new NotImplementedException(); }
        public bool UserControl { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public EnvDTE.WindowConfigurations WindowConfigurations { get => throw new NotImplementedException(); }
        public EnvDTE.Windows Windows { get => throw new NotImplementedException(); }
        public uint GetThemeColor(EnvDTE80.vsThemeColors Element) => throw new NotImplementedException();
        public EnvDTE80.ToolWindows ToolWindows { get => throw new NotImplementedException(); }
    }
}
