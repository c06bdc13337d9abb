/*
 * Finds visual descendants of a given type, depth-first and lazily.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace AutoDaily
{
    public static class ViewHelper
    {
		public static IEnumerable<T> GetChildren<T>(DependencyObject parent) where T : DependencyObject
		{
			var count = VisualTreeHelper.GetChildrenCount(parent);

			for (var i = 0; i < count; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);

				// A match is yielded without searching its own children, so matches nested under
				// it are skipped.
				if (child is T)
					yield return (T)child;
				else
				{
					// Each level of recursion adds one nested iterator.
					var result = GetChildren<T>(child);
					foreach (var item in result)
						yield return item;
				}
				
			}
		}
	}
}
