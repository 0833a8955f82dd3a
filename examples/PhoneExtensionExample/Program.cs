using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using PhoneExtensionData;
using Telerik.VSX.WizardEngine.UI;
using Telerik.WindowsPhone.VSPackage;
using VisualStudioHost;

namespace PhoneExtensionExample
{
    /// <summary>
    /// Plays Visual Studio 2012 (11.0) with the phone tools registered: copies the sample phone projects (OS 7.1 and 8.0) into a
    /// temporary solution folder, opens them in the Visual Studio stand-in and loads the package as Visual Studio does. Then, through
    /// the package's command target: Convert on each project, Configure (the user keeps a copy of the distribution in the solution),
    /// Configure again with that distribution uninstalled (refused), Upgrade of both projects to newer stand-in distributions, Create
    /// project (the host's New Project dialog and the phone project template) and Add scenario (the Add New Item dialog and the About
    /// item template). After each it prints what changed in the solution folder (and the new files of the last two).
    /// </summary>
    public static class Program
    {
        private const string Older71 = "2015.1.225.71", Newer71 = "2015.2.610.71", Older80 = "2015.1.225.80", Newer80 = "2015.3.1020.80";

        public static int Main()
        {
            // The host's message dialogs and the wizards' log write to standard error: keep them in order with the rest.
            Console.SetError(Console.Out);
            string work = Path.Combine(Path.GetTempPath(), "PhoneExtensionExample-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var visualStudio = new VisualStudio(Path.Combine(work, "Phone.sln"), "11.0");
            PhoneData.InstallPhoneTools(visualStudio.RegistryRoot);
            PhoneData.Install(Older71, Older80);
            var projects = new[] { "PhoneApp71", "PhoneApp80" }.Select(name =>
            {
                CopyFolder(Path.Combine(PhoneData.Folder, name), Path.Combine(work, name));
                return visualStudio.OpenProject(Path.Combine(work, name, name + ".csproj"));
            }).ToArray();
            Console.WriteLine("Solution folder: " + work);
            Console.WriteLine("Installed: " + Older71 + " (OS 7.1), " + Older80 + " (OS 8.0)");

            visualStudio.Select(projects[0]);
            var package = new VsPackage();
            ((IVsPackage)package).SetSite(visualStudio);
            var commands = (IOleCommandTarget)package;

            Execute(commands, CommandIds.CommandName.ConvertProject, work, "Convert PhoneApp71");
            visualStudio.Select(projects[1]);
            Execute(commands, CommandIds.CommandName.ConvertProjectContext, work, "Convert PhoneApp80 (context menu)");

            visualStudio.Select(projects[0]);
            WizardForm.UserChoices["ShouldAddDistributionToSolution"] = true;
            Execute(commands, CommandIds.CommandName.ConfigureProject, work, "Configure PhoneApp71: keep the distribution in the solution");
            WizardForm.UserChoices.Clear();

            PhoneData.Install(Newer71, Newer80);
            Execute(commands, CommandIds.CommandName.ConfigureProject, work, "Configure PhoneApp71 with " + Older71 + " uninstalled (refused)");

            PhoneData.Install(Older71, Newer71, Older80, Newer80);
            Execute(commands, CommandIds.CommandName.UpgradeProject, work, "Upgrade the solution (" + Newer71 + ", " + Newer80 + " installed)");

            // The New Project dialog's user creates NewPhoneApp beside the others and picks phone OS 7.1 in the wizard.
            string binaries = AppDomain.CurrentDomain.BaseDirectory;
            visualStudio.ProjectTemplateFolders.Add(Path.Combine(binaries, "ProjectTemplates"));
            visualStudio.ItemTemplateFolders.Add(Path.Combine(binaries, "ItemTemplates"));
            visualStudio.NewProjectDialog.ProjectName = "NewPhoneApp";
            visualStudio.NewProjectDialog.Location = work;
            WizardForm.UserChoices["TargetWPVersion"] = "7.1";
            Execute(commands, CommandIds.CommandName.CreateProject, work, "Create project (Telerik C# Windows Phone Application, OS 7.1)", true);
            WizardForm.UserChoices.Clear();

            // The Add New Item dialog's user adds AboutPage.xaml to the Pages folder of PhoneApp71 (the About scenario, previewed).
            visualStudio.Select(projects[0].ProjectItems.Item("Pages"));
            visualStudio.AddNewItemDialog.ItemName = "AboutPage.xaml";
            Execute(commands, CommandIds.CommandName.AddRadControlsScenario, work, "Add scenario (Pages/About into PhoneApp71/Pages)", true);

            Directory.Delete(work, true);
            return 0;
        }

        /// <summary>
        /// Executes the command as Visual Studio does and prints the files added (+), removed (-) and changed (~, with the lines that
        /// changed) below the solution folder.
        /// </summary>
        private static void Execute(IOleCommandTarget commands, CommandIds.CommandName command, string folder, string title, bool showNewFiles = false)
        {
            Console.WriteLine();
            Console.WriteLine("== {0} ({1} {2}) ==", title, command, (uint)command);
            var before = Snapshot(folder);
            Guid commandSet = GuidList.MainCmdSet;
            int result = commands.Exec(ref commandSet, (uint)command, 0, IntPtr.Zero, IntPtr.Zero);
            var after = Snapshot(folder);
            Console.WriteLine("result " + result);
            var files = after.Keys.Union(before.Keys).OrderBy(x => x, StringComparer.Ordinal).ToList();
            foreach (var file in files)
            {
                string[] old, now;
                before.TryGetValue(file, out old);
                after.TryGetValue(file, out now);
                if (old == null || now == null)
                {
                    Console.WriteLine((old == null ? "+ " : "- ") + file);
                    foreach (var line in showNewFiles && old == null && !file.EndsWith(".dll") ? now : new string[0])
                    {
                        Console.WriteLine("    | " + line);
                    }
                }
                else if (!old.SequenceEqual(now))
                {
                    Console.WriteLine("~ " + file);
                    foreach (var line in old.Except(now))
                    {
                        Console.WriteLine("    - " + line.Trim());
                    }

                    foreach (var line in now.Except(old))
                    {
                        Console.WriteLine("    + " + line.Trim());
                    }
                }
            }

            if (files.All(x => before.ContainsKey(x) && after.ContainsKey(x) && before[x].SequenceEqual(after[x])))
            {
                Console.WriteLine("(no change)");
            }
        }

        /// <summary>
        /// Each file's lines; an assembly stands for its file name.
        /// </summary>
        private static Dictionary<string, string[]> Snapshot(string folder) =>
            Directory.GetFiles(folder, "*", SearchOption.AllDirectories).ToDictionary(
                x => x.Substring(folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/'),
                x => x.EndsWith(".dll") ? new[] { Path.GetFileName(x) } : File.ReadAllLines(x));

        private static void CopyFolder(string source, string target)
        {
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }
    }
}
