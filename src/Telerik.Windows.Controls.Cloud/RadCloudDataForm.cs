/*
 * Extends the data form so that committing an edit saves the current item to the cloud and reports
 * the outcome through the Success or Failed event. On commit, an item implementing ISynchronizable
 * syncs itself. Any other item goes through CloudProvider.CurrentProvider: it is created when its
 * id is the empty Guid and updated otherwise, while the busy indicator runs and the form is
 * disabled. Any exception thrown while saving is caught and reported as a failure. The current
 * item must implement ICloudDataItem, which is checked on every current-item change.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Cloud;

namespace Telerik.Windows.Controls.Cloud
{
    public class RadCloudDataForm : RadDataForm
    {
        /// <summary>
        /// Defaults to true, so the busy indicator template part is fetched unless the flag is
        /// cleared before the template is applied.
        /// </summary>
        public static readonly DependencyProperty IsBusyIndicatorEnabledProperty =
            DependencyProperty.Register("IsBusyIndicatorEnabled", typeof(bool), typeof(RadCloudDataForm), new PropertyMetadata(true));

        private RadBusyIndicator busyIndicator;
        private EventHandler<EventArgs> successHandler;
        private EventHandler<EventArgs> failedHandler;

        public RadCloudDataForm()
        {
            this.DefaultStyleKey = typeof(RadCloudDataForm);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.IsBusyIndicatorEnabled)
            {
                this.busyIndicator = this.GetTemplatePart<RadBusyIndicator>("BusyIndicator", true);
            }
        }

        /// <summary>
        /// Gets or sets whether busy indicator (that indicates the processing of the Current Item) is enabled.
        /// </summary>
        public bool IsBusyIndicatorEnabled
        {
            get
            {
                return (bool)this.GetValue(RadCloudDataForm.IsBusyIndicatorEnabledProperty);
            }
            set
            {
                this.SetValue(RadCloudDataForm.IsBusyIndicatorEnabledProperty, value);
            }
        }

        protected async override void OnCommitted(EventArgs args)
        {
            // Base commit handling completes before the cloud save starts. Because the method is
            // async void, the caller resumes at the first await and does not wait for the save or
            // its event.
            base.OnCommitted(args);
            ICloudDataItem cloudDataItem = this.CurrentItem as ICloudDataItem;
            var success = true;
            if (cloudDataItem is ISynchronizable)
            {
                try
                {
                    // Synchronizable items skip busy mode. The task returns no result, so
                    // finishing without an exception counts as success.
                    await (cloudDataItem as ISynchronizable).SynchronizeAsync();
                }
                catch
                {
                    // Exceptions of every type are swallowed here and surface only as the Failed
                    // event.
                    success = false;
                }
            }
            else
            {
                try
                {
                    // The provider's boolean result is passed through, so a false return fails
                    // just as an exception does.
                    success = await this.CreateOrUpdateCurrentItem();
                }
                catch
                {
                    success = false;
                }
            }

            // Exactly one of Success or Failed is raised for each commit.
            if (success)
            {
                this.OnSuccess();
            }
            else
            {
                this.OnFailed();
            }
        }

        protected override void OnCurrentItemChanged(object oldItem, object newItem)
        {
            // Null also fails this check, so clearing the current item throws as well. The check
            // runs before the base call, so the base never receives an invalid item.
            if (!(newItem is ICloudDataItem))
            {
                throw new ArgumentException("The Current Item's type must implement the ICloudDataItem interface.");
            }
            base.OnCurrentItemChanged(oldItem, newItem);
        }

        /// <summary>
        /// Occurs when current data item was saved on the cloud.
        /// </summary>
        public event EventHandler<EventArgs> Success
        {
            add
            {
                // The event is backed by a private delegate field, which OnSuccess reads when
                // raising it.
                this.successHandler += value;
            }
            remove
            {
                this.successHandler -= value;
            }
        }

        /// <summary>
        /// Occurs when some problem occurred when saving the data item on the cloud.
        /// </summary>
        public event EventHandler<EventArgs> Failed
        {
            add
            {
                this.failedHandler += value;
            }
            remove
            {
                this.failedHandler -= value;
            }
        }

        protected virtual void OnSuccess()
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // instance, even if a handler unsubscribes in between.
            EventHandler<EventArgs> handler = this.successHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnFailed()
        {
            EventHandler<EventArgs> handler = this.failedHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private async Task<bool> CreateOrUpdateCurrentItem()
        {
            var item = this.CurrentItem as ICloudDataItem;
            // Busy mode starts before the provider call and is ended in the finally block.
            this.StartBusyMode();
            bool result;
            try
            {
                // An empty id marks an item the cloud has not stored yet. A new item with
                // Guid.Empty is created, while an item that already has an id is updated.
                if (item.GetId() == Guid.Empty)
                {
                    result = await CloudProvider.CurrentProvider.CreateDataItemAsync(item);
                }
                else
                {
                    result = await CloudProvider.CurrentProvider.UpdateDataItemAsync(item);
                }
            }
            finally
            {
                // Also when the provider call throws; OnCommitted then reports the failure.
                this.EndBusyMode();
            }

            return result;
        }
        
        /// <summary>
        /// The busy indicator part is looked up only when the flag is on at template time, so
        /// turning the flag on afterwards leaves busyIndicator null and no indicator runs.
        /// </summary>
        private void StartBusyMode()
        {
            if (this.IsBusyIndicatorEnabled && this.busyIndicator != null)
            {
                this.busyIndicator.IsRunning = true;
                // Disabling the form blocks further edits while the save is in progress.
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
    }
}
