/*
 * Builds a per-trader summary of traded volume for each stock, using the entrust numbers assigned
 * to each trader. Refresh queries deals from the trade API and takes the filtered deals from
 * SecuUser. It then pairs them with the trader-to-entrust-number map from QuotaDistributionService
 * and caches the result in _dealInfoList. Searching only filters that cache with SearchText and
 * does not query again, so new deals show up only after another refresh.
 */
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;
using System.ComponentModel.Composition;
using Bribebex.PTrade.DayTrade.Models;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    [Export("DayTradeQuotaDistributionTraderEntrustSummaryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeQuotaDistributionTraderEntrustSummaryViewModel : DayTradeQueryPlugin
    {
        /// <summary>
        /// Holds the last unfiltered summary, which Refresh_UI filters. It is replaced only after a
        /// successful query.
        /// </summary>
        private List<DayTradeQuotaDistributionTraderEntrustSummaryInfo> _dealInfoList;

        public DayTradeQuotaDistributionTraderEntrustSummaryViewModel()
        {
            _dealInfoList = new List<DayTradeQuotaDistributionTraderEntrustSummaryInfo>();
            SummaryInfos = new ObservableCollection<DayTradeQuotaDistributionTraderEntrustSummaryInfo>();
        }

        public string SearchText
        {
            get { return GetValue(() => SearchText); }
            set { SetValue(() => SearchText, value); }
        }

        public ObservableCollection<DayTradeQuotaDistributionTraderEntrustSummaryInfo> SummaryInfos
        {
            get { return GetValue(() => this.SummaryInfos); }
            set { SetValue(() => this.SummaryInfos, value); }
        }

        public async override void OnOpened()
        {
            base.OnOpened();

            // The first load runs when the view opens; the view starts empty until it finishes.
            await OnRefresh();
        }

        protected async override Task Refresh()
        {
            var reply = await SecuUser.TradeData.QueryDealInfo();

            if (reply.HasError)
            {
                // If the query fails, the message is shown and the old cache and grid stay as they
                // were.
                MessageBox.Error(reply.ErrorInfo, Constants.ModuleName);
            }
            else
            {
                var dealInfos = SecuUser.TradeData.GetDealInfos(Filter);

                var list = QuotaDistributionService.LoadTraderEntrustNoList();
                _dealInfoList = FormatDealInfo(dealInfos, list);
                Refresh_UI();
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return new DelegateCommand(Search);
            }
        }

        private void Search()
        {
            // IsIdle blocks a second search while one is running. The filter runs synchronously,
            // so the flag is set and cleared within this call.
            if (IsIdle)
            {
                IsIdle = false;

                Refresh_UI();

                IsIdle = true;
            }
        }

        private void Refresh_UI()
        {
            var dt = _dealInfoList.ToList();
            if (!string.IsNullOrEmpty(this.SearchText))
            {
                // The match is case-sensitive, and a row is kept if the text appears in any of the
                // four fields.
                dt = dt.Where(d => d.TraderNo.Contains(this.SearchText) || d.TraderName.Contains(this.SearchText) || d.StockCode.Contains(this.SearchText) || d.StockName.Contains(this.SearchText)).ToList();
            }
            SummaryInfos = new ObservableCollection<DayTradeQuotaDistributionTraderEntrustSummaryInfo>(dt);
        }

        private List<DayTradeQuotaDistributionTraderEntrustSummaryInfo> FormatDealInfo(List<DealQryResponse> dealInfos, Dictionary<QuotaDistributionTraderInfo, List<string>> entrustNoDic)
        {
            var result = new List<DayTradeQuotaDistributionTraderEntrustSummaryInfo>();
            // If no trader has entrust numbers, the result is empty even when deals exist.
            if (entrustNoDic.Count > 0)
            {
                foreach (var item in entrustNoDic)
                {
                    // A deal is counted for every trader whose list holds its entrust number, so a
                    // number assigned to two traders appears under both.
                    var dealList = dealInfos.Where(i =>  item.Value.Contains(i.EntrustNo)).ToList();
                    // Rows are grouped by stock code and exchange type, but ExchangeType is not
                    // copied to the row. The same code on two exchanges gives two rows that look
                    // alike.
                    var list = dealList.GroupBy(i => new { i.StockCode, i.ExchangeType });
                    foreach (var it in list)
                    {
                        var buyAmount = it.Where(i => i.EntrustBS == '1').Sum(i => i.BusinessAmount);
                        var sellAmount = it.Where(i => i.EntrustBS == '2').Sum(i => i.BusinessAmount);
                        // Example: '1' deals of 500 and 300 with a '2' deal of 200 give BuyAmount
                        // 800, SellAmount 200 and PositionAmount 600. A negative value means more
                        // was sold than bought.
                        var posAmount = buyAmount - sellAmount;

                        var info = new DayTradeQuotaDistributionTraderEntrustSummaryInfo
                        {
                            TraderNo = item.Key.TradeNo,
                            TraderName = item.Key.Name,
                            StockCode = it.Key.StockCode,
                            StockName = it.FirstOrDefault().StockName,
                            BuyAmount = buyAmount,
                            SellAmount = sellAmount,
                            PositionAmount = posAmount
                        };

                        result.Add(info);
                    }
                }
            }

            return result;
        }
    }
}
