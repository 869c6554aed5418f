/*
 * Handles the grid actions of the day-trade strategy view: finishing all eligible scheme details,
 * opening income dialogs, and keeping master rows expanded across reloads. FinishAll filters
 * scheme details under _lock, turns eligible ones into withdraw requests flagged 'D', and passes
 * them with a message to a withdraw dialog. The expand and collapse handlers keep
 * _expandedInitDates in step with the grid, and View_ItemsSourceChanged uses that set to re-expand
 * the same InitDate rows when new data arrives.
 */
using DevExpress.Xpf.Grid;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Converters;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Converters;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Properties;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class DayTradeStrategyViewModel : ToolPlugin
    {
        /// <summary>
        /// 全部完成
        /// </summary>
        private void FinishAll()
        {
            // Without a loaded strategy there is no StrategyNo to pass to the dialog, so nothing
            // happens.
            if (StrategyInfo == null)
                return;

            List<StrategySchemeDetailQryResponse> requests = new List<StrategySchemeDetailQryResponse>();
            // Filtering runs under _lock so SchemeDetailInfos is read consistently with other code
            // taking the same lock; the dialog is opened only after the lock is released.
            lock (_lock)
            {
                //待报、已报、部分成交方案可全部完成
                requests = SchemeDetailInfos.Where(a => a.SchemeDetailStatus == '0' || a.SchemeDetailStatus ==
                    '1' || a.SchemeDetailStatus == '4').ToList();
            }

            if (requests.Count <= 0)
            {
                MessageBox.Error("无可全部完成的方案！", "出错啦");
                return;
            }

            StringBuilder finishSb = new StringBuilder();
            finishSb.Append(string.Empty);

            string title;

            List<StrategySchemeDetailWithdrawRequest> withdrawRequests = new List<StrategySchemeDetailWithdrawRequest>();
            foreach (var request in requests)
            {
                // Only statuses '0', '1' and '3' become withdraw requests, so a status '4' detail
                // passes the filter above but lands here; for example, details with statuses 0 and
                // 4 give one request and one "不可全部完成" line.
                if (!"013".Contains(request.SchemeDetailStatus.ToString()))
                {
                    finishSb.AppendLine("方案" + request.SchemeDetailNo + "不可全部完成");
                }
                else
                {
                    StrategySchemeDetailWithdrawRequest withdrawRequest = new StrategySchemeDetailWithdrawRequest(SecuUser)
                    {
                        SchemeDetailNo = request.SchemeDetailNo,
                        OfFlag = 'D'
                    };

                    withdrawRequests.Add(withdrawRequest);
                }
            }

            // An empty message means every selected detail became a request, so a plain
            // confirmation title is used.
            if (string.IsNullOrEmpty(finishSb.ToString()))
            {
                title = "是否确认要完成所有可全部完成的方案？";
            }
            else
            {
                // When nothing is finishable, the collected lines are shown as an error instead of
                // opening an empty dialog.
                if (withdrawRequests.Count == 0)
                {
                    MessageBox.Error(finishSb.ToString(), "出错啦");
                    return;
                }
                else
                {
                    title = "下列方案不可全部完成，是否继续操作？";
                }
            }

            // The dialog receives the message, title, requests, menu id and strategy number, and
            // sending the requests is left to it.
            var finishViewModel = new DayTradeStrategyWithdrawViewModel(finishSb.ToString(), title, withdrawRequests,
                ToolMenuId, StrategyInfo.StrategyNo);

            WindowManager.ShowDialog(finishViewModel, null, true);
        }

        /// <summary>
        /// 收益查询
        /// </summary>
        private void SchemeIncome(StrategySchemeDetailQryResponse schemeDetailInfo)
        {
            if (schemeDetailInfo == null)
                return;

            DayTradeStrategySchemeIncomeViewModel schemeIncomeViewModel =
                new DayTradeStrategySchemeIncomeViewModel(schemeDetailInfo.SchemeDetailNo);
            WindowManager.ShowDialog(schemeIncomeViewModel, null, true);
        }

        /// <summary>
        /// 历史盈亏
        /// </summary>
        private void HistoryIncome(DayTradeStrategyFloatIncomeQryResponse schemeCodeInfo)
        {
            DayTradeStrategyHisIncomeViewModel historyIncomeViewModel = new DayTradeStrategyHisIncomeViewModel(
                schemeCodeInfo.InitDate, schemeCodeInfo.SchemeCode, schemeCodeInfo.StrategyNo);
            WindowManager.ShowDialog(historyIncomeViewModel, null, true);
        }

        /// <summary>
        /// 行展开时事件
        /// </summary>
        private void DetailView_Expanded(RowEventArgs e) 
        {
            Models.DayTradeStrategyIncomeInfo incomeInfo = e.Row as Models.DayTradeStrategyIncomeInfo;
            // The Contains check stores each InitDate only once, so a single Remove on collapse
            // clears it.
            if (incomeInfo != null && !_expandedInitDates.Contains(incomeInfo.InitDate))
            {
                _expandedInitDates.Add(incomeInfo.InitDate);
            }
        }

        /// <summary>
        /// 行关闭时事件
        /// </summary>
        private void DetailView_Collapsed(RowEventArgs e)
        {
            Models.DayTradeStrategyIncomeInfo incomeInfo = e.Row as Models.DayTradeStrategyIncomeInfo;

            if (incomeInfo != null)
            {
                // Removing a date that was never recorded leaves the set unchanged.
                _expandedInitDates.Remove(incomeInfo.InitDate);
            }
        }

        /// <summary>
        /// 表数据源改变
        /// </summary>
        private void View_ItemsSourceChanged(DevExpress.Xpf.Grid.ItemsSourceChangedEventArgs e)
        {
            // 重新加载时自动展开曾展开的行
            if (e.NewItemsSource != null)
            {
                // The set is copied before clearing so the loop walks a snapshot, and afterwards
                // the set holds only dates added again later; if the grid is not found, the
                // remembered dates are dropped.
                List<int> expandedRowHandleList = _expandedInitDates.ToList();
                _expandedInitDates.Clear();
                GridControl grid = VisualHelper.FindVisualChild<GridControl>(this.View, "expandDailyGrid");

                if (grid != null)
                {
                    for (int i = 0; i < expandedRowHandleList.Count; i++)
                    {
                        // Finds the row whose InitDate column equals the saved value and expands
                        // it as a master row.
                        int rowHandle = grid.FindRowByValue("InitDate", expandedRowHandleList[i]);
                        grid.ExpandMasterRow(rowHandle);
                    }
                }
            }
        }
    }
}
