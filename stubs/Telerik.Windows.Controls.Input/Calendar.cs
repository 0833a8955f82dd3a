// Stand-in for the maker's calendar control (phone control library): its template's WPF calendar (part
// PART_Calendar) picks a day, which becomes SelectedValue and raises ItemTap; a click raises Tap.
// SelectedValue set from code is shown by that calendar.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class CalendarItem
    {
        internal CalendarItem(DateTime? date)
        {
            this.Date = date;
        }

        public DateTime? Date { get; private set; }
    }

    public class CalendarItemTapEventArgs : EventArgs
    {
        public CalendarItemTapEventArgs(CalendarItem item)
        {
            this.Item = item;
        }

        public CalendarItem Item { get; private set; }
    }

    public partial class RadCalendar : RadControl
    {
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(DateTime?), typeof(RadCalendar), new PropertyMetadata(null, OnSelectedValueChanged));

        public static readonly DependencyProperty AppointmentSourceProperty =
            DependencyProperty.Register("AppointmentSource", typeof(AppointmentSource), typeof(RadCalendar), new PropertyMetadata(null));

        private System.Windows.Controls.Calendar calendar;

        public RadCalendar()
        {
            this.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnClicked), true);
        }

        public event EventHandler<GestureEventArgs> Tap;

        public event EventHandler<CalendarItemTapEventArgs> ItemTap;

        public DateTime? SelectedValue
        {
            get { return (DateTime?)this.GetValue(SelectedValueProperty); }
            set { this.SetValue(SelectedValueProperty, value); }
        }

        /// <summary>
        /// The appointment source is only stored in this stub and nothing reads it, unlike the real
        /// calendar, which shows the source's appointments on their days.
        /// </summary>
        public AppointmentSource AppointmentSource
        {
            get { return (AppointmentSource)this.GetValue(AppointmentSourceProperty); }
            set { this.SetValue(AppointmentSourceProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var calendar = this.calendar = this.GetTemplatePart<System.Windows.Controls.Calendar>("PART_Calendar", false);
            if (calendar != null)
            {
                calendar.SelectedDatesChanged += (sender, e) =>
                {
                    if (calendar.SelectedDate == null)
                    {
                        return;
                    }

                    this.SelectedValue = calendar.SelectedDate;
                    EventHandler<CalendarItemTapEventArgs> handler = this.ItemTap;
                    if (handler != null)
                    {
                        handler(this, new CalendarItemTapEventArgs(new CalendarItem(calendar.SelectedDate)));
                    }
                };
            }
        }

        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = (RadCalendar)d;
            if (owner.calendar != null)
            {
                owner.calendar.SelectedDate = (DateTime?)e.NewValue;
            }
        }

        private void OnClicked(object sender, MouseButtonEventArgs e)
        {
            EventHandler<GestureEventArgs> handler = this.Tap;
            if (handler != null)
            {
                handler(this, new GestureEventArgs(e, e.OriginalSource));
            }
        }
    }
}
