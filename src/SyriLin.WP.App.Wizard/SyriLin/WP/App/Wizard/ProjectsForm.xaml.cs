/*
 * Shows a modal window that connects to a cloud backend with a caller-supplied token, lists that
 * account's applications newest first, and hands back the chosen application's API key and sample
 * flag. The account is built in the Loaded handler, and every load, whether first, retried or
 * after a successful create-new dialog, goes through LoadApplications. Finish sets CloudAppKey and
 * IsSelectedAppSampleApp before DialogResult becomes true, so callers should read them only after
 * ShowDialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyriLin.Sdk.Core;
using SyriLin.Sdk.Core.Model.System.Metadata;
using SyriLin.Sdk.Core.Query.Definition.Sorting;
using Application = SyriLin.Sdk.Core.Model.System.Metadata.Application;

namespace SyriLin.WP.App.Wizard
{
    public partial class ProjectsForm : Window
    {
        private string tapAccountId;
        private EverliveAccount account;
        private string everliveTfisToken;
        private string workspaceId;

        public ProjectsForm()
        {
            InitializeComponent();
            // LoadApplications needs the account created in this handler, so loading must not
            // start before the window has loaded.
            this.Loaded += ProjectsForm_Loaded;   
        }

        public ProjectsForm(string tfisToken, string tapAccountId, string workspaceId)
            : this()
        {
            this.everliveTfisToken = tfisToken;
            this.tapAccountId = tapAccountId;
            this.workspaceId = workspaceId;
        }

        public string CloudAppKey { get; private set; }

        public bool IsSelectedAppSampleApp { get; private set; }

        private void ProjectsForm_Loaded(object sender, RoutedEventArgs e)
        {
            // Authorization uses the Tfis strategy with the token passed to the constructor.
            var settings = new EverliveAccountSettings()
            {
                AuthorizationStrategy = AuthorizationStrategy.Tfis,
                AuthorizationData = everliveTfisToken,
                ServiceUrl = Telerik.EverliveWizards.EverliveAuthenticationManager.EVERLIVE_SERVICE_URL,
                UseHttps = Telerik.EverliveWizards.EverliveAuthenticationManager.EVERLIVE_USE_HTTPS
            };

            this.account = new EverliveAccount(settings);
          
            this.LoadApplications();
        }

        /// <summary>
        /// Each call queries afresh and replaces the list contents, so a reload after creating an
        /// app shows it too.
        /// </summary>
        private async void LoadApplications()
        {
            // Newest first, so index 0 selected below is the most recently created application.
            SortingDefinition descSorting = new SortingDefinition("CreatedAt", Sdk.Core.Linq.Translators.OrderByDirection.Descending);

            var appsRequestResult = await account.WorkWith()
                                                       .Applications()
                                                       .GetAll()
                                                       .SetSorting(descSorting)
                                                       .TryExecuteAsync();

            // Failure is read from the Success flag of the result.
            if (appsRequestResult.Success)
            {
                this.listProjects.ItemsSource = appsRequestResult.Value;
                // Preselecting lets Finish work without a click; Finish still checks for a null
                // selection.
                this.listProjects.SelectedIndex = 0;

                this.btnFinish.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.txtRetry.Visibility = System.Windows.Visibility.Visible;
                // Finish stays hidden until a load succeeds.
                this.btnFinish.Visibility = System.Windows.Visibility.Collapsed;
                MessageBox.Show("We could not get your Cloud applications. Can you please try again later?");
            }
        }

        private void btnTryAgain_Click(object sender, RoutedEventArgs e)
        {
            this.LoadApplications();
        }

        private void btnCreateNew_Click(object sender, RoutedEventArgs e)
        {
            var addAppForm = new AddAppForm(everliveTfisToken, tapAccountId, workspaceId);

            addAppForm.Owner = this;

            var dialogResult = addAppForm.ShowDialog();

            // ShowDialog returns a nullable bool; only an explicit true reloads, so cancelling
            // leaves the list unchanged.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                this.LoadApplications();
            }
        }

        private void txtCancel_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Setting DialogResult closes this modal window and makes its ShowDialog return false.
            this.DialogResult = false;
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            // The as cast yields null when nothing is selected.
            var selectedApp = this.listProjects.SelectedItem as Application;

            if (selectedApp != null)
            {
                this.CloudAppKey = selectedApp.APIKey;
                this.IsSelectedAppSampleApp = selectedApp.IsSample;

                // Set last, because it closes the window and callers then read the two properties.
                this.DialogResult = true;
            }
            else
            {
                MessageBox.Show("No project is selected. Please, select a project.");
            }
        }

        private void txtFeedback_MouseUp(object sender, MouseButtonEventArgs e)
        {
            QuickLinksHelper.OpenFeedbackWebSite();
        }

        private void txtRetry_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Hidden while reloading; a failed load shows it again.
            this.txtRetry.Visibility = System.Windows.Visibility.Collapsed;
            this.LoadApplications();
        }
    }
}
