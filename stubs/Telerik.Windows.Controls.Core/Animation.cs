// Stand-in for the maker's animation library (phone control library): a move-and-fade animation played with WPF
// animations on the element's opacity and translation; Ended is raised when it completes.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Telerik.Windows.Controls
{
    public class AnimationEndedEventArgs : EventArgs
    {
    }

    public class RadFadeAnimation
    {
        public double? StartOpacity { get; set; }

        public double? EndOpacity { get; set; }
    }

    public class RadMoveAnimation
    {
        public Point? StartPoint { get; set; }

        public Point? EndPoint { get; set; }
    }

    public abstract class RadAnimation
    {
        public event EventHandler<AnimationEndedEventArgs> Ended;

        public TimeSpan Duration { get; set; }

        internal abstract void Play(UIElement target);

        protected void OnEnded()
        {
            EventHandler<AnimationEndedEventArgs> handler = this.Ended;
            if (handler != null)
            {
                handler(this, new AnimationEndedEventArgs());
            }
        }
    }

    public class RadMoveAndFadeAnimation : RadAnimation
    {
        public RadMoveAndFadeAnimation()
        {
            this.FadeAnimation = new RadFadeAnimation();
            this.MoveAnimation = new RadMoveAnimation();
        }

        public RadFadeAnimation FadeAnimation { get; private set; }

        public RadMoveAnimation MoveAnimation { get; private set; }

        internal override void Play(UIElement target)
        {
            Point start = this.MoveAnimation.StartPoint ?? new Point();
            Point end = this.MoveAnimation.EndPoint ?? start;
            var translate = new TranslateTransform(start.X, start.Y);
            target.RenderTransform = translate;

            var fade = new DoubleAnimation(this.FadeAnimation.StartOpacity ?? target.Opacity, this.FadeAnimation.EndOpacity ?? target.Opacity, this.Duration);
            fade.Completed += (sender, e) => this.OnEnded();
            translate.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(start.X, end.X, this.Duration));
            translate.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(start.Y, end.Y, this.Duration));
            target.BeginAnimation(UIElement.OpacityProperty, fade);
        }
    }

    public static class RadAnimationManager
    {
        public static void Play(UIElement target, RadAnimation animation)
        {
            animation.Play(target);
        }
    }
}
