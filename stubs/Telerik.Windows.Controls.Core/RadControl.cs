// Stand-in for the maker's base control (phone control library): calls OnLoaded on Loaded, tracks whether the
// template is applied and looks template parts up by name.
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.Primitives
{
    public class RadControl : Control
    {
        public RadControl()
        {
            this.Loaded += this.OnLoaded;
        }

        protected bool IsTemplateApplied { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.IsTemplateApplied = true;
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        protected T GetTemplatePart<T>(string name, bool throwException) where T : class
        {
            return TemplateParts.Find<T>(this, this.GetTemplateChild(name), name, throwException);
        }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>Shared lookup of a named template part, used by the controls that do not derive from RadControl.</summary>
    public static class TemplateParts
    {
        public static T Find<T>(FrameworkElement owner, DependencyObject part, string name, bool throwException) where T : class
        {
            T result = part as T;
            if (result == null && throwException)
            {
                throw new InvalidOperationException(string.Format("The template of {0} has no part {1} of type {2}.", owner.GetType().Name, name, typeof(T).Name));
            }

            return result;
        }
    }
}
