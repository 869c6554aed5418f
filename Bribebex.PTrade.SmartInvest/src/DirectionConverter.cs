/*
 * Converts a direction value into one of two display strings, and provides two context-menu
 * commands that forward export and import to the StrategySaveTable under the menu. The converter
 * compares the value's text with two fixed strings and returns "" for anything else; it has no
 * reverse conversion. The commands find their target through the ContextMenu's PlacementTarget.
 */
using DevExpress.Xpf.Core.Commands;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Bribebex.WPF.Controls;
namespace Bribebex.PTrade.SmartInvest
{
    public class DirectionConverter : System.Windows.Data.IValueConverter
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result;
            // The value is matched by its ToString() text, so any type whose text equals the
            // string for 9998 or 10008 maps the same way.
            if (value.ToString() == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(9998))
            {
                try
                {
                    result = wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(9932);
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                if (value.ToString() == wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10008))
                {
                    try
                    {
                        result = wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(9956);
                    }
                    catch
                    {
                        throw;
                    }
                }
                else
                {
                    // A value matching neither string shows as empty text rather than passing
                    // through unchanged.
                    result = "";
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only source-to-target conversion exists, so bindings using this converter must be
            // one-way.
            throw new NotSupportedException();
        }
    }
    public class DataGridMenuCommand
    {
        public static ICommand ExportCommand
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each read of the property wraps ExecuteExport in a new command instance.
                Action<object> execute = new Action<object>(ExecuteExport);
                return new DelegateCommand<object>(execute);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ExecuteExport(object parameter)
        {
            // The parameter must be a MenuItem whose Parent is a ContextMenu. The menu's
            // PlacementTarget is the element it was opened on, and the nearest StrategySaveTable
            // that VisualHelper finds from there runs its own ExportCommand with "". Any other
            // parameter puts a null in this chain, and the member access throws
            // NullReferenceException.
            VisualHelper.FindVisualParent<StrategySaveTable>(((object)(parameter as MenuItem).Parent as ContextMenu).PlacementTarget).ExportCommand.Execute("");
        }

        public static ICommand ImportCommand
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Action<object> execute = new Action<object>(ExecuteImport);
                return new DelegateCommand<object>(execute);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ExecuteImport(object parameter)
        {
            // Same lookup as ExecuteExport, but runs the table's ImportCommand.
            VisualHelper.FindVisualParent<StrategySaveTable>(((object)(parameter as MenuItem).Parent as ContextMenu).PlacementTarget).ImportCommand.Execute("");
        }

    }
}
