/*
 * Shows every appointment from the shared CloudAppointmentSource in a list grouped first by day
 * and then by a time or span label, with a header that follows the date of the topmost visible
 * group. Each time the page is navigated to, the list is rebuilt: ExtendAppointments splits
 * multi-day appointments into per-day PartialAppointment pieces and adds an empty entry for today.
 * While the list scrolls, a 400 ms timer polls the top group, and a date change slides and fades
 * the header to the new text. Taps, holds and context menu actions store the chosen appointment in
 * CloudAppointmentSource.Current.SelectedAppointment before navigating.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telerik.Windows.Controls;
using Telerik.Windows.Cloud;
using Telerik.Windows.Controls.Cloud.Calendar;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Cloud.Calendar
{
	public partial class AgendaView : PhoneApplicationPage
	{
		/// <summary>
		/// Text the header is switching to; SetCurrentDateText sets it before the animation, and it
		/// is copied into AgendaTitle when the outgoing animation ends.
		/// </summary>
		string newAgendaViewTitle = string.Empty;
		/// <summary>
		/// Date currently shown in the header, compared by day so repeated ticks within one day
		/// start no animation.
		/// </summary>
		DateTime agendaViewDate;
		/// <summary>
		/// Runs only while the list scrolls or flicks; OnAgendaList_ScrollStateChanged starts and
		/// stops it.
		/// </summary>
		DispatcherTimer agendaTitleTimer;

		private DateTime initialDate;

		public AgendaView()
		{
			InitializeComponent();
			this.initialDate = CloudAppointmentSource.Current.SelectedDate;
			this.agendaViewDate = this.initialDate;
			this.AgendaTitle.Text = this.GetFormattedDate( agendaViewDate );
			this.agendaTitleTimer = new DispatcherTimer();
			this.agendaTitleTimer.Interval = TimeSpan.FromMilliseconds( 400 );
			this.agendaTitleTimer.Tick += OnAgendaTitleTimer_Tick;

			this.ConfigureAgendaList();

			// Queued rather than called directly because the data context is only assigned in
			// OnNavigatedTo, so BringDateIntoView would find no groups during construction.
			this.Dispatcher.BeginInvoke( () =>
			{
				this.BringDateIntoView( this.initialDate );
			} );
		}

		protected override void OnNavigatedTo( NavigationEventArgs e )
		{
			base.OnNavigatedTo( e );

			// Rebuilt on every arrival, so the list reflects the source's current contents.
			this.ReloadAppointments();
			// Clears any earlier choice, so Edit and Delete act only on an appointment chosen
			// after this point.
			CloudAppointmentSource.Current.SelectedAppointment = null;
		}

		/// <summary>
		/// Example: an appointment from Monday 22:00 to Wednesday 10:00 yields the original
		/// (grouped on Monday), a piece from Tuesday 00:00 to Wednesday 00:00, and a piece from
		/// Wednesday 00:00 to 10:00.
		/// </summary>
		IEnumerable<IAppointment> ExtendAppointments( IEnumerable<IAppointment> originalAppointments )
		{
			var extendedAppointments = new List<IAppointment>();

			foreach( var app in originalAppointments )
			{
				var cloudApp = ( ICloudAppointment )app;
				extendedAppointments.Add( cloudApp );

				if( app.StartDate.Date != app.EndDate.Date )
				{
					var innerDate = app.StartDate.Date.AddDays( 1 );
					for( ; innerDate < app.EndDate.Date; innerDate = innerDate.AddDays( 1 ) )
					{
						extendedAppointments.Add( new PartialAppointment( cloudApp, innerDate, innerDate.AddDays( 1 ) ) );
					}

					// After the loop innerDate is the end day, so this last entry runs from that
					// midnight to the real end time; an end at midnight adds none.
					if( innerDate < app.EndDate )
					{
						extendedAppointments.Add( new PartialAppointment( cloudApp, innerDate, app.EndDate ) );
					}
				}
			}

			// Matches on start day only, so a piece starting today also counts. Otherwise a
			// zero-length entry with no original is added so today always has a day group for
			// TodayButton_Click to scroll to.
			var todayAppointment = extendedAppointments.Find( appointment => appointment.StartDate.Date == DateTime.Today );

			if( todayAppointment == null )
			{
				todayAppointment = new PartialAppointment( null, DateTime.Today, DateTime.Today );
				extendedAppointments.Add( todayAppointment );
			}

			return extendedAppointments.OrderBy( appointment => appointment.StartDate ).ToList();
		}

		void ReloadAppointments()
		{
			this.DataContext = null;
			// The predicate accepts everything, so all appointments are loaded, not only those of
			// the selected date.
			var sourceAppointments = CloudAppointmentSource.Current.GetAppointments( appointment => true );
			this.DataContext = ExtendAppointments( sourceAppointments );
		}

		void ConfigureAgendaList()
		{
			this.AgendaList.SortDescriptors.Add( new GenericSortDescriptor<IAppointment, DateTime>( appointment => appointment.StartDate ) );
			// Top-level keys are DateTime values; UpdateAgendaViewTitle and BringDateIntoView cast
			// group keys to DateTime and depend on this.
			this.AgendaList.GroupDescriptors.Add( new GenericGroupDescriptor<IAppointment, DateTime>( appointment => appointment.StartDate.Date ) );
			// Second-level key: the start time for normal appointments, null for the today entry,
			// "All day" for a piece ending before the original does and "Ending" for the last
			// piece. In the Monday example, the Tuesday piece ends at Wednesday 00:00, not 10:00,
			// so it is "All day"; the Wednesday piece is "Ending".
			var groupDescriptor = new GenericGroupDescriptor<IAppointment, string>( ( appointment ) =>
																			{
																				var partialApp = appointment as PartialAppointment;
																				if( partialApp == null )
																					return appointment.StartDate.ToShortTimeString();

																				if( partialApp.OriginalAppointment == null )
																					return null;

																				if( partialApp.EndDate != partialApp.OriginalAppointment.EndDate )
																					return "All day";
																				else
																					return "Ending";
																			} );
			// Ascending lists the time keys of each day from morning to afternoon.
			groupDescriptor.SortMode = ListSortMode.Ascending;
			this.AgendaList.GroupDescriptors.Add( groupDescriptor );
		}

		void OnAgendaList_ItemTap( object sender, ListBoxItemTapEventArgs e )
		{
			// A piece opens the appointment it was cut from; the today entry has none, so the tap
			// does nothing.
			if( e.Item.Content is PartialAppointment )
			{
				if( ( e.Item.Content as PartialAppointment ).OriginalAppointment == null )
					return;

				CloudAppointmentSource.Current.SelectedAppointment = ( e.Item.Content as PartialAppointment ).OriginalAppointment as ICloudAppointment;
			}
			else
			{
				CloudAppointmentSource.Current.SelectedAppointment = e.Item.Content as ICloudAppointment;
			}

			this.NavigationService.Navigate( new Uri( "/Telerik.Windows.Controls.Cloud;component/Calendar/DetailsView.xaml", UriKind.Relative ) );
		}

		void OnAgendaList_ScrollStateChanged( object sender, ScrollStateChangedEventArgs e )
		{
			// Polls while moving; once scrolling settles, one last update makes the header match
			// where the list stopped.
			if( e.NewState == ScrollState.Scrolling || e.NewState == ScrollState.Flicking )
			{
				this.StartMonitoringTopVisibleGroup();
			}
			else
			{
				this.StopMonitoringTopVisibleGroup();
				this.UpdateAgendaViewTitle();
			}
		}

		void UpdateAgendaViewTitle()
		{
			// The top item may be an appointment instead of a group; the header is then left
			// unchanged.
			var currentGroup = this.AgendaList.TopVisibleItem as DataGroup;
			if( currentGroup == null )
				return;

			DateTime dateTime;

			// A day group has a DateTime key; a nested time group has a string key, so the day is
			// read from the parent group of the top source item.
			if( currentGroup.Key is DateTime )
				dateTime = ( DateTime )currentGroup.Key;
			else
				dateTime = ( DateTime )( ( this.AgendaList.TopVisibleListSourceItem as IDataSourceGroup ).ParentGroup.Value as DataGroup ).Key;

			this.SetCurrentDateText( dateTime );
		}

		void SetCurrentDateText( DateTime dateTime )
		{
			if( dateTime.Date == this.agendaViewDate.Date )
				return;

			this.newAgendaViewTitle = GetFormattedDate( dateTime );
			// A later date moves the old title up and brings the new one in from below; an earlier
			// date does the reverse.
			this.AnimateAgendaViewTitle( dateTime > this.agendaViewDate );
			// Stored at once, so a timer tick during the 150 ms animation on the same day does
			// nothing.
			this.agendaViewDate = dateTime;
		}

		void AnimateAgendaViewTitle( bool isAnimatingForward )
		{

			var outAnimation = new RadMoveAndFadeAnimation();
			outAnimation.Duration = TimeSpan.FromMilliseconds( 150 );
			outAnimation.FadeAnimation.StartOpacity = 1;
			outAnimation.FadeAnimation.EndOpacity = 0;
			outAnimation.MoveAnimation.StartPoint = new Point( 0, 0 );
			outAnimation.MoveAnimation.EndPoint = isAnimatingForward ? new Point( 0, -20 ) : new Point( 0, 20 );
			outAnimation.Ended += this.OnTitleOutAnimation_Ended;
			RadAnimationManager.Play( this.AgendaTitle, outAnimation );

			// The two text blocks cross over: NewAgendaTitle shows the new text at once, while
			// AgendaTitle keeps the old text until its outgoing animation ends.
			this.NewAgendaTitle.Text = this.newAgendaViewTitle;

			var inAnimation = new RadMoveAndFadeAnimation();
			inAnimation.Duration = TimeSpan.FromMilliseconds( 150 );
			inAnimation.FadeAnimation.StartOpacity = 0;
			inAnimation.FadeAnimation.EndOpacity = 1;
			inAnimation.MoveAnimation.StartPoint = isAnimatingForward ? new Point( 0, 20 ) : new Point( 0, -20 );
			inAnimation.MoveAnimation.EndPoint = new Point( 0, 0 );
			RadAnimationManager.Play( this.NewAgendaTitle, inAnimation );
		}

		void OnTitleOutAnimation_Ended( object sender, AnimationEndedEventArgs e )
		{
			this.AgendaTitle.Text = this.newAgendaViewTitle;
		}

		string GetFormattedDate( DateTime date )
		{
			// Today reads "TODAY"; any other date gives the full weekday, month name, two-digit
			// day and year in upper case.
			if( DateTime.Now.Date == date.Date )
				return "TODAY";
			else
				return date.ToString( "dddd, MMMM dd, yyyy", CultureInfo.CurrentUICulture ).ToUpperInvariant();
		}

		void StartMonitoringTopVisibleGroup()
		{
			this.agendaTitleTimer.Start();
		}

		void StopMonitoringTopVisibleGroup()
		{
			this.agendaTitleTimer.Stop();
		}

		void OnAgendaTitleTimer_Tick( object sender, EventArgs e )
		{
			this.UpdateAgendaViewTitle();
		}

		/// <summary>
		/// Scrolls to today's group (always present because of the entry ExtendAppointments adds),
		/// updates the header and stores today as the selected date.
		/// </summary>
		void TodayButton_Click( object sender, EventArgs e )
		{
			this.BringDateIntoView( DateTime.Today );
			this.SetCurrentDateText( DateTime.Today );
			CloudAppointmentSource.Current.SelectedDate = DateTime.Today;
		}

		void AddButton_Click( object sender, EventArgs e )
		{
			this.NavigationService.Navigate( new Uri( "/Telerik.Windows.Controls.Cloud;component/Calendar/AppointmentAddEdit.xaml", UriKind.Relative ) );
		}

		void MonthView_Click( object sender, EventArgs e )
		{
			this.NavigationService.GoBack();
		}

		void BringDateIntoView( DateTime dateTime )
		{
			// Scans day groups in order and scrolls to the first one on the same day; if none
			// matches, nothing moves.
			foreach( DataGroup group in this.AgendaList.Groups )
			{
				if( ( ( DateTime )group.Key ).Date == dateTime.Date )
				{
					this.AgendaList.BringIntoView( group );
					break;
				}
			}
		}

		/// <summary>
		/// Uses the appointment chosen by the preceding hold; if the hold found none, nothing
		/// happens.
		/// </summary>
		void OnContextMenu_Edit( object sender, GestureEventArgs e )
		{
			var app = CloudAppointmentSource.Current.SelectedAppointment;
			if( app == null )
				return;

			this.NavigationService.Navigate( new Uri( "/Telerik.Windows.Controls.Cloud;component/Calendar/AppointmentAddEdit.xaml", UriKind.Relative ) );
		}

		/// <summary>
		/// Deletes only when the dialog result is OK. The selection is cleared before the awaited
		/// delete, and then the list is rebuilt so the appointment and its pieces disappear.
		/// </summary>
		async void OnContextMenu_Delete( object sender, GestureEventArgs e )
		{
			var app = CloudAppointmentSource.Current.SelectedAppointment;
			if( app == null )
				return;

			var buttons = new List<object> { "delete", "cancel" };
			var result = await RadMessageBox.ShowAsync( buttons, "Delete appointment", "This appointment will be deleted.", null, false, false, HorizontalAlignment.Stretch, VerticalAlignment.Top );

			if( result.Result == DialogResult.OK )
			{
				CloudAppointmentSource.Current.SelectedAppointment = null;
				await CloudAppointmentSource.Current.DeleteAppointmentAsync( app );
				this.ReloadAppointments();
			}
		}

		/// <summary>
		/// Climbs from the held TextBlock to its list item and returns the full appointment for a
		/// piece. It gives null when the source is not a TextBlock, lies outside an item, or is the
		/// today entry, which has no original.
		/// </summary>
		ICloudAppointment FindSelectedAppointment( TextBlock originalSource )
		{
			if( originalSource == null )
				return null;

			var dataListBoxItem = ElementTreeHelper.FindVisualAncestor<RadDataBoundListBoxItem>( originalSource, null );
			if( dataListBoxItem == null )
				return null;

			var selectedAppointment = dataListBoxItem.AssociatedDataItem.Value as ICloudAppointment;

			if( selectedAppointment is PartialAppointment )
				selectedAppointment = ( selectedAppointment as PartialAppointment ).OriginalAppointment as ICloudAppointment;

			return selectedAppointment;
		}

		void OnAgendaList_Hold( object sender, GestureEventArgs e )
		{
			// A hold that yields null clears the selection, so Edit and Delete then do nothing.
			CloudAppointmentSource.Current.SelectedAppointment = this.FindSelectedAppointment( e.OriginalSource as TextBlock );
		}
	}
}
