/*
 * Extension method that walks up the WPF visual tree and returns the nearest ancestor of type T,
 * or null.
 */
using System.Windows;
using System.Windows.Media;

namespace GALVAFEN.Utils
{
    public static class FramewrokElementExtensions
    {

        public static T FindParent<T>(this DependencyObject element) where T : DependencyObject
        {
            // The search starts at the parent, so the element itself is never returned even when
            // it is a T.
            DependencyObject parent = VisualTreeHelper.GetParent(element);
            if (parent != null)
            {
                if (parent is T)
                    return (T)parent;

                // The recursion ends at the root, where GetParent returns null.
                parent = parent.FindParent<T>();
                if (parent != null && parent is T)
                    return (T)parent;
            }
            return null;
        }
    }
}
