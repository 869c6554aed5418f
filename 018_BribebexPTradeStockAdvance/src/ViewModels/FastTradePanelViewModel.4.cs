using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;
using MessageBoxResult = Bribebex.WPF.Core.MessageBoxResult;



namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 快速买卖Panel ViewModel
    /// </summary>
    public partial class FastTradePanelViewModel : ToolPlugin
    {

        #region CommonOperation

        /// <summary>
        /// 委托数量校验
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  Boolean EntrustAmountValidation(Char a)
        {
            var amount = a == '1' ? EntrustAmountBuy : EntrustAmountSell;
            // Both null and 0 are treated as a missing amount.
            if (amount == null || amount == 0)
            {
                MessageBox.Info("请输入委托数量!", "提示");
                FocusedElement = a == '1' ? FocusedElement.FastTradePanelViewModel_EntrustAmountBuy : FocusedElement.FastTradePanelViewModel_EntrustAmountSell;
                LogInfo("委托或拆单校验状况 失败");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查置灰
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  Boolean CheckEntrustProp(Char a)
        {
            // The setting switches the whole ETF prop check off. Only the side given by a is
            // checked against MiBjPWuqsR.
            if (!SettingService.Read<Boolean>("DisableCheckEntrustProp"))
            {
                if (a == '1' && MiBjPWuqsR.Contains(StockTypeBuy))
                {

                    MessageBox.Info($"ETF不能申报置灰委托", "提示");
                    FocusedElement = a == '1' ? FocusedElement.FastTradePanelViewModel_QuoteCodeBuy : FocusedElement.FastTradePanelViewModel_QuoteCodeSell;
                    LogInfo("买入ETF不能申报置灰委托");
                    return false;
                }
                if (a == '2' && MiBjPWuqsR.Contains(StockTypeSell))
                {
                    MessageBox.Info($"ETF不能申报置灰委托", "提示");
                    // Inside this branch a is always '2', so focus always goes to the sell code.
                    FocusedElement = a == '1' ? FocusedElement.FastTradePanelViewModel_QuoteCodeBuy : FocusedElement.FastTradePanelViewModel_QuoteCodeSell;
                    LogInfo("卖出ETF不能申报置灰委托");
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// 检查涨跌停
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  Boolean CheckIsIllegalPrice(Char a)
        {
            var prodCode = a == '1' ? QuoteCodeBuy.ProdCode : QuoteCodeSell.ProdCode;
            var marketCode = a == '1' ? QuoteCodeBuy.MarketCode : QuoteCodeSell.MarketCode;
            var quoteSnapshot = QuoteHelper.GetSnapshot(prodCode, marketCode);
            // A missing snapshot or a zero PreClose makes the range check meaningless, because
            // every limit would be 0. The user decides whether to go on, and "Yes" skips the price
            // range check entirely.
            if (quoteSnapshot == null || quoteSnapshot.PreClose == 0)
            {
                if (MessageBox.Confirm("未获取到证券行情静态信息，委托价格范围将无法校验，是否继续委托?",
                    "行情数据信息缺失") == MessageBoxResult.Yes) return true;
                FocusedElement = a == '1' ? FocusedElement.FastTradePanelViewModel_EntrustPriceBuy : FocusedElement.FastTradePanelViewModel_EntrustPriceSell;
                LogInfo("委托价格范围校验状况 失败");
                return false;

            }

            var flag = false;
            if (a == '1')
            {
                var preClose = (double)quoteSnapshot.PreClose;
                var upperLimit =(preClose) * (1 + W7YjuaeMtf());

                // Buy side only checks the upper bound: a buy above PreClose * (1 + ratio) is
                // rejected. For example, PreClose 10.00 and ratio 0.10 give a limit of 11.00, so a
                // price of 11.01 fails. A null buy price is compared as 0 and passes.
                if (DoubleHelper.DoubleGreaterThan(EntrustPriceBuy.GetValueOrDefault(), upperLimit))
                {
                    flag = true;
                }
            }
            else
            {
                var preClose = (double)quoteSnapshot.PreClose;
                // Sell side only checks the lower bound: a sell below PreClose * (1 - ratio) is
                // rejected. For example, PreClose 10.00 and ratio 0.10 give a limit of 9.00. A
                // null sell price is compared as 0, so it fails whenever the limit is positive.
                var lowerLimit =(preClose)* (1 - Xw7jjSoIxq());
                if (DoubleHelper.DoubleLessThan(EntrustPriceSell.GetValueOrDefault(), lowerLimit))
                {
                    flag = true;
                }
            }
            if (flag)
            {
                MessageBox.Error("不符合最大申报价格限制", "错误提示");
                FocusedElement = a == '1' ? FocusedElement.FastTradePanelViewModel_EntrustPriceBuy : FocusedElement.FastTradePanelViewModel_EntrustPriceSell;
                LogInfo("委托价格范围校验状况 失败");
                return false;
            }
            return true;

        }

        /// <summary>
        /// 买卖校验
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  Boolean AmountValidation(Char a)
        {
            // The buy side reads cTxj7Rh6SH while the sell side reads EntrustAmountSell. A null
            // amount compares false and passes this check.
            var amount = (a == '1' ? cTxj7Rh6SH : EntrustAmountSell);
            var maxSingleEntrustAmount = vrkjJnONfk();
            if (amount > maxSingleEntrustAmount)
            {
                MessageBox.Error("下单数量超过最大申报数量限制", "错误提示");
                FocusedElement = a == '1' ? FocusedElement.FastTradePanelViewModel_EntrustAmountBuy : FocusedElement.FastTradePanelViewModel_EntrustAmountSell;
                LogInfo("委托数量最大申报限制校验状况 失败");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查LimitPrice
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  Boolean CheckLimitPrice(Char a)
        {
            var prodCode = a == '1' ? QuoteCodeBuy.ProdCode : QuoteCodeSell.ProdCode;
            var marketCode = a == '1' ? QuoteCodeBuy.MarketCode : QuoteCodeSell.MarketCode;
            var entrustPrice = a == '1' ? EntrustPriceBuy : EntrustPriceSell;

            var quoteSnapshot = QuoteHelper.GetSnapshot(prodCode, marketCode);
            if (quoteSnapshot != null)
            {
                // The check only runs when a snapshot exists; with no snapshot the price passes
                // unchecked. Going above UpPrice or below DownPrice only asks for confirmation and
                // does not reject outright.
                if (DoubleHelper.DoubleGreaterThan(entrustPrice.GetValueOrDefault(), (double)quoteSnapshot.UpPrice) ||
                    DoubleHelper.DoubleLessThan(entrustPrice.GetValueOrDefault(), (double)quoteSnapshot.DownPrice))
                {
                    if (MessageBox.Confirm("报价超出涨跌停范围,是否继续委托?", "行情数据信息缺失") == MessageBoxResult.Yes) return true;
                    FocusedElement = a == '1' ? FocusedElement.FastTradePanelViewModel_EntrustPriceBuy : FocusedElement.FastTradePanelViewModel_EntrustPriceSell;
                    LogInfo("委托价格范围校验 失败");
                    return false;
                }
            }
            return true;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  Boolean ShowEntrustConfirmDialog(Char a)
        {
            // The dialog gets the same fallback price and amount that SendEntrust uses, so the
            // user confirms what is actually sent. Only a true result counts as confirmed; false
            // or null cancels.
            var confirmVm = new ETFTrendSingleEntrustConfirmViewModel()
            {
                ExchangeType = a == '1' ? ExchangeTypeBuy : ExchangeTypeSell,
                StockCode = a == '1' ? StockCodeBuy : StockCodeSell,
                StockName = a == '1' ? FUKjpDFaum : hYVjOxMyg7,
                EntrustBS = a,
                EntrustProp = a == '1' ? EntrustPropBuy : EntrustPropSell,
                EntrustPrice = (a == '1' ? EntrustPriceBuy : EntrustPriceSell) ?? y5rjcqV1mR(),
                EntrustAmount = (a == '1' ? cTxj7Rh6SH : EntrustAmountSell) ?? 0,
                StockType = a == '1' ? StockTypeBuy : StockTypeSell,
                IsRegistration = IsRegistration
            };
            var result = WindowManager.ShowDialog(confirmVm);
            return result == true;
        }

        /// <summary>
        /// 清空买入信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void ClearEntrustInfo(Char a)
        {
            if (a == '1')
            {
                EntrustPriceBuy = null;
                EntrustAmountBuy = null;
            }
            else
            {
                EntrustPriceSell = null;
                EntrustAmountSell = null;
            }

        }

        /// <summary>
        /// 清理确认界面
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void ClearConfirmScreen(Char a)
        {
            if (a == '1')
            {
                MpZjkKF08d = null;
            }
            else
            {
                oZjjz7O1UZ = null;
            }
        }

        /// <summary>
        /// 清理上次使用的证券信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void ClearStockCode(Char a)
        {
            if (a == '1')
            {
                this.StockCodeBuy = null;
            }
            else
            {
                this.StockCodeSell = null;
            }
        }

        /// <summary>
        /// 价格监控
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void Subscribe(QuoteCode quoteCode)
        {
            QuoteHelper.SubscribeSnapshot(quoteCode.ProdCode, quoteCode.MarketCode, this);
        }

        /// <summary>
        /// 启动固定快照轮询监控
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void StartSnapshotMonitor()
        {
            var task = Task.Factory.StartNew(PYjjyiv29X);
        }

        /// <summary>
        /// 设置委托价格
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void GetHandicapAndChangePrice(QuoteSnapshot snapshot)
        {
            //更新快照设置对应委托价格
            var exchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(snapshot.MarketCode);
            // The buy price only follows the snapshot when the code and exchange match the buy
            // side and the dZ2jf0mKUX flag is clear. With the setting set to 无, a manually entered
            // price is left alone.
            if (gGM90CLyM7('1'))
            {
                if (snapshot.ProdCode == StockCodeBuy && exchangeType == ExchangeTypeBuy && !dZ2jf0mKUX)
                {
                    var buyHandicap = SettingService.Read<Handicap>("BuyEntrustPriceBasedOnHandicap");
                    if (buyHandicap != Handicap.无)
                    {
                        //获取买卖档位价格
                        EntrustPriceBuy = QuoteHelper.GetHandicapPrice(snapshot, buyHandicap);
                    }
                }
            }

            // The sell side uses the same rule, with its own setting and flag D624vCKZO4.
            if (gGM90CLyM7('2'))
            {
                if (snapshot.ProdCode == StockCodeSell && exchangeType == ExchangeTypeSell && !D624vCKZO4)
                {
                    var sellHandicap = SettingService.Read<Handicap>("SellEntrustPriceBasedOnHandicap");
                    if (sellHandicap != Handicap.无)
                    {
                        //获取买卖档位价格
                        EntrustPriceSell = QuoteHelper.GetHandicapPrice(snapshot, sellHandicap);
                    }
                }
            }

        }

        /// <summary>
        /// 获得成功委托的证券列表
        /// </summary>
        /// <param name="entrustBuyPrice"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private Task<int> WhenGetAllEntrustListAsync(double entrustBuyPrice)
        {
            var taskS = new TaskCompletionSource<int>();


            // The blocking wait runs on a pool thread so the UI stays responsive. The task only
            // completes once OnSecuEntrustUpdated has queued an item, and it waits with no
            // timeout.
            Task.Factory.StartNew(() =>
            {
                // Under this right no query is sent; the method only waits for the next pushed
                // entrust update.
                if (SpecialRightHelper.GetRightByIndex(12, "单台保廖券商定义"))
                {
                    do
                    {
                        Thread.Sleep(20);
                    } while (A3Kj6pcsQH.Count == 0);

                    // Take removes the item, so each pushed update is used by one waiter only.
                    taskS.SetResult(A3Kj6pcsQH.Take().DataSet.Tables.GetRowCount());
                    return;
                }

                int orderId = RequestId.New();
                var request = new EntrustQryRequest(SecuUser);
                request.StockAccount = this.SecuUser.CurAccount?.StockAccount;
                request.Flag = true;
                request.OpEntrustWay = '1';
                request.OpStation = this.DhvjnJTJRI;
                request.StartEntrustTime = TradeHelper.GetCurrentDateTimeByTrade("stime");
                request.EntrustDate = TradeHelper.GetCurrentDateTimeByTrade("date");

                // The text is stored against the id before the query goes out. The id is not
                // passed to EntrustQueryAsync.
                hWMjsCy4W6.TryAdd(orderId, $"委托全部查询_价格{entrustBuyPrice}");

                SecuUser.Api.EntrustQueryAsync(request);

                do
                {
                    Thread.Sleep(20);
                } while (A3Kj6pcsQH.Count == 0);

                taskS.SetResult(A3Kj6pcsQH.Take().DataSet.Tables.GetRowCount());

            });

            return taskS.Task;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private string CheckUserEntrustRightByStockAndExchangeType(string stockType, string exchangeType)
        {
            string entrustDesc = string.Empty;


            // When the pair is not a market entrust, the result is an empty description and
            // IsRegistration is left unchanged.
            if (!TradeHelper.GetIsMarketEntrust(exchangeType, stockType, SecuUser.NodeType))
            {
                entrustDesc = "";
            }
            else
            {
                // IsRegistration is refreshed here as a side effect and is later read by
                // SendEntrust and the confirm dialog.
                IsRegistration = SpecialRightHelper.GetRightByIndex(4, "融资融券标识");
                entrustDesc = IsRegistration ? "信用普通委托" : "普通委托";

                if (stockType == ConstList.SecurityType.促进机构)
                {
                    entrustDesc = "机构买卖";
                }
                else if (exchangeType == ExchangeType.Sse || exchangeType == ExchangeType.Szse)
                {
                    entrustDesc = "信用普通委托";
                }
            }

            return entrustDesc;
        }

        /// <summary>
        /// 发布行情代码
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private void PublishQuoteCode(QuoteCode quoteCode)
        {
            var message = new H5QuoteCodeMessage { QuoteCode = quoteCode, GroupId = GroupId };
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
        }

        /// <summary>
        /// 记录校验日志
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private void LogInfo(string message)
        {
            // GroupId and the message are joined with no separator, and the current focused
            // element is added to help trace which field failed.
            LogHelper.LogInfo(string.Format("GroupId:{0}{1},FocusedElement:{2}", GroupId, message, FocusedElement), null);
        }

        /// <summary>
        /// 发送委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private void SendEntrust(Char a)
        {
            var stockType = a == '1' ? StockTypeBuy : StockTypeSell;
            var exchangeType = a == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var stockCode = a == '1' ? StockCodeBuy : StockCodeSell;

            // A null entered price falls back to the same default the confirm dialog shows, so the
            // dialog and the order agree.
            var entrustPrice = (a == '1' ? EntrustPriceBuy : EntrustPriceSell) ?? y5rjcqV1mR();
            var entrustProp = a == '1' ? EntrustPropBuy : EntrustPropSell;
            // The buy amount comes from cTxj7Rh6SH, not EntrustAmountBuy, the same way
            // AmountValidation and the confirm dialog read it.
            var entrustAmount = a == '1' ? cTxj7Rh6SH : EntrustAmountSell;


            var isETF = stockType == ConstList.SecurityType.封闭式基金_ETF || stockType == ConstList.SecurityType.开放式基金_ETF;
            if (!isETF)
            {
                // The credit case needs all three conditions at once: registration, a prop in
                // EntrustPropListPerISCM, and the Shanghai exchange.
                var isCreditEntrust = IsRegistration && Constants.EntrustPropListPerISCM.Contains(entrustProp) &&
                   exchangeType == ExchangeType.Sse;
                // Outside the credit case, props in EntrustPropListPerBlock override any entered
                // price with the default price. ETFs keep the entered price.
                if (!isCreditEntrust && Constants.EntrustPropListPerBlock.Contains(entrustProp))
                {
                    entrustPrice = y5rjcqV1mR();
                }

            }




            //拆单设置
            var splitAmount = SettingService.Read<Int32>("SplitAmount");
            // The split only happens when the amount is strictly greater than SplitAmount. An
            // amount equal to SplitAmount goes out as one order. A null amount compares false and
            // falls through to the single order path, where .Value would throw.
            if (entrustAmount > splitAmount)
            {
                List<Int32> result = TradeHelper.GetSplitAmountList(SplitTypeEnum.FAST, SplitModeEnum.Manual, stockType, exchangeType, entrustProp, entrustAmount.Value, true, SecuUser.NodeType);
                var maxSplitAmount = SettingService.Read<int>("MaxSplitAmount");
                // The order is rejected as a whole before anything is sent, so a split list over
                // the limit never submits a partial set of orders.
                if (result.Count > maxSplitAmount)
                {
                    MessageBox.Error("拆单份数超过了最大限制,\r\n请到设置>常规设置页面,调整拆单设置的最大拆单份数或最大委托数量", "错误提示");
                    return;
                }

                //批量委托功能
                if (SettingService.Read<Boolean>("BuyScreenBatchTrade"))
                {
                    
                    // Every field string gets one entry per split, so the batch strings stay
                    // aligned by index. Stock code, price and amount carry the divider after each
                    // entry. Exchange type, direction and prop are appended with nothing in
                    // between.
                    var request = new SecuBatchEntrustRequest(SecuUser);
                    request.EntrustNum = result.Count;
                    for (int i = 0; i < result.Count; i++)
                    {
                        request.ExchangeTypeStr += exchangeType;
                        request.EntrustBsStr += a;
                        request.StockCodeStr += stockCode + Constants.CurrencyTradeCnDivide;
                        request.EntrustPriceStr += entrustPrice + Constants.CurrencyTradeCnDivide;
                        request.EntrustAmountStr += result[i] + Constants.CurrencyTradeCnDivide;
                        request.EntrustPropStr += entrustProp;

                    }

                    BatchEntrust(request);
                }
                else
                {

                    // Each split gets its own request id and log text so each response can be
                    // matched. The loop does not stop if one send fails, because EntrustAsync is
                    // not awaited.
                    for (int i = 0; i < result.Count; i++)
                    {

                        var request = new EntrustRequest(SecuUser)
                        {
                            OpEntrustWay = F8KjHIultl,
                            ExchangeType = exchangeType,
                            StockCode = stockCode,
                            EntrustPrice = entrustPrice,
                            EntrustAmount = result[i],
                            EntrustBs = a,
                            EntrustProp = entrustProp,
                            PtEntrustSrc = TradeMenuId,
                            OpStation = DhvjnJTJRI
                        };
                        int orderID = RequestId.New();
                        string msg = ($"委托{stockCode}_{(a == '1' ? "买入" : "卖出")}_{result[i]}");
                        hWMjsCy4W6.TryAdd(orderID, msg);
                        SecuUser.Api.EntrustAsync(request, orderID);
                    }

                    if (nFTjQNr1kp())
                    {
                        MessageBox.Info($"已拆分为{result.Count}笔委托，请在委托流水中查看", "提示");
                    }
                }

            }
            else
            {
                var request = new EntrustRequest(SecuUser)
                {
                    OpEntrustWay = F8KjHIultl,
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustPrice = entrustPrice,
                    EntrustAmount = entrustAmount.Value,
                    EntrustBs = a,
                    EntrustProp = entrustProp,
                    PtEntrustSrc = TradeMenuId,
                    OpStation = DhvjnJTJRI
                };

                int orderID = RequestId.New();
                string msg = ($"委托{stockCode}_{(a == '1' ? "买入" : "卖出")}_{entrustAmount.Value}");
                hWMjsCy4W6.TryAdd(orderID, msg);
                SecuUser.Api.EntrustAsync(request, orderID);
                if (nFTjQNr1kp())
                {
                    MessageBox.Info($"数量{entrustAmount.Value}未超过最大单笔委托数量，委托成功", "提示");

                }


            }




        }

        /// <summary>
        /// 批量委托结果处理
        /// </summary>
        /// <param name="request"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private async void BatchEntrust(SecuBatchEntrustRequest request)
        {
            var response = await SecuUser.Api.SecuBatchEntrustAsync(request);
            var infoList = response.Cast<SecuBatchEntrustResponse>().Select(f => f);
            var maxSingleBatchEntrustCount = SettingService.Read<Int32>("MaxSingleBatchEntrustCount");
            // The count is checked after the batch has already been sent, so exceeding the limit
            // only produces a message.
            if (infoList.Count() > maxSingleBatchEntrustCount)
            {
                MessageBox.Info($"拆单数{infoList.Count()}超过批量委托上限{maxSingleBatchEntrustCount},请在\r\n系统设置>订单拆分页签 修改批量委托上限", "提示");
            }
            else
            {
                MessageBox.Info($"成功拆分成{infoList.Count()}笔委托，委托成功", "提示");

            }

        }

        /// <summary>
        /// 获取委托输入确认信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private async Task<Reply<InputConfirmResponse>> GetAmountInputConfirm(string exchangeType, string stockCode, string entrustProp)
        {
            var request = new InputConfirmRequest(SecuUser);

            request.StockAccount = this.SecuUser.CurAccount?.StockAccount;
            request.FundAccount = this.SecuUser.CurAccount?.FundAccount;
            request.ExchangeType = exchangeType;
            request.OpStation = this.DhvjnJTJRI;
            request.StockCode = stockCode;
            request.OpStation = DhvjnJTJRI;
            request.EntrustProp = entrustProp;

            var response = await SecuUser.Api.InputSbmtConfirmQueryAsync(request);
            return response;

        }

        /// <summary>
        /// 委托买入获取可买数量
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private async Task<Reply<EnableBuyQryResponse>> GetEnableBuyQry(string exchangeType, string stockCode, double price, string entrustProp)
        {
            var request = new EnableBuyQryRequest(SecuUser);
            request.StockAccount = this.SecuUser.CurAccount?.StockAccount;
            request.FundAccount = this.SecuUser.CurAccount?.FundAccount;
            request.ExchangeType = exchangeType;
            request.OpStation = this.DhvjnJTJRI;
            request.StockCode = stockCode;
            request.Price = price;
            request.OpStation = DhvjnJTJRI;
            request.EntrustProp = entrustProp;
            request.FundProp = CurrencyTrade.FundPropCash;
            // Currency stock codes query available funds with the money fund prop instead of cash.
            if (stockCode == CurrencyTrade.USDStockCode || stockCode == CurrencyTrade.HKDStockCode)
            {
                request.FundProp = CurrencyTrade.FundPropMoneyFund;

            }
            var response = await SecuUser.Api.EnableBuyQryAsync(request);
            return response;

        }

        #endregion

        #region PropertyChanged



        /// <summary>
        /// 双击证券买入价清空价格
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void DoubleClickBuyEntrustProp()
        {
            // Nothing happens when no prop is selected.
            if (string.IsNullOrEmpty(EntrustPropBuy))
            {
                return;
            }
            slN95LtiDw('1');
            

        }

        /// <summary>
        /// 双击证券卖出价清空价格
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void DoubleClickSellEntrustProp()
        {
            if (string.IsNullOrEmpty(EntrustPropSell))
            {
                return;
            }
            slN95LtiDw('2');

        }
 


        #endregion

        #region Override

        /// <summary>
        /// Each entrust update is queued for WhenGetAllEntrustListAsync to pick up.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void OnSecuEntrustUpdated(SecuEntrustUpdateMessage obj)
        {

            A3Kj6pcsQH.Add(obj.EntrustInfo);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void OnReceivedConfigChangedMsg(ConfigChangedMessage message)
        {

            pR09ry4pMd(message);


        }



        #endregion





    }
}
