/*
 * Defines an attached ActionCollection property. Setting it on a DevExpress TableView replaces
 * that view's column-header menu customizations with the collection's actions. The registration in
 * the static constructor ties the change callback to the property, so the copy happens whenever a
 * new value is assigned.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using DevExpress.XtraPrinting;
using Bribebex.PBOXFAST.Infrastructure;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace Bribebex.PTrade.Themes
{
	public class StylizedHelper
	{
		public static readonly DependencyProperty ActionCollectionProperty;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ActionCollection GetActionCollection(DependencyObject obj)
		{
			return (ActionCollection)obj.GetValue(ActionCollectionProperty);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetActionCollection(DependencyObject obj, ActionCollection value)
		{
			obj.SetValue(ActionCollectionProperty, value);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnActionCollectionChanged(DependencyObject e, DependencyPropertyChangedEventArgs o)
		{
			// Setting the property on anything other than a TableView is silently ignored.
			if (!(e is TableView tableView))
			{
				return;
			}
			// A null or non-collection new value leaves the existing customizations in place.
			if (o.NewValue is ActionCollection actionCollection)
			{
				BarManagerActionCollection columnMenuCustomizations = tableView.ColumnMenuCustomizations;
				// Clearing first makes a new collection replace the previous actions instead of
				// appending to them.
				columnMenuCustomizations.Clear();
				foreach (IBarManagerControllerAction item in actionCollection)
				{
					columnMenuCustomizations.Add(item);
				}
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        static StylizedHelper()
		{
			// The default is null, and OnActionCollectionChanged runs on each value change.
			ActionCollectionProperty = DependencyProperty.RegisterAttached(ResourceStrings.TUXoQ2cA2(60), typeof(ActionCollection), typeof(StylizedHelper), new FrameworkPropertyMetadata(null, OnActionCollectionChanged));
		}
	}
}
