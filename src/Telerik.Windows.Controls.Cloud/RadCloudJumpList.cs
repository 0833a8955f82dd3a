using System;
using System.Collections;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Controls.Cloud
{
    /// <summary>
    /// RadCloudJumpList is a custom RadJumpList that may display items from a cloud source.
    /// </summary>
    public class RadCloudJumpList : RadJumpList
    {
        /// <summary>
        /// Identifies the IsBusyIndicatorEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsBusyIndicatorEnabledProperty =
            DependencyProperty.Register("IsBusyIndicatorEnabled", typeof(bool), typeof(RadCloudJumpList), new PropertyMetadata(true));

        /// <summary>
        /// Stays null when the template has no indicator or the flag was off at template time; the
        /// busy-mode methods check for that.
        /// </summary>
        private RadBusyIndicator busyIndicator;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadCloudJumpList"/> class.
        /// </summary>
        public RadCloudJumpList()
        {
            // Picks up the default template defined for this type, which should contain the
            // "BusyIndicator" part.
            this.DefaultStyleKey = typeof(RadCloudJumpList);
        }

        /// <summary>
        /// Occurs when the data are loaded.
        /// </summary>
        public event EventHandler CloudItemsLoaded;

        /// <summary>
        ///  When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Unhandled exceptions may be thrown due to networkk problems or exceptions in the serialization logic.")]
        public async override void OnApplyTemplate()
        {
            // The base template must be applied before template parts can be looked up.
            base.OnApplyTemplate();

            // The indicator part is looked up only when the flag is on at template time, so
            // turning the flag on later leaves busyIndicator null and no indicator runs.
            if (this.IsBusyIndicatorEnabled)
            {
                this.busyIndicator = GetTemplatePart<RadBusyIndicator>("BusyIndicator", true);
            }

            // Each template application starts a fresh load, so re-templating fetches the items
            // again. A failed load (e.g. a network error) leaves the list as it was.
            try
            {
                await this.LoadCloudItemsAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the busy indicator should be visible during cloud data loading.
        /// </summary>
        public bool IsBusyIndicatorEnabled
        {
            get { return (bool)GetValue(IsBusyIndicatorEnabledProperty); }
            set { SetValue(IsBusyIndicatorEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data service from which the cloud items will be pulled.
        /// </summary>
        public ICloudDataService CloudDataService { get; set; }
        
        /// <summary>
        /// Method for reloading the cloud items.
        /// </summary>
        public async Task ReloadCloudItemsAsync()
        {
            await this.LoadCloudItemsAsync();
        }

        /// <summary>
        /// Raises the CloudItemsLoaded event.
        /// </summary>
        /// <param name="args">The event data.</param>
        protected virtual void OnCloudItemsLoaded(EventArgs args)
        {
            // Copying the delegate first keeps a handler removed on another thread from causing a
            // null call between the check and the invoke.
            var handler = this.CloudItemsLoaded;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Disable the control and activate the busy indicator.
        /// </summary>
        protected void StartBusyMode()  
        {
            this.IsEnabled = false;
            // The control is disabled even when there is no indicator, so input is blocked during
            // loading either way.
            if (this.IsBusyIndicatorEnabled && this.busyIndicator != null)
            {
                this.busyIndicator.IsRunning = true;
            }
        }

        /// <summary>
        /// Enable the control and disable the busy indicator.
        /// </summary>
        protected void EndBusyMode()
        {
            this.IsEnabled = true;
            if (this.IsBusyIndicatorEnabled && this.busyIndicator != null)
            {
                this.busyIndicator.IsRunning = false;
            }
        }

        /// <summary>
        /// Does nothing in the designer or when no data service is set, so the list keeps whatever
        /// ItemsSource it already had.
        /// </summary>
        private async Task LoadCloudItemsAsync()
        {
            if (!DesignerProperties.GetIsInDesignMode(this) && this.CloudDataService != null)
            {
                this.StartBusyMode();

                IEnumerable cloudItems;
                try
                {
                    cloudItems = await this.CloudDataService.GetItemsAsync();
                }
                finally
                {
                    // Busy mode ends before ItemsSource is set, so the list is enabled again when
                    // the items arrive, and also when the load fails.
                    this.EndBusyMode();
                }

                this.ItemsSource = cloudItems;

                // Raised only after ItemsSource holds the new items, so handlers see the loaded
                // data.
                this.OnCloudItemsLoaded(EventArgs.Empty);
            }
        }
    }
}
