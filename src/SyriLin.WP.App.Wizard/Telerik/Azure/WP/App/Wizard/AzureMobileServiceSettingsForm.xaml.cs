/*
 * Dialog that asks for an Azure Mobile Service key and URI. It publishes them through ServiceKey
 * and ServiceUri, and closes with true only when both fields are filled in. The text links open
 * web pages in the default handler through Process.Start.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Azure.WP.App.Wizard
{
    public partial class AzureMobileServiceSettingsForm : Window
    {
        public AzureMobileServiceSettingsForm()
        {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// This property and ServiceUri are set only when confirmation succeeds; after Cancel both
        /// remain null.
        /// </summary>
        public string ServiceKey
        {
            get;
            private set;
        }

        public string ServiceUri
        {
            get;
            private set;
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (!this.Validate())
            {
                MessageBox.Show("Please make sure you correctly enter both Service Key and Service Uri");
                return;
            }

            // Values are copied from the text boxes only after Validate passes, so callers never
            // see one field set without the other.
            this.ServiceKey = this.txtServiceKey.Text;
            this.ServiceUri = this.txtServiceUri.Text;
            this.DialogResult = true;
        }

        private void txtCreateAzureMobileService_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("http://www.windowsazure.com/en-us/develop/mobile/");
        }

        private bool Validate()
        {
            // Checks only that both fields are non-empty; the URI's format is not parsed here.
            return !string.IsNullOrEmpty(this.txtServiceKey.Text) && !string.IsNullOrEmpty(this.txtServiceUri.Text);
        }

        private void txtCancel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
        }

        private void txtFeedback_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("http://feedback.telerik.com/Project/112");
        }
    }
}
