/*
 * Walks the visual tree below an element to collect every descendant of a type, or to find the
 * first descendant of a type with a given name. The parent search is forwarded to GetParentOfType.
 * The child searches are depth-first and never match the starting element itself.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using zalbeNia.UserControls.Maintain;

namespace zalbeNia.Common
{
    /// <summary>
    /// 可视树查找
    /// </summary>
    public static class XamlElementHelper
    {
        /// <summary>
        /// 查找所有T类型的子元素
        /// </summary>
        public static List<T> GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
            var list = new List<T>();
            if (obj == null)
            {
                return list;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child is T t)
                {
                    list.Add(t);
                }
                // Recursion continues below a match, so nested elements of the same type are all
                // returned, in depth-first order.
                list.AddRange(GetChildObjects<T>(child));
            }
            return list;
        }

        /// <summary>
        /// 按名称查找T类型的子元素
        /// </summary>
        public static T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            // A null root gives null, just as GetChildObjects gives an empty list.
            if (obj == null)
            {
                return null;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                // A null or empty name matches the first T found; otherwise Name must match
                // exactly.
                if (child is T t && (string.IsNullOrEmpty(name) || t.Name == name))
                {
                    return t;
                }
                var found = GetChildObject<T>(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// 查找T类型的父元素（VisualTreeHelperExtensions.GetParentOfType）
        /// </summary>
        public static T GetParentObject<T>(DependencyObject obj) where T : DependencyObject
        {
            return obj.GetParentOfType<T>();
        }
    }
}
