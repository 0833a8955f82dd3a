/*
 * Collects a user name and password in a modal window, trades them for two access tokens under
 * different client identifiers, and then looks up an account id and a workspace id using the first
 * token. The caller reads these from the public properties after ShowDialog returns true. A
 * secondary dialog can instead supply an API key, which skips login entirely. While login runs,
 * the input controls are disabled and a progress bar is shown.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyriLin.Client;
using SyriLin.WP.App.Wizard.Views;

namespace SyriLin.WP.App.Wizard
{
    using Telerik.EverliveWizards;

    /// <summary>
    /// Interaction logic for LoginForm.xaml
    /// </summary>
    public partial class LoginForm : Window
    {
        public LoginForm()
        {
            this.InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Set only when both tokens come back non-empty. A failed attempt can still leave it set
        /// if a later lookup fails.
        /// </summary>
        public string TfisToken { get; private set; }

        /// <summary>
        /// Non-null only when the manual-key dialog closed with true. The wizards check it first to
        /// choose between the key path and the token path.
        /// </summary>
        public string ManualApiKey { get; private set; }
        public string EverliveTfisToken { get; private set; }

        public string TapAccountId { get; private set; }

        public string WorkspaceId { get; private set; }

        #endregion

        #region Events

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Disables the controls and shows the progress bar. The failure branch calls it again
            // to restore them, so the two calls must stay paired.
            this.ToggleInputControlsEnabledState();

            // The nested Background-priority BeginInvoke queues the blocking login behind pending
            // rendering. This lets the disabled controls and progress bar paint before the network
            // calls block the UI thread.
            this.Dispatcher.BeginInvoke(new Action(
                () => this.Dispatcher.BeginInvoke(new Action(
                    () =>
                        {
                            if (this.PerformTfisLogin())
                            {
                                // Setting DialogResult closes the window and makes ShowDialog
                                // return true.
                                this.DialogResult = true;
                            }
                            else
                            {
                                System.Windows.MessageBox.Show("Oops! Something went wrong. Please, check your credentials and try again.");
                                this.ToggleInputControlsEnabledState();
                            }

                        }), System.Windows.Threading.DispatcherPriority.Background)),
        System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Each call flips the current state rather than setting it, so calls must alternate,
        /// starting from the enabled state.
        /// </summary>
        private void ToggleInputControlsEnabledState()
        {
            this.btnLogin.IsEnabled = !this.btnLogin.IsEnabled;
            this.chbxTerms.IsEnabled = !this.chbxTerms.IsEnabled;
            this.progressBar.Visibility = this.progressBar.Visibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// Returns true only when both tokens, the account id and the workspace id are all
        /// non-empty. Any exception, including the one thrown on a non-OK token response, becomes
        /// false.
        /// </summary>
        private bool PerformTfisLogin()
        {
            try
            {
                var tfisToken = TfisHttpClient.GetInstance().AcquireAccessTokenWithPassword(new UserModel(this.txtTelerikId.Text, this.txtPassword.Password), "uri:windows-phone-extension");

                var everliveTfisToken = TfisHttpClient.GetInstance().AcquireAccessTokenWithPassword(new UserModel(this.txtTelerikId.Text, this.txtPassword.Password), "http://www.everlive.com");

                if (!string.IsNullOrEmpty(tfisToken.AccessToken) && !string.IsNullOrEmpty(everliveTfisToken.AccessToken))
                {
                    this.EverliveTfisToken = everliveTfisToken.AccessToken;
                    this.TfisToken = tfisToken.AccessToken;

                    var tapAccountId = EverliveAuthenticationManager.GetTapAccountId(tfisToken.AccessToken);

                    if (!string.IsNullOrEmpty(tapAccountId))
                    {
                        this.TapAccountId = tapAccountId;

                        var workspaceId = EverliveAuthenticationManager.GetWorkspaceId(tfisToken.AccessToken, tapAccountId);

                        if (!string.IsNullOrEmpty(workspaceId))
                        {
                            this.WorkspaceId = workspaceId;
                            return true;
                        }
                    }

                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        private void txtCreateTelerikAccount_MouseUp(object sender, MouseButtonEventArgs e)
        {
            QuickLinksHelper.OpenTelerikRegistrationForm();
        }

        private void txtFeedback_MouseUp(object sender, MouseButtonEventArgs e)
        {
            QuickLinksHelper.OpenFeedbackWebSite();
        }

        private void txtCancel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
        }

        private void txtTermsAndConditions_MouseUp(object sender, MouseButtonEventArgs e)
        {
            QuickLinksHelper.OpenTermsAndConditionsWebSite();
        }

        private void txtManualApiKey_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var manualApiKeyForm = new EmergencyForm();
            var manualApiKeyFormResult = manualApiKeyForm.ShowDialog();

            // ShowDialog returns bool?, and only an explicit true accepts the key. Dismissing the
            // key dialog any other way leaves this form open.
            if (manualApiKeyFormResult != null && manualApiKeyFormResult == true)
            {
                this.ManualApiKey = manualApiKeyForm.ApiKey;

                this.DialogResult = true;
            }
        }

        #endregion
    }
}
