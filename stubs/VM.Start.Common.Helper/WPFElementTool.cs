// Stand-in for VM.Start.Common.Helper (outside helper library of an unknown vendor, not served here): WPFElementTool.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace VM.Start.Common.Helper
{
    /// <summary>Walks the WPF element tree.</summary>
    public static class WPFElementTool
    {
        /// <summary>The nearest element of type T at or above obj in the visual tree (null if there is none).</summary>
        public static T FindVisualParent<T>(DependencyObject obj) where T : DependencyObject
        {
            while (obj != null)
            {
                if (obj is T found)
                {
                    return found;
                }
                obj = obj is Visual || obj is Visual3D ? VisualTreeHelper.GetParent(obj) : LogicalTreeHelper.GetParent(obj);
            }
            return null;
        }
    }
}
