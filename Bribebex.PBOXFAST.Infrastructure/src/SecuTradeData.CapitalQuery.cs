/*
 * Queries capital, positions and shareholder accounts through the trading services and stores the
 * results on this shared trade-data object. QueryCapitalInfo picks one summary capital row by the
 * user's node type and falls back to summing the money-type "0" rows. For JZ_UFX nodes whose
 * chosen row has zero market value, it awaits QueryPositionInfo and rebuilds market value and
 * asset balance from the refreshed positions. Each method returns the service reply unchanged, so
 * callers handle errors themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using System.Collections.ObjectModel;
using Bribebex.Core;
using TORREBEX.Log;
using Bribebex.WPF.Core;
using DevExpress.Xpf.Grid;
using System.Windows;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public partial class SecuTradeData : TradeData
    {

        /// <summary>
        /// 资金信息查询
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryCapitalInfo()
        {
            // Only an error-free reply of the capital type changes state; otherwise CapitalInfo
            // and CapitalInfos keep their previous values.
            Reply reply = await this.CapitalService.Query(true);
            if (!reply.HasError && reply is Reply<CapitalQryResponse>)
            {
                List<CapitalQryResponse> infos = (reply as Reply<CapitalQryResponse>).Result;
                ObservableCollection<CapitalQryResponse> capitalInfos = new ObservableCollection<CapitalQryResponse>(infos);
                // On O32 nodes with no default asset, CapitalInfo is not assigned here and keeps
                // what it held before, so the fallback below runs only if that was null.
                if (this.User.NodeType == NodeType.O32)
                {
                    var defaultAsset = this.AmAssetInfos.FirstOrDefault(a => a.IsDefault == true);
                    if (defaultAsset != null)
                    {
                        this.CapitalInfo = infos.FirstOrDefault(c => c.MoneyType == "0" && c.AccountCode == defaultAsset.AccountCode);
                    }
                }
                else
                {
                    this.CapitalInfo = infos.FirstOrDefault(c => c.MoneyType == "0" && c.ExchangeType == "0");
                }                   
                if (this.CapitalInfo == null)
                {
                    // The filter leaves one key, so this gives at most one group: all money-type
                    // "0" rows summed into a new record. For example, EnableBalance 100 and 50
                    // give 150. With no such rows the result is null, and fields not listed stay
                    // at their defaults.
                    this.CapitalInfo = infos.Where(c => c.MoneyType == "0").GroupBy(c => c.MoneyType).Select(g => new CapitalQryResponse()
                    {
                        MoneyType = g.Key,
                        CurrentBalance = g.Sum(i => i.CurrentBalance),
                        BeginBalance = g.Sum(i => i.BeginBalance),
                        EnableBalance = g.Sum(i => i.EnableBalance),
                        FetchBalance = g.Sum(i => i.FetchBalance),
                        MarketValue = g.Sum(i => i.MarketValue)
                    }).FirstOrDefault();
                }

                // Recomputing market value here also replaces PositionInfos as a side effect of
                // the awaited query.
                if (this.User.NodeType == NodeType.JZ_UFX && this.CapitalInfo != null && this.CapitalInfo.MarketValue == 0)
                {
                    await this.QueryPositionInfo();
                    var positions = this.PositionInfos.ToList();
                    this.CapitalInfo.MarketValue = positions.Sum(e => e.MarketValue);
                    // For example, market value 300, CsfcSloBalance 0 and FundAsset 700 give
                    // AssetBalance 1000.
                    this.CapitalInfo.AssetBalance = this.CapitalInfo.MarketValue + this.CapitalInfo.CsfcSloBalance + this.CapitalInfo.FundAsset;
                }
                // Holds every returned row, not just the one chosen as CapitalInfo.
                this.CapitalInfos = capitalInfos;
            }
            return reply;
        }

        /// <summary>
        /// 持仓信息查询
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryPositionInfo()
        {
            Reply reply = await this.PositionService.Query(true);
            if (reply.HasError==false && (reply is Reply<PositionQryResponse>))
            {
                List<PositionQryResponse> temps = new List<PositionQryResponse>();
                foreach (var row in (reply as Reply<PositionQryResponse>).Result)
                {
                    // TFATP rows with a blank stock code are logged and left out of the result.
                    if (this.User.NodeType == NodeType.TFATP && string.IsNullOrEmpty(row.StockCode.Trim()))
                    {
                        LogHelper.LogInfo(Public.User_WithOut_Records, Public.No_Records_Info);
                        continue;
                    }
                    if (string.IsNullOrEmpty(row.StockName.Trim()))
                    {
                        // A blank name is filled from a lookup by code and exchange.
                        row.StockName = MarketExchangeTypeHelper.GetStockName(row.StockCode, row.ExchangeType);
                    }
                    //用于判断通道是否开通，如果沪深通道未开通，则相应市场证券不能买卖
                    if (this.User.NodeType == NodeType.CYLENO || this.User.NodeType == NodeType.XTP||this.User.NodeType==NodeType.HTFTS)
                    {
                        // Only CYLENO, XTP and HTFTS overwrite StockType from code and exchange;
                        // other nodes keep the type returned by the query.
                        row.StockType = TradeHelperBase.GetStockType(row.StockCode, row.ExchangeType);
                    }

                    temps.Add(row);
                }
                // A new collection replaces the old one instead of editing it in place.
                this.PositionInfos = new ObservableCollection<PositionQryResponse>(temps);
            }
            return reply;
        }

        /// <summary>
        /// 股东账户查询
        /// </summary>
        /// <returns></returns>
        public async Task<Reply> QueryStockAccount()
        {
            //股东查询
            StockAccountQryRequest request = new StockAccountQryRequest(this.User);
            Reply<StockAccountQryResponse> reply = await this.User.Api.QueryStockAccount(request);
            // The view collection and the API's list are both set on success, so they always
            // change together.
            if (!reply.HasError)
            {
                this.StockAccountInfos = new ObservableCollection<StockAccountQryResponse>(reply.Result);
                this.User.Api.StockAccountInfos = new List<StockAccountQryResponse>(reply.Result);
            }
            else
            {
                // On failure both are emptied rather than left with earlier accounts, and the
                // error text is logged.
                this.StockAccountInfos = new ObservableCollection<StockAccountQryResponse>();
                this.User.Api.StockAccountInfos = new List<StockAccountQryResponse>();
                LogHelper.LogError(string.Format(Public.Query_StockHolder_Failure_Info, reply.ErrorInfo));
            }
            return reply;
        }
    }
}
