/*
 * Walks up the WPF visual tree from an element and returns the first ancestor that a predicate
 * accepts.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace VisualTreeExtensions
{
    static class VisualTreeExtensions2
    {
        internal static DependencyObject FindAncestor(this DependencyObject target, Func<DependencyObject, bool> predicate)
        {
            if (predicate == null) return null;
            var result = target;
            var available = false;
            do
            {
                // The target itself is never tested. The loop stops at the first parent the
                // predicate accepts, or returns null once it passes the root.
                result = VisualTreeHelper.GetParent(result);
                available = (result != null) && !predicate(result);
            }
            while (available);
            return result;
        }
    }
}
