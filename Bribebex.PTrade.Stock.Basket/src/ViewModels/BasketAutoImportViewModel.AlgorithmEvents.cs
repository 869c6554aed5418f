/*
 * Runs the algorithm side of imported basket rows. When an algorithm emits an order, the row whose
 * AlgorithmId matches is found, and an entrust or withdraw request is sent through that row's
 * logged-in user. The request id is recorded in dicPendingOrder so that the broker's response can
 * be sent back to the row's algorithm through HandleBasketEntrustResponse. Progress events update
 * row fill figures and queue the row into _resultEntrustBlockEntr. The file also merges entrust
 * update messages into new row objects, reads quote prices by a handicap label, checks amount
 * limits and resets the shared caches.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.PTrade.Stock.Basket.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.Debug;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        #region 公共方法

        /// <summary>
        /// Starts ProcessData on the thread pool and returns at once; the caller does not wait for
        /// it, so the work may overlap with other handlers started the same way.
        /// </summary>
        protected void HandleReturnCocurrent()
        {
            Task.Run(() => ProcessData());
        }

        protected void HandleMessageCocurrent()
        {
            Task.Run(() => HandleBasketAutoImportMessage());
        }

        protected void HandleImportFileCocurrent()
        {
            Task.Run(() => HandleBasketAutoImportFile());
        }
        #endregion

        #region 启动算法

        /// <summary>
        /// 启动从文件定制篮子委托的算法
        /// </summary>
        /// <param name="basket">待启动的定制篮子</param>
        private void AddBasketWeights(BasketImportEntrustInfo basket)
        {
            // The flag is set after Start, so a row shows "满足下单筛选" only if Start returned without
            // throwing.
            basket.AlgoInfo.Start();
            basket.DealFlag = "满足下单筛选";
        }
        #endregion

        #region 事件处理

        /// <summary>
        /// 处理算法生成委托的事件
        /// </summary>
        /// <param name="args">算法委托</param>
        private void AlgorithmOrderCreatedEventHandler(AlgorithmOrderCreatedEventArgs args)
        {
            // The algorithm id is matched to the row's AlgorithmId as a string. Find returns null when
            // no row matches (e.g. the rows were cleared), and the event is then dropped. ToList() takes
            // a snapshot, so the search does not run over the live collection while it changes.
            var algoWeights = BasketComponentInfos.ToList().Find(t => args.AlgorithmId.ToString() == t.AlgorithmId);
            if (algoWeights == null)
                return;
            // The user is looked up by the row's UserType and FundAccount. The "as" cast gives
            // null both when no user is found and when the user is not a SecuUser, and both cases
            // go to the failure branch.
            var user = MultiAccountService.GetUser(algoWeights.UserType, algoWeights.FundAccount) as SecuUser;

            if (user == null)
            {
                // With no usable user, no request is sent: the algorithm is stopped and the row is
                // marked as failed with an error text.
                algoWeights.EntrustErrInfo = "未登录该用户";
                algoWeights.AlgoInfo.Stop();
                algoWeights.DealFlag = "下单失败";
            }
            else
            {
                // The algorithm's price is written to the row in both branches, including for a
                // withdraw.
                algoWeights.EntrustPrice = (decimal)args.AlgorithmOrder.EntrustPrice;
                // Only EntrustType '0' sends a new order; every other character value is treated
                // as a cancel of args.AlgorithmOrder.EntrustNo.
                if (args.AlgorithmOrder.EntrustType == '0')
                {
                    EntrustRequest rq = new EntrustRequest(user)
                    {
                        ExchangeType = args.AlgorithmOrder.ExchangeType,
                        StockCode = args.AlgorithmOrder.StockCode,
                        StockName = algoWeights.ComponentName,
                        EntrustAmount = args.AlgorithmOrder.EntrustAmount,
                        EntrustPrice = args.AlgorithmOrder.EntrustPrice,
                        EntrustBs = algoWeights.EntrustBS,
                        EntrustProp = algoWeights.EntrustProp,
                        QuoteNo = args.AlgorithmId.ToString(),
                        PtEntrustSrc = TradeMenuId //委托来源
                    };

                    // The id is stored in dicPendingOrder before EntrustAsync is called, so a
                    // response that arrives on another thread can already find the row. TryAdd
                    // leaves any existing entry for the same id unchanged.
                    int requestId = RequestId.New();
                    dicPendingOrder.TryAdd(requestId, algoWeights);

                    user.Api.EntrustAsync(rq, requestId);
                    DataService.AddRequest(user, requestId); //新增委托请求
                    // The amount is kept per request id because an error response carries no
                    // entrust details. For example, if request 17 for 500 shares fails,
                    // HandleBasketEntrustResponse reads 500 from here and reports it with the
                    // error number.
                    algoWeights.AlgoEntrustAmountDic.Add(requestId, args.AlgorithmOrder.EntrustAmount);
                }
                else  //撤单
                {
                    // A withdraw uses a fixed EntrustProp of "0" and is never added to
                    // AlgoEntrustAmountDic. An error response for it therefore finds no amount in
                    // HandleBasketEntrustResponse and is not passed on to the algorithm.
                    WithdrawRequest rq = new WithdrawRequest(user)
                    {
                        EntrustNo = args.AlgorithmOrder.EntrustNo,
                        EntrustProp = "0",
                        ExchangeType = args.AlgorithmOrder.ExchangeType,
                        PtEntrustSrc = TradeMenuId //委托来源
                    };

                    // The withdraw is also registered in dicPendingOrder before it is sent, so its
                    // response can be mapped back to the row.
                    int requestId = RequestId.New();
                    dicPendingOrder.TryAdd(requestId, algoWeights);

                    user.SecuApiService.WithdrawAsync(rq, requestId);

                    // Clears any earlier error text on the row when a cancel is sent.
                    algoWeights.EntrustErrInfo = "";
                }
            }
        }

        /// <summary>
        /// 处理导入委托进度和实时上下文的事件
        /// </summary>
        /// <param name="args">算法进度</param>
        private void AlgorithmProgressEventHandler(AlgorithmProgressChangedEventArgs args)
        {
            // Same lookup as the order handler: a progress event for an algorithm with no row
            // gives null and is dropped.
            var algoWeights = BasketComponentInfos.ToList().Find(t => args.AlgorithmId.ToString() == t.AlgorithmId);
            if (algoWeights == null)
                return;
            // Order and fill amounts and the progress ratio are copied from the algorithm as they
            // are, replacing the row's values on each event.
            algoWeights.OrderAmount = args.AlgorithmProgress.OrderAmount;
            algoWeights.BusinessAmount = args.AlgorithmProgress.BusinessAmount;
            algoWeights.Progress = args.AlgorithmProgress.Progress;

            // Only a ratio of 1 or more marks the row as fully filled; for example, 0.999 leaves
            // the flag unchanged.
            if (args.AlgorithmProgress.Progress >= 1)
            {
                algoWeights.DealFlag = "成交完毕";
            }

            // The row is queued on every progress event, so the same row can appear in
            // _resultEntrustBlockEntr many times.
            _resultEntrustBlockEntr.Add(algoWeights);
        }

        /// <summary>
        /// 处理委托请求返回事件
        /// </summary>
        /// <param name="weight">对应的篮子委托</param>
        /// <param name="returnResult">委托返回结果</param>
        /// <param name="requestId">请求id</param>
        /// <param name="errorNo">错误号</param>
        private void HandleBasketEntrustResponse(BasketImportEntrustInfo weight, EntrustQryResponse returnResult, int requestId = 0, int errorNo = 0)
        {
            // A non-zero errorNo means there is no usable result. Only the amount saved for this
            // request and the error number are reported. When requestId is unknown, or keeps its
            // default of 0, nothing is reported.
            if (errorNo != 0)
            {
                if (weight.AlgoEntrustAmountDic.TryGetValue(requestId, out int entrustAmount))
                {
                    weight.AlgoInfo.UpdateEntrustInfo(new EntrustInfo { EntrustAmount = entrustAmount, ErrorNo = errorNo });
                }
            }
            else
            {
                //更新算法委托返回信息
                weight.AlgoInfo.UpdateEntrustInfo(new EntrustInfo
                {
                    EntrustStatus = returnResult.EntrustStatus,
                    BusinessAmount = returnResult.BusinessAmount,
                    EntrustAmount = returnResult.EntrustAmount,
                    EntrustNo = returnResult.EntrustNo,
                    EntrustPrice = returnResult.EntrustPrice,
                    ExchangeType = returnResult.ExchangeType,
                    StockCode = returnResult.StockCode,
                    WithdrawAmount = returnResult.WithdrawAmount,
                    EntrustBS = returnResult.EntrustBS,
                    FundAccount = returnResult.FundAccount,
                    EntrustTime = returnResult.EntrustTime,
                    EntrustProp = returnResult.EntrustProp,
                    StockName = returnResult.StockName,
                    BusinessPrice = returnResult.BusinessPrice,
                    BusinessBalance = returnResult.BusinessBalance,
                    CancelInfo = returnResult.CancelInfo
                });
            }
        }

        #endregion

        #region 委托消息处理

        /// <summary>
        /// Builds a new row that keeps the stored row's fixed fields but takes status, fill price,
        /// fill amount, fill balance and withdrawn amount from a securities update message.
        /// AlgoInfo is the same object as the source's, so the new row still drives the same
        /// algorithm. Properties not listed, such as AlgorithmId, are not set here.
        /// </summary>
        private BasketImportEntrustInfo ProxyObject(SecuEntrustUpdateMessage vopMessage, BasketImportEntrustInfo algoWeights)
        {
            var entrustInfo = new BasketImportEntrustInfo
            {
                QuoteNo = algoWeights.QuoteNo,
                FundAccount = algoWeights.FundAccount,
                EntrustNo = algoWeights.EntrustNo.ToString(),
                AlgoInfo = algoWeights.AlgoInfo,
                EntrustDate = algoWeights.EntrustDate,
                EntrustTime = algoWeights.EntrustTime,
                EntrustStatus = vopMessage.EntrustStatus,

                EntrustProp = algoWeights.EntrustProp,
                EntrustPrice = algoWeights.EntrustPrice,
                EntrustAmount = algoWeights.EntrustAmount,
                OrderAmount = algoWeights.OrderAmount,
                Progress = algoWeights.Progress,
                ExchangeType = algoWeights.ExchangeType,
                EntrustBs = algoWeights.EntrustBs,
                EntrustOC = algoWeights.EntrustOC,

                ComponentCode = algoWeights.ComponentCode,

                BusinessPrice = vopMessage.BusinessPrice,
                BusinessAmount = vopMessage.BusinessAmount,
                BusinessBalance = vopMessage.BusinessBalance,

                CreateTime = algoWeights.CreateTime,
                OrderTime = algoWeights.OrderTime,
                WithdrawAmount = vopMessage.WithdrawAmount,
                CoveredFlag = algoWeights.CoveredFlag,
                MaxPriceLevel = algoWeights.MaxPriceLevel,
                EntrustErrInfo = algoWeights.EntrustErrInfo,
                AssetProp = algoWeights.AssetProp,
                WithdrawErrorInfo = algoWeights.WithdrawErrorInfo
            };
            return entrustInfo;
        }

        /// <summary>
        /// Same merge as the securities version, for margin update messages. WithdrawErrorInfo is
        /// not carried over in this version.
        /// </summary>
        private BasketImportEntrustInfo ProxyObject(MarginEntrustUpdateMessage margMessage, BasketImportEntrustInfo algoWeights)
        {
            var entrustInfo = new BasketImportEntrustInfo
            {
                QuoteNo = algoWeights.QuoteNo,
                FundAccount = algoWeights.FundAccount,
                EntrustNo = algoWeights.EntrustNo.ToString(),
                AlgoInfo = algoWeights.AlgoInfo,
                EntrustDate = algoWeights.EntrustDate,
                EntrustTime = algoWeights.EntrustTime,
                EntrustStatus = margMessage.EntrustStatus,

                EntrustProp = algoWeights.EntrustProp,
                EntrustPrice = algoWeights.EntrustPrice,
                EntrustAmount = algoWeights.EntrustAmount,
                OrderAmount = algoWeights.OrderAmount,
                Progress = algoWeights.Progress,
                ExchangeType = algoWeights.ExchangeType,
                EntrustBs = algoWeights.EntrustBs,
                EntrustOC = algoWeights.EntrustOC,

                ComponentCode = algoWeights.ComponentCode,

                BusinessPrice = margMessage.BusinessPrice,
                BusinessAmount = margMessage.BusinessAmount,
                BusinessBalance = margMessage.BusinessBalance,

                CreateTime = algoWeights.CreateTime,
                OrderTime = algoWeights.OrderTime,
                WithdrawAmount = margMessage.WithdrawAmount,
                CoveredFlag = algoWeights.CoveredFlag,
                MaxPriceLevel = algoWeights.MaxPriceLevel,
                EntrustErrInfo = algoWeights.EntrustErrInfo,
                AssetProp = algoWeights.AssetProp,
            };
            return entrustInfo;
        }

        /// <summary>
        /// Same merge for option update messages. As in the margin version, WithdrawErrorInfo is
        /// not carried over.
        /// </summary>
        private BasketImportEntrustInfo ProxyObject(OptionEntrustUpdateMessage optionMessage, BasketImportEntrustInfo algoWeights)
        {
            var entrustInfo = new BasketImportEntrustInfo
            {
                QuoteNo = algoWeights.QuoteNo,
                FundAccount = algoWeights.FundAccount,
                EntrustNo = algoWeights.EntrustNo.ToString(),
                AlgoInfo = algoWeights.AlgoInfo,
                EntrustDate = algoWeights.EntrustDate,
                EntrustTime = algoWeights.EntrustTime,
                EntrustStatus = optionMessage.EntrustStatus,

                EntrustProp = algoWeights.EntrustProp,
                EntrustPrice = algoWeights.EntrustPrice,
                EntrustAmount = algoWeights.EntrustAmount,
                OrderAmount = algoWeights.OrderAmount,
                Progress = algoWeights.Progress,
                ExchangeType = algoWeights.ExchangeType,
                EntrustBs = algoWeights.EntrustBs,
                EntrustOC = algoWeights.EntrustOC,

                ComponentCode = algoWeights.ComponentCode,

                BusinessPrice = optionMessage.BusinessPrice,
                BusinessAmount = optionMessage.BusinessAmount,
                BusinessBalance = optionMessage.BusinessBalance,

                CreateTime = algoWeights.CreateTime,
                OrderTime = algoWeights.OrderTime,
                WithdrawAmount = optionMessage.WithdrawAmount,
                CoveredFlag = algoWeights.CoveredFlag,
                MaxPriceLevel = algoWeights.MaxPriceLevel,
                EntrustErrInfo = algoWeights.EntrustErrInfo,
                AssetProp = algoWeights.AssetProp,
            };
            return entrustInfo;
        }

        /// <summary>
        /// 对象实例复制
        /// </summary>
        /// <param name="algoWeights"></param>
        /// <returns></returns>
        private BasketImportEntrustInfo Instance(BasketImportEntrustInfo algoWeights)
        {
            // Copies the row by a Json.NET round trip. Only the members Json.NET serializes are
            // carried across. Serialized nested objects come back as new instances, so later
            // changes to the copy do not reach the source through them.
            return JsonConvert.DeserializeObject<BasketImportEntrustInfo>(JsonConvert.SerializeObject(algoWeights));
        }

        #endregion

        #region 篮子处理逻辑
        /// <summary>
        /// 触发篮子数据的导出与委托状态同步
        /// </summary>
        private void UpdateBasketTasks()
        {
            // Each enabled job runs as its own thread-pool task that nobody waits for, so export,
            // save and sync may run at the same time as each other and as the caller.
            if (monitorSwitch > 0)
            {
                Task.Run(() => ExportBasketComponentInfo());
            }

            if (isSaveTradeData)
            {
                Task.Run(() => SaveTradeData());
            }

            if (syncEntrustStatus > 0)
            {
                Task.Run(() => SyncSelectedEntrustStatus());
            }
        }

        /// <summary>
        /// 查询篮子成分证券的价格
        /// </summary>
        /// <param name="b">篮子详细信息</param>
        /// <returns></returns>
        private decimal GetPrice(BasketImportEntrustInfo b)
        {
            // Turns the row's handicap label into a quote level for ComponentCode on the market
            // mapped from ExchangeType. The ten buy levels, the ten sell levels, the last price
            // and the previous close are supported.
            switch (b.EntrustHandicap)
            {
                case "买一价":
                    // The quote value is cast to decimal, so each case returns the quote as given
                    // by QuoteHelper.
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Buy1);
                case "买二价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Buy2);
                case "买三价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Buy3);
                case "买四价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Buy4);
                case "买五价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Buy5);
                case "买六价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Buy6);
                case "买七价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Buy7);
                case "买八价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Buy8);
                case "买九价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Buy9);
                case "买十价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Buy10);
                case "卖一价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Sell1);
                case "卖二价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Sell2);
                case "卖三价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Sell3);
                case "卖四价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Sell4);
                case "卖五价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Sell5);
                case "卖六价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Sell6);
                case "卖七价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Sell7);
                case "卖八价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Sell8);
                case "卖九价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Sell9);
                case "卖十价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.Sell10);
                case "最新价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.LastPrice);
                case "昨收价":
                    return (decimal)QuoteHelper.GetHandicapPrice(b.ComponentCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(b.ExchangeType), Handicap.PreClose);
                // Any other label, including null or an empty string, gives -1 instead of a quote.
                default:
                    return -1;
            }
        }

        /// <summary>
        /// 校验委托数量是否超过本地配置的最大委托数
        /// </summary>
        /// <param name="b">篮子详细信息</param>
        /// <param name="c">账户信息</param>
        /// <returns>true为验证通过，false未验证通过</returns>
        private bool CheckLocalMaxEntrustAmount(BasketImportEntrustInfo b, User c)
        {
            // The check passes unless the amount is strictly above the limit. For example, with a
            // limit of 1,000,000, an amount of 1,000,000 passes and 1,000,001 fails.
            var result = true;

            try
            {
                // The limit depends on the stock type derived from code and exchange, on the
                // exchange, on the entrust property and on the account's NodeType.
                var limitValue = TradeHelper.GetAmountMax(TradeHelperBase.GetStockType(b.ComponentCode, b.ExchangeType), b.ExchangeType, b.EntrustProp, c.NodeType);
                if (b.EntrustAmount > limitValue)
                {
                    result = false;
                }
            }
            catch
            {
                // Any exception, for example from a null account, counts as a failed check, so the
                // order is treated as over the limit.
                result = false;
            }

            return result;
        }
        #endregion

        #region 数据清理
        /// <summary>
        /// 清理应用内的数据
        /// </summary>
        private void Clear()
        {
            // With the rows gone, later algorithm events find no matching row and are dropped by
            // the handlers above.
            BasketComponentInfos.Clear();
            // Dropping the pending map means that a response for a request sent before the reset
            // can no longer be matched to a row.
            dicPendingOrder.Clear();
            hkEntrustInfos.Clear();
            entrustInfoDictionary.Clear();
            marginEntrustInfos.Clear();
            optionEntrustInfos.Clear();
            futuEntrustInfos.Clear();
            // The query view model's bag is replaced with a new empty instance, not emptied in
            // place.
            basketAutoImportQueryViewModel.basketImportEntrustBag = new ConcurrentBag<BasketImportEntrustInfo>();

            // The log line is written after all caches have been reset.
            LogHelper.LogInfo("重置缓存成功");
        }

        #endregion
    }
}
