using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telerik.KendoUI.Mvc.VSPackage;
using Telerik.VSX.WizardEngine.UI;
using Xunit;

namespace DeveloperTools.Tests.Mvc
{
    /// <summary>
    /// The rules behind the package's commands, seen through the host: which commands a selected project enables, the configuration
    /// files found and merged, the layout created on the user's choice, the upgrade notice and the update check on package load.
    /// </summary>
    [Collection("MvcExtension")]
    public class HostRuleTests
    {
        private const uint Enabled = 2; // OLECMDF_ENABLED
        private const int Disabled = unchecked((int)0x80040101); // OLECMDERR_E_DISABLED

        [Fact]
        public void CommandState_FollowsTheProductsRuleForTheSelectedProject()
        {
            using (var session = new HostSession())
            {
                Assert.Equal(Enabled, session.QueryStatus(CommandIds.CommandName.ConvertProject) & Enabled);
                Assert.Equal(0u, session.QueryStatus(CommandIds.CommandName.ConfigureProjectContext) & Enabled);
                Assert.Equal(0u, session.QueryStatus(CommandIds.CommandName.UpgradeProject) & Enabled);
                Assert.Equal(Disabled, session.Exec(CommandIds.CommandName.ConfigureProject));

                session.Exec(CommandIds.CommandName.ConvertProject);
                Assert.Equal(Enabled, session.QueryStatus(CommandIds.CommandName.ConfigureProjectContext) & Enabled);
                Assert.Equal(Enabled, session.QueryStatus(CommandIds.CommandName.UpgradeProject) & Enabled);
            }

            using (var session = new HostSession())
            {
                string projectFile = session.Project.FullName; // made a web forms site: a web application without MVC
                var project = XDocument.Load(projectFile);
                project.Descendants().Where(e => ((string)e.Attribute("Include") ?? string.Empty).StartsWith("System.Web.Mvc,")).Remove();
                project.Save(projectFile);

                Assert.Equal(0u, session.QueryStatus(CommandIds.CommandName.ConvertProject) & Enabled);
                Assert.Equal(Disabled, session.Exec(CommandIds.CommandName.ConvertProject));
                Assert.DoesNotContain("Kendo.Mvc", File.ReadAllText(projectFile));
            }
        }
    }
}
