// Stand-in for the maker's visual tree helpers (phone control library): walks the WPF visual tree.
using System;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public static class ElementTreeHelper
    {
        public static T FindVisualAncestor<T>(this DependencyObject element, Predicate<T> condition = null) where T : class
        {
            DependencyObject current = element == null ? null : GetParent(element);
            while (current != null)
            {
                T match = current as T;
                if (match != null && (condition == null || condition(match)))
                {
                    return match;
                }

                current = GetParent(current);
            }

            return null;
        }

        public static T FindVisualDescendant<T>(this DependencyObject element) where T : class
        {
            if (element == null)
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                T match = child as T ?? child.FindVisualDescendant<T>();
                if (match != null)
                {
                    return match;
                }
            }

            return null;
        }

        public static T FindChildByType<T>(this DependencyObject element) where T : class
        {
            return element as T ?? element.FindVisualDescendant<T>();
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            // This falls back to the logical tree for elements that are not Visuals. That fallback
            // is WPF-only: the Silverlight-based phone library imitated here has no
            // LogicalTreeHelper.
            return element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
        }
    }
}
