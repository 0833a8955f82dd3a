/*
 * Holds a task's title and done flag; each setter stores the new value and then raises a change
 * notification through the base class's OnPropertyChanged.
 */
using Telerik.Windows.Cloud;

namespace $safeprojectname$
{
    /// <summary>An item of the app's "Tasks" type, kept offline and synchronized.</summary>
    public class Tasks : SynchronizableDataItem
    {
        private string title;
        private bool isDone;

        public string Title
        {
            get { return this.title; }
            // The field is set before the notification, so listeners read the new value; it is
            // raised even when the value is unchanged.
            set { this.title = value; this.OnPropertyChanged(() => this.Title); }
        }

        public bool IsDone
        {
            get { return this.isDone; }
            set { this.isDone = value; this.OnPropertyChanged(() => this.IsDone); }
        }
    }
}
