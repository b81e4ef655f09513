/*
 * Walks up the visual tree from an element, the element itself included, and returns the nearest
 * one of type T, or null once the root is passed.
 */
using System.Windows;
using System.Windows.Media;

namespace zalbeNia.UserControls.Maintain
{
    public static class VisualTreeHelperExtensions
    {
        public static T GetParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = VisualTreeHelper.GetParent(element);
            }

            return element as T;
        }
    }
}
