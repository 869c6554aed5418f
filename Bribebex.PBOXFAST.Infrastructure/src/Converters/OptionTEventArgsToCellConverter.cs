/*
 * Turns a left mouse click on a DevExpress grid into a command parameter. A click outside any data
 * row is checked against the ReadjustedFlag column, whose sort order cycles on each click, and
 * returns null. A click inside a row returns a two-item list of a column index and the grid's
 * selected item, but only for six named columns; every other click yields null.
 */
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core.MarkupExtensions;

namespace Bribebex.PBOXFAST.Infrastructure.Converters
{
    public class OptionTEventArgsToCellConverter : InstanceMarkupExtension<OptionTEventArgsToCellConverter>, IEventArgsConverter
    {
        public object Convert(object sender, object args)
        {
            var e = (MouseButtonEventArgs)args;
            // Right and middle clicks produce no parameter and never change sorting.
            if (e.ChangedButton != MouseButton.Left) return null;
            var grid = (GridControl)e.Source;
            // No RowControl above the clicked element means the click landed outside a data row,
            // where the element's DataContext is checked for a GridColumn.
            var row = VisualHelper.FindVisualParent<RowControl>(e.OriginalSource as System.Windows.DependencyObject);
            if (row == null)
            {
                var column = (e.OriginalSource as System.Windows.FrameworkElement).DataContext as GridColumn;
                if (column != null && column.Name == "ReadjustedFlag")
                {
                    // The sort follows a three-step cycle: None goes to Descending, Descending to
                    // Ascending, and Ascending clears sorting for the whole grid, not just this
                    // column.
                    if (column.SortOrder == DevExpress.Data.ColumnSortOrder.None)
                    {
                        grid.SortBy(column, DevExpress.Data.ColumnSortOrder.Descending);
                    }
                    else if (DevExpress.Data.ColumnSortOrder.Descending == column.SortOrder)
                    {
                        grid.SortBy(column, DevExpress.Data.ColumnSortOrder.Ascending);
                    }
                    else
                    {
                        grid.ClearSorting();
                    }
                }
                return null;
            }
            var cellEditor = VisualHelper.FindVisualParent<LightweightCellEditor>(e.OriginalSource as System.Windows.DependencyObject);
            if (cellEditor == null || cellEditor.Column == null) return null;
            var column2 = cellEditor.Column;
            var name = column2.Name;
            List<object> position = null;
            var index = -1;
            switch (name)
            {
                case "ContractErgodic":
                    index = 0;
                    break;
                case "AbandonErgodic":
                    index = 1;
                    break;
                case "FairErgodic":
                    index = 2;
                    break;
                case "CallMoveErgodic":
                    index = 3;
                    break;
                case "PutMoveErgodic":
                    index = 4;
                    break;
                case "FlowHoldGain":
                    index = 5;
                    break;
            }

            if (index >= 0)
            {
                position = new List<object>();
                position.Add(index);
                // The item is taken from the grid's selection rather than from the clicked
                // RowControl.
                position.Add(grid.SelectedItem);
            }
            return position;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

    }
}
