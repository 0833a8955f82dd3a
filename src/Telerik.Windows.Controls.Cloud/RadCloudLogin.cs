namespace Telerik.Windows.Controls.Cloud
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Telerik.Windows.Cloud;
    using Telerik.Windows.Controls.Cloud.Authentication;
    using Telerik.Windows.Controls.Primitives;

    /// <summary>
    /// Represents a built-in login control for easy authentication.
    /// </summary>
    public class RadCloudLogin : RadControl
    {
        /// <summary>
        /// This browser page is used only when SocialLoginTokenProvider is null. The pack URI
        /// points into this assembly.
        /// </summary>
        private const string SocialLoginBrowserPageUri = "/Telerik.Windows.Controls.Cloud;component/Authentication/SocialLoginBrowserPage.xaml";
        /// <summary>
        /// These are isolated storage file names. Renaming one leaves files already written under
        /// the old name unread and undeleted.
        /// </summary>
        private const string UsernameFileName = "CloudUsername";
        private const string PasswordFileName = "CloudPassword";
        private const string LoginProviderFileName = "SocialLoginProvider";
        private const string TokenFileName = "SocialLoginTokenFileName";

        /// <summary>
        /// Identifies the <see cref="CustomContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomContentProperty =
            DependencyProperty.Register("CustomContent", typeof(object), typeof(RadCloudLogin), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref=" CustomContentTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomContentTemplateProperty =
            DependencyProperty.Register("CustomContentTemplate", typeof(DataTemplate), typeof(RadCloudLogin), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IsSignInButtonEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSignInButtonEnabledProperty =
            DependencyProperty.Register("IsSignInButtonEnabled", typeof(bool), typeof(RadCloudLogin), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="SignInButtonStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SignInButtonStyleProperty =
            DependencyProperty.Register("SignInButtonStyle", typeof(Style), typeof(RadCloudLogin), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IsSignUpButtonEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSignUpButtonEnabledProperty =
            DependencyProperty.Register("IsSignUpButtonEnabled", typeof(bool), typeof(RadCloudLogin), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="SignUpButtonStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SignUpButtonStyleProperty =
            DependencyProperty.Register("SignUpButtonStyle", typeof(Style), typeof(RadCloudLogin), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IsPasswordForgottenButtonEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPasswordForgottenButtonEnabledProperty =
            DependencyProperty.Register("IsPasswordForgottenButtonEnabled", typeof(bool), typeof(RadCloudLogin), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="PasswordForgottenButtonStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PasswordForgottenButtonStyleProperty =
            DependencyProperty.Register("PasswordForgottenButtonStyle", typeof(Style), typeof(RadCloudLogin), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IsKeepMeSignedInCheckBoxEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsKeepMeSignedInCheckBoxEnabledProperty =
            DependencyProperty.Register("IsKeepMeSignedInCheckBoxEnabled", typeof(bool), typeof(RadCloudLogin), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="KeepMeSignedInCheckBoxStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty KeepMeSignedInCheckBoxStyleProperty =
            DependencyProperty.Register("KeepMeSignedInCheckBoxStyle", typeof(Style), typeof(RadCloudLogin), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IsBusyIndicatorEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsBusyIndicatorEnabledProperty =
            DependencyProperty.Register("IsBusyIndicatorEnabled", typeof(bool), typeof(RadCloudLogin), new PropertyMetadata(true));

        private RadDataForm loginForm;
        private System.Windows.Controls.CheckBox keepMeSignedInCheckBox;
        private ButtonBase signInButton;
        private ButtonBase signUpButton;
        private ButtonBase passwordForgottenButton;
        private RadBusyIndicator busyIndicator;
        private ItemsControl loginProviders;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadCloudLogin"/> class.
        /// </summary>
        public RadCloudLogin()
        {
            // The default style key selects this control's default template, and OnApplyTemplate
            // looks up its parts by name in that template.
            this.DefaultStyleKey = typeof(RadCloudLogin);
            // The collection is created once and never replaced. OnApplyTemplate binds it as
            // ItemsSource, so providers added later still appear.
            this.LoginProviders = new ObservableCollection<LoginProviderInfo>();
        }

        /// <summary>
        /// Occurs when the login procedure has started but before the login is submitted to the server.
        /// </summary>
        public event EventHandler<LoginEventArgs> LoggingIn;

        /// <summary>
        /// Occurs when the login succeed and before the value of <see cref="SuccessNavigationUri"/>
        /// property is reached, so that users can handle custom logic before navigation occurs.
        /// </summary>
        public event EventHandler<EventArgs> Success;

        /// <summary>
        /// Occurs when the login has failed and explains the reason for failure.
        /// </summary>
        public event EventHandler<LoginFailedEventArgs> Failed;

        /// <summary>
        /// Gets a collection containing all the availible login providers.
        /// </summary>
        public ObservableCollection<LoginProviderInfo> LoginProviders { get; private set; }

        /// <summary>
        /// The social login token provider is required for login with Google and Live accounts.
        /// </summary>
        public RetrieveSocialLoginTokenHandler SocialLoginTokenProvider { get; set; }

        /// <summary>
        /// Gets or sets a content placeholder that is shown over the login form.
        /// </summary>
        public object CustomContent
        {
            get
            {
                return this.GetValue(CustomContentProperty);
            }

            set
            {
                this.SetValue(CustomContentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the template that can be used for <see cref="CustomContent"/>
        /// </summary>
        public DataTemplate CustomContentTemplate
        {
            get
            {
                return this.GetValue(CustomContentTemplateProperty) as DataTemplate;
            }

            set
            {
                this.SetValue(CustomContentTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to display the sign in button.
        /// </summary>
        public bool IsSignInButtonEnabled
        {
            get
            {
                return (bool)this.GetValue(IsSignInButtonEnabledProperty);
            }

            set
            {
                this.SetValue(IsSignInButtonEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style of the Sign In button.
        /// </summary>
        public Style SignInButtonStyle
        {
            get
            {
                return (Style)this.GetValue(SignInButtonStyleProperty);
            }

            set
            {
                this.SetValue(SignInButtonStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to display the sign up button.
        /// </summary>
        public bool IsSignUpButtonEnabled
        {
            get
            {
                return (bool)this.GetValue(IsSignUpButtonEnabledProperty);
            }

            set
            {
                this.SetValue(IsSignUpButtonEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style of the Sign Up button.
        /// </summary>
        public Style SignUpButtonStyle
        {
            get
            {
                return (Style)this.GetValue(SignUpButtonStyleProperty);
            }

            set
            {
                this.SetValue(SignUpButtonStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to display the "Keep Me Signed In" checkbox.
        /// </summary>
        public bool IsKeepMeSignedInCheckBoxEnabled
        {
            get
            {
                return (bool)this.GetValue(IsKeepMeSignedInCheckBoxEnabledProperty);
            }

            set
            {
                this.SetValue(IsKeepMeSignedInCheckBoxEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style of the "Keep Me Signed In" checkbox.
        /// </summary>
        public Style KeepMeSignedInCheckBoxStyle
        {
            get
            {
                return (Style)this.GetValue(KeepMeSignedInCheckBoxStyleProperty);
            }

            set
            {
                this.SetValue(KeepMeSignedInCheckBoxStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to display the forgot password button.
        /// </summary>
        public bool IsPasswordForgottenButtonEnabled
        {
            get
            {
                return (bool)this.GetValue(IsPasswordForgottenButtonEnabledProperty);
            }

            set
            {
                this.SetValue(IsPasswordForgottenButtonEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style of the forgot password button.
        /// </summary>
        public Style PasswordForgottenButtonStyle
        {
            get
            {
                return (Style)this.GetValue(PasswordForgottenButtonStyleProperty);
            }

            set
            {
                this.SetValue(PasswordForgottenButtonStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to display the busy indicator.
        /// </summary>
        public bool IsBusyIndicatorEnabled
        {
            get
            {
                return (bool)this.GetValue(IsBusyIndicatorEnabledProperty);
            }

            set
            {
                this.SetValue(IsBusyIndicatorEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the navigation URI for success login.
        /// </summary>
        public Uri SuccessNavigationUri { get; set; }

        /// <summary>
        /// Gets or sets the navigation URI for registration.
        /// </summary>
        public Uri RegisterNavigationUri { get; set; }

        /// <summary>
        /// Retrieves the template parts and attaches the event handlers.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The login form is fetched unconditionally. SignIn, OnLoaded and the
            // stored-credential login all assume it is set.
            this.loginForm = this.GetTemplatePart<RadDataForm>("PART_LoginForm", true);
            this.loginForm.Committed += this.OnLoginForm_Committed;

            // At design time CloudProvider.Current is not consulted, and the form gets a DummyUser
            // instance instead.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.loginForm.CurrentItem = Activator.CreateInstance(CloudProvider.Current.UserType);
            }
            else
            {
                this.loginForm.CurrentItem = Activator.CreateInstance(typeof(DummyUser));
            }

            this.loginProviders = this.GetTemplatePart<ItemsControl>("PART_LoginProvidersPanel", true);
            this.loginProviders.ItemsSource = this.LoginProviders;
            this.loginProviders.MouseLeftButtonUp += this.OnLoginProviders_Tap;

            // Optional parts are fetched only when their Is...Enabled flag is true at template
            // time. Setting a flag later does not fetch the part, and code using the field checks
            // the same flag first.
            if (this.IsSignUpButtonEnabled)
            {
                this.signUpButton = this.GetTemplatePart<ButtonBase>("PART_SignUpButton", true);
                this.signUpButton.Click += this.OnSignUpButton_Click;
            }

            if (this.IsKeepMeSignedInCheckBoxEnabled)
            {
                this.keepMeSignedInCheckBox = this.GetTemplatePart<System.Windows.Controls.CheckBox>("PART_KeepMeSignedInCheckBox", true);
            }

            if (this.IsPasswordForgottenButtonEnabled)
            {
                this.passwordForgottenButton = this.GetTemplatePart<ButtonBase>("PART_PasswordForgottenButton", true);
                this.passwordForgottenButton.Click += this.OnPasswordForgotten_Click;
            }

            if (this.IsSignInButtonEnabled)
            {
                this.signInButton = this.GetTemplatePart<ButtonBase>("PART_SignInButton", true);
                this.signInButton.Click += this.OnSignInButton_Click;
            }

            if (this.IsBusyIndicatorEnabled)
            {
                // This part name has no PART_ prefix, and the template must use exactly
                // "BusyIndicator".
                this.busyIndicator = this.GetTemplatePart<RadBusyIndicator>("BusyIndicator", true);
            }
        }

        /// <summary>
        /// This method provides automatic login (i.e. without showing the login page).
        /// Login is attempted either using the stored (isolated storage) credentials or by providing parameters for the given user.
        /// </summary>
        /// <returns>A <see cref="Task{LoginResult}"/> object with the result of the login process.</returns>
        public static async Task<LoginResult> LoginAsync()
        {
            // Both values must be non-empty. With no stored files this returns InvalidCredentials
            // without contacting the server.
            LoadCredentials(out string username, out string password);
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return LoginResult.InvalidCredentials;
            }

            return await CloudProvider.CurrentProvider.LoginAsync(username, password);
        }

        /// <summary>
        /// Automatically logs in with the given provider and the social login token. 
        /// For login with Google and Live the client needs to always call CloudProvider.LoginWithGoogle and CloudProvider.LoginWithLiveId manually because there are two different social login tokens returned from the login pages.
        /// </summary>
        /// <param name="provider">The social login provider.</param>
        /// <param name="token">The token.</param>
        /// <returns>An instance of <see cref="Task"/>.</returns>
        public async Task SocialLoginAsync(LoginProvider provider, string token)
        {
            // Social logins have no username, so the event carries an empty string. A LoggingIn
            // handler can set Cancel to stop before anything is sent.
            LoginEventArgs eventArgs = new LoginEventArgs(string.Empty, provider);
            this.OnLoggingIn(eventArgs);

            if (eventArgs.Cancel)
            {
                return;
            }

            // Unlike the username overload, this does not check IsTemplateApplied; busy mode
            // skips the indicator while busyIndicator is not set.
            this.StartBusyMode();

            // Providers not listed below leave the result at WithError, and that is reported
            // through Failed.
            LoginResult result = LoginResult.WithError;
            switch (provider)
            {
                case LoginProvider.Google:
                    result = await CloudProvider.CurrentProvider.LoginWithGoogle(token);
                    break;
                case LoginProvider.LiveId:
                    result = await CloudProvider.CurrentProvider.LoginWithLiveId(token);
                    break;
                case LoginProvider.Facebook:
                    result = await CloudProvider.CurrentProvider.LoginWithFacebook(token);
                    break;
                default:
                    break;
            }

            // Busy mode ends before Success or Failed is raised, so handlers see the control
            // enabled again.
            this.EndBusyMode();

            if (result == LoginResult.Succeeded)
            {
                if (this.IsKeepMeSignedInCheckBoxEnabled)
                {
                    // IsChecked is nullable because a CheckBox can be three-state. Only an
                    // explicit true stores the token.
                    if (this.keepMeSignedInCheckBox.IsChecked != null && this.keepMeSignedInCheckBox.IsChecked.Value)
                    {
                        // Only the provider and token files are written here. Previously stored
                        // username and password files are left as they are.
                        SaveSocialLoginToken(provider, token);
                    }
                }

                this.OnLoginSuccessful();
            }
            else
            {
                this.OnFailed(new LoginFailedEventArgs(result));
            }
        }

        /// <summary>
        /// This method provides automatic login (i.e. without showing the login page). 
        /// Username and password are given by the user and credentials should not be stored in isolated storage.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="rememberCredentials">Determines whether the credentials should be stored in isolated storage.</param>
        /// <returns>A <see cref="Task{LoginResult}"/> instance.</returns>
        public static async Task<LoginResult> LoginAsync(string username, string password, bool rememberCredentials)
        {
            // This overload raises no events and touches no UI. Credentials are saved only when
            // the login succeeded and the caller asked for it.
            LoginResult result = await CloudProvider.CurrentProvider.LoginAsync(username, password);

            if (result == LoginResult.Succeeded && rememberCredentials)
            {
                SaveCredentials(username, password);
            }

            return result;
        }

        /// <summary>
        /// Automatically login by "Attaching" the UI to the login process.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns>An instance of <see cref="Task"/>.</returns>
        public async Task LoginAsync(string username, string password)
        {
            LoginEventArgs eventArgs = new LoginEventArgs(username);
            this.OnLoggingIn(eventArgs);

            if (eventArgs.Cancel)
            {
                return;
            }

            // This overload can be called from code before the template is applied. Busy mode and
            // the keep-signed-in check are then skipped, because those fields are only set in
            // OnApplyTemplate.
            if (this.IsTemplateApplied)
            {
                this.StartBusyMode();
            }          

            LoginResult result = await CloudProvider.CurrentProvider.LoginAsync(username, password);

            bool isSuccess = result == LoginResult.Succeeded;

            if (this.IsTemplateApplied)
            {
                this.EndBusyMode();
            }            

            if (isSuccess)
            {
                if (this.IsTemplateApplied && this.IsKeepMeSignedInCheckBoxEnabled)
                {
                    if (this.keepMeSignedInCheckBox.IsChecked != null && this.keepMeSignedInCheckBox.IsChecked.Value)
                    {
                        SaveCredentials(username, password);
                    }
                }

                this.OnLoginSuccessful();
            }
            else
            {
                this.OnFailed(new LoginFailedEventArgs(result));
            }
        }

        /// <summary>
        /// Logout, this will delete any stored credentials (i.e. the next login will require the username/password - this is the only way to change the username without starting in the isolated storage).
        /// </summary>
        /// <returns>The result of the logout operation.</returns>
        public static async Task<bool> LogoutAsync()
        {
            // Stored files are deleted only when the server logout succeeds. On false they remain,
            // and the next OnLoaded logs in again from them.
            bool result = await CloudProvider.CurrentProvider.LogoutAsync();
            if (result)
            {
                DeleteStoredCredentials();
            }

            return result;
        }

        /// <summary>
        /// Commit the input and trigger validation; if the entity has a <see cref="IDataErrorInfo"/> interface on it, errors will appear in the UI.
        /// </summary>
        public void SignIn()
        {
            // Commit runs validation. Only when it passes does Committed fire, which calls
            // OnLoginForm_Committed and in turn LoginAsync.
            this.loginForm.Commit();
        }

        /// <summary>
        /// This method opens a new browser and directs it to the <see cref="RegisterNavigationUri"/>.
        /// </summary>
        public void SignUp()
        {
            if (this.RegisterNavigationUri == null)
            {
                throw new InvalidOperationException("The RegisterNavigationUri property should be set to valid Uri before navigating.");
            }

            // Navigation needs the control to sit in the visual tree of a Page, so a missing page
            // is an error rather than a silent no-op.
            Page parentPage = ElementTreeHelper.FindVisualAncestor<Page>(this);
            if (parentPage == null)
            {
                throw new InvalidOperationException("Can not find parent page. In order to navigate to registration page, RadCloudLogin should be added to an instance of type Page");
            }

            parentPage.NavigationService.Navigate(this.RegisterNavigationUri);
        }

        /// <summary>
        /// This method allows the client to reset (change) the password by displaying a website.
        /// </summary>
        public static async void ResetPassword()
        {
            // An e-mail input scope makes the on-screen keyboard show address keys in the prompt's
            // text box.
            InputScope inputScope = new InputScope();
            InputScopeName inputEmailAddress = new InputScopeName();
            inputEmailAddress.NameValue = InputScopeNameValue.EmailNameOrAddress;
            inputScope.Names.Add(inputEmailAddress);
            Style style = new Style(typeof(RadTextBox));
            style.Setters.Add(new Setter(TextBox.InputScopeProperty, inputScope));

            var result = await RadInputPrompt.ShowAsync(
                Cloud.Resources.Resources.EnterEmailMessage,
                MessageBoxButtons.Ok,
                textBoxStyle: style);

            // Dismissing the prompt ends the reset without contacting the server.
            if (result.Result != DialogResult.OK)
            {
                return;
            }

            // The entered text is passed on unchecked and may be empty.
            var reset = await CloudProvider.CurrentProvider.ResetPasswordForUserByEmailAsync(result.Text);

            if (reset)
            {
                await RadMessageBox.ShowAsync(string.Empty, MessageBoxButtons.Ok, Cloud.Resources.Resources.CheckEmailMessage);
            }
            else
            {
                await RadMessageBox.ShowAsync(string.Empty, MessageBoxButtons.Ok, Cloud.Resources.Resources.EmailNotFoundMessage);
            }
        }

        /// <summary>
        /// Called when the parent page is Loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        protected override async void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            
            if (CloudProvider.Current.IsLoggedIn)
            {
                Page parentPage = ElementTreeHelper.FindVisualAncestor<Page>(this);
                
                if (parentPage.NavigationService.CanGoBack)
                {
                    parentPage.NavigationService.GoBack();
                }
                else
                {
                    Application.Current.Terminate();
                }

                return;
            }

            // UserType must be set before the control loads, because it is instantiated for the
            // form.
            if (CloudProvider.Current.UserType == null)
            {
                throw new CloudException("The CloudProvider's UserType can not be null.");
            }

            // A fresh user object replaces the form's item on every load, so returning to the page
            // starts with an empty form.
            this.loginForm.CurrentItem = Activator.CreateInstance(CloudProvider.Current.UserType) as ICloudUser;

            // SelectedProvider is set by StartTokenRetrievalProcedure just before navigating to
            // the browser page. A non-null value here means the control is loading again after
            // returning from that page. In that pass stored credentials are not tried.
            if (SocialLoginContext.Instance.SelectedProvider != null)
            {
                var selectedProvider = SocialLoginContext.Instance.SelectedProvider;
                if (selectedProvider.AccessToken != null)
                {
                    await this.SocialLoginAsync(selectedProvider.Provider, selectedProvider.AccessToken);
                }

                // Cleared even when no token came back, so a later Loaded does not repeat the
                // social login and falls back to stored credentials.
                SocialLoginContext.Instance.SelectedProvider = null;
            }
            else
            {
                this.AttemptLoginWithStoredCredentials();
            }
        }

        /// <summary>
        /// Raises the <see cref="LoggingIn"/> event.
        /// </summary>
        /// <param name="args"> A <see cref="LoginEventArgs"/> instance.</param>
        protected virtual void OnLoggingIn(LoginEventArgs args)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            EventHandler<LoginEventArgs> handler = this.LoggingIn;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Raises the <see cref="Success"/> event.
        /// </summary>
        /// <param name="args">An <see cref="EventArgs"/> instance.</param>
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
        /// <param name="args">A <see cref="LoginFailedEventArgs"/> instance.</param>
        protected virtual void OnFailed(LoginFailedEventArgs args)
        {
            EventHandler<LoginFailedEventArgs> handler = this.Failed;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// This is async void and is not awaited by OnLoaded. Stored username and password take
        /// precedence, and the social token is only tried when either of them is empty.
        /// </summary>
        private async void AttemptLoginWithStoredCredentials()
        {
            // Load general credentials or SocialLogin (Google, Microsoft)
            // credentials. If general credentials are not loaded - then it's
            // either SocialLogin or there is no data stored.
            LoadCredentials(out string username, out string password);

            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                (this.loginForm.CurrentItem as ICloudUser).Username = username;
                (this.loginForm.CurrentItem as ICloudUser).Password = password;

                await this.LoginAsync(username, password);
            }
            else
            {
                // The provider comes back as Facebook when its file is missing. An empty token
                // means nothing was stored, and no login is attempted.
                LoadSocialLoginToken(out LoginProvider provider, out string token);

                if (!string.IsNullOrEmpty(token))
                {
                    await this.SocialLoginAsync(provider, token);
                }
            }
        }

        private async void OnLoginProviders_Tap(object sender, MouseButtonEventArgs e)
        {
            // Taps land on the whole panel, so the code walks up from the tapped element to the
            // item's ContentPresenter. Taps outside any item find none and are ignored.
            var clickedContentPresenter = ElementTreeHelper.FindVisualAncestor<ContentPresenter>(e.OriginalSource as FrameworkElement);

            if (clickedContentPresenter != null)
            {
                LoginProviderInfo providerInfo = clickedContentPresenter.Content as LoginProviderInfo;
                RetrieveSocialLoginTokenHandler retrieveTokenHandler = this.SocialLoginTokenProvider;

                if (retrieveTokenHandler != null)
                {
                    // A custom handler replaces the built-in browser page. A null or empty token
                    // counts as cancelled: no login runs and Failed is not raised.
                    string receivedToken = await this.SocialLoginTokenProvider(providerInfo.Provider);

                    if (!string.IsNullOrEmpty(receivedToken))
                    {
                        await this.SocialLoginAsync(providerInfo.Provider, receivedToken);
                    }
                }
                else
                {
                    // Without a handler the token is obtained on the browser page. The result
                    // returns through SocialLoginContext on the next OnLoaded.
                    this.StartTokenRetrievalProcedure(providerInfo);
                }
            }
        }

        private void StartTokenRetrievalProcedure(LoginProviderInfo provider)
        {
            Page parentPage = ElementTreeHelper.FindVisualAncestor<Page>(this);

            // Without a parent page, no provider is recorded and no navigation takes place.
            if (parentPage != null)
            {
                SocialLoginContext.Instance.SelectedProvider = provider;

                parentPage.NavigationService.Navigate(new Uri(SocialLoginBrowserPageUri, UriKind.Relative));
            }
        }

        private void OnSignInButton_Click(object sender, RoutedEventArgs e)
        {
            this.SignIn();
        }

        private void OnPasswordForgotten_Click(object sender, RoutedEventArgs e)
        {
            ResetPassword();
        }

        private void OnSignUpButton_Click(object sender, RoutedEventArgs e)
        {
            this.SignUp();
        }

        private async void OnLoginForm_Committed(object sender, EventArgs e)
        {
            var entity = this.loginForm.CurrentItem as ICloudUser;

            await this.LoginAsync(entity.Username, entity.Password);
        }

        private void StartBusyMode()
        {
            if (this.IsBusyIndicatorEnabled && this.busyIndicator != null)
            {
                this.busyIndicator.IsRunning = true;
                this.IsEnabled = false;
            }
        }

        private void EndBusyMode()
        {
            if (this.IsBusyIndicatorEnabled && this.busyIndicator != null)
            {
                this.busyIndicator.IsRunning = false;
                this.IsEnabled = true;
            }
        }

        private void OnLoginSuccessful()
        {
            // Success is raised before SuccessNavigationUri is checked. A handler may therefore
            // still set the URI here, and the exception below only fires if it is still null
            // afterwards.
            this.OnSuccess(EventArgs.Empty);

            if (this.SuccessNavigationUri == null)
            {
                throw new InvalidOperationException("The SuccessNavigationUri property should be set to valid Uri in order to navigate.");
            }

            // Navigation is queued on the dispatcher instead of done inline, so it runs after the
            // current call chain has returned, including Success handlers and any OnLoaded still
            // on the stack. SuccessNavigationUri is read again when the queued call runs.
            this.Dispatcher.BeginInvoke((Action)delegate()
            {
                Page parentPage = ElementTreeHelper.FindVisualAncestor<Page>(this);
                if (parentPage != null)
                {
                    parentPage.NavigationService.Navigate(this.SuccessNavigationUri);
                }
            });
        }

        private static void SaveCredentials(string username, string password)
        {
            byte[] userBytes = Encoding.UTF8.GetBytes(username);
            // Protect and Unprotect are both called with null entropy, and the two sides must keep
            // matching or stored data can no longer be decrypted. A three-character ASCII username
            // gives 3 bytes before protection, and the file holds the larger protected blob.
            byte[] userBytesProtected = ProtectedData.Protect(userBytes, null);
            WriteDataToFile(userBytesProtected, UsernameFileName);

            byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
            byte[] passwordBytesProtected = ProtectedData.Protect(passwordBytes, null);
            WriteDataToFile(passwordBytesProtected, PasswordFileName);
        }

        private static void SaveSocialLoginToken(LoginProvider provider, string token)
        {
            // The provider is written as its enum name in plain UTF-8, for example "Google", and
            // read back with Enum.Parse. Renaming a LoginProvider member makes an already stored
            // file unreadable.
            byte[] loginProviderBytes = Encoding.UTF8.GetBytes(provider.ToString());
            WriteDataToFile(loginProviderBytes, LoginProviderFileName);

            byte[] tokenBytes = Encoding.UTF8.GetBytes(token);
            byte[] tokenBytesProtected = ProtectedData.Protect(tokenBytes, null);
            WriteDataToFile(tokenBytesProtected, TokenFileName);
        }

        private static void LoadSocialLoginToken(out LoginProvider provider, out string token)
        {
            provider = LoginProvider.Facebook;
            byte[] loginProviderBytes = ReadDataFromFile(LoginProviderFileName);
            if (loginProviderBytes != null)
            {
                // Enum.Parse throws ArgumentException if the stored text is not a current member
                // name.
                provider = (LoginProvider)Enum.Parse(typeof(LoginProvider), (Encoding.UTF8.GetString(loginProviderBytes, 0, loginProviderBytes.Length)));
            }

            token = string.Empty;
            byte[] tokenBytesProtected = ReadDataFromFile(TokenFileName);
            if (tokenBytesProtected != null)
            {
                byte[] tokenBytes = ProtectedData.Unprotect(tokenBytesProtected, null);
                token = Encoding.UTF8.GetString(tokenBytes, 0, tokenBytes.Length);
            }
        }

        private static void LoadCredentials(out string username, out string password)
        {
            // Values default to empty strings, never null, and callers test them with
            // string.IsNullOrEmpty.
            username = string.Empty;
            byte[] userBytesProtected = ReadDataFromFile(UsernameFileName);
            if (userBytesProtected != null)
            {
                byte[] usernameBytes = ProtectedData.Unprotect(userBytesProtected, null);
                username = Encoding.UTF8.GetString(usernameBytes, 0, usernameBytes.Length);
            }

            password = string.Empty;
            byte[] passwordBytesProtected = ReadDataFromFile(PasswordFileName);
            if (passwordBytesProtected != null)
            {
                byte[] passwordBytes = ProtectedData.Unprotect(passwordBytesProtected, null);
                password = Encoding.UTF8.GetString(passwordBytes, 0, passwordBytes.Length);
            }
        }

        private static void WriteDataToFile(byte[] credentialsData, string fileName)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain())
            {
                // FileMode.Create truncates an existing file, so writing shorter data leaves no
                // old trailing bytes behind.
                using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(fileName, FileMode.Create, FileAccess.Write, store))
                {
                    // The StreamWriter is only used for its BaseStream, so the bytes are written
                    // raw with no text encoding. Disposing that stream also closes fileStream.
                    using (Stream writer = new StreamWriter(fileStream).BaseStream)
                    {
                        writer.Write(credentialsData, 0, credentialsData.Length);
                    }
                }
            }
        }

        private static byte[] ReadDataFromFile(string fileName)
        {
            byte[] bytes = null;

            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain())
            {
                // A missing file yields null, which the Load methods turn into an empty string or
                // the default provider.
                if (store.FileExists(fileName))
                {
                    using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(fileName, FileMode.Open, FileAccess.Read, store))
                    {
                        using (Stream reader = new StreamReader(fileStream).BaseStream)
                        {
                            // The buffer is sized to the whole file, so one Read is expected to
                            // return all stored bytes.
                            bytes = new byte[reader.Length];
                            reader.Read(bytes, 0, bytes.Length);
                        }
                    }
                }
            }

            return bytes;
        }

        private static void DeleteStoredCredentials()
        {
            // All four files are removed, so both a password login and a social login stop
            // happening automatically on the next load.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForDomain())
            {
                if (store.FileExists(UsernameFileName))
                {
                    store.DeleteFile(UsernameFileName);
                }

                if (store.FileExists(PasswordFileName))
                {
                    store.DeleteFile(PasswordFileName);
                }

                if (store.FileExists(LoginProviderFileName))
                {
                    store.DeleteFile(LoginProviderFileName);
                }

                if (store.FileExists(TokenFileName))
                {
                    store.DeleteFile(TokenFileName);
                }
            }
        }
    }
}
