/*
 * Queries margin cash-flow records for a date range the user types as yyyyMMdd text and shows them
 * in a bindable grid. Each date setter also parses the text into an integer field, and the query
 * request is built from those integers. A refresh runs when the window opens and when a
 * MarginBeltModeMessage passes FilterMessage; the query command goes through the inherited
 * OnRefresh. Send validates the range, clears the shared mAllFlows buffer, fetches records, then
 * rebuilds CashFlows on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.Collections.ObjectModel;
using Bribebex.PTrade.Margin.Models;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so the date range and results are not
    /// shared between windows.
    /// </summary>
    [Export("QueryMarginCashFlowViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginCashFlowViewModel : QueryPlugin
    {
        /// <summary>
        /// Integer forms of the date texts, kept in step by the property setters.
        /// </summary>
        private int mStartDate;
        private int mEndDate;
        private List<CashFlowQryResponse> mAllFlows;

        // 资金流水结果
        public ObservableCollection<CashFlowQryResponse> CashFlows
        {
            get { return GetValue(() => CashFlows); }
            set { SetValue(() => CashFlows, value); }
        }

        public string StartDate
        {
            get { return GetValue(() => StartDate); }
            set
            {
                SetValue(() => StartDate, value);
                // A failed parse sets mStartDate to 0.
                int.TryParse(StartDate, out mStartDate);
            }
        }

        public string EndDate
        {
            get { return GetValue(() => EndDate); }
            set
            {
                SetValue(() => EndDate, value);
                int.TryParse(EndDate, out mEndDate);
            }
        }

        public QueryMarginCashFlowViewModel()
        {
            mAllFlows         = new List<CashFlowQryResponse>();
            // Assigning through the setters also fills mStartDate and mEndDate.
            StartDate   = SettingService.GetStartDate().ToString("yyyyMMdd");
            EndDate     = DateTime.Now.ToString("yyyyMMdd");
        }

        /// <summary>
        /// 打开窗口时触发
        /// </summary>
        public override async void OnOpened()
        {
            await Refresh();
        }

        protected override async Task Refresh()
        {
            await Send();
        }

        public AsyncCommand QueryCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    await OnRefresh();
                });
            }
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            SubscribeMessage<MarginBeltModeMessage>(HandleFlowMessage, FilterMessage);
        }

        private async void HandleFlowMessage(MarginBeltModeMessage a)
        {
            await Refresh();
        }

        // 查询
        private async Task Send()
        {
            // Comparing yyyyMMdd integers follows calendar order because the year, month and day
            // fields are fixed-width and ordered by significance.
            if (mStartDate > mEndDate)
            {
                MessageBox.Warn("起始时间应小于等于结束时间", "提示");
                return;
            }

            // 检查时间范围
            DateTime endDate;
            DateTime startDate;
            // Stricter than the integer parse: an eight-digit number with month 13 passes
            // int.TryParse but fails here.
            if (!DateTime.TryParseExact(EndDate, "yyyyMMdd", null, DateTimeStyles.None, out endDate)
                || !DateTime.TryParseExact(StartDate, "yyyyMMdd", null, DateTimeStyles.None, out startDate))
            {
                MessageBox.Warn("日期格式不正确", "提示");
                return;
            }

            // A setting of 0 or less turns the range limit off. With 30, a span of exactly 30 days
            // passes and 31 days is rejected, since the test is strictly greater.
            int mQueryRange = SettingService.Read<int>("查询范围");
            if (mQueryRange > 0)
            {
                TimeSpan diffDateTime = endDate.Subtract(startDate);
                if (diffDateTime.Days > mQueryRange)
                {
                    MessageBox.Info(string.Format("查询日期间隔应在{0}天之内", mQueryRange), "提示");
                    return;
                }
            }

            // The buffer is only cleared after validation passes. A rejected query leaves the grid
            // as it was.
            mAllFlows.Clear();

            // 查询资金流水
            var flowrply = await SendFlow();
            // On error the buffer stays empty but the grid is still rebound, so earlier results
            // disappear.
            if (flowrply.HasError)
                MessageBox.Error(flowrply.ErrorInfo, "查询资金流水失败");
            else if (flowrply.Result.Count > 0)
                mAllFlows.AddRange(flowrply.Result);

            // 重新绑定
            Execute.OnUIThread(InitFlowGrid);
        }

        // 查询资金流水
        private async Task<Reply<CashFlowQryResponse>> SendFlow()
        {
            // 创建查询请求
            var qryrequ = new CashFlowQryRequest(CreUser);
            // The request uses the integer fields, not the validated DateTime values.
            qryrequ.StartDate = mStartDate;
            qryrequ.EndDate = mEndDate;
            var rply = await CreUser.Api.QueryCashFlow(qryrequ);
            return rply;
        }

        // 初始化CashFlow
        private void InitFlowGrid()
        {
            // A new collection replaces the binding each time, rather than editing the existing
            // one.
            CashFlows = new ObservableCollection<CashFlowQryResponse>(mAllFlows);
        }
    }
}
