/*
 * Fills four bindable collections on this service with historical scheme, scheme-detail and
 * account-profit rows. Each loader awaits a query method of this partial class and shows an error
 * box if the reply has an error; otherwise it builds a list from the result. It then replaces the
 * target property with a new ObservableCollection. On error the list stays empty, so the property
 * is reset to an empty collection rather than keeping earlier rows. The two profit loaders use the
 * same query but collapse its rows at different levels of detail.
 */
namespace Bribebex.PTrade.Stock.Advance
{
    using TORREBEX.WPF.Core;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Advance.Models;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;

    public partial class AlgoBarService : BindableBase
    {
        /// <summary>
        /// When GroupId is 0xc5, only the rows for which IsHisStrategy returns true are kept; for
        /// any other group every returned row is shown.
        /// </summary>
        private async Task LoadHisSchemeInfosAsync(int beginDate, int endDate, string schemeCode)
        {
            List<QueryHisSchemeInfoResponse> list = new List<QueryHisSchemeInfoResponse>();
            Reply<QueryHisSchemeInfoResponse> hisSchemeInfoRe = await this.QueryHisSchemeInfosAsync(beginDate, endDate, schemeCode);
            if (hisSchemeInfoRe.HasError)
            {
                MessageBox.Error(hisSchemeInfoRe.ErrorInfo, "错误");
            }
            else if (this.GroupId == 0xc5)
            {
                list = hisSchemeInfoRe.Result.Where<QueryHisSchemeInfoResponse>(new Func<QueryHisSchemeInfoResponse, bool>(this.IsHisStrategy)).ToList<QueryHisSchemeInfoResponse>();
            }
            else
            {
                // Copies the result into a fresh list so the collection built below does not share
                // the reply's list.
                list = new List<QueryHisSchemeInfoResponse>(hisSchemeInfoRe.Result);
            }
            // Assigning a new collection goes through the property setter instead of editing the
            // old collection in place, and this also runs after an error.
            this.HisSchemeInfos = new ObservableCollection<QueryHisSchemeInfoResponse>(list);
        }

        /// <summary>
        /// Same flow as LoadHisSchemeInfosAsync, narrowed further by the scheme instance code; the
        /// 0xc5 group filter here uses IsHisStrategyDetail.
        /// </summary>
        private async Task LoadHisSchemeDetailInfosAsync(int beginDate, int endDate, string schemeCode, string schemeInsCode)
        {
            List<QueryHisSchemeDetailInfoResponse> list = new List<QueryHisSchemeDetailInfoResponse>();
            Reply<QueryHisSchemeDetailInfoResponse> hisSchemeDetailInfoRe = await this.QueryHisSchemeDetailInfosAsync(beginDate, endDate, schemeCode, schemeInsCode);
            if (hisSchemeDetailInfoRe.HasError)
            {
                MessageBox.Error(hisSchemeDetailInfoRe.ErrorInfo, "错误");
            }
            else if (this.GroupId == 0xc5)
            {
                list = hisSchemeDetailInfoRe.Result.Where<QueryHisSchemeDetailInfoResponse>(new Func<QueryHisSchemeDetailInfoResponse, bool>(this.IsHisStrategyDetail)).ToList<QueryHisSchemeDetailInfoResponse>();
            }
            else
            {
                list = new List<QueryHisSchemeDetailInfoResponse>(hisSchemeDetailInfoRe.Result);
            }
            this.HisSchemeDetailInfos = new ObservableCollection<QueryHisSchemeDetailInfoResponse>(list);
        }

        /// <summary>
        /// Per-stock view of the account profit query, which fills AccountStockProfitInfos.
        /// </summary>
        private async Task LoadAccountStockProfitInfosAsync(int startDate, int endDate, string fundAccount, string strategyId)
        {
            List<QueryAccountProfitResponse> list = new List<QueryAccountProfitResponse>();
            Reply<QueryAccountProfitResponse> accountProfit = await this.QueryAccountProfitAsync(startDate, endDate, fundAccount, strategyId);
            if (accountProfit.HasError)
            {
                MessageBox.Error(accountProfit.ErrorInfo, "错误");
            }
            else
            {
                // Keeps only the first row that arrives for each account, market, kind (asset
                // property), stock and strategy, so which day's figures survive depends on the order
                // the server returns them. The kept rows are then sorted by BusinessDate.
                list = (from x in accountProfit.Result.GroupBy(
                                p => new
                                    {
                                        p.FundAccount, 
                                        p.MarketNo, 
                                        p.AssetProp, 
                                        p.StockCode, 
                                        p.StrategyId
                                    }
                            )
                            select x.First()).OrderBy<QueryAccountProfitResponse, int>(x => x.BusinessDate).ToList<QueryAccountProfitResponse>();
            }
            this.AccountStockProfitInfos = new ObservableCollection<QueryAccountProfitResponse>(list);
        }

        /// <summary>
        /// Sends the same query as LoadAccountStockProfitInfosAsync but keeps one row per account,
        /// market and asset property instead of one per stock and strategy.
        /// </summary>
        private async Task LoadAccountProfitInfosAsync(int startDate, int endDate, string fundAccount, string strategyId)
        {
            List<QueryAccountProfitResponse> list = new List<QueryAccountProfitResponse>();
            Reply<QueryAccountProfitResponse> accountProfit = await this.QueryAccountProfitAsync(startDate, endDate, fundAccount, strategyId);
            if (accountProfit.HasError)
            {
                MessageBox.Error(accountProfit.ErrorInfo, "错误");
            }
            else
            {
                // Stock code and strategy are not in the key, so for example three rows for one
                // account and market covering different stocks collapse into whichever arrived
                // first. The survivors are then ordered by BusinessDate.
                list = (from x in accountProfit.Result.GroupBy(p => new { p.FundAccount, p.MarketNo, p.AssetProp }) select x.First()).OrderBy<QueryAccountProfitResponse, int>(x => x.BusinessDate).ToList<QueryAccountProfitResponse>();
            }
            // Holds an empty collection when the query reported an error.
            this.AccountProfitInfos = new ObservableCollection<QueryAccountProfitResponse>(list);
        }
    }
}
