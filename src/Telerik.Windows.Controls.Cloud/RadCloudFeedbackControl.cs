namespace Telerik.Windows.Controls.Cloud
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Telerik.Windows.Cloud;
    using Telerik.Windows.Controls.Primitives;

    /// <summary>
    /// Represents a control that displays all of the user's cloud feedback on the UI.
    /// </summary>
    public class RadCloudFeedbackControl : RadControl
    {
        public static readonly DependencyProperty ConversationStyleProperty =
            DependencyProperty.Register("ConversationStyle", typeof(Style), typeof(RadCloudFeedbackControl), new PropertyMetadata(null));

        public static readonly DependencyProperty DeveloperNameProperty =
            DependencyProperty.Register("DeveloperName", typeof(string), typeof(RadCloudFeedbackControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty DeveloperImageProperty =
            DependencyProperty.Register("DeveloperImage", typeof(ImageSource), typeof(RadCloudFeedbackControl), new PropertyMetadata(null));

        public static readonly DependencyProperty UserNameProperty =
            DependencyProperty.Register("UserName", typeof(string), typeof(RadCloudFeedbackControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty UserImageProperty =
            DependencyProperty.Register("UserImage", typeof(ImageSource), typeof(RadCloudFeedbackControl), new PropertyMetadata(null));

        public static readonly DependencyProperty EmptyContentProperty =
            DependencyProperty.Register("EmptyContent", typeof(object), typeof(RadCloudFeedbackControl), new PropertyMetadata(null));

        public static readonly DependencyProperty EmptyContentTemplateProperty =
            DependencyProperty.Register("EmptyContentTemplate", typeof(DataTemplate), typeof(RadCloudFeedbackControl), new PropertyMetadata(null));

        /// <summary>
        /// Set in OnApplyTemplate; methods that use it before the template is applied will fail on
        /// a null reference.
        /// </summary>
        private RadConversationView conversationView;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadCloudFeedbackControl"/> class.
        /// </summary>
        public RadCloudFeedbackControl()
        {
            this.DefaultStyleKey = typeof(RadCloudFeedbackControl);
        }

        /// <summary>
        /// Declared async void because it overrides a void method, so exceptions from the feedback
        /// load after the await are not observed by the caller and surface on the UI thread.
        /// </summary>
        public override async void OnApplyTemplate()
        {
            // The base template logic must run before the template part is looked up; it is
            // reached through a helper because an async method cannot call base members directly.
            this.OnApplyTemplateBase();
            // The part is requested as required, and every method that touches conversationView
            // depends on it being set here first.
            this.conversationView = this.GetTemplatePart<RadConversationView>("PART_ConversationView", true);

            // Only a missing or null value is replaced, so an EmptyContent set by the app,
            // including through a style or binding, is kept.
            if (this.GetValue(EmptyContentProperty) == DependencyProperty.UnsetValue || this.EmptyContent == null)
            {
                this.EmptyContent = Cloud.Resources.Resources.NoFeedbackMessage;
            }

            // In the designer the control shows only the empty content and never contacts the
            // cloud provider.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            await this.LoadFeedbackItemsAsync();
        }

        /// <summary>
        /// Gets or sets the Bubble style.
        /// </summary>
        /// <value>
        /// The Bubble style.
        /// </value>
        public Style ConversationStyle
        {
            get
            {
                return (Style)this.GetValue(RadCloudFeedbackControl.ConversationStyleProperty);
            }
            set
            {
                this.SetValue(RadCloudFeedbackControl.ConversationStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the developer.
        /// </summary>
        /// <value>
        /// The name of the developer.
        /// </value>
        public string DeveloperName
        {
            get
            {
                return (string)this.GetValue(RadCloudFeedbackControl.DeveloperNameProperty);
            }
            set
            {
                this.SetValue(RadCloudFeedbackControl.DeveloperNameProperty, value);
            }
        }
        
        /// <summary>
        /// Gets or sets the developer image.
        /// </summary>
        /// <value>
        /// The developer image.
        /// </value>
        public ImageSource DeveloperImage
        {
            get
            {
                return (ImageSource)this.GetValue(RadCloudFeedbackControl.DeveloperImageProperty);
            }
            set
            {
                this.SetValue(RadCloudFeedbackControl.DeveloperImageProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        public string UserName
        {
            get
            {
                return (string)this.GetValue(RadCloudFeedbackControl.UserNameProperty);
            }
            set
            {
                this.SetValue(RadCloudFeedbackControl.UserNameProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the user image.
        /// </summary>
        /// <value>
        /// The user image.
        /// </value>
        public ImageSource UserImage
        {
            get
            {
                return (ImageSource)this.GetValue(RadCloudFeedbackControl.UserImageProperty);
            }
            set
            {
                this.SetValue(RadCloudFeedbackControl.UserImageProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the content that is displayed when the ItemSource is empty.
        /// </summary>
        /// <value>
        /// The empty content.
        /// </value>
        public object EmptyContent
        {
            get
            {
                return this.GetValue(RadCloudFeedbackControl.EmptyContentProperty);
            }

            set
            {
                this.SetValue(RadCloudFeedbackControl.EmptyContentProperty, value);
            }
        }
      
        /// <summary>
        /// Gets or sets the content template that is shown when ItemSource is empty.
        /// </summary>
        /// <value>
        /// The empty content template.
        /// </value>
        public DataTemplate EmptyContentTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(RadCloudFeedbackControl.EmptyContentTemplateProperty);
            }

            set
            {
                this.SetValue(RadCloudFeedbackControl.EmptyContentTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the send feedback navigation URI.
        /// </summary>
        /// <value>
        /// The send feedback navigation URI.
        /// </value>
        public Uri SendFeedbackNavigationUri { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to get only items that Are marked as unread.
        /// </summary>
        /// <value>
        /// <c>true</c> if get only new items; otherwise, <c>false</c>.
        /// </value>
        public bool GetOnlyNewItems { get; set; }

        /// <summary>
        /// Gets or sets the type of the items that will be displayed.
        /// </summary>
        /// <value>
        /// The type of the items.
        /// </value>
        public Type ItemsType { get; set; }

        /// <summary>
        /// Sends the feedback.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>Indicates whether the operation succeeded or not.</returns>
        public static async Task<bool> SendFeedback(ICloudFeedbackItem item)
        {
            // With no signed-in user the item is sent without setting UserId and keeps whatever
            // value the caller gave it.
            if (CloudProvider.CurrentProvider.CurrentUser != null)
            {
                item.UserId = CloudProvider.CurrentProvider.CurrentUser.GetId();
            }

            // Every sent item is flagged new so that it counts as unread until the backend or
            // another client clears the flag.
            item.IsNew = true;
            return await CloudProvider.CurrentProvider.SendFeedbackAsync(item);
        }

        /// <summary>
        /// Gets the count of all unread feedback messages.
        /// </summary>
        /// <param name="itemsType">Type of the items.</param>
        /// <returns>The count of all new messagess.</returns>
        public static async Task<int> GetNewMessagesCount(Type itemsType)
        {
            // The count comes straight from the provider and does not depend on which items this
            // control has loaded.
            return await CloudProvider.CurrentProvider.GetNewFeedbackMessagesCount(itemsType);
        }

        /// <summary>
        /// Navigates to the page containing the feedback input control.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">The SendFeedbackNavigationUri property should be set to valid Uri before navigating.</exception>
        /// <exception cref="System.InvalidOperationException">Can not find parent page. In order to navigate to feedback page, RadCloudFeedbackControl should be added to an instance of type Page</exception>
        public void GoToSendFeedbackPage()
        {
            if (this.SendFeedbackNavigationUri == null)
            {
                throw new InvalidOperationException(
                    "The SendFeedbackNavigationUri property should be set to valid Uri before navigating.");
            }

            // The navigation service comes from the hosting page, so the control has to sit in the
            // visual tree of a Page when this is called.
            Page containerPage = ElementTreeHelper.FindVisualAncestor<Page>(this);
            if (containerPage == null)
            {
                throw new InvalidOperationException(
                   "Can not find parent page. In order to navigate to feedback page, RadCloudFeedbackControl should be added to an instance of type Page");
            }

            containerPage.NavigationService.Navigate(this.SendFeedbackNavigationUri);
        }

        /// <summary>
        /// Refreshes the feedback items.
        /// </summary>
        public async Task<bool> RefreshFeedbackItemsAsync()
        {
            return await this.LoadFeedbackItemsAsync();
        }

        /// <summary>
        /// Loads the feedback items.
        /// </summary>
        /// <param name="items">The items.</param>
        public void LoadFeedbackItems(IEnumerable<ICloudFeedbackItem> items)
        {
            // Replaces the shown items without contacting the backend; this does not change what
            // ClearHistoryAsync() later deletes beyond what the view now holds.
            this.conversationView.ItemsSource = items;
        }

        /// <summary>
        /// Clears the history.
        /// </summary>
        public async Task<bool> ClearHistoryAsync()
        {
            // Deletes exactly what the view currently shows, so with GetOnlyNewItems set only the
            // unread items are removed, and the list on screen is not refreshed afterwards.
            return await CloudProvider.CurrentProvider.DeleteFeedbackItemsAsync(this.conversationView.ItemsSource);
        }
      
        /// <summary>
        /// Clears the history.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <returns>Indicates whether the operation succeeded or not.</returns>
        public async Task<bool> ClearHistoryAsync(IEnumerable<ICloudFeedbackItem> items)
        {
            return await CloudProvider.CurrentProvider.DeleteFeedbackItemsAsync(items);
        }

        /// <summary>
        /// Called when [apply template implementation].
        /// </summary>
        private void OnApplyTemplateBase()
        {
            base.OnApplyTemplate();
        }
      
        /// <summary>
        /// Loads the feedback items async.
        /// </summary>
        private async Task<bool> LoadFeedbackItemsAsync()
        {
            // Without a signed-in user nothing is requested and the view keeps whatever items it
            // already shows; the false result is the only signal.
            if (CloudProvider.CurrentProvider.CurrentUser == null)
            {
                return false;
            }

            // The field is read into a local before the await so the result is assigned to the
            // view that was current when the load started, even if the template is reapplied
            // meanwhile.
            var conversationView = this.conversationView;
            conversationView.ItemsSource =
                await CloudProvider.CurrentProvider.GetFeedbackItemsAsync(this.ItemsType, this.GetOnlyNewItems);
            // Returns false when the provider yields null, so callers of RefreshFeedbackItemsAsync
            // can tell a failed load from one that only returned an empty list.
            return conversationView.ItemsSource != null;
        }
    }
}
