/*
 * Turns a mouse-button event on a DevExpress GridControl into a command parameter. A left click
 * inside a row gives the grid's selected item, and any other click gives null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class EventArgsToDataRowConverter : InstanceMarkupExtension<EventArgsToDataRowConverter>, IEventArgsConverter
    {
        public object Convert(object sender, object args)
        {
            // Both casts throw unless the args are MouseButtonEventArgs and their Source is the
            // GridControl, so the event must be raised with the grid as its source.
            var mouseButtonArgs = (MouseButtonEventArgs)args;
            var grid = (GridControl)mouseButtonArgs.Source;
            var rowControl = VisualHelper.FindVisualParent<RowControl>(mouseButtonArgs.OriginalSource as DependencyObject);

            var checkEdit = VisualHelper.FindVisualParent<CheckEdit>(mouseButtonArgs.OriginalSource as DependencyObject);
            // A click within a CheckEdit, outside any RowControl, or with a button other than the
            // left one gives null.
            if (checkEdit != null || rowControl == null || mouseButtonArgs.ChangedButton != MouseButton.Left)
            {
                return null;
            }
            // The result is the grid's SelectedItem, not an item read from the clicked RowControl.
            return grid.SelectedItem;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
