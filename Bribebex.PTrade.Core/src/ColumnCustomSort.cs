/*
 * Lets a GridControl sort selected columns with a comparer function attached to each column.
 * Turning IsEnabled on hooks the grid's Loaded and CustomColumnSort events and gives the grid an
 * empty comparer table. On the first Loaded, each column that carries a Comparer is switched to
 * custom sort mode and its comparer is stored under its FieldName. CustomColumnSort then looks up
 * the comparer by field name. Comparers must therefore be set on the columns before the grid first
 * loads, because later changes are not read.
 */
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Bribebex.PTrade.Core
{
    public static class ColumnCustomSort
    {
        /// <summary>
        /// The static table keeps each enabled grid reachable until its IsEnabled is set back to
        /// false.
        /// </summary>
        private static Dictionary<GridControl, Dictionary<string, Func<object, object, int>>> grids = new Dictionary<GridControl, Dictionary<string, Func<object, object, int>>>();

        static void OnIsEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is GridControl grid)
            {
                if ((bool)e.NewValue)
                {
                    grid.Loaded += Grid_Loaded;
                    grid.CustomColumnSort += Grid_CustomColumnSort;
                    // This only runs when the value changes from false to true, so a grid is not
                    // added twice through this property.
                    grids.Add(grid, new Dictionary<string, Func<object, object, int>>());
                }
                else
                {
                    // A Loaded still pending from enabling would look up the removed entry.
                    grid.Loaded -= Grid_Loaded;
                    grids.Remove(grid);
                    grid.CustomColumnSort -= Grid_CustomColumnSort;
                }
            }
        }


        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }
        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        public static void SetComparer(DependencyObject element, Func<object, object, int> value)
        {
            element.SetValue(ComparerProperty, value);
        }

        public static Func<object, object, int> GetComparer(DependencyObject element)
        {
            return (Func<object, object, int>)element.GetValue(ComparerProperty);
        }

        private static void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is GridControl grid)
            {
                // Unsubscribing after the first load keeps a reload from adding the same field
                // names again; Dictionary.Add throws on a duplicate key.
                grid.Loaded -= Grid_Loaded;

                foreach (GridColumn item in grid.Columns)
                {
                    var comparer = GetComparer(item);
                    if (comparer != null)
                    {
                        item.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;

                        // Two columns with the same FieldName that both have comparers would make
                        // this Add throw.
                        grids[grid].Add(item.FieldName, comparer);
                    }
                }
            }
        }

        private static void Grid_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            if (sender is GridControl grid)
            {
                // Sort events from a grid that is not in the table, such as after disabling, fall
                // through to the grid's default sort.
                if (!grids.ContainsKey(grid)) return;

                var dict = grids[grid];
                // Columns without a stored comparer leave Handled false, so the grid sorts them
                // normally.
                if (!dict.ContainsKey(e.Column.FieldName)) return;

                var comparer = dict[e.Column.FieldName];
                if (comparer != null)
                {
                    // The comparer gets the two cell values and its sign sets their order:
                    // negative puts Value1 first, positive puts Value2 first.
                    e.Result = comparer(e.Value1, e.Value2);
                    e.Handled = true;
                }
            }
        }

        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(ColumnCustomSort), new FrameworkPropertyMetadata(false, (obj, e) => OnIsEnabledChanged(obj, e)));
        /// <summary>
        /// Comparer is set on each GridColumn, not on the grid itself, and defaults to null.
        /// </summary>
        public static readonly DependencyProperty ComparerProperty = DependencyProperty.RegisterAttached("Comparer", typeof(Func<object, object, int>), typeof(ColumnCustomSort), new FrameworkPropertyMetadata(null));
    }
}
