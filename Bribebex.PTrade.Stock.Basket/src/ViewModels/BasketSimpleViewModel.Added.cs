using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// The simple basket's own state and steps that its pieces use and no piece declares.
    /// </summary>
    public partial class BasketSimpleViewModel
    {
        // The entrust way of each account kind's orders, looked up from the menu once ('\0' until then).
        private char secuEntrustWay;
        private char creditEntrustWay;
        private char optionEntrustWay;
        private char futuEntrustWay;

        // The columns of the order backup file (ExportData) and of the import-back file (BackStreamWriter).
        private DataTable exportTable;
        private DataTable backupTable;

        // The sent lines by fund account and order number ("account┋number"), once a push has matched
        // them by request id: Hong Kong and other stock orders, margin, option and futures orders.
        private readonly ConcurrentDictionary<string, BasketImportEntrustInfo> hkEntrustInfos = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
        private readonly ConcurrentDictionary<string, BasketImportEntrustInfo> secuEntrustInfos = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
        private readonly ConcurrentDictionary<string, BasketImportEntrustInfo> marginEntrustInfos = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
        private readonly ConcurrentDictionary<string, BasketImportEntrustInfo> optionEntrustInfos = new ConcurrentDictionary<string, BasketImportEntrustInfo>();
        private readonly ConcurrentDictionary<string, BasketImportEntrustInfo> futuEntrustInfos = new ConcurrentDictionary<string, BasketImportEntrustInfo>();

        /// <summary>The trade day (yyyyMMdd) until which the saved basket is restored.</summary>
        private int basketPermissionTime;

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            EntrustReturnMsgHandle();
        }

        /// <summary>
        /// The columns of the two CSV files, which must stand before the constructor opens them.
        /// </summary>
        private void InitCsvColumnPageSize()
        {
            InitExportTable();
            InitExportBackupTable();
        }

        /// <summary>The place of the screen's stock account among the logged-in stock accounts.</summary>
        private void InitMultiAccountIndex()
        {
            _multiAccountIndex = MultiAccountService.Instance.MultiSecuUsers.IndexOf(SecuUser);
        }

        /// <summary>
        /// The orders of one paste: the lines that are no comment are made ready, written to the order
        /// backup by direction, and sent one account at a time (SendToApi sends a list through the
        /// user of its first line), each account kind apart.
        /// </summary>
        private void HandleImportedComponents(List<BasketImportEntrustInfo> infos)
        {
            var orders = infos.Where(i => i.IsChecked).ToList();
            orders.ForEach(FormatSimpleEntrustInfo);
            PrintSimpleEntrustBackupFile(orders);
            foreach (var account in orders.GroupBy(i => new { i.FundAccount, UserType = i.EntrustBs.GetUserType() }))
            {
                SendToApi(account.ToList());
            }
        }

        /// <summary>A paste that could not be read is written to the import-back file; a read one leaves nothing there.</summary>
        private void ReportImportResult(string basketText, string agency, string errorInfo)
        {
            if (!string.IsNullOrEmpty(errorInfo))
            {
                BackStreamWriter(agency, errorInfo, SecuUser.FundAccount);
            }
        }

        /// <summary>
        /// One direction's orders in the order backup file, a row each: they are handed to the
        /// consumer that writes the rows of the lines' later changes (ToolStatistics), so that the
        /// file has one writer.
        /// </summary>
        private void PrintSimpleEntrustBackupGroup(List<BasketImportEntrustInfo> infos)
        {
            infos.ForEach(_delayedCompleteInfoCol.Add);
        }

        /// <summary>A line that failed or whose order changed: its progress, and its row in the order backup file.</summary>
        private void ToolStatistics(BasketImportEntrustInfo record)
        {
            record.Progress = record.EntrustAmount > 0 ? record.BusinessAmount / record.EntrustAmount : 0;
            ExportData(record);
        }

        /// <summary>The accounts changed or logged in again: the selected order query reloads.</summary>
        private async void Instance_OnMultiAccountChange()
        {
            await RefreshPluginDataAsync();
        }

        private async void Instance_OnAutoLogined()
        {
            await RefreshPluginDataAsync();
        }

        /// <summary>A stock batch order completed: the day's stock orders reload.</summary>
        private async void StockAccount_TradeComplete(object sender, EventArgs e)
        {
            await QueryStockEntrust.OnRefresh();
        }
    }
}
