/*
 * Handles the Export menu item in a grid view's context menu by asking for a target file and
 * writing the grid's contents to CSV, XLS or XLSX. The format follows the filter the user picked
 * in the save dialog. Each failure is logged and reported to the user. A success notice is shown
 * only when no export step threw.
 */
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
			// The cast chain assumes the handler is wired to a MenuItem whose parent is a
			// ContextMenu placed on a TableView.
			MenuItem menuItem = sender as MenuItem;
			ContextMenu contextMenu = menuItem.Parent as ContextMenu;
			TableView grid = contextMenu.PlacementTarget as TableView;
			// The suggested file name formats the current time together with the grid's Tag, so
			// the Tag can identify which grid was exported.
			SaveFileDialog saveFileDialog = new SaveFileDialog
			{
				Title = ResourceStrings.TUXoQ2cA2(96),
				Filter = ResourceStrings.TUXoQ2cA2(108),
				FileName = string.Format(ResourceStrings.TUXoQ2cA2(236), DateTime.Now.ToString(ResourceStrings.TUXoQ2cA2(252)), grid.Tag?.ToString()),
				RestoreDirectory = true
			};
			// ShowDialog returns a nullable bool, and only an explicit true (OK) continues. Cancel
			// or closing the dialog does nothing.
			bool? confirmed = saveFileDialog.ShowDialog();
			if (confirmed == true)
			{
				// FilterIndex is 1-based and follows the order of entries in the dialog Filter
				// string: 1 gives CSV, 2 gives XLS and 3 gives XLSX.
				if (saveFileDialog.FilterIndex == 1)
				{
					try
					{
						CsvExportOptions csvExportOptions = new CsvExportOptions();
						// Text mode writes cell values as their displayed text rather than as
						// typed values.
						csvExportOptions.TextExportMode = TextExportMode.Text;
						grid.ExportToCsv(saveFileDialog.FileName, csvExportOptions);
					}
					catch (Exception ex)
					{
						LogHelper.LogError(ex.Message);
						Notification.Error(string.Format(ResourceStrings.TUXoQ2cA2(286), ex.Message));
						// Returning here skips the success notification below.
						return;
					}
				}
				else if (saveFileDialog.FilterIndex == 2)
				{
					try
					{
						XlsExportOptions xlsExportOptions = new XlsExportOptions();
						xlsExportOptions.TextExportMode = TextExportMode.Text;
						grid.ExportToXls(saveFileDialog.FileName, xlsExportOptions);
					}
					catch (Exception ex)
					{
						LogHelper.LogError(ex.Message);
						Notification.Error(string.Format(ResourceStrings.TUXoQ2cA2(286), ex.Message));
						return;
					}
				}
				else if (saveFileDialog.FilterIndex == 3)
				{
					try
					{
						XlsxExportOptions xlsxExportOptions = new XlsxExportOptions();
						xlsxExportOptions.TextExportMode = TextExportMode.Text;
						grid.ExportToXlsx(saveFileDialog.FileName, xlsxExportOptions);
					}
					catch (Exception ex)
					{
						LogHelper.LogError(ex.Message);
						Notification.Error(string.Format(ResourceStrings.TUXoQ2cA2(286), ex.Message));
						return;
					}
				}
				// This is reached only when the chosen branch completed without an exception.
				Notification.Success(ResourceStrings.TUXoQ2cA2(306));
			}
		}

		#endregion
	}
}
