using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Jalmenex.STEditor
{
    internal static class ExtensionMethods
    {
        /// <summary>
        /// Gets the visual ancestors and self.
        /// from here: https://stackoverflow.com/a/11667853
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static IEnumerable<DependencyObject> VisualAncestorsAndSelf(this DependencyObject obj)
        {
            while (obj != null)
            {
                // Yields the start object itself first, so a non-null input never gives an empty
                // sequence.
                yield return obj;
                // VisualTreeHelper.GetParent accepts only Visual or Visual3D; content elements use
                // their logical Parent, and any other type ends the walk.
                if (obj is Visual || obj is Visual3D)
                    obj = VisualTreeHelper.GetParent(obj);
                else if (obj is FrameworkContentElement)
                    obj = ((FrameworkContentElement)obj).Parent;
                else
                    break;
            }
        }
        /// <summary>
        /// append to input enumerables. 
        /// https://stackoverflow.com/a/3705377
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerable"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static IEnumerable<T> Append<T>(this IEnumerable<T> enumerable, T obj)
        {
            return enumerable.Concat<T>(new[] { obj });
        }
    }
}
