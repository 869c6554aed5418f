/*
 * A one-way converter, also usable directly as a markup extension, that turns a CNavItem into a
 * left margin. The margin grows with the number of CNavItem ancestors the item has in the visual
 * tree.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.WPF.Controls.Converters;

public class CNavItemIndentConverter : InstanceMarkupExtension<CNavItemIndentConverter>, IValueConverter
{
	private double indent;

	public double Indent
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return indent;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			indent = value;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		Thickness thickness = new Thickness(0.0);
		if (value is CNavItem cNavItem)
		{
			// Example: with Indent 16 and two CNavItem ancestors, Left is 32. Any value that is
			// not a CNavItem gives a zero Thickness.
			thickness.Left = Indent * GetNestingLevel(cNavItem);
		}
		return thickness;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Only one-way bindings are supported; converting back always throws.
		throw new NotSupportedException();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override object ProvideValue(IServiceProvider serviceProvider)
	{
		return this;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private int GetNestingLevel(CNavItem item)
	{
		int level = 0;
		// Walks every visual ancestor up to the root. Only CNavItem ancestors count toward the
		// level; other elements between them add nothing.
		for (DependencyObject parent = VisualTreeHelper.GetParent(item); parent != null; parent = VisualTreeHelper.GetParent(parent))
		{
			if (parent is CNavItem)
			{
				level++;
			}
		}
		return level;
	}
}
