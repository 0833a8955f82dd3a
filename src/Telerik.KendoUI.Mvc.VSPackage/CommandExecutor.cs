/*
 * Maps command ids to project actions. Execute casts the raw id to CommandIds.CommandName. The
 * Convert, Configure and Upgrade ids each come in a pair, and both ids of a pair start the same
 * wizard on one shared StreamlinedProjectConfiguration. CreateProject goes to
 * VSTemplateDialogHelper with a fixed template category and name.
 */
using System;
using Telerik.KendoUI.Mvc.VSPackage;
using Telerik.KendoUI.Mvc.VSX.ProjectConfigurators;
using Telerik.VSX.CommandStateResolving;
using Telerik.VSX.Helpers;

namespace Telerik.KendoUI.Mvc.VSPackage
{
    class CommandExecutor : ICommandExecutor
    {
        private readonly IServiceProvider serviceProvider;
        /// <summary>
        /// Built once in the constructor from the same service provider and reused for every
        /// Execute call.
        /// </summary>
        private readonly StreamlinedProjectConfiguration projectConfigurator;

        public CommandExecutor(IServiceProvider serviceProvider)
        {
            projectConfigurator = new StreamlinedProjectConfiguration(serviceProvider);
            this.serviceProvider = serviceProvider;
        }

        public void Execute(uint commandId)
        {
            // The cast itself never fails; an id that is not a member of the enum matches no case
            // below, so Execute returns without doing anything.
            CommandIds.CommandName id = (CommandIds.CommandName)commandId;

            switch (id)
            {
                case CommandIds.CommandName.ConvertProject:
                case CommandIds.CommandName.ConvertProjectContext:
                    projectConfigurator.StartConvertWizard();
                    break;
                case CommandIds.CommandName.ConfigureProject:
                case CommandIds.CommandName.ConfigureProjectContext:
                    projectConfigurator.StartConfigureWizard();
                    break;
                case CommandIds.CommandName.UpgradeProject:
                case CommandIds.CommandName.UpgradeProjectContext:
                    projectConfigurator.StartUpgradeWizard();
                    break;
                case CommandIds.CommandName.CreateProject:
                    StartIDENewProjectWizard();
                    break;
            }
        }

        private void StartIDENewProjectWizard()
        {
            // Uses the service provider stored by the constructor; the category and template name
            // are passed as fixed strings.
            VSTemplateDialogHelper.SelectProjectTemplate(serviceProvider, projectTypesCategory: "Telerik", projectTemplate: "Telerik C# MVC Web Application");
        }
    }
}
