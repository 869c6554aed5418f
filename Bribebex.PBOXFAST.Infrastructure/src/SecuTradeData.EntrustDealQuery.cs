/*
 * Loads order (entrust) and deal query results into in-memory caches on the shared trade data
 * object, and publishes a "Full" update message after each successful pass. Records from the two
 * Hong Kong connect exchange types go into separate HK caches, and the rest go into the ordinary
 * caches. Entrust records are merged into existing entries under EntrustLocker, while both deal
 * caches are cleared and rebuilt on every pass. A failure on one record is logged and the loop
 * moves on to the next. Stockholder account fields are loaded lazily and looked up by exchange
 * type, and terminal configuration is fetched into a dictionary keyed by config id.
 */
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using TORREBEX.Log;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// <para>Title:SecuTradeData</para>  
    /// <para>Description: 系统交易数据属性</para>  
    /// <para>CreateDate:2016-2-22</para>
    /// </summary>  
    public partial class SecuTradeData : TradeData
    {
        /// <summary>
        /// 委托查询响应Dictionary
        /// </summary>
        public async Task<Reply> QueryEntrustInfo()
        {
            // When the reply has an error, no cache is touched and no event is published, but the
            // reply is still returned to the caller.
            Reply reply = await EntrustService.Query(true);
            if (!reply.HasError)
            {
                // Only a typed entrust reply is processed; any other Reply type passes through
                // with the caches unchanged.
                if (reply is Reply<EntrustQryResponse>)
                {
                    List<EntrustQryResponse> entrusts = (reply as Reply<EntrustQryResponse>).Result;
                    // An empty result clears both entrust caches. A non-empty result never clears
                    // them, so entries missing from the new result stay cached.
                    if (entrusts.Count == 0)
                    {
                        HKEntrustDictionary.Clear();
                        EntrustDictionary.Clear();
                    }
                    else if (!this.@global.NeedInitClientAgain)
                    {
                        // The trading date of the first record is compared with the user's; a
                        // mismatch sets NeedInitClientAgain. A date of zero or less leaves the
                        // flag alone, and once the flag is true this check is skipped, so it is
                        // never reset here.
                        int initDate = entrusts.FirstOrDefault().InitDate;
                        if (initDate > 0)
                        {
                            this.@global.NeedInitClientAgain = !(User.InitDate == initDate);
                        }
                    }

                    foreach (EntrustQryResponse entrust in entrusts)
                    {
                        try
                        {
                            // Skips records whose number is empty before the first '&': "&7" is
                            // skipped while "123&7" is kept. A null EntrustNo throws and is logged
                            // by the catch below.
                            if (string.IsNullOrEmpty(entrust.EntrustNo.Split('&')[0]))
                            {
                                continue;
                            }

                            // A blank name is filled from the code and exchange type; a null
                            // StockName throws here and the record is logged and skipped.
                            if (string.IsNullOrEmpty(entrust.StockName.Trim()))
                            {
                                entrust.StockName = MarketExchangeTypeHelper.GetStockName(entrust.StockCode, entrust.ExchangeType);
                            }

                            if (User.NodeType == NodeType.UST || User.NodeType == NodeType.LDPUST)
                            {
                                // For these node types, a cancelled status with a zero
                                // WithdrawAmount is filled with the unfilled quantity, e.g. 1000
                                // entrusted minus 300 dealt gives 700; a nonzero value is kept.
                                if (entrust.EntrustStatus == '5' || entrust.EntrustStatus == '6')
                                {
                                    // 遇到UST委托部分成交已经撤单不退小于100股的还会再发一次撤单查询,,舰桥就是两笔查询重新计算小于100股的未成交再返回
                                    if (entrust.WithdrawAmount == 0)
                                    {
                                        entrust.WithdrawAmount = entrust.EntrustAmount - entrust.BusinessAmount;
                                    }
                                }
                            }

                            // The Hong Kong connect markets (AssetEnum). Their records go into
                            // the HK caches only and are never mixed with the ordinary caches.
                            if (entrust.ExchangeType == AssetEnum.EXCHANGE_TYPE_TH || entrust.ExchangeType == AssetEnum.EXCHANGE_TYPE_YS)
                            {
                                // Unlike the UST branch, this overwrites WithdrawAmount even when
                                // it is nonzero.
                                if (entrust.EntrustStatus == '5' || entrust.EntrustStatus == '6')
                                {
                                    // 联通(沪市)/联通(深市)港股通已撤：这两个交易所的可退数量返回是0，需要计算差额填充退数量
                                    entrust.WithdrawAmount = entrust.EntrustAmount - entrust.BusinessAmount;
                                }

                                // A new entrust number is inserted as received; for an existing
                                // one, the cached instance is kept and updated from the new record
                                // under EntrustLocker.
                                HKEntrustDictionary.AddOrUpdate(entrust.EntrustNo, entrust, (key, value) =>
                                {
                                    lock (EntrustLocker)
                                    {
                                        SetEntrustProperties(value, entrust);
                                    }
                                    return value;
                                });
                            }
                            else
                            {
                                // Same merge rule as the HK cache, applied to all other exchange
                                // types.
                                EntrustDictionary.AddOrUpdate(entrust.EntrustNo, entrust, (key, value) =>
                                {
                                    lock (EntrustLocker)
                                    {
                                        SetEntrustProperties(value, entrust);
                                    }
                                    return value;
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing record is logged and the loop continues, so the update
                            // event is still published for the records that succeeded.
                            UcfContext.LogException(ex);
                        }
                    }

                    // 推送更新
                    EventAggregator.GetEvent<PubSubEvent<EntrustInfoUpdateMessage>>()
                        .Publish(new EntrustInfoUpdateMessage
                        {
                            UpdateType = "Full",
                            FundAccount = User.FundAccount
                        });
                }
            }

            return reply;
        }

        /// <summary>
        /// 成交查询响应Dictionary
        /// </summary>
        public async Task<Reply> QueryDealInfo()
        {
            Reply reply = await DealService.Query(true);
            if (!reply.HasError)
            {
                if (reply is Reply<DealQryResponse>)
                {
                    List<DealQryResponse> deals = (reply as Reply<DealQryResponse>).Result;
                    // Both deal caches are emptied before the loop, so after each successful typed
                    // reply they hold only the latest result.
                    DealDictionary.Clear();
                    HKDealDictionary.Clear();
                    foreach (DealQryResponse deal in deals)
                    {
                        try
                        {
                            // Deals with an empty entrust number are dropped only for TFATP nodes;
                            // other node types keep them.
                            if (User.NodeType == NodeType.TFATP && string.IsNullOrEmpty(deal.EntrustNo.Split('&')[0]))
                            {
                                continue;
                            }

                            if (string.IsNullOrEmpty(deal.StockName.Trim()))
                            {
                                deal.StockName = MarketExchangeTypeHelper.GetStockName(deal.StockCode, deal.ExchangeType);
                            }

                            // 新增UST & LDPUST 从 TDX 加载历史数据
                            if (User.NodeType == NodeType.UST || User.NodeType == NodeType.LDPUST)
                            {
                                // Business time is divided by 1000 for these nodes, e.g. 93015000
                                // becomes 93015.
                                deal.BusinessTime = deal.BusinessTime / 1000;
                            }

                            if (deal.InitDate == 0)
                            {
                                // A missing trading date is taken from the user, or from today's
                                // date as a yyyyMMdd integer when the user's date is also zero.
                                deal.InitDate = User.InitDate == 0 ?
                                    Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")) : User.InitDate;
                            }

                            if (deal.ExchangeType == AssetEnum.EXCHANGE_TYPE_TH || deal.ExchangeType == AssetEnum.EXCHANGE_TYPE_YS)
                            {
                                // The key combines entrust number, business id and stock code;
                                // TryAdd keeps the first deal for a repeated key and drops later
                                // ones.
                                HKDealDictionary.TryAdd(new DealDictionaryKey(deal.EntrustNo, deal.BusinessId, deal.StockCode), deal);
                            }
                            else
                            {
                                DealDictionary.TryAdd(new DealDictionaryKey(deal.EntrustNo, deal.BusinessId, deal.StockCode), deal);
                            }
                        }
                        catch (Exception ex)
                        {
                            UcfContext.LogException(ex);
                        }
                    }

                    // 推送更新
                    EventAggregator.GetEvent<PubSubEvent<DealInfoUpdateMessage>>()
                        .Publish(new DealInfoUpdateMessage
                        {
                            UpdateType = "Full",
                            FundAccount = User.FundAccount
                        });
                }
            }

            return reply;
        }

        /// <summary>
        /// 根据交易所类型查询股东卡
        /// </summary>
        /// <param name="exchangeType">交易所类型</param>
        /// <returns>股东卡</returns>
        public async Task<string> GetStockAccountInfo(string exchangeType)
        {
            string stockAccount = string.Empty;
            // The account list is queried only while it is null; if it is still null afterwards,
            // the empty string is returned.
            if (StockAccountInfos == null)
            {
                await QueryStockAccount();
            }

            if (StockAccountInfos != null && StockAccountInfos.Any(s => s.ExchangeType == exchangeType))
            {
                // Takes the first entry matching the exchange type; no match leaves the empty
                // string.
                stockAccount = StockAccountInfos.FirstOrDefault(o => o.ExchangeType == exchangeType).StockAccount;
            }

            return stockAccount;
        }

        /// <summary>
        /// 根据交易所类型查询股东代码
        /// </summary>
        /// <param name="exchangeType">交易所类型</param>
        /// <returns>股东代码</returns>
        public async Task<string> GetStockAccountIdNo(string exchangeType)
        {
            string stockCode = string.Empty;
            if (StockAccountInfos == null)
            {
                // Same lazy load and first-match rule as GetStockAccountInfo, returning IdNo
                // instead.
                await QueryStockAccount();
            }

            if (StockAccountInfos != null && StockAccountInfos.Any(s => s.ExchangeType == exchangeType))
            {
                stockCode = StockAccountInfos.FirstOrDefault(o => o.ExchangeType == exchangeType).IdNo;
            }

            return stockCode;
        }

        /// <summary>
        /// 根据交易所类型查询席位
        /// </summary>
        /// <param name="exchangeType">交易所类型</param>
        /// <returns>席位</returns>
        public async Task<string> GetStockAccountSeatNo(string exchangeType)
        {
            string seatNo = string.Empty;
            if (StockAccountInfos == null)
            {
                // Same lazy load and first-match rule, returning SeatNo.
                await QueryStockAccount();
            }

            if (StockAccountInfos != null && StockAccountInfos.Any(s => s.ExchangeType == exchangeType))
            {
                seatNo = StockAccountInfos.FirstOrDefault(o => o.ExchangeType == exchangeType).SeatNo;
            }

            return seatNo;
        }

        /// <summary>
        /// 查询系统参数
        /// </summary>
        public async Task<Reply> QueryTerminalConfig()
        {
            TerminalConfigQryRequest req = new TerminalConfigQryRequest(User);
            Reply<TerminalConfigQryResponse> rsp = await User.Api.QueryTerminalConfig(req);

            if (!rsp.HasError)
            {
                foreach (TerminalConfigQryResponse item in rsp.Result)
                {
                    // In XC mode the alternate fields are copied into ConfigId and ConfigValueStr
                    // before caching, so the dictionary is keyed the same way in both modes.
                    if (UfxCallback.IsXCMode)
                    {
                        item.ConfigId = item.ConfigNo;
                        item.ConfigValueStr = item.ConfigInfo;
                    }

                    // An id already present is not overwritten, so across repeated calls the first
                    // stored value wins.
                    if (!TerminalConfigInfos.ContainsKey(item.ConfigId))
                    {
                        TerminalConfigInfos.Add(item.ConfigId, item);
                    }
                }
            }
            else
            {
                // On error, previously loaded entries are discarded by replacing the dictionary
                // with an empty one, and the server's error text is logged.
                TerminalConfigInfos = new Dictionary<int, TerminalConfigQryResponse>();
                LogHelper.LogError(string.Format("交易服务器返回错误信息=[{0}]", rsp.ErrorInfo));
            }

            // The raw reply is returned in both the success and error cases, so callers can check
            // HasError themselves.
            return rsp;
        }

    }
}
