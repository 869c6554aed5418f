/*
 * Queries option settlement profit and loss for the current option user over a date range, one
 * page at a time, and shows the rows with a summary line. QueryData turns StartTime and EndTime
 * into yyyyMMdd dates and asks for page PageIndex plus one. It then replaces ItemsSource, Summary
 * and PageCount from the reply. PageCountChanged rebuilds the page-number list from PageCount.
 * ShowClosePosition completes a row, publishes a close-position request and opens a delivery form
 * for it.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core.Models;
using Bribebex.PTrade.Option.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using Bribebex.PTrade.Option.Views;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using Bribebex.Core;
using Newtonsoft.Json;
using Bribebex.WPF.Controls.Commoms;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// Paged query of option settlement profit and loss between two dates, with a summary row.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared), Export("TradeQueryPNLViewModel", typeof(IPlugin))]
    public class TradeQueryPNLViewModel : PagingViewModel<OptionClosePositionViewModel>
    {
        #region 绑定属性

        public DateTime StartTime
        {
            get { return GetValue(() => this.StartTime); }
            set { SetValue(() => this.StartTime, value); }
        }

        public DateTime EndTime
        {
            get { return GetValue(() => this.EndTime); }
            set { SetValue(() => this.EndTime, value); }
        }

        public SummaryItem<OptionClosePositionViewModel> Summary
        {
            get { return GetValue(() => this.Summary); }
            set { SetValue(() => this.Summary, value); }
        }

        #endregion

        /// <summary>
        /// Both dates start at today, so the first query covers the current day only, and Summary
        /// has an empty object to bind before any query runs.
        /// </summary>
        public TradeQueryPNLViewModel()
        {
            Summary = new SummaryItem<OptionClosePositionViewModel>();
            this.StartTime = DateTime.Today;
            this.EndTime = DateTime.Today;
        }

        #region 绑定命令
        public override async Task QueryData()
        {
            // With no option user there is no account to query, so the current rows, summary and
            // page count are left as they are.
            if (OptionUser == null)
                return;
            var request = new OptionSettleProfitQueryRequest(OptionUser)
            {
                BeginDate = DateHelper.DateTimeToyyyyMMdd(StartTime),
                EndDate = DateHelper.DateTimeToyyyyMMdd(EndTime),
                TPageParam = new TPageParam() { PageNo = this.PageIndex + 1, PageSize = this.PageSize }
            };
            var r = await OptionUser.OptionTradeQuery(request);
            // An error reply also leaves the previous rows, summary and page count unchanged.
            if (r.HasError)
                return;
            // A successful reply is read as the settle-profit response, and the lines below rely
            // on that type.
            var response = r as Reply<OptionSettleProfitQueryResponse>;
           
            // Each returned record becomes one row, and ProfitActualValue and CommentValue both
            // take CommentPrice. MoneyCurrency maps one currency code to one label and every other
            // code to a second label.
            var positions = response.Response.data.Select(x => new OptionClosePositionViewModel
            {
                StockCode = x.OptionCode,
                StockName = x.OptionName,
                SettlePrice = x.SettlePrice,
                EndDate = x.ExpireDate,
                ProfitActualValue = x.CommentPrice,
                CommentValue = x.CommentPrice,
                CommentBalanceValue = x.TotalPnlValue,
                ExchangeType = x.ExchangeType,
                EntrustNo = x.EntrustNo,
                CostValue = x.OpenAvgPrice,
                HoldAmount = x.PositionQty,
                EntrustBS = x.EntrustBs,
                StockExerciseAmount = x.FinalPosition,
                MoneyCurrency = x.MoneyCurrency == TBk5kYBdXW.xUEfmflxSC((ushort)6642) ? TBk5kYBdXW.xUEfmflxSC((ushort)6246) : TBk5kYBdXW.xUEfmflxSC((ushort)6638)
            }).ToList();
            // The summary row takes the reply's summary for five of the row fields, and its other
            // fields keep their defaults.
            var summary = response.Response.Summary;
            Summary = new SummaryItem<OptionClosePositionViewModel>()
            {
                HoldAmount = summary.PositionQty,
                CommentValue = summary.CommentPrice,
                CommentBalanceValue = summary.TotalPnlValue,
                StockExerciseAmount = summary.FinalPosition,
                CostValue = summary.OpenAvgPrice
            };
            ItemsSource = new ObservableCollection<OptionClosePositionViewModel>(positions);
            // Rounds up so a partial last page counts, e.g. 45 rows at 20 per page gives 3 pages.
            PageCount = (int)Math.Ceiling(response.Response.Count / (double)PageSize);
        }
        #endregion

        private async void ShowClosePosition(OptionClosePositionViewModel model)
        {
            var window = new OptionDeliverForm();
            // The query rows are built without stock type or market code, so both are filled in
            // here before the form receives the row.
            model.StockType = TradeHelperBase.GetStockType(model.StockCode, model.ExchangeType);
            model.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(model.ExchangeType);
            // The final position is cast to int for the order amount, so any fractional part is
            // dropped.
            DoubleClickClosePositionRequestMessage messgage = new DoubleClickClosePositionRequestMessage()
            {
                IsOpenOptonForm = true,
                StockCode = model.StockCode,
                ExchangeType = model.ExchangeType,
                EntrustNo = model.EntrustNo,
                EntrustAmount = (int)model.StockExerciseAmount
            };
            // The request message goes out before the form is shown.
            this.EventAggregator.GetEvent<PubSubEvent<DoubleClickClosePositionRequestMessage>>().Publish(messgage);
            window.ShowWindow(model);
        }

        public override void PageCountChanged()
        {
            // With zero pages this yields an empty list; a negative count throws.
            PageIndexes = Enumerable.Range(1, PageCount).ToList();
        }
    }
}
