namespace Telerik.Windows.Controls.Cloud
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using Telerik.Windows.Cloud;
    using Telerik.Windows.Controls.Primitives;

    /// <summary>
    /// Represents a form over the current user's cloud settings: loads them when shown and saves them when the form
    /// is committed.
    /// </summary>
    public class RadCloudSettingsControl : RadControl
    {
        private RadDataForm settingsForm;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadCloudSettingsControl"/> class.
        /// </summary>
        public RadCloudSettingsControl()
        {
            this.DefaultStyleKey = typeof(RadCloudSettingsControl);
        }

        /// <summary>
        /// Occurs when the settings have been saved.
        /// </summary>
        public event EventHandler<EventArgs> Success;

        /// <summary>
        /// Occurs when the settings could not be saved.
        /// </summary>
        public event EventHandler<EventArgs> Failed;

        /// <summary>
        /// Retrieves the template parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.settingsForm = this.GetTemplatePart<RadDataForm>("PART_SettingsForm", true);
            this.settingsForm.Committed += this.OnSettingsForm_Committed;
            this.GetTemplatePart<ButtonBase>("PART_SaveButton", true).Click += (sender, e) => this.settingsForm.Commit();
        }

        /// <summary>
        /// Loads the current user's settings into the form.
        /// </summary>
        /// <returns>An instance of <see cref="Task"/>.</returns>
        public async Task LoadSettingsAsync()
        {
            await CloudProvider.CurrentProvider.LoadCurrentSettingsAsync();
            this.settingsForm.CurrentItem = CloudProvider.Current.CurrentSettings;
        }

        /// <summary>
        /// Saves the settings shown in the form.
        /// </summary>
        /// <returns>Whether the settings were saved.</returns>
        public async Task<bool> SaveSettingsAsync()
        {
            bool result = await CloudProvider.CurrentProvider.SaveSettingsAsync((ICloudSettings)this.settingsForm.CurrentItem);
            EventHandler<EventArgs> handler = result ? this.Success : this.Failed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }

            return result;
        }

        /// <summary>
        /// Loads the settings when the control is loaded, except in the designer.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        protected override async void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);
            if (!DesignerProperties.GetIsInDesignMode(this) && this.settingsForm != null)
            {
                await this.LoadSettingsAsync();
            }
        }

        private async void OnSettingsForm_Committed(object sender, EventArgs e)
        {
            await this.SaveSettingsAsync();
        }
    }
}
