/*
 * Maps raw command ids from the command table to actions. Project creation and scenario adding
 * open a template selection dialog, while convert, configure and upgrade start wizards on one
 * shared project configurator. The menu id and context-menu id of each command trigger the same
 * action.
 */
using System;
using System.ComponentModel.Design;
using Telerik.VSX.CommandStateResolving;
using Telerik.VSX.Helpers;
using Telerik.WindowsPhone.VSX.ProjectConfigurators;

namespace Telerik.WindowsPhone.VSPackage {
	internal class CommandExecutor : ICommandExecutor {
		private IServiceProvider serviceProvider;
		private StreamlinedProjectConfiguration projectConfigurator;

		public CommandExecutor(IServiceProvider serviceProvider) {
			this.serviceProvider = serviceProvider;
			// This configurator is created once per executor, so every wizard command reuses the
			// same instance.
			this.projectConfigurator = new StreamlinedProjectConfiguration(serviceProvider);
		}

		public void Execute(uint id) {
			// The id is cast without a check. An id that matches no case is ignored without error.
			switch ((CommandIds.CommandName)id) {
				case CommandIds.CommandName.CreateProject:
					this.CreateNewProject();
					break;
				case CommandIds.CommandName.ConvertProject:
				case CommandIds.CommandName.ConvertProjectContext:
					this.projectConfigurator.StartConvertWizard();
					break;
				case CommandIds.CommandName.ConfigureProject:
				case CommandIds.CommandName.ConfigureProjectContext:
					this.projectConfigurator.StartConfigureWizard();
					break;
				case CommandIds.CommandName.UpgradeProject:
				case CommandIds.CommandName.UpgradeProjectContext:
					this.projectConfigurator.StartUpgradeWizard();
					break;
				case CommandIds.CommandName.AddRadControlsScenario:
				case CommandIds.CommandName.AddRadControlsScenarioContext:
					AddScenario();
					break;
			}
		}

		private void AddScenario() {
			VSTemplateDialogHelper.SelectItemTemplate(this.serviceProvider, "Pages", "About");
		}

		private void CreateNewProject() {
			VSTemplateDialogHelper.SelectProjectTemplate(this.serviceProvider, "Telerik", "Telerik C# Windows Phone Application");
		}
	}
}
