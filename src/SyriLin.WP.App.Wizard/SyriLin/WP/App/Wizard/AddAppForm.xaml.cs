/*
 * Collects a name and description for a new Everlive application and creates it through
 * EverliveAuthenticationManager.CreateEverliveApplication, using the token, account id and
 * workspace id given to the constructor. The dialog closes with true once the returned application
 * has a non-empty Id. Cancel closes it with false.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Telerik.EverliveWizards;

namespace SyriLin.WP.App.Wizard
{
    public partial class AddAppForm : Window
    {
        private string everliveTfisToken;
        private string tapAccountId;
        private string workspaceId;

        public AddAppForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The three values are kept as given and read only by the confirm handler. The
        /// parameterless constructor leaves them null.
        /// </summary>
        public AddAppForm(string everliveTfisToken, string tapAccountId, string workspaceId)
            : this()
        {
            this.everliveTfisToken = everliveTfisToken;
            this.tapAccountId = tapAccountId;
            this.workspaceId = workspaceId;
        }

        private async void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtAppName.Text) || string.IsNullOrEmpty(this.txtAppDescription.Text))
            {
                MessageBox.Show("Please enter Description and Title.");
                return;
            }

            Sdk.Core.Model.System.Metadata.Application app = new Sdk.Core.Model.System.Metadata.Application();
            app.Name = this.txtAppName.Text;
            app.Description = this.txtAppDescription.Text;
            // IsChecked is a nullable bool, so an indeterminate (null) radio button counts as not
            // a template.
            app.IsSample = this.radioTemplate.IsChecked.HasValue && this.radioTemplate.IsChecked.Value;
            // The button stays disabled while the request runs and is re-enabled after either
            // outcome.
            this.btnConfirm.IsEnabled = false;
            app = EverliveAuthenticationManager.CreateEverliveApplication(app, this.everliveTfisToken, this.tapAccountId, this.workspaceId);

            // CreateEverliveApplication hands back the object it was given when the server does
            // not answer 201 Created, so an empty Id is how failure shows up here.
            if (app.Id != Guid.Empty)
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBox.Show("We could not create your Application right now. Contact Telerik support for more information.");
            }

            this.btnConfirm.IsEnabled = true;            
        }

        private void txtCancel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
