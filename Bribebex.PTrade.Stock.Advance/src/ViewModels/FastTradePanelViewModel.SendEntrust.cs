/*
 * Holds the shared order steps of the fast buy/sell panel view model: per-side checks, order
 * sending, query request building and small event handlers. Nearly every method takes a side
 * character, where '1' selects the buy fields and any other value selects the sell fields. On
 * failure, each check shows a message box, moves FocusedElement to the field at fault, logs
 * through LogInfo and returns false, so the checks can be chained and stop at the first false.
 * SendEntrust then reads the same per-side properties to send one order, several split orders, or
 * one batch request. Snapshot pushes reach GetHandicapAndChangePrice, which refreshes the entrust
 * prices from a configured book level.
 */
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
            // The side picks which amount to test; any value other than '1' falls to the sell
            // amount.
            var amount = a == '1' ? EntrustAmountBuy : EntrustAmountSell;
            // Null and zero both count as missing, so a zero quantity is rejected here and never
            // reaches the later checks.
            if (amount == null || amount == 0)
            {
                MessageBox.Info("请输入委托数量!", "提示");
                FocusedElement = a == '1' ? FocusedElement.EntrustAmountBuy : FocusedElement.EntrustAmountSell;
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
            // checked against EtfStockTypes.
            if (!SettingService.Read<Boolean>("DisableCheckEntrustProp"))
            {
                // Only the buy side with a stock type listed in EtfStockTypes fails here.
                if (a == '1' && EtfStockTypes.Contains(StockTypeBuy))
                {

                    MessageBox.Info($"ETF不能申报置灰委托", "提示");
                    FocusedElement = a == '1' ? FocusedElement.StockCodeBuy : FocusedElement.StockCodeSell;
                    LogInfo("买入ETF不能申报置灰委托");
                    return false;
                }
                // Only a == '2' reaches this branch, so a side value that is neither '1' nor '2'
                // passes this method without any ETF check.
                if (a == '2' && EtfStockTypes.Contains(StockTypeSell))
                {
                    MessageBox.Info($"ETF不能申报置灰委托", "提示");
                    FocusedElement = a == '1' ? FocusedElement.StockCodeBuy : FocusedElement.StockCodeSell;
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
            // A missing snapshot or a zero previous close leaves no base for the price range, so
            // the user decides whether to go on without the range check.
            if (quoteSnapshot == null || quoteSnapshot.PreClose == 0)
            {
                // Yes lets the order through unchecked; any other answer fails the check and
                // focuses the price field.
                if (MessageBox.Confirm("未获取到证券行情静态信息，委托价格范围将无法校验，是否继续委托?",
                    "行情数据信息缺失") == MessageBoxResult.Yes) return true;
                FocusedElement = a == '1' ? FocusedElement.EntrustPriceBuy : FocusedElement.EntrustPriceSell;
                LogInfo("委托价格范围校验状况 失败");
                return false;

            }

            var isIllegal = false;
            // The buy side tests only an upper bound and the sell side tests only a lower bound.
            if (a == '1')
            {
                var preClose = (double)quoteSnapshot.PreClose;
                // Example: a previous close of 10.00 and a BuyPriceLimit() of 0.1 give an upper
                // limit of 11.00, so a buy price of 11.01 is illegal and 11.00 is not, within
                // DoubleGreaterThan's comparison.
                var upperLimit =(preClose) * (1 + BuyPriceLimit());

                // A null buy price becomes 0 and so never exceeds the upper limit.
                if (DoubleHelper.DoubleGreaterThan(EntrustPriceBuy.GetValueOrDefault(), upperLimit))
                {
                    isIllegal = true;
                }
            }
            else
            {
                var preClose = (double)quoteSnapshot.PreClose;
                // Example: a previous close of 10.00 and a SellPriceLimit() of 0.1 give a lower
                // limit of 9.00, so a sell price of 8.99 is illegal.
                var lowerLimit =(preClose)* (1 - SellPriceLimit());
                // A null sell price becomes 0, which is below any positive lower limit, so it
                // fails this check.
                if (DoubleHelper.DoubleLessThan(EntrustPriceSell.GetValueOrDefault(), lowerLimit))
                {
                    isIllegal = true;
                }
            }
            if (isIllegal)
            {
                MessageBox.Error("不符合最大申报价格限制", "错误提示");
                FocusedElement = a == '1' ? FocusedElement.EntrustPriceBuy : FocusedElement.EntrustPriceSell;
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
            // The buy side reads _currentEntrustAmountBuy while the sell side reads EntrustAmountSell. A null
            // amount compares false and passes this check.
            var amount = (a == '1' ? _currentEntrustAmountBuy : EntrustAmountSell);
            var maxSingleEntrustAmount = MaxSingleEntrustAmount();
            // The comparison is strict: with a limit of 1,000,000, exactly 1,000,000 passes and
            // 1,000,100 fails.
            if (amount > maxSingleEntrustAmount)
            {
                MessageBox.Error("下单数量超过最大申报数量限制", "错误提示");
                FocusedElement = a == '1' ? FocusedElement.EntrustAmountBuy : FocusedElement.EntrustAmountSell;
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

            // Unlike CheckIsIllegalPrice, a missing snapshot here passes with no prompt.
            var quoteSnapshot = QuoteHelper.GetSnapshot(prodCode, marketCode);
            if (quoteSnapshot != null)
            {
                // A price above UpPrice or below DownPrice asks for confirmation; a null price
                // becomes 0 and so falls below any positive DownPrice.
                if (DoubleHelper.DoubleGreaterThan(entrustPrice.GetValueOrDefault(), (double)quoteSnapshot.UpPrice) ||
                    DoubleHelper.DoubleLessThan(entrustPrice.GetValueOrDefault(), (double)quoteSnapshot.DownPrice))
                {
                    // Yes keeps the out-of-band price; any other answer fails and returns focus to
                    // the price field.
                    if (MessageBox.Confirm("报价超出涨跌停范围,是否继续委托?", "行情数据信息缺失") == MessageBoxResult.Yes) return true;
                    FocusedElement = a == '1' ? FocusedElement.EntrustPriceBuy : FocusedElement.EntrustPriceSell;
                    LogInfo("委托价格范围校验 失败");
                    return false;
                }
            }
            return true;
        }

        
        /// <summary>
        /// Builds the confirm view model from the side's fields and shows it modally; only a dialog
        /// result of exactly true counts as confirmed, so false and null both cancel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  Boolean ShowEntrustConfirmDialog(Char a)
        {
            // A null price falls back to GetDefaultEntrustPrice, the same fallback SendEntrust
            // uses, and a null amount is shown as 0; the buy amount is read from
            // _currentEntrustAmountBuy as in SendEntrust.
            var confirmVm = new ETFTrendSingleEntrustConfirmViewModel()
            {
                ExchangeType = a == '1' ? ExchangeTypeBuy : ExchangeTypeSell,
                StockCode = a == '1' ? StockCodeBuy : StockCodeSell,
                StockName = a == '1' ? stockNameBuy : stockNameSell,
                EntrustBS = a,
                EntrustProp = a == '1' ? EntrustPropBuy : EntrustPropSell,
                EntrustPrice = (a == '1' ? EntrustPriceBuy : EntrustPriceSell) ?? GetDefaultEntrustPrice(),
                EntrustAmount = (a == '1' ? _currentEntrustAmountBuy : EntrustAmountSell) ?? 0,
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
            // Only price and amount are cleared; the stock code stays, and ClearStockCode resets
            // it separately.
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
                // Drops the cached input-confirm data of the chosen side only.
                buyInputConfirm = null;
            }
            else
            {
                sellInputConfirm = null;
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
                // Only the code is reset; price and amount are left to ClearEntrustInfo.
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
            // Registers this view model as the receiver of snapshot pushes for the given product
            // and market.
            QuoteHelper.SubscribeSnapshot(quoteCode.ProdCode, quoteCode.MarketCode, this);
        }

        /// <summary>
        /// 启动固定快照轮询监控
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void StartSnapshotMonitor()
        {
            // ChartData runs on a thread-pool task that is not awaited, so this method returns at
            // once.
            var task = Task.Factory.StartNew(ChartData);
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
            // side and the IsBuyChanged flag is clear. With the setting set to 无, a manually entered
            // price is left alone.
            if (Check('1'))
            {
                if (snapshot.ProdCode == StockCodeBuy && exchangeType == ExchangeTypeBuy && !IsBuyChanged)
                {
                    // The setting is read on every snapshot, so a changed book level applies from
                    // the next update.
                    var buyHandicap = SettingService.Read<Handicap>("BuyEntrustPriceBasedOnHandicap");
                    if (buyHandicap != Handicap.None)
                    {
                        //获取买卖档位价格
                        EntrustPriceBuy = QuoteHelper.GetHandicapPrice(snapshot, buyHandicap);
                    }
                }
            }

            // The sell side uses the same rule, with its own setting and flag IsSellChanged.
            if (Check('2'))
            {
                if (snapshot.ProdCode == StockCodeSell && exchangeType == ExchangeTypeSell && !IsSellChanged)
                {
                    var sellHandicap = SettingService.Read<Handicap>("SellEntrustPriceBasedOnHandicap");
                    if (sellHandicap != Handicap.None)
                    {
                        //获取买卖档位价格
                        EntrustPriceSell = QuoteHelper.GetHandicapPrice(snapshot, sellHandicap);
                    }
                }
            }

        }

        /// <summary>
        /// Returns a label for the entrust kind, or an empty string when GetIsMarketEntrust is
        /// false; as a side effect it refreshes IsRegistration from special right index 4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private string CheckUserEntrustRightByStockAndExchangeType(string stockType, string exchangeType)
        {
            string entrustDesc = string.Empty;


            if (!TradeHelper.GetIsMarketEntrust(exchangeType, stockType, SecuUser.NodeType))
            {
                entrustDesc = "";
            }
            else
            {
                // IsRegistration set here is also read by SendEntrust and the confirm dialog, so
                // calling this method changes how they behave.
                IsRegistration = SpecialRightHelper.GetRightByIndex(4, "融资融券标识");
                entrustDesc = IsRegistration ? "信用普通委托" : "普通委托";

                // The stock type test wins over the exchange test; on SSE or SZSE the label
                // becomes the credit one even when IsRegistration is false.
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
            // The message carries this panel's GroupId together with the code.
            var message = new H5QuoteCodeMessage { QuoteCode = quoteCode, GroupId = GroupId };
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
        }

        /// <summary>
        /// 记录校验日志
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private void LogInfo(string message)
        {
            // Example: GroupId 3 and message "X" give "GroupId:3X,FocusedElement:..." with no
            // separator; FocusedElement is read at call time, so the checks set focus before
            // logging.
            LogHelper.LogInfo(string.Format("GroupId:{0}{1},FocusedElement:{2}", GroupId, message, FocusedElement), null);
        }

        /// <summary>
        /// 发送委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private void SendEntrust(Char a)
        {
            // All order fields are picked by side here, so the rest of the method is the same for
            // buy and sell.
            var stockType = a == '1' ? StockTypeBuy : StockTypeSell;
            var exchangeType = a == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var stockCode = a == '1' ? StockCodeBuy : StockCodeSell;

            // A null price falls back to the default price.
            var entrustPrice = (a == '1' ? EntrustPriceBuy : EntrustPriceSell) ?? GetDefaultEntrustPrice();
            var entrustProp = a == '1' ? EntrustPropBuy : EntrustPropSell;
            // The buy amount comes from _currentEntrustAmountBuy, not EntrustAmountBuy, the same way
            // AmountValidation and the confirm dialog read it.
            var entrustAmount = a == '1' ? _currentEntrustAmountBuy : EntrustAmountSell;


            // ETF stock types skip the price override below and keep the entered price.
            var isETF = stockType == ConstList.SecurityType.封闭式基金_ETF || stockType == ConstList.SecurityType.开放式基金_ETF;
            if (!isETF)
            {
                // A credit entrust needs a registered user, a prop in EntrustPropListPerISCM and
                // the SSE exchange, all three.
                var isCreditEntrust = IsRegistration && Constants.EntrustPropListPerISCM.Contains(entrustProp) &&
                   exchangeType == ExchangeType.Sse;
                // Other props listed in EntrustPropListPerBlock have their price replaced by the
                // default price, so the entered price is not sent for them.
                if (!isCreditEntrust && Constants.EntrustPropListPerBlock.Contains(entrustProp))
                {
                    entrustPrice = GetDefaultEntrustPrice();
                }

            }




            //拆单设置
            var splitAmount = SettingService.Read<Int32>("SplitAmount");
            // Amounts up to and including SplitAmount take the single-order branch; larger ones
            // are split.
            if (entrustAmount > splitAmount)
            {
                // GetSplitAmountList turns the total into the per-order amounts, and the length of
                // that list decides how many orders go out.
                List<Int32> result = TradeHelper.GetSplitAmountList(SplitTypeEnum.NoSplit, SplitModeEnum.SecuSplit, stockType, exchangeType, entrustProp, entrustAmount.Value, true, SecuUser.NodeType);
                var maxSplitAmount = SettingService.Read<int>("MaxSplitAmount");
                // Example: with MaxSplitAmount 10, a split into 12 parts stops here and no order
                // is sent.
                if (result.Count > maxSplitAmount)
                {
                    MessageBox.Error("拆单份数超过了最大限制,\r\n请到设置>常规设置页面,调整拆单设置的最大拆单份数或最大委托数量", "错误提示");
                    return;
                }

                //批量委托功能
                if (SettingService.Read<Boolean>("BuyScreenBatchTrade"))
                {
                    
                    // Batch mode packs all parts into one request made of parallel strings, one
                    // entry per part.
                    var request = new SecuBatchEntrustRequest(SecuUser);
                    request.EntrustNum = result.Count;
                    for (int i = 0; i < result.Count; i++)
                    {
                        // Exchange type, side and prop are appended with no separator, while code,
                        // price and amount each get CurrencyTradeCnDivide after every entry.
                        request.ExchangeTypeStr += exchangeType;
                        request.EntrustBsStr += a;
                        request.StockCodeStr += stockCode + Constants.CurrencyTradeCnDivide;
                        request.EntrustPriceStr += entrustPrice + Constants.CurrencyTradeCnDivide;
                        request.EntrustAmountStr += result[i] + Constants.CurrencyTradeCnDivide;
                        request.EntrustPropStr += entrustProp;

                    }

                    SecuBatchEntrust(request);
                }
                else
                {

                    for (int i = 0; i < result.Count; i++)
                    {

                        // Without batch mode each part is sent as its own order with the same
                        // code, price and prop.
                        var request = new EntrustRequest(SecuUser)
                        {
                            OpEntrustWay = SendWay,
                            ExchangeType = exchangeType,
                            StockCode = stockCode,
                            EntrustPrice = entrustPrice,
                            EntrustAmount = result[i],
                            EntrustBs = a,
                            EntrustProp = entrustProp,
                            PtEntrustSrc = TradeMenuId,
                            OpStation = HostName
                        };
                        // Each order gets a fresh request id, and ErrorMsgLists maps that id to a
                        // label built from code, side and part amount.
                        int orderID = RequestId.New();
                        string msg = ($"委托{stockCode}_{(a == '1' ? "买入" : "卖出")}_{result[i]}");
                        ErrorMsgLists.TryAdd(orderID, msg);
                        // The call's result is not awaited, so all parts are issued one after
                        // another without waiting for replies.
                        SecuUser.Api.EntrustAsync(request, orderID);
                    }

                    // The split-count notice appears only when CheckValue() is true.
                    if (CheckValue())
                    {
                        MessageBox.Info($"已拆分为{result.Count}笔委托，请在委托流水中查看", "提示");
                    }
                }

            }
            else
            {
                // The unsplit order sends the whole amount as one request, with the same id and
                // label bookkeeping as a split part.
                var request = new EntrustRequest(SecuUser)
                {
                    OpEntrustWay = SendWay,
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustPrice = entrustPrice,
                    EntrustAmount = entrustAmount.Value,
                    EntrustBs = a,
                    EntrustProp = entrustProp,
                    PtEntrustSrc = TradeMenuId,
                    OpStation = HostName
                };

                int orderID = RequestId.New();
                string msg = ($"委托{stockCode}_{(a == '1' ? "买入" : "卖出")}_{entrustAmount.Value}");
                ErrorMsgLists.TryAdd(orderID, msg);
                SecuUser.Api.EntrustAsync(request, orderID);
                if (CheckValue())
                {
                    // The notice is shown right after the request is issued, and only when
                    // CheckValue() is true.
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
            // Awaits the batch reply; its Result is used here only for its count.
            var response = await SecuUser.Api.SecuBatchEntrust(request);
            var infoList = response.Result.Select(f => f);
            var maxSingleBatchEntrustCount = SettingService.Read<Int32>("MaxSingleBatchEntrustCount");
            // Example: with a limit of 20, a reply of 25 results shows the over-limit notice,
            // while 20 or fewer show the success notice.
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

            // The stock account is looked up for the exchange before the rest of the request is
            // filled.
            request.StockAccount = await SecuUser.TradeData.GetStockAccountInfo(exchangeType);
            request.FundAccount = this.SecuUser.FundAccount;
            request.ExchangeType = exchangeType;
            request.OpStation = this.HostName;
            request.StockCode = stockCode;
            request.OpStation = HostName;
            request.EntrustProp = entrustProp;

            // The reply is returned as is, without checking it here.
            var response = await SecuUser.Api.InputConfirm(request);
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
            request.StockAccount = await SecuUser.TradeData.GetStockAccountInfo(exchangeType);
            request.FundAccount = this.SecuUser.FundAccount;
            request.ExchangeType = exchangeType;
            request.OpStation = this.HostName;
            request.StockCode = stockCode;
            request.EntrustPrice = price;
            request.OpStation = HostName;
            request.EntrustProp = entrustProp;
            // Cash is the default fund prop; the USD and HKD stock codes switch it to the money
            // fund prop.
            request.FundProp = CurrencyTrade.FundPropCash;
            if (stockCode == CurrencyTrade.USDStockCode || stockCode == CurrencyTrade.HKDStockCode)
            {
                request.FundProp = CurrencyTrade.FundPropMoneyFund;

            }
            var response = await SecuUser.Api.QueryEnableBuy(request);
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
            // Nothing is cleared while the buy prop is empty.
            if (string.IsNullOrEmpty(EntrustPropBuy))
            {
                return;
            }
            // Clears both price and amount of the buy side, not only the price.
            ClearEntrustInfo('1');
            

        }

        /// <summary>
        /// 双击证券卖出价清空价格
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void DoubleClickSellEntrustProp()
        {
            // Nothing is cleared while the sell prop is empty.
            if (string.IsNullOrEmpty(EntrustPropSell))
            {
                return;
            }
            // Clears both price and amount of the sell side.
            ClearEntrustInfo('2');

        }
 


        #endregion

        #region Override

        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void OnSecuEntrustUpdated(SecuEntrustUpdateMessage obj)
        {

            // Each entrust update is appended to the collection as it arrives.
            _quickEntrustInfoCollection.Add(obj.EntrustInfo);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        
        private  void OnReceivedConfigChangedMsg(ConfigChangedMessage message)
        {

            // The config message is passed straight on to OnSearchGridRelationChanged.
            OnSearchGridRelationChanged(message);


        }



        #endregion





    }
}
