// Stand-in for the maker's primitive controls (phone control library): WPF controls with the members the phone
// controls call. The busy indicator is an indeterminate progress bar; the context menu is WPF's, its items raise
// Tap when clicked; the slide view is a list box that toggles full screen on double click.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public class RadBusyIndicator : ProgressBar
    {
        public static readonly DependencyProperty IsRunningProperty =
            DependencyProperty.Register("IsRunning", typeof(bool), typeof(RadBusyIndicator), new PropertyMetadata(false, OnIsRunningChanged));

        public RadBusyIndicator()
        {
            this.Visibility = Visibility.Collapsed;
        }

        public bool IsRunning
        {
            get { return (bool)this.GetValue(IsRunningProperty); }
            set { this.SetValue(IsRunningProperty, value); }
        }

        private static void OnIsRunningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (RadBusyIndicator)d;
            indicator.IsIndeterminate = (bool)e.NewValue;
            indicator.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    public class RadTextBox : TextBox
    {
    }

    /// <summary>
    /// This stub lists its items as a plain items control, with none of the real view's message
    /// bubbles or its box for typing a new message.
    /// </summary>
    public class RadConversationView : ItemsControl
    {
    }

    public class RadContextMenu : ContextMenu
    {
        public static new readonly DependencyProperty ContextMenuProperty =
            DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu), new PropertyMetadata(null, OnContextMenuChanged));

        public static RadContextMenu GetContextMenu(DependencyObject element)
        {
            return (RadContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, RadContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
        }

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FrameworkElement)d).ContextMenu = (ContextMenu)e.NewValue;
        }
    }

    public class RadContextMenuItem : MenuItem
    {
        public event EventHandler<GestureEventArgs> Tap;

        public object Content
        {
            get { return this.Header; }
            set { this.Header = value; }
        }

        protected override void OnClick()
        {
            base.OnClick();
            EventHandler<GestureEventArgs> handler = this.Tap;
            if (handler != null)
            {
                handler(this, new GestureEventArgs(null, this));
            }
        }
    }

    public enum SlideViewState
    {
        Normal,
        FullScreen,
    }

    public class SlideViewStateChangedArgs : EventArgs
    {
        public SlideViewState NewState { get; internal set; }
    }

    public class RadSlideView : ListBox
    {
        private SlideViewState state;

        public event EventHandler<SlideViewStateChangedArgs> SlideViewStateChanged;

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            this.state = this.state == SlideViewState.FullScreen ? SlideViewState.Normal : SlideViewState.FullScreen;
            var args = new SlideViewStateChangedArgs { NewState = this.state };
            EventHandler<SlideViewStateChangedArgs> handler = this.SlideViewStateChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }

    public class RadTransition
    {
    }

    public class RadZoomTransition : RadTransition
    {
        public Point ZoomPoint { get; set; }
    }

    public static class RadTransitionControl
    {
        public static readonly DependencyProperty TransitionProperty =
            DependencyProperty.RegisterAttached("Transition", typeof(RadTransition), typeof(RadTransitionControl), new PropertyMetadata(null));

        public static RadTransition GetTransition(DependencyObject element)
        {
            return (RadTransition)element.GetValue(TransitionProperty);
        }

        public static void SetTransition(DependencyObject element, RadTransition value)
        {
            element.SetValue(TransitionProperty, value);
        }
    }
}
