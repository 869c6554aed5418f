using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Core;
using DevExpress.XtraPrinting;
using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Themes
{
	public class ControlStyleClass
	{
		#region 数据导出方法

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExportClick(object sender, RoutedEventArgs e)
		{
			// Assumes the sender is a menu item directly inside a ContextMenu placed on a
			// TableView; any other arrangement fails with a NullReferenceException.
			MenuItem menuItem = sender as MenuItem;
			ContextMenu obj = menuItem.Parent as ContextMenu;
			TableView grid = obj.PlacementTarget as TableView;
			SaveFileDialog saveFileDialog = new SaveFileDialog
			{
				Title = ResourceStrings.TUXoQ2cA2(96),
				Filter = ResourceStrings.TUXoQ2cA2(108),
				FileName = string.Format(ResourceStrings.TUXoQ2cA2(236), DateTime.Now.ToString(ResourceStrings.TUXoQ2cA2(252)), grid.Tag?.ToString()),
				RestoreDirectory = true
			};
			bool? flag = saveFileDialog.ShowDialog();
			// ShowDialog returns null or false when cancelled, and then nothing is exported.
			if (flag == true)
			{
				// FilterIndex is 1-based and follows the order of entries in the filter string: 1
				// CSV, 2 XLS, 3 XLSX.
				if (saveFileDialog.FilterIndex == 1)
				{
					try
					{
						CsvExportOptions csvExportOptions = new CsvExportOptions();
						// Exporting as text keeps cell values as displayed rather than as raw
						// typed values.
						csvExportOptions.TextExportMode = TextExportMode.Text;
						CsvExportOptions options = csvExportOptions;
						grid.ExportToCsv(saveFileDialog.FileName, options);
					}
					catch (Exception ex)
					{
						LogHelper.LogError(ex.Message);
						Notification.Error(string.Format(ResourceStrings.TUXoQ2cA2(286), ex.Message));
						// Returning here stops the success notice from following an error.
						return;
					}
				}
				else if (saveFileDialog.FilterIndex == 2)
				{
					try
					{
						XlsExportOptions xlsExportOptions = new XlsExportOptions();
						xlsExportOptions.TextExportMode = TextExportMode.Text;
						XlsExportOptions options2 = xlsExportOptions;
						grid.ExportToXls(saveFileDialog.FileName, options2);
					}
					catch (Exception ex2)
					{
						LogHelper.LogError(ex2.Message);
						Notification.Error(string.Format(ResourceStrings.TUXoQ2cA2(286), ex2.Message));
						return;
					}
				}
				else if (saveFileDialog.FilterIndex == 3)
				{
					try
					{
						XlsxExportOptions xlsxExportOptions = new XlsxExportOptions();
						xlsxExportOptions.TextExportMode = TextExportMode.Text;
						XlsxExportOptions options3 = xlsxExportOptions;
						grid.ExportToXlsx(saveFileDialog.FileName, options3);
					}
					catch (Exception ex3)
					{
						LogHelper.LogError(ex3.Message);
						Notification.Error(string.Format(ResourceStrings.TUXoQ2cA2(286), ex3.Message));
						return;
					}
				}
				// Shown for any confirmed dialog without an error, including a FilterIndex outside
				// 1 to 3 where nothing was written.
				Notification.Success(ResourceStrings.TUXoQ2cA2(306));
			}
		}

		#endregion
	}
}
