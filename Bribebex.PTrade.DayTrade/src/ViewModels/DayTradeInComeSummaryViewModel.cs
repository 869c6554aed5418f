/*
 * Position-summary query plugin for a master-detail grid. Refresh asks the service for deal infos
 * and shows only an error box here; the grid gets its data elsewhere. The view's expand and
 * collapse commands keep a list of stock codes whose master rows are open. When a new items source
 * arrives, that list is used to open the same rows again, so the user's expanded state survives a
 * reload.
 */
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;

using Bribebex.WPF.Controls;
using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.DayTrade.Models;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("DayTradeInComeSummaryViewModel",typeof(IPlugin))]
    [Export("DayTradeIncomeSummaryViewModel", typeof(IPlugin))]
    public class DayTradeInComeSummaryViewModel : DayTradeQueryPlugin
    {
        static readonly object syncObj = new object();

        public DayTradeInComeSummaryViewModel()
        {
            expandedMasterRows = new List<string>();
            Title = "持仓汇总";
        }

        protected override async Task Refresh()
        {
            // The reply's data is not read here, and a successful call does nothing further in
            // this method.
            var reply = await DayTradeService.QueryDealInfos();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "PTrade提示");
            }
        }


        /// <summary>
        /// Stock codes of the master rows that are currently expanded, with no duplicates. It is
        /// filled by the expand and collapse handlers and replayed after each reload.
        /// </summary>
        List<string> expandedMasterRows;


        /// <summary>
        /// Each read returns a new command object that wraps the private handler.
        /// </summary>
        public ICommand ItemsSourceChangedCommand
        {
            get { return new DelegateCommand<ItemsSourceChangedEventArgs>(_ItemsSourceChanged); }
        }

        public ICommand MasterRowExpandedCommand
        {
            get { return new DelegateCommand<RowEventArgs>(_MasterRowExpanded); }
        }

        public ICommand MasterRowCollapsedCommand
        {
            get { return new DelegateCommand<RowEventArgs>(_MasterRowCollapsed); }
        }

        void _MasterRowExpanded(RowEventArgs args)
        {
            var info = args.Row as DayTradeIncomeInfo;
            // Rows that are not DayTradeIncomeInfo are ignored. The Contains check keeps a code
            // from being stored twice.
            if (info != null && !expandedMasterRows.Contains(info.StockCode))
                expandedMasterRows.Add(info.StockCode);
        }

        void _MasterRowCollapsed(RowEventArgs args)
        {
            var info = args.Row as DayTradeIncomeInfo;
            if (info != null)
                expandedMasterRows.Remove(info.StockCode);
        }

        void _ItemsSourceChanged(ItemsSourceChangedEventArgs args)
        {
            // A null new source, such as when the grid is cleared, leaves the remembered codes
            // untouched.
            if (args.NewItemsSource != null)
            {//数据加载完成后重新展开展开的节点
                // A copy is taken before the list is cleared. If expanding a row raises
                // MasterRowExpanded, the handler adds the code back to the live list while this
                // loop works through the copy. If the grid control is not found, the remembered
                // codes are dropped.
                var itemsSource = expandedMasterRows.ToList();
                expandedMasterRows.Clear();
                var gridControl = View.FindVisualChild<GridControl>("gridControl");
                if (gridControl != null)
                {
                    foreach (var stockCode in itemsSource)
                    {
                        // Rows are matched by the StockCode field value, because row handles
                        // change when the source is replaced.
                        var rowHandle = gridControl.FindRowByValue("StockCode", stockCode);
                        gridControl.ExpandMasterRow(rowHandle);
                    }
                }
            }
        }
    }
}
