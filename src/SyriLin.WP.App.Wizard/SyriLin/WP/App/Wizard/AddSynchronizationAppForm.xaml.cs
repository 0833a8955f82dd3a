/*
 * Creates an Everlive application, then uses the SDK account to create a "Tasks" data content type
 * inside it, and exposes the new application's API key once both steps succeed. The appCreated and
 * newApp fields persist across clicks. If the content type step fails, pressing Finish again goes
 * straight to that step and does not create a second application.
 */
using System.Windows;
using System.Windows.Input;
using SyriLin.Sdk.Core;
using SyriLin.Sdk.Core.Model.System.Metadata;
using Telerik.EverliveWizards;

namespace SyriLin.WP.App.Wizard
{
    public partial class AddSynchronizationAppForm : Window
    {
        private string tapAccountId;
        private string everliveTfisToken;
        private string workspaceId;
        private EverliveAccount account;
        /// <summary>
        /// Set only after the application has been created with a real Id, so later clicks skip the
        /// creation step.
        /// </summary>
        private bool appCreated;
        private Sdk.Core.Model.System.Metadata.Application newApp;

        public AddSynchronizationAppForm()
        {
            this.InitializeComponent();
        }

        public AddSynchronizationAppForm(EverliveAccount account, string everliveTfisToken, string tapAccountId, string workspaceId)
            : this()
        {
            this.account = account;
            this.everliveTfisToken = everliveTfisToken;
            this.tapAccountId = tapAccountId;
            this.workspaceId = workspaceId;
        }

        /// <summary>
        /// Assigned only when both the application and the Tasks type were created; it stays null
        /// if the dialog is cancelled.
        /// </summary>
        public string ApiKey { get; private set; }

        private async void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtAppName.Text) || string.IsNullOrEmpty(this.txtAppDescription.Text))
            {
                MessageBox.Show("Please enter Description and Title.");
                return;
            }

            this.btnFinish.IsEnabled = false;

            // When this is false, the name and description are read from the text boxes; on a
            // retry after a created application, edited text is ignored.
            if (!appCreated)
            {
                this.newApp = new Sdk.Core.Model.System.Metadata.Application();
                this.newApp.Name = this.txtAppName.Text;
                this.newApp.Description = this.txtAppDescription.Text;
                this.newApp.IsSample = false;
                this.newApp = EverliveAuthenticationManager.CreateEverliveApplication(newApp, this.everliveTfisToken, tapAccountId, workspaceId);

                // An empty Id means CreateEverliveApplication returned the unchanged request
                // object instead of the server's result.
                if (this.newApp.Id == System.Guid.Empty)
                {
                    MessageBox.Show("We could not create your Application right now. Please contact Telerik support.");
                }
                else
                {
                    appCreated = true;
                }
            }

            if (appCreated)
            {
                // Create Tasks content type 
                ContentType tasks = new ContentType();
                tasks.Title = "Tasks";
                tasks.Name = "Tasks";
                tasks.Kind = ObjectKind.Data;

                // The shared account's authorization is switched to the new application's master
                // key before the type request, and it is left set that way afterwards.
                this.account.AccountConnectionSettings.AuthorizationData = this.newApp.APIMasterKey;

                var result = await this.account.WorkWith().Application(this.newApp.Id).Types().Create(tasks).TryExecuteAsync();

                // On failure appCreated stays true, so the next Finish click retries only this
                // content type request.
                if (!result.Success)
                {
                    MessageBox.Show("We could not create the Tasks content type now. Please, try again later.");
                }

                if (result.Success)
                {
                    this.ApiKey = this.newApp.APIKey;
                    this.DialogResult = true;
                }
            }

            // Re-enabled on every path that gets past validation, including both failures.
            this.btnFinish.IsEnabled = true;
        }

        private void txtCancel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
