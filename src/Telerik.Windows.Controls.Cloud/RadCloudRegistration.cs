namespace Telerik.Windows.Controls.Cloud
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Telerik.Windows.Cloud;
    using Telerik.Windows.Controls.Primitives;

    /// <summary>
    /// Represents a registration screen: a form for a new user of <see cref="UserInfoType"/>, with the repeated
    /// password and the e-mail shown as <see cref="DisplayMode"/> says. Registering checks that the user name and
    /// e-mail are free and creates the user through the cloud provider.
    /// </summary>
    public class RadCloudRegistration : RadControl
    {
        /// <summary>
        /// Identifies the <see cref="DisplayMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register("DisplayMode", typeof(RegistrationDisplayMode), typeof(RadCloudRegistration), new PropertyMetadata(RegistrationDisplayMode.RepeatPassword | RegistrationDisplayMode.Email));

        private RadDataForm registrationForm;
        private PasswordBox repeatPasswordBox;
        private TextBox emailBox;
        private RadBusyIndicator busyIndicator;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadCloudRegistration"/> class.
        /// </summary>
        public RadCloudRegistration()
        {
            this.DefaultStyleKey = typeof(RadCloudRegistration);
        }

        /// <summary>
        /// Occurs before the new user is sent to the server; setting Cancel stops the registration.
        /// </summary>
        public event EventHandler<RegistrationEventArgs> Registering;

        /// <summary>
        /// Occurs when the user has been created.
        /// </summary>
        public event EventHandler<EventArgs> Success;

        /// <summary>
        /// Occurs when the registration failed, with the reason.
        /// </summary>
        public event EventHandler<RegistrationFailedEventArgs> Failed;

        /// <summary>
        /// Gets or sets the type of the user info; when null, the cloud provider's user type is used.
        /// </summary>
        public Type UserInfoType { get; set; }

        /// <summary>
        /// Gets or sets which optional inputs are shown.
        /// </summary>
        public RegistrationDisplayMode DisplayMode
        {
            get { return (RegistrationDisplayMode)this.GetValue(DisplayModeProperty); }
            set { this.SetValue(DisplayModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the page to navigate to after a successful registration.
        /// </summary>
        public Uri SuccessNavigationUri { get; set; }

        /// <summary>
        /// Retrieves the template parts and gives the form a new user.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.registrationForm = this.GetTemplatePart<RadDataForm>("PART_RegistrationForm", true);
            this.registrationForm.Committed += this.OnRegistrationForm_Committed;
            this.repeatPasswordBox = this.GetTemplatePart<PasswordBox>("PART_RepeatPasswordBox", true);
            this.emailBox = this.GetTemplatePart<TextBox>("PART_EmailBox", true);
            this.busyIndicator = this.GetTemplatePart<RadBusyIndicator>("BusyIndicator", true);
            this.GetTemplatePart<ButtonBase>("PART_RegisterButton", true).Click += (sender, e) => this.registrationForm.Commit();

            Type userType = DesignerProperties.GetIsInDesignMode(this) ? typeof(DummyUser) : this.UserInfoType ?? CloudProvider.Current.UserType;
            this.registrationForm.CurrentItem = Activator.CreateInstance(userType);
        }

        /// <summary>
        /// Registers the given user: checks that its name and, when given, its e-mail are free, then creates it.
        /// </summary>
        /// <param name="user">The new user.</param>
        /// <param name="email">The e-mail, or null.</param>
        /// <returns>An instance of <see cref="Task"/>.</returns>
        public async Task RegisterAsync(ICloudUser user, string email)
        {
            var args = new RegistrationEventArgs(user);
            this.OnRegistering(args);
            if (args.Cancel)
            {
                return;
            }

            this.busyIndicator.IsRunning = true;
            RegistrationResult result;
            if (await CloudProvider.CurrentProvider.CheckForExistingUser(user.Username)
                || (!string.IsNullOrEmpty(email) && await CloudProvider.CurrentProvider.CheckForExistingEmail(email)))
            {
                result = RegistrationResult.UserAlreadyExists;
            }
            else
            {
                result = await CloudProvider.CurrentProvider.CreateNewUserAsync(user);
            }

            this.busyIndicator.IsRunning = false;
            if (result == RegistrationResult.Success)
            {
                this.OnSuccess(EventArgs.Empty);
                Page parentPage = ElementTreeHelper.FindVisualAncestor<Page>(this);
                if (this.SuccessNavigationUri != null && parentPage != null)
                {
                    parentPage.NavigationService.Navigate(this.SuccessNavigationUri);
                }
            }
            else
            {
                this.OnFailed(new RegistrationFailedEventArgs(result));
            }
        }

        /// <summary>
        /// Raises the <see cref="Registering"/> event.
        /// </summary>
        /// <param name="args">The registration arguments.</param>
        protected virtual void OnRegistering(RegistrationEventArgs args)
        {
            EventHandler<RegistrationEventArgs> handler = this.Registering;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Raises the <see cref="Success"/> event.
        /// </summary>
        /// <param name="args">Empty arguments.</param>
        protected virtual void OnSuccess(EventArgs args)
        {
            EventHandler<EventArgs> handler = this.Success;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Raises the <see cref="Failed"/> event.
        /// </summary>
        /// <param name="args">The failure reason.</param>
        protected virtual void OnFailed(RegistrationFailedEventArgs args)
        {
            EventHandler<RegistrationFailedEventArgs> handler = this.Failed;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private async void OnRegistrationForm_Committed(object sender, EventArgs e)
        {
            var user = (ICloudUser)this.registrationForm.CurrentItem;
            if ((this.DisplayMode & RegistrationDisplayMode.RepeatPassword) == RegistrationDisplayMode.RepeatPassword
                && this.repeatPasswordBox.Password != user.Password)
            {
                await RadMessageBox.ShowAsync(string.Empty, MessageBoxButtons.Ok, Cloud.Resources.Resources.PasswordsDoNotMatchMessage);
                return;
            }

            string email = null;
            if ((this.DisplayMode & RegistrationDisplayMode.Email) == RegistrationDisplayMode.Email)
            {
                email = this.emailBox.Text;
                PropertyInfo emailProperty = user.GetType().GetProperty("Email");
                if (emailProperty != null && emailProperty.CanWrite)
                {
                    emailProperty.SetValue(user, email);
                }
            }

            await this.RegisterAsync(user, email);
        }
    }
}
