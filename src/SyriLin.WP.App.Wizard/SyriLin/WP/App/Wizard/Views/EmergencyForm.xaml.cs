/*
 * Fallback dialog where the user types an Everlive API key by hand. OK closes it with true only
 * when the key box is not empty. Cancel closes it with false, and the links open feedback or web
 * pages.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace SyriLin.WP.App.Wizard.Views
{
    /// <summary>
    /// Interaction logic for EmergencyForm.xaml
    /// </summary>
    public partial class EmergencyForm : Window
    {
        public EmergencyForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reads the text box on every access instead of storing a copy, so it reflects whatever
        /// the box holds when the caller reads it.
        /// </summary>
        public string ApiKey
        {
            get
            {
                return this.txtApiKey.Text;
            }
        }

        private void txtCancel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
        }

        private void txtFeedback_MouseUp(object sender, MouseButtonEventArgs e)
        {
            QuickLinksHelper.OpenFeedbackWebSite();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty box is rejected, so a value made only of spaces is accepted.
            if (string.IsNullOrEmpty(this.txtApiKey.Text))
            {
                MessageBox.Show("Please, make sure you insert your correct Everlive API key to continue.");
                return;
            }

            this.DialogResult = true;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Hands the link's absolute URI to the shell, which opens the default handler, usually
            // the browser. Setting Handled stops WPF from also trying to navigate.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
