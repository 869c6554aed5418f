using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// ABOSS柜台公司实现类
    /// </summary>
    public class ABOSSCompany : HSCompany
    {
        User user;

        public ABOSSCompany(User user) : base(user)
        {
            this.user = user;
        }

        /// <summary>
        /// 查询合约可交易代码信息
        /// </summary>
        /// <param name="request">合约可交易代码信息查询请求</param>
        /// <returns>合约可交易代码信息查询结果</returns>
        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            await Task.Delay(1);
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        /// <summary>
        /// 查询合约可卖数量
        /// </summary>
        /// <param name="inputConfirmResult">合约信息</param>
        /// <param name="entrustPrice">委托价格</param>
        /// <param name="entrustProp">合约属性</param>
        /// <returns>合约可卖数量</returns>
        public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            int? enableSellAmount = null;

            // A null stock lookup returns null without calling the back office.
            if (inputConfirmResult == null) return enableSellAmount;

            // EntrustBs '2' is the same direction code used by the other sellable-quantity queries
            // in this class. StockAccount is forwarded so the quantity is for the account already
            // resolved by the stock lookup.
            EnableBuyQryRequest enableBuyQryRequest = new EnableBuyQryRequest(user)
            {
                StockCode = inputConfirmResult.StockCode,
                ExchangeType = inputConfirmResult.ExchangeType,
                EntrustPrice = entrustPrice,
                EntrustProp = entrustProp,
                EntrustBs = '2',
                StockAccount = inputConfirmResult.StockAccount
            };

            Reply<EnableBuyQryResponse> reply;
            // Exchange types "G" and "S" are sent to the API's QueryHKEnableBuy call; every other
            // exchange type goes through the shared EnableBuyQuery, so adding a market to this
            // check changes which back-office call answers it.
            if (enableBuyQryRequest.ExchangeType == "G" || enableBuyQryRequest.ExchangeType == "S")
                reply = await (user as SecuUser).Api.QueryHKEnableBuy(enableBuyQryRequest);
            else
                reply = await EnableBuyQuery(enableBuyQryRequest);

            // The larger of EnableSellAmount and EnableAmount is taken, because either field may
            // carry the figure depending on the query path. For example, 0 and 500 give 500. On an
            // error reply the result stays null, not zero, so callers can tell "unknown" from
            // "none sellable".
            if (!reply.HasError)
                enableSellAmount = reply.Response.EnableSellAmount > reply.Response.EnableAmount
                    ? reply.Response.EnableSellAmount
                    : reply.Response.EnableAmount;

            return enableSellAmount;
        }

        /// <summary>
        /// 获取新股的可申购数量
        /// </summary>
        /// <param name="newStockInfo">新股信息</param>
        /// <param name="newStockQuotaInfo">新股额度信息</param>
        /// <returns>可申购数量</returns>
        public override int GetNewStockSubscribeAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // Only codes starting with "688" or "689" on exchange type "1" use the separate
            // StibEnableQuota; every other code uses EnableAmount. Both code and exchange must
            // match, so a "688" code on another exchange takes the ordinary quota. StockCode must
            // not be null here.
            bool isStib = (newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) && newStockInfo.ExchangeType == "1";
            if (isStib)
            {
                // The amount that can be subscribed is the smaller of the HighAmount and
                // the account quota. For example, HighAmount 5000 and quota 3000 give 3000. When
                // the two are equal, the quota value is returned.
                return newStockInfo.HighAmount < newStockQuotaInfo.StibEnableQuota ? newStockInfo.HighAmount : newStockQuotaInfo.StibEnableQuota;
            }
            else
            {
                return newStockInfo.HighAmount < newStockQuotaInfo.EnableAmount ? newStockInfo.HighAmount : newStockQuotaInfo.EnableAmount;
            }
        }
        /// <summary>
        /// 获取新股的申购额度
        /// </summary>
        /// <param name="newStockInfo">新股信息</param>
        /// <param name="newStockQuotaInfo">新股额度信息</param>
        /// <returns>申购额度</returns>
        public override int GetNewStockUseableAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
        {
            // This uses the same code-and-exchange rule as GetNewStockSubscribeAmount, and the two
            // must be kept in step. This method returns the raw quota, not capped by HighAmount.
            bool isStib = (newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) && newStockInfo.ExchangeType == "1";
            if (isStib)
            {
                return newStockQuotaInfo.StibEnableQuota;
            }
            else
            {
                return newStockQuotaInfo.EnableAmount;
            }
        }

        /// <summary>
        /// 获取逆回购可用数量查询的委托方向
        /// </summary>
        /// <param name="entrustBs">委托方向</param>
        /// <returns>查询用委托方向</returns>
        public override char GetReverseAmountQueryBs(char entrustBs)
        {
            return entrustBs;
        }
        /// <summary>
        /// 查询质押可冻结可解冻数量
        /// </summary>
        /// <param name="inputConfirmResult">合约基本信息</param>
        /// <param name="enableBuyQryRequest">可买卖数量查询request</param>
        /// <returns>质押可冻结可解冻数量</returns>
        public override async Task<int?> GetImpawnEnableAmount(InputConfirmResponse inputConfirmResult, EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            Reply<EnableBuyQryResponse> reply = await EnableBuyQuery(enableBuyQryRequest);

            if (!reply.HasError)
                enableAmount = enableBuyQryRequest.EntrustBs == '1' ? reply.Response.EnableBuyAmount : reply.Response.EnableSellAmount;

            return enableAmount;
        }

        /// <summary>
        /// 获取ETF申赎委托属性
        /// </summary>
        /// <param name="entrustMode">ETF申赎类型</param>
        /// <returns>委托属性</returns>
        public override string GetETFRedemptionEntrustProp(EntrustMode entrustMode)
        {
            string entrustProp;
            switch (entrustMode)
            {
                // Only Subscribe maps to "P02"; every other mode, including any value added to
                // EntrustMode later, falls to "N".
                case EntrustMode.Subscribe: entrustProp = "P02"; break;
                default: entrustProp = "N"; break;
            }
            return entrustProp;
        }

        /// <summary>
        /// 获取ETF申赎委托查询过滤条件
        /// </summary>
        /// <returns>过滤条件</returns>
        public override System.Predicate<object> GetETFRedemptionEntrustQueryFilter()
        {
            // The prop list must include both values returned by GetETFRedemptionEntrustProp
            // ("P02" and "N"), or orders placed through that path would not show here. Items that
            // are not EntrustQryResponse make the cast null and throw on the property access.
            return o => (o as EntrustQryResponse).EntrustProp == "P02"
                || (o as EntrustQryResponse).EntrustProp == "N"
                || (o as EntrustQryResponse).EntrustProp == "OFS"
                || (o as EntrustQryResponse).EntrustProp == "OFC"
                || (o as EntrustQryResponse).EntrustProp == "OFR";
        }

        /// <summary>
        /// 获取ETF申购成交查询过滤条件
        /// </summary>
        /// <returns>过滤条件</returns>
        public override System.Predicate<object> GetETFRedemptionDealQueryFilter()
        {
            // This keeps the same prop set as the entrust filter above so that orders and their
            // trades line up. Items must be DealQryResponse.
            return c => (c as DealQryResponse).EntrustProp == "P02"
                || (c as DealQryResponse).EntrustProp == "N"
                || (c as DealQryResponse).EntrustProp == "OFS"
                || (c as DealQryResponse).EntrustProp == "OFC"
                || (c as DealQryResponse).EntrustProp == "OFR";
        }

        /// <summary>
        /// 查询上交所LOF可用余额
        /// </summary>
        /// <param name="request">可买卖数量查询请求</param>
        /// <returns>上交所LOF可用余额</returns>
        public override async Task<double?> GetSHLOFEnableBalance(EnableBuyQryRequest request)
        {
            double? enableAmount = null;
            Reply<EnableBuyQryResponse> reply = await EnableBuyQuery(request);

            if (!reply.HasError)
                enableAmount = reply.Response.EnableBuyAmount;

            return enableAmount;
        }

        /// <summary>
        /// 获取场内赎回可用数量
        /// </summary>
        /// <param name="enableBuyQryRequest">可买卖数量查询请求</param>
        /// <returns>赎回可用数量</returns>
        public override async Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            Reply<EnableBuyQryResponse> reply = await EnableBuyQuery(enableBuyQryRequest);

            if (!reply.HasError)
                enableAmount = reply.Response.EnableSellAmount;

            return enableAmount;
        }

        /// <summary>
        /// 获取分级基金拆分合并委托信息
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>分级基金拆分合并委托信息</returns>
        public override async Task<List<FundSplitMergeEntrustInfo>> GetAHFundEntrustInfos(Predicate<object> filter)
        {
            List<FundSplitMergeEntrustInfo> entrustInfos = new List<FundSplitMergeEntrustInfo>();
            // The cached order data is refreshed before filtering, so the list reflects the back
            // office at the time of the call and not an earlier snapshot.
            await (user as SecuUser).TradeData.QueryEntrustInfo();
            (user as SecuUser).TradeData.GetEntrustInfos(filter).ForEach(e =>
            {
                entrustInfos.Add(new FundSplitMergeEntrustInfo
                {
                    EntrustNo = e.EntrustNo,
                    EntrustTime = e.EntrustTime,
                    EntrustStatus = e.EntrustStatus,
                    StockCode = e.StockCode,
                    StockName = e.StockName,
                    EntrustBS = e.EntrustBS,
                    EntrustPrice = e.EntrustPrice,
                    EntrustAmount = e.EntrustAmount,
                    BusinessAmount = e.BusinessAmount,
                    BusinessBalance = e.BusinessBalance,
                    ExchangeType = e.ExchangeType,
                    EntrustProp = e.EntrustProp,
                    InfoType = 0,//分级基金委托
                    InitDate = e.InitDate,
                    FundAccount = e.FundAccount,
                    StockAccount = e.StockAccount,
                    ReportTime = e.ReportTime
                });
            });

            return entrustInfos;
        }

        /// <summary>
        ///  货币基金取消收益
        /// </summary>
        /// <param name="entrustNo">委托编号</param>
        /// <param name="stockCode">货币基金代码</param>
        /// <param name="exchangeType">交易市场</param>
        /// <param name="entrustProp">委托属性</param>
        /// <returns>取消结果</returns>
        public override async Task<Reply> MoneyMarketFundWithdraw(string entrustNo, string stockCode, string exchangeType, string entrustProp)
        {
            SecuprtWithdrawRequest request = new SecuprtWithdrawRequest(user)
            {
                EntrustNo = entrustNo,
                EntrustProp = entrustProp,
                ExchangeType = exchangeType
            };
            // stockCode is accepted but not put on the withdraw request; only the order number,
            // prop and exchange type are sent.
            return await (user as SecuUser).Api.SecuprtWithdraw(request);
        }

        /// <summary>
        /// 查询可交易代码信息
        /// </summary>
        /// <param name="stockCode">合约代码</param>
        /// <param name="exchangeType">交易市场</param>
        /// <param name="entrustProp">委托属性</param>
        /// <returns>合约可交易代码信息</returns>
        public override async Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType, string entrustProp)
        {
            // No back-office call is made here. The reply is built locally with StockType "0" and
            // the name from MarketExchangeTypeHelper, so it never carries an error.
            await Task.Delay(1);
            return new Reply<InputConfirmResponse>()
            {
                Response =
                {
                    StockCode = stockCode,
                    ExchangeType = exchangeType,
                    StockType = "0",
                    StockName = MarketExchangeTypeHelper.GetStockName(stockCode, exchangeType)
                }
            };
        }

        /// <summary>
        /// 获取上交所LOF委托查询过滤条件
        /// </summary>
        /// <returns>过滤条件</returns>
        public override System.Predicate<object> GetSHLOFEntrustQueryFilter()
        {
            // The Shanghai LOF and Shenzhen listed-fund filters below use the same five props, so
            // changing one set without the other makes the two screens differ.
            return o => (o as EntrustQryResponse).EntrustProp == "LFS"
                || (o as EntrustQryResponse).EntrustProp == "LFC"
                || (o as EntrustQryResponse).EntrustProp == "LFR"
                || (o as EntrustQryResponse).EntrustProp == "LFT"
                || (o as EntrustQryResponse).EntrustProp == "L";
        }

        /// <summary>
        /// 获取上交所LOF成交查询过滤条件
        /// </summary>
        /// <returns>过滤条件</returns>
        public override System.Predicate<object> GetSHLOFDealQueryFilter()
        {
            return c => (c as DealQryResponse).EntrustProp == "LFS"
                || (c as DealQryResponse).EntrustProp == "LFC"
                || (c as DealQryResponse).EntrustProp == "LFR"
                || (c as DealQryResponse).EntrustProp == "LFT"
                || (c as DealQryResponse).EntrustProp == "L";
        }

        /// <summary>
        /// 获取深场内基金委托查询过滤条件
        /// </summary>
        /// <returns>过滤条件</returns>
        public override System.Predicate<object> GetOpenFundEntrustQueryFilter()
        {
            return o => (o as EntrustQryResponse).EntrustProp == "LFS"
                || (o as EntrustQryResponse).EntrustProp == "LFC"
                || (o as EntrustQryResponse).EntrustProp == "LFR"
                || (o as EntrustQryResponse).EntrustProp == "LFT"
                || (o as EntrustQryResponse).EntrustProp == "L";
        }

        /// <summary>
        /// 获取深场内基金成交查询过滤条件
        /// </summary>
        /// <returns>过滤条件</returns>
        public override System.Predicate<object> GetOpenFundDealQueryFilter()
        {
            return c => (c as DealQryResponse).EntrustProp == "LFS"
                || (c as DealQryResponse).EntrustProp == "LFC"
                || (c as DealQryResponse).EntrustProp == "LFR"
                || (c as DealQryResponse).EntrustProp == "LFT"
                || (c as DealQryResponse).EntrustProp == "L";
        }

        /// <summary>
        /// 查询证券业务专用委托组合信息
        /// </summary>
        /// <param name="entrustFilter">委托过滤条件</param>
        /// <param name="secuprtEntrustRequest">证券业务专用委托组合查询请求</param>
        /// <returns>证券业务专用委托组合信息</returns>
        public override async Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(
            Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            // These read only cached trade data without refreshing it, and the request argument is
            // ignored. Callers must refresh first if they need current rows.
            await Task.Delay(1);
            return (user as SecuUser).TradeData.GetEntrustInfos(entrustFilter);
        }
        /// <summary>
        /// 查询证券业务专用成交组合信息
        /// </summary>
        /// <param name="dealFilter">成交过滤条件</param>
        /// <param name="secuprtDealRequest">证券业务专用成交组合查询请求</param>
        /// <returns>证券业务专用成交组合信息</returns>
        public override async Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(
            Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest)
        {
            await Task.Delay(1);
            return (user as SecuUser).TradeData.GetDealInfos(dealFilter);
        }

        /// <summary>
        /// 查询证券业务专用委托
        /// </summary>
        /// <param name="filter">委托过滤条件</param>
        /// <param name="secuprtRequest">证券业务专用委托查询请求</param>
        /// <returns>证券业务专用委托</returns>
        public override async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(Predicate<object> filter, SecuprtEntrustQryRequest secuprtRequest)
        {
            Reply<SecuprtEntrustQryResponse> reply = new Reply<SecuprtEntrustQryResponse>();
            // The cache is refreshed, then filtered, then copied field by field into the reply's
            // Result. An empty match gives an empty Result with no error set.
            await (user as SecuUser).TradeData.QueryEntrustInfo();
            List<EntrustQryResponse> entrustInfos = (user as SecuUser).TradeData.GetEntrustInfos(filter);
            for (int idx = 0; idx < entrustInfos.Count; idx++)
            {
                SecuprtEntrustQryResponse entrustInfo = new SecuprtEntrustQryResponse
                {
                    InitDate = entrustInfos[idx].InitDate,
                    FundAccount = entrustInfos[idx].FundAccount,
                    StockAccount = entrustInfos[idx].StockAccount,
                    EntrustNo = entrustInfos[idx].EntrustNo,
                    EntrustTime = entrustInfos[idx].EntrustTime,
                    EntrustStatus = entrustInfos[idx].EntrustStatus,
                    BusinessAmount = entrustInfos[idx].BusinessAmount,
                    BusinessPrice = entrustInfos[idx].BusinessPrice,
                    EntrustPrice = entrustInfos[idx].EntrustPrice,
                    EntrustProp = entrustInfos[idx].EntrustProp,
                    StockCode = entrustInfos[idx].StockCode,
                    StockName = entrustInfos[idx].StockName,
                    ExchangeType = entrustInfos[idx].ExchangeType,
                    BusinessBalance = entrustInfos[idx].BusinessBalance,
                    CancelInfo = entrustInfos[idx].CancelInfo,
                    EntrustType = entrustInfos[idx].EntrustType,
                    EntrustBS = entrustInfos[idx].EntrustBS,
                    EntrustAmount = entrustInfos[idx].EntrustAmount,
                    WithdrawAmount = entrustInfos[idx].WithdrawAmount,
                    AccountCode = entrustInfos[idx].AccountCode,
                    AssetProp = entrustInfos[idx].AssetProp
                };
                reply.Result.Add(entrustInfo);
            }
            return reply;
        }

        /// <summary>
        /// 查询证券业务专用成交
        /// </summary>
        /// <param name="filter">成交过滤条件</param>
        /// <param name="secuprtRequest">证券业务专用成交查询请求</param>
        /// <returns>证券业务专用成交</returns>
        public override async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, SecuprtDealQryRequest secuprtRequest)
        {
            Reply<SecuprtDealQryResponse> reply = new Reply<SecuprtDealQryResponse>();
            // This follows the same refresh, filter and copy order as QuerySecuprtEntrust, using
            // the deal cache.
            await (user as SecuUser).TradeData.QueryDealInfo();
            List<DealQryResponse> dealInfos = (user as SecuUser).TradeData.GetDealInfos(filter);
            for (int idx = 0; idx < dealInfos.Count; idx++)
            {
                SecuprtDealQryResponse dealInfo = new SecuprtDealQryResponse
                {
                    InitDate = dealInfos[idx].InitDate,
                    EntrustNo = dealInfos[idx].EntrustNo,
                    BusinessId = dealInfos[idx].BusinessId,
                    StockCode = dealInfos[idx].StockCode,
                    StockName = dealInfos[idx].StockName,
                    EntrustBS = dealInfos[idx].EntrustBS,
                    FundAccount = dealInfos[idx].FundAccount,
                    StockAccount = dealInfos[idx].StockAccount,
                    BusinessPrice = dealInfos[idx].BusinessPrice,
                    BusinessAmount = dealInfos[idx].BusinessAmount,
                    BusinessBalance = dealInfos[idx].BusinessBalance,
                    BusinessTime = dealInfos[idx].BusinessTime,
                    ExchangeType = dealInfos[idx].ExchangeType,
                    RealStatus = dealInfos[idx].RealStatus,
                    RealType = dealInfos[idx].RealType,
                    EntrustProp = dealInfos[idx].EntrustProp,
                    EntrustType = dealInfos[idx].EntrustType,
                    AccountCode = dealInfos[idx].AccountCode
                };
                reply.Result.Add(dealInfo);
            }
            return reply;
        }

        /// <summary>
        /// 查询ETF申赎可用数量
        /// </summary>
        /// <param name="etfCode">ETF代码</param>
        /// <param name="etfExchangeType">ETF市场</param>
        /// <returns>申赎可用数量</returns>
        public override async Task<int> GetETFRedeemAmount(string etfCode, string etfExchangeType)
        {
            int etfRedeemAmount = 0;
            // The price 1.000 and prop "N" are fixed for this lookup; only EnableSellAmount is
            // read. An error reply yields 0, not null, so "query failed" and "nothing redeemable"
            // look the same to callers.
            EnableBuyQryRequest enableBuyQryRequest = new EnableBuyQryRequest(user)
            {
                StockCode = etfCode,
                ExchangeType = etfExchangeType,
                EntrustPrice = 1.000,
                EntrustProp = "N",
                EntrustBs = '2'
            };
            Reply<EnableBuyQryResponse> reply = await EnableBuyQuery(enableBuyQryRequest);
            if (!reply.HasError)
            {
                etfRedeemAmount = reply.Response.EnableSellAmount;
            }

            return etfRedeemAmount;
        }

        /// <summary>
        /// 获取大股东减持插件
        /// </summary>
        /// <param name="plugins">插件列表集合</param>
        public override void GetMajorShareholderReductionPlugins(ObservableCollection<IQueryPlugin> plugins)
        {
        }

        /// <summary>
        /// 获取指定账户深场内基金委托查询过滤条件
        /// </summary>
        /// <returns>过滤条件</returns>
        public override System.Predicate<object> GetMulAccountOpenFundEntrustQueryFilter()
        {
            // This multi-account order filter has four props. The matching deal filter below also
            // accepts "3", so trades can appear here without a matching order row.
            return o => (o as EntrustQryResponse).EntrustProp == "L"
                || (o as EntrustQryResponse).EntrustProp == "LFS"
                || (o as EntrustQryResponse).EntrustProp == "LFC"
                || (o as EntrustQryResponse).EntrustProp == "LFR";
        }

        /// <summary>
        /// 获取指定账户深场内基金成交查询过滤条件
        /// </summary>
        /// <returns>过滤条件</returns>
        public override System.Predicate<object> GetMulAccountOpenFundDealQueryFilter()
        {
            return c => (c as DealQryResponse).EntrustProp == "L"
                || (c as DealQryResponse).EntrustProp == "3"
                || (c as DealQryResponse).EntrustProp == "LFS"
                || (c as DealQryResponse).EntrustProp == "LFC"
                || (c as DealQryResponse).EntrustProp == "LFR";
        }

        /// <summary>
        /// 查询合约指定账户可卖数量
        /// </summary>
        /// <param name="request">合约信息</param>
        /// <param name="entrustPrice">委托价格</param>
        /// <returns>合约指定账户可卖数量</returns>
        public override async Task<int> GetMulAccountEnableSellAmount(InputConfirmRequest request, double entrustPrice)
        {
            // Unlike GetEnableSellAmount, no StockAccount is set and an error gives 0 rather than
            // null. The larger of the two amount fields is still taken.
            int enableAmount = 0;
            EnableBuyQryRequest enableBuyQryRequest = new EnableBuyQryRequest(user)
            {
                StockCode = request.StockCode,
                ExchangeType = request.ExchangeType,
                EntrustPrice = entrustPrice,
                EntrustProp = request.EntrustProp,
                EntrustBs = '2'
            };

            Reply<EnableBuyQryResponse> reply = await EnableBuyQuery(enableBuyQryRequest);
            if (!reply.HasError)
            {
                enableAmount = reply.Response.EnableSellAmount > reply.Response.EnableAmount ? reply.Response.EnableSellAmount : reply.Response.EnableAmount;
            }

            return enableAmount;
        }

        /// <summary>
        /// 查询信用合约可交易代码信息
        /// </summary>
        /// <param name="request">合约可交易代码信息查询请求</param>
        /// <returns>合约可交易代码信息查询结果</returns>
        public override async Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request)
        {
            await Task.Delay(1);
            // The margin path uses the same stock lookup as the cash path.
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        /// <summary>
        /// 查询合约可卖数量
        /// </summary>
        /// <param name="inputConfirmResult">合约信息</param>
        /// <param name="entrustPrice">委托价格</param>
        /// <param name="entrustType">委托类型</param>
        /// <returns>合约可卖数量</returns>
        public override async Task<int?> GetMarginEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, char entrustType)
        {
            int? enableSellAmount = null;

            if (inputConfirmResult != null)
            {
                // The margin path queries QuerySecuMaxBuy on the credit user with EntrustProp "0"
                // and the user's AssetProp. The user must be a CreUser, or the cast yields null
                // and the call throws.
                SecuMaxBuyQryRequest request = new SecuMaxBuyQryRequest(user)
                {
                    StockCode = inputConfirmResult.StockCode,
                    ExchangeType = inputConfirmResult.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustBs = '2',
                    EntrustType = entrustType,
                    AssetProp = user.AssetProp,
                    EntrustProp = "0",
                };

                Reply<EnableBuyQryResponse> reply = await (user as CreUser).Api.QuerySecuMaxBuy(request);

                if (!reply.HasError)
                    enableSellAmount = reply.Response.EnableSellAmount > reply.Response.EnableAmount
                    ? reply.Response.EnableSellAmount
                    : reply.Response.EnableAmount;
                else
                    MessageBox.Error(reply.ErrorInfo, "错误");
            }

            return enableSellAmount;
        }

        /// <summary>
        /// 头寸冻结信用合同保证金
        /// </summary>
        /// <param name="request">头寸冻结信用合同保证金请求对象</param>
        /// <returns>头寸冻结信用合同保证金</returns>
        public override async Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
        {
            // No back-office call is made; an empty reply with no error is returned, so callers
            // see success.
            await Task.Delay(1);
            return new Reply<MarginCollateralFrozeResponse>();
        }
        /// <summary>
        /// 头寸解冻信用合同保证金
        /// </summary>
        /// <param name="request">头寸解冻信用合同保证金请求参数</param>
        /// <returns>头寸解冻结果</returns>
        public override async Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            await Task.Delay(1);
            return new Reply<MarginCollateralUnfrozeResponse>();
        }

        /// <summary>
        /// 信用可担保可解冻数量查询
        /// </summary>
        /// <param name="request">信用可担保可解冻数量查询请求</param>
        /// <param name="secuUser">证券用户</param>
        /// <param name="secuStockAccount">证券股东账户</param>
        /// <returns>可担保可解冻数量</returns>
        public override async Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser, string secuStockAccount)
        {
            int? enableAmount = null;

            Reply<CrdtAssureEnableResponse> reply = await CrdtAssureEnableQuery(request);

            if (reply.HasError)
                LogHelper.LogInfo(reply.ErrorInfo, "GetCrdtAssureEnable");
            else
            {
                enableAmount = reply.Response.EnableAmount;
                // A negative amount from the back office is turned into null, the same as a failed
                // query. For example, -1 gives null and 0 stays 0. Errors are only logged.
                enableAmount = enableAmount < 0 ? null : enableAmount;

            }

            return enableAmount;
        }

        /// <summary>
        /// 获取两融A股可升/贴转委托
        /// </summary>
        /// <param name="filter">过滤器</param>
        /// <param name="enEntrustProp">升贴水委托属性</param>
        /// <returns>两融A股可升/贴转委托</returns>
        public override async Task<List<SecuprtEntrustQryResponse>> GetMarginAHStockEntrustInfos(Predicate<object> filter, string enEntrustProp)
        {
            List<SecuprtEntrustQryResponse> entrustInfos = new List<SecuprtEntrustQryResponse>();
            // The credit user's cache is refreshed before filtering. Only the listed fields are
            // copied, so the others keep their defaults.
            await (user as CreUser).TradeData.QueryEntrustInfo();
            (user as CreUser).TradeData.GetEntrustInfos(filter).ForEach(e =>
            {
                entrustInfos.Add(new SecuprtEntrustQryResponse
                {
                    InitDate = e.InitDate,
                    FundAccount = e.FundAccount,
                    StockAccount = e.StockAccount,
                    StockCode = e.StockCode,
                    StockName = e.StockName,
                    ExchangeType = e.ExchangeType,

                    EntrustNo = e.EntrustNo,
                    EntrustTime = e.EntrustTime,
                    EntrustStatus = e.EntrustStatus,
                    EntrustBS = e.EntrustBS,
                    EntrustType = e.EntrustType,
                    EntrustProp = e.EntrustProp,

                    EntrustAmount = e.EntrustAmount,
                    EntrustPrice = e.EntrustPrice,
                    BusinessAmount = e.BusinessAmount
                });
            });

            return entrustInfos;
        }

        /// <summary>
        /// 获取两融A股可升/贴转成交
        /// </summary>
        /// <param name="filter">过滤器</param>
        /// <returns>两融A股可升/贴转成交</returns>
        public override async Task<List<SecuprtDealQryResponse>> GetMarginAHStockDealInfos(Predicate<object> filter)
        {
            List<SecuprtDealQryResponse> dealInfos = new List<SecuprtDealQryResponse>();
            // The deal cache is refreshed before filtering. Fields not listed, such as
            // BusinessTime, are not copied.
            await (user as CreUser).TradeData.QueryDealInfo();
            (user as CreUser).TradeData.GetDealInfos(filter).ForEach(d =>
            {
                dealInfos.Add(new SecuprtDealQryResponse
                {
                    InitDate = d.InitDate,
                    FundAccount = d.FundAccount,
                    StockAccount = d.StockAccount,
                    StockCode = d.StockCode,
                    StockName = d.StockName,
                    ExchangeType = d.ExchangeType,

                    EntrustNo = d.EntrustNo,
                    BusinessId = d.BusinessId,
                    EntrustProp = d.EntrustProp,
                    EntrustBS = d.EntrustBS,
                    RealStatus = d.RealStatus,
                    RealType = d.RealType,

                    BusinessPrice = d.BusinessPrice,
                    BusinessAmount = d.BusinessAmount,
                    BusinessBalance = d.BusinessBalance,
                });
            });

            return dealInfos;
        }

        /// <summary>
        /// 获取场内转账转出token
        /// </summary>
        /// <param name="secuUser">证券用户</param>
        /// <param name="creUser">信用用户</param>
        /// <returns>场内转账转出token</returns>
        public override string GetCollateraTranserUserToken(SecuUser secuUser, CreUser creUser)
        {
            // The transfer-out token always comes from the credit user; secuUser is not used.
            return creUser.UserToken;
        }

        /// <summary>
        /// 获取展期申请Id
        /// </summary>
        /// <param name="beltInfos">合约列表</param>
        /// <param name="beltInfo">选中展期合约</param>
        /// <returns>申请Id</returns>
        public override string GetCompactApplyIdStr(ObservableCollection<MarginCompactQryResponse> beltInfos, MarginCompactQryResponse beltInfo)
        {
            // An empty string means no compact was chosen or the user declined the confirm box.
            // Callers must treat empty as "do not submit".
            var applyIdStr = string.Empty;
            if (beltInfo == null)
            {
                MessageBox.Info("请选择需要进行展期提交的合约", "提示");
            }
            else
            {
                // Only the selected compact's id is returned; the beltInfos list is not read.
                if (MessageBox.Confirm("确定要提交所选合约的展期申请吗？", "合约展期提示") == MessageBoxResult.Yes)
                {
                    applyIdStr = beltInfo.CompactId;
                }
            }

            return applyIdStr;
        }

        /// <summary>
        /// 获取行权价格
        /// </summary>
        /// <param name="positionItem">期权行权持仓明细</param>
        /// <returns>行权价格</returns>
        public override double GetExercisePrice(OptionQryPositionResponse positionItem)
        {
            double exercisePrice = 0.0;
            OptionQryOptionCodeResponse optionInfoItem;
            // The price comes from the cached option code dictionary. A code that is not in it
            // gives 0.0, so a zero price can mean "not found". OptionCode must not be null or the
            // lookup throws.
            if ((user as OptionUser).TradeData.AllOptionCodeDic.TryGetValue(positionItem.OptionCode, out optionInfoItem))
            {
                exercisePrice = optionInfoItem.ExercisePrice;
            }

            return exercisePrice;
        }

        /// <summary>
        /// 获取期权交易账户
        /// </summary>
        /// <returns>期权交易账户</returns>
        public override string GetOptionFundAccount()
        {
            // This returns an empty string, while GetOptionFundAccountOpt returns the option
            // user's FundAccount. Callers must pick the variant they mean.
            return string.Empty;
        }

        /// <summary>
        /// 获取期权交易账户
        /// </summary>
        /// <returns>期权交易账户</returns>
        public override string GetOptionFundAccountOpt()
        {
            return (user as OptionUser).FundAccount;
        }

        /// <summary>
        /// 获取期权备兑持仓明细
        /// </summary>
        /// <param name="optionAccountInfos">期权股东账户信息</param>
        /// <param name="coveredInfos">期权备兑信息</param>
        /// <returns>期权备兑持仓明细</returns>
        public override List<OptionQryCoveredResponse> GetOptionCoveredDetail(List<StockAccountQryResponse> optionAccountInfos, List<OptionQryCoveredResponse> coveredInfos)
        {
            // The covered list is returned as passed in, with no filtering by the account list; it
            // is the same list instance the caller gave.
            return coveredInfos;
        }
    }
}
