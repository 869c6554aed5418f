/*
 * Supports a quick order panel with a buy side ('1') and a sell side ('2'). Each side-aware method
 * takes the side char and reads or writes that side's properties; if/else methods treat any char
 * other than '1' as sell. Default prices come from a snapshot level chosen in settings, and
 * default amounts come from settings capped by the available amount. Step, unit and precision
 * values come from TradeHelper using the side's current stock and exchange types. A rehearsal
 * request stores a confirm response that Validate_InputConfirm later requires, and each validator
 * shows a message, moves focus and returns false on failure.
 */
using System.Threading.Tasks;
using System;
using System.ComponentModel.Composition;
using TORREBEX.Log;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.Core;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class QuickEntrustViewModel : ToolPlugin
    {
        #region Private

        /// <summary>
        /// 获取委托价格
        /// </summary>
        private double? GetEntrustPrice(char entrustBs)
        {
            #region 委托价
            // Stays null when the side's handicap setting is None, the side has no quote code, the
            // snapshot is null, or the handicap value matches no case below.
            double? entrustPrice = null;
            // Key20 is read for buy; any other char reads Key21.
            Handicap handicap = entrustBs == '1' ? SettingService.Read<Handicap>(SysSettingKeys.Key20)
                   : SettingService.Read<Handicap>(SysSettingKeys.Key21);
            if (handicap != Handicap.None && (entrustBs == '1' ? QuoteCodeBuy : QuoteCodeSell) != null)
            {
                // entrustPrice is only assigned inside this callback, so the returned value
                // includes it only when GetSnapshot runs the callback before it returns; otherwise
                // null is returned.
                QuoteHelper.GetSnapshot(entrustBs == '1' ? StockCodeBuy : StockCodeSell,
                    entrustBs == '1' ? QuoteCodeBuy?.MarketCode : QuoteCodeSell?.MarketCode,
                    snapshot =>
                    {
                        #region
                        if (snapshot != null)
                        {
                            // Logs both sides' product codes whichever side asked, followed by the
                            // side's snapshot prices.
                            Logger.Info($"快速委托GetSnapshot返回价格:{entrustBs}:{QuoteCodeBuy?.ProdCode}:{QuoteCodeSell?.ProdCode}:{(entrustBs == '1' ? QuoteCodeBuy?.MarketCode : QuoteCodeSell?.MarketCode)}" +
                                $"BS:{entrustBs}最新价:{snapshot.Latest}涨停：{snapshot.UpPrice}，跌停：{snapshot.DownPrice} 最小价格变动单位:{snapshot.PriceBase}");


                            // Pan5 to Pan1 pick the Nth buy level for buy and the Nth sell level
                            // for sell; for example, Pan3 with '2' gives SellPrice3. New,
                            // UpperLimit and LimitDown use the same field for both sides, and a
                            // side char other than '1' or '2' leaves the price null.
                            switch (handicap)
                            {
                                case Handicap.Pan5:
                                    switch (entrustBs)
                                    {
                                        case '1':
                                            entrustPrice = (double?)(snapshot?.BuyPrice5);
                                            break;
                                        case '2':
                                            entrustPrice = (double?)(snapshot?.SellPrice5);
                                            break;
                                    }
                                    break;
                                case Handicap.Pan4:
                                    switch (entrustBs)
                                    {
                                        case '1':
                                            entrustPrice = (double?)(snapshot?.BuyPrice4);
                                            break;
                                        case '2':
                                            entrustPrice = (double?)(snapshot?.SellPrice4);
                                            break;
                                    }
                                    break;
                                case Handicap.Pan3:
                                    switch (entrustBs)
                                    {
                                        case '1':
                                            entrustPrice = (double?)(snapshot?.BuyPrice3);
                                            break;
                                        case '2':
                                            entrustPrice = (double?)(snapshot?.SellPrice3);
                                            break;
                                    }
                                    break;
                                case Handicap.Pan2:
                                    switch (entrustBs)
                                    {
                                        case '1':
                                            entrustPrice = (double?)(snapshot?.BuyPrice2);
                                            break;
                                        case '2':
                                            entrustPrice = (double?)(snapshot?.SellPrice2);
                                            break;
                                    }
                                    break;
                                case Handicap.Pan1:
                                    switch (entrustBs)
                                    {
                                        case '1':
                                            entrustPrice = (double?)(snapshot?.BuyPrice1);
                                            break;
                                        case '2':
                                            entrustPrice = (double?)(snapshot?.SellPrice1);
                                            break;
                                    }
                                    break;
                                case Handicap.New:
                                    switch (entrustBs)
                                    {
                                        case '1':
                                            entrustPrice = (double?)(snapshot?.Latest);
                                            break;
                                        case '2':
                                            entrustPrice = (double?)(snapshot?.Latest);
                                            break;
                                    }
                                    break;
                                case Handicap.UpperLimit:
                                    switch (entrustBs)
                                    {
                                        case '1':
                                            entrustPrice = (double?)(snapshot?.UpPrice);
                                            break;
                                        case '2':
                                            entrustPrice = (double?)(snapshot?.UpPrice);
                                            break;
                                    }
                                    break;
                                case Handicap.LimitDown:
                                    switch (entrustBs)
                                    {
                                        case '1':
                                            entrustPrice = (double?)(snapshot?.DownPrice);
                                            break;
                                        case '2':
                                            entrustPrice = (double?)(snapshot?.DownPrice);
                                            break;
                                    }
                                    break;
                            }
                        }
                        #endregion
                    });
            }

            #endregion
            return entrustPrice;

        }
        /// <summary>
        /// 获取委托数量
        /// </summary>
        private int? GetEntrustAmount(char entrustBs)
        {
            #region 
            // All inputs below are picked per side, so the sell side uses the sell price, interval
            // and available amount.
            int? entrustAmount = 0;
            // The available amount is the upper cap on the result and also the sell fallback when
            // no fixed sell amount is set.
            int? enableAmount = entrustBs == '1' ? EnableAmountBuy : EnableAmountSell;
            var entrustBuyPrice = entrustBs == '1' ? EntrustPriceBuy : EntrustPriceSell;
            var stockType = entrustBs == '1' ? StockTypeBuy : StockTypeSell;
            var exchangeType = entrustBs == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var entrustAmountInterval = entrustBs == '1' ? EntrustAmountBuyInterval : EntrustAmountSellInterval;

            //买入全仓
            var isBuyFullPosition = SettingService.Read<bool>("QuickEntrustBuyUnable");
            // The fixed money setting applies to either side whenever it is positive and buy full
            // position does not take precedence.
            var StockBuyMoney = SettingService.Read<double>("QuickEntrustFixedMoney");

            var Buy_KZZ_Amount = SettingService.Read<int>("QuickEntrustFixedAmountBuy");

            var Sell_Etf_Amount = SettingService.Read<int>("QuickEntrustFixedAmountSell");

            // Priority is full-position buy first, then fixed money, then fixed amounts. For
            // example, money 10000 at price 12.3 gives 813.008, which the int cast truncates to
            // 813; a null price makes the division null, and that later becomes 0.
            if (entrustBs == '1' && isBuyFullPosition)
            {
                entrustAmount = EnableAmountBuy;
            }
            else if (StockBuyMoney > 0)
            {
                //计算委托数量
                entrustAmount = (int?)(StockBuyMoney / entrustBuyPrice);
            }
            else
            {
                // Buy always uses the fixed buy amount, even when it is 0. Sell uses the fixed
                // sell amount only when it is positive, and otherwise the whole available amount.
                entrustAmount = entrustBs == '1' ? Buy_KZZ_Amount :
                    Sell_Etf_Amount > 0 ? Sell_Etf_Amount : enableAmount;
            }

            if (entrustAmount == null)
                entrustAmount = 0;
            // A zero amount skips the minimum and rounding, so 0 stays 0.
            if (entrustAmount != 0)
            {
                var amountMin = TradeHelper.GetAmountMin(stockType, exchangeType, SecuUser.NodeType, string.Empty, ' ');

                // Amounts below the minimum are raised to it (50 with minimum 100 gives 100);
                // other amounts are rounded with RoundType.Ceiling against the side's amount
                // interval.
                entrustAmount = entrustAmount < amountMin ? amountMin : entrustAmount.Value.Round(entrustAmountInterval, RoundType.Ceiling);
            }

            // A negative available amount forces 0 regardless of the computed amount.
            if (enableAmount < 0)
            {
                return 0;
            }
            // Returns the smaller of the computed and available amounts. If available is null,
            // this comparison is false and the final line returns 0.
            if (entrustAmount < enableAmount)
            {
                return entrustAmount;
            }
            return enableAmount ?? 0;
            #endregion
        }
        /// <summary>
        /// 获取委托数量变动单位
        /// </summary>
        private void UpdateEntrustAmountPriceInterval(char entrustBs)
        {
            #region
            // The step depends on the side's current stock and exchange types, so it is stale if
            // called before those are set; GetEntrustAmount reads it for rounding.
            if (entrustBs == '1')
            {
                this.EntrustAmountBuyInterval = TradeHelper.GetAmountStep(this.StockTypeBuy, this.ExchangeTypeBuy, SecuUser.NodeType);
            }
            else
            {
                this.EntrustAmountSellInterval = TradeHelper.GetAmountStep(this.StockTypeSell, this.ExchangeTypeSell, SecuUser.NodeType);
            }
            #endregion
        }
        /// <summary>
        /// 获取委托数量单位
        /// </summary>
        protected virtual void UpdateEntrustAmountUnit(char entrustBs)
        {
            #region
            // Same per-side pattern as the step update, but it stores the amount unit.
            if (entrustBs == '1')
            {
                this.EntrustAmountUnitBuy = TradeHelper.GetAmountUnit(this.StockTypeBuy, this.ExchangeTypeBuy, SecuUser.NodeType);
            }
            else
            {
                this.EntrustAmountUnitSell = TradeHelper.GetAmountUnit(this.StockTypeSell, this.ExchangeTypeSell, SecuUser.NodeType);
            }
            #endregion
        }
        /// <summary>
        /// 获取委托变动单位
        /// </summary>
        private void UpdateEntrustPriceInterval(char entrustBs)
        {
            #region
            // The price step stored here is the precision fallback used by UpdatePricePrecision
            // when the snapshot has no market info.
            if (entrustBs == '1')
            {
                this.EntrustPriceBuyInterval = TradeHelper.GetPriceStep(this.StockTypeBuy, this.ExchangeTypeBuy, SecuUser.NodeType);
            }
            else
            {
                this.EntrustPriceSellInterval = TradeHelper.GetPriceStep(this.StockTypeSell, this.ExchangeTypeSell, SecuUser.NodeType);
            }
            #endregion
        }
        /// <summary>
        /// 获取委托下单确认信息
        /// </summary>
        private async Task Entrust_InputConfirm(bool isTip,string stockCode,string exchangeType,double entrustPrice,string entrustProp)
        {
            #region
            #region 下单确认信息
            // Builds a rehearsal request for a single stock in which only the code and price vary
            // per call; every other field comes from TradeHelper, TradeServerContext and this view
            // model.
            var inputConfirmRequest = new ParallelRehearsalRequest(TradeHelper.Delegate, this.StkAccount,
                entrustProp, null, TradeHelper.DataRight, exchangeType, OperateOrgID,
                TradeServerContext.ClientEntrustMethod, TradeServerContext.ClientEntrustSite,
                ValueSource.NewOrder.ToDescription(),
                TradeServerContext.EMPCode, null, TradeHelper.CorporatePositionFlag, TradeServerContext.ClientMac, null, TradeHelper.UseTimeFlag)
            {
                StockInfos = new StockInfo[]
                {
                    new StockInfo(null,null,default,default,default,FrozenType.Normal,stockCode,null,0,default,null,null,default,default,default,null,null)
                    {
                        Price = entrustPrice,
                    }
                },
            };
            // The request is awaited before any switch to the UI thread.
            var inputConfirmResult = await TradeProcessor.InputConfirm(inputConfirmRequest);
            #endregion
            // Moves to the foreground before handling, so the error handler's message box and the
            // success handler start from the UI thread.
            await this.ThreadSwitcher.ResumeForegroundAsync();
            TradeProcessor.HandleInputConfirmResponse(inputConfirmResult, result =>
            {
                // The async callback is not awaited, so its exceptions do not reach this method; a
                // fault of its task is logged.
                InputConfirm_Callback(isTip,(InputConfirmResponse)result,entrustPrice,entrustProp)
                    .ContinueWith(t => Logger.Error("快速委托下单确认发生错误" + t.Exception.ToString()),
                        TaskContinuationOptions.OnlyOnFaulted);
            }, exception =>
            {
                // Errors are logged and shown as a message box; the callback is not invoked in
                // that case.
                Logger.Error("快速委托下单确认发生错误" + exception.ToString());
                Bribebex.WPF.Core.MessageBox.Info(exception.Message);
            });
            #endregion
        }
        /// <summary>
        /// 处理下单返回Entrust_InputConfirm_Callback
        /// </summary>
        private async Task InputConfirm_Callback(bool isTip,InputConfirmResponse inputConfirmResult, double entrustPrice,string entrustProp)
        {
            #region
            // Moves the callback's work to the background even though the handler above started it
            // on the foreground.
            this.ThreadSwitcher.EnsureBackground();
            //是否关闭界面
            var closeWin = TradeHelper.ProcessInputConfirmResult(inputConfirmResult, isTip,ref isTip);

            // A null or false result falls through to clearing the inputs. Only true switches to
            // the main thread, sets focus and returns without clearing.
            if (closeWin != null)
            {
                if (closeWin.Value)
                {
                    this.ThreadSwitcher.SwitchTo(ThreadType.Main);
                    FocusedElement = FocusedElement.EntrustStkCode;
                    // For this error number combined with a prop listed in NoPriceTYPstring, focus
                    // moves from the code box to the price box instead.
                    if (inputConfirmResult.ErrorNo == -1153 && HsucEntrustAndSecuProp.NoPriceTYPstring.Contains(entrustProp))
                    {
                        FocusedElement = FocusedElement.FaceEntrustPrice;
                    }

                    return;
                }
            }
            // Together these clear the buy price, the buy amount (twice) and the sell price and
            // amount, so both sides are emptied on the background thread.
            ClearEntrustInput();
            ClearEntrustInputBuy();
            ClearEntrustInputSell();
            #endregion
            // Returns to the foreground before any prompt is shown.
            await this.ThreadSwitcher.ResumeForegroundAsync();
            #region 卖出
            // For the IPO purchase prompt type, the user is asked to buy a fixed amount of 500. A
            // Yes answer always submits on side '1' with the original price and prop.
            if (inputConfirmResult.PtradePromptType == EntrustTips.IPOStockPurchases)
            {
                var entrustAmount2 = 500;
                var result = Bribebex.WPF.Core.MessageBox.Show($"不满足500股限制，本次申购证券数量{entrustAmount2}，是否确认买入？",
                    "下单提示", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                { 
                    await Entrust_Submit(isTip,'1',entrustAmount2,entrustPrice,entrustProp);
                } 
            }
            #endregion
            return;
        }
        /// <summary>
        /// 清空委托价格 委托数量
        /// </summary>
        private void ClearEntrustInput(char entrustBs)
        {
            #region
            // Clears the price and amount of one side only; the stock code and confirm response
            // are kept.
            if (entrustBs == '1')
            {
                EntrustPriceBuy = null;
                EntrustAmountBuy = null;
            }
            else
            {
                EntrustPriceSell = null;
                EntrustAmountSell = null;
            }

            #endregion
        }
        /// <summary>
        /// 清空委託
        /// </summary>
        private void UpdateEntrustInputConfirm(char entrustBs)
        {
            // Clearing a side's response makes Validate_InputConfirm fail for that side until a
            // new response is stored.
            if (entrustBs == '1')
            {
                this._buyConfirmResponse = null;
            }
            else
            {
                _sellConfirmResponse = null;
            }
        }
        /// <summary>
        /// 清空委託資料
        /// </summary>
        private void ClearInput(char entrustBs)
        {
            // Clears only the typed stock code of the side.
            if (entrustBs == '1')
            {
                this.StockCodeBuy = null;
            }
            else
            {
                StockCodeSell = null;
            }
        }
        /// <summary>
        /// 订阅快照
        /// </summary>
        private void SubscribeSnapshot(QuoteCode quoteCode)
        {
            #region
            // A null quote code is ignored, so nothing is subscribed.
            if (quoteCode == null)
                return;
            // Subscribes this view model to the code's snapshots with the Main subscription type
            // and no extra argument.
            QuoteHelper.SubscribeSnapshot(
                quoteCode.ProdCode,
                quoteCode.MarketCode, this,
                SubscribeType.Main, null);
            #endregion
        }
        
        private void UpdatePrice()
        {
            // Starts Reset on a task without awaiting it, so the caller continues before Reset
            // finishes.
            Task.Factory.StartNew(Reset);
        }
        /// <summary>
        /// 更新交易信息
        /// </summary>
        private async void Entrust_UpdateBackground(QuoteSnapshot snapshot)
        {
            #region
            // A null snapshot does nothing.
            if (snapshot == null)
                return;
            this.ThreadSwitcher.EnsureBackground();
            // A side whose typed code still equals its quote product code has its price and amount
            // cleared on the foreground.
            if (QuoteCodeBuy?.ProdCode == StockCodeBuy)
            {
                await this.ThreadSwitcher.ResumeForegroundAsync();

                ClearEntrustInput('1');
            }
            if (QuoteCodeSell?.ProdCode == StockCodeSell)
            {
                await this.ThreadSwitcher.ResumeForegroundAsync();

                ClearEntrustInput('2');
            }
            // Ensures the precision updates below run on the foreground even when neither side was
            // cleared.
            await this.ThreadSwitcher.ResumeForegroundAsync();

            // A side with an empty stock type is skipped. UpdatePricePrecision reads the side's
            // quote code without a null check, so it must be set whenever the stock type is.
            if (!string.IsNullOrEmpty(StockTypeBuy))
            {
                UpdatePricePrecision('1');
            }
            if (!string.IsNullOrEmpty(StockTypeSell))
            {
                UpdatePricePrecision('2');
            }


            #endregion
        }
        /// <summary>
        /// PerformEntrust
        /// </summary>
        private async Task<int> PerformEntrustAsync(double entrustBuyPrice)
        {
            return 0;
        }
        /// <summary>
        /// 钱数据填充
        /// </summary>
        private void UpdateEntrustBalance(char entrustBs)
        {
            // Balance is amount × unit step × price; for example, 10 × 100 × 5.2 gives 5200. A
            // null amount or price makes the balance null.
            if (entrustBs == '1')
            {
                var quoteCodeUnit = TradeHelperBase.GetAmountUnitStep(StockTypeBuy, ExchangeTypeBuy, SecuUser.NodeType);
                var balance = EntrustAmountBuy * quoteCodeUnit;
                EntrustBalanceBuy = balance * EntrustPriceBuy;
            }
            else
            {
                var quoteCodeUnit = TradeHelperBase.GetAmountUnitStep(StockTypeSell, ExchangeTypeSell, SecuUser.NodeType);
                var balance = EntrustAmountSell * quoteCodeUnit;
                EntrustBalanceSell = balance * EntrustPriceSell;
            }
        }
        /// <summary>
        /// 更新价格位数
        /// </summary>
        private void UpdatePricePrecision(char entrustBs)
        {
            if (entrustBs == '1')
            {
                // Uses the returned snapshot's market precision when available; otherwise the
                // precision is derived from the side's price interval.
                var quoteSnapshot = QuoteHelper.GetSnapshot(QuoteCodeBuy.ProdCode, QuoteCodeBuy.MarketCode, null);
                this.BuyPricePrecision = (quoteSnapshot != null && quoteSnapshot.MarketInfo != null) ? quoteSnapshot.MarketInfo.PricePrecision : Utility.GetPrecision(EntrustPriceBuyInterval);
            }
            else
            {
                var quoteSnapshot = QuoteHelper.GetSnapshot(QuoteCodeSell.ProdCode, QuoteCodeSell.MarketCode, null);
                this.SellPricePrecision = (quoteSnapshot != null && quoteSnapshot.MarketInfo != null) ? quoteSnapshot.MarketInfo.PricePrecision : Utility.GetPrecision(EntrustPriceSellInterval);
            }
        }


        private bool Validate_InputConfirm(char entrustBs)
        {
            var isValidate = false;
            if (entrustBs == '1')
            {
                // Valid only when a quote code exists, the typed code equals its ProdCode and a
                // confirm response is stored. A newly typed code whose quote has not yet updated
                // fails.
                isValidate = this.QuoteCodeBuy != null && this.StockCodeBuy == QuoteCodeBuy.ProdCode && this._buyConfirmResponse != null;
            }
            else
            {
                isValidate = QuoteCodeSell != null && StockCodeSell == this.QuoteCodeSell.ProdCode && _sellConfirmResponse != null;
            }
            return isValidate;
        }
        private bool Validate_Order(char entrustBs)
        {
            // Checks short-circuit in this order, so only the first failure's message and focus
            // change take effect.
            return Validate_Order_InputConfirm(entrustBs) && Validate_Order_StockType(entrustBs) && Validate_Amount(entrustBs);
        }
        private bool Validate_Order_InputConfirm(char entrustBs)
        {
            //已校验
            if (!Validate_InputConfirm(entrustBs))
            {
                // Shows a refresh notice and moves focus back to the side's stock code box.
                Bribebex.WPF.Core.MessageBox.Info("请先输入证券或点击刷新获取委托界面下单确认结果！正在刷新请稍候！", "快速委托提示");
                this.FocusedElement = entrustBs == '1' ? FocusedElement.StockCodeBuy
                     : FocusedElement.StockCodeSell;
                return false;
            }
            return true;
        }
        private bool Validate_Order_StockType(char entrustBs)
        {
            var stockType = entrustBs == '1' ? StockTypeBuy : StockTypeSell;
            var exchageType = entrustBs == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            // EntrustPropBuy and EntrustPropSell are read through .Key, so the side's prop must be
            // non-null here.
            var entrustProp = entrustBs == '1' ? EntrustPropBuy.Key : EntrustPropSell.Key;
            var entrustPrice = entrustBs == '1' ? EntrustPriceBuy : EntrustPriceSell;
            var quoteCode = entrustBs == '1' ? QuoteCodeBuy : QuoteCodeSell;
            // Props outside AllTYPSecuProp skip the stock-type checks and go straight to the
            // zero-price check.
            if (SecuProps.AllTYPSecuProp.Contains(entrustProp))
            {

                //非科创 科创基金
                if (stockType != StockType.BarePartnershipFund
                    && stockType != StockType.PriceLimitedFund
                    && (stockType != StockType.ExchangeTradingBond)
                    && (!IsRegistration || !SecuProps.AllStockEntrustProps.Contains(entrustProp)
                    || exchageType != ExchangeType.Sse.ToString()))
                {
                    return true;
                }
                //融资买入   科创股票需要特别处理
                if (IsRegistration && SecuProps.AllStockEntrustProps.Contains(entrustProp)
                    && exchageType == ExchangeType.Sse.ToString())
                {
                    // A null price is treated as 0 here, so it falls into the range that triggers
                    // the confirmation.
                    if (DoubleHelper.DoubleGreaterThanEquals(entrustPrice ?? 0,
                        10000d)
                        || DoubleHelper.DoubleLessThanEquals(entrustPrice ?? 0, 0d))
                    {
                        //当前证券的快照
                        var snap = QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode, null);
                        if (snap != null)
                        {
                            if (snap.UpPrice > 0 || snap.DownPrice > 0)
                            {
                                bool result = Bribebex.WPF.Core.MessageBox.Confirm(
                                        $"当前证券委托价为 {entrustPrice}，请确认是否继续委托？\n 请点击‘是’继续委托，\n 点击‘否’退出此次委托哦。",
                                        "下单提示") == MessageBoxResult.Yes;
                                if (result == false)
                                {
                                    this.FocusedElement = entrustBs == '1' ? FocusedElement.EntrustPriceBuy
                                    : FocusedElement.EntrustPriceSell;
                                    return false;
                                }
                                return true;
                            }
                        }
                    }
                }

            }

            // Reached for the remaining cases; a null price or one equal to 0 fails and moves
            // focus to the side's price box.
            if (entrustPrice == null || DoubleHelper.DoubleEquals(entrustPrice ?? 0, 0d))
            {
                Bribebex.WPF.Core.MessageBox.Info("价格不能为0！正在刷新请稍候！", "快速委托提示");
                this.FocusedElement = entrustBs == '1' ? FocusedElement.EntrustPriceBuy
                : FocusedElement.EntrustPriceSell;
                return false;
            }
            return true;
        }
        private bool Validate_Amount(char entrustBs)
        {
            #region 


            var entrustAmount = entrustBs == '1' ? EntrustAmountBuy : EntrustAmountSell;
            // A null or zero amount fails; negative amounts are not rejected here.
            if (entrustAmount == null || entrustAmount == 0)
            {
                Bribebex.WPF.Core.MessageBox.Info("数量不能为0！正在刷新请稍候！", "快速委托提示");
                this.FocusedElement = entrustBs == '1' ? FocusedElement.EntrustAmountBuy
                    : FocusedElement.EntrustAmountSell;
                return false;
            }
            return true;
            #endregion
        }
        private bool StockBuyLssue(char entrustBs)
        {
            //判断开关 - 是否开启新股申购
            var stockBuyLssueIsEnabled = SettingService.Read<bool>("Stock.Advance.QuickEntrust.IsEnabled.StockBuyLssue");
            // The IPO check applies only while the setting is off; when it is on, every stock type
            // passes.
            if (!stockBuyLssueIsEnabled)
            {

                // Rejects a buy whose stock type is in IpoStockTypes. The focus ternary always
                // picks the buy box in this branch.
                if (entrustBs == '1' && IpoStockTypes.Contains(StockTypeBuy))
                {
                    Bribebex.WPF.Core.MessageBox.Info("【快速委托-设置»快速委托-新股申购开关】关闭！正在刷新请稍候！", "快速委托提示");
                    this.FocusedElement = entrustBs == '1' ? FocusedElement.StockCodeBuy
                         : FocusedElement.StockCodeSell;
                    return false;
                }
                // Same check for sell; here the ternary always picks the sell box.
                if (entrustBs == '2' && IpoStockTypes.Contains(StockTypeSell))
                {
                    Bribebex.WPF.Core.MessageBox.Info("【快速委托-设置»快速委托-新股申购开关】关闭！正在刷新请稍候！", "快速委托提示");
                    this.FocusedElement = entrustBs == '1' ? FocusedElement.StockCodeBuy
                         : FocusedElement.StockCodeSell;
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 委托价是否上下限
        /// </summary>
        private bool Entrust_Price_UpDown(char entrustBs)
        {
            #region
            // Both quote codes are dereferenced without a null check, so the side's quote code
            // must be set.
            var code = entrustBs == '1' ? QuoteCodeBuy.ProdCode : QuoteCodeSell.ProdCode;
            var marketCode = entrustBs == '1' ? QuoteCodeBuy.MarketCode : QuoteCodeSell.MarketCode;
            var snap = QuoteHelper.GetSnapshot(code, marketCode, null);
            // Without a snapshot or with a previous close of 0, the limits cannot be computed, so
            // the user decides; Yes passes and No moves focus to the price box.
            if (snap == null || snap.PreClose == 0)
            {
                if (Bribebex.WPF.Core.MessageBox.Confirm("当前证券委托价为非正常价格，请确认是否继续委托？ 请点击‘是’继续委托，"
                    + "点击‘否’退出此次委托哦。", "下单提示") == MessageBoxResult.Yes)
                { return true; }
                else
                {
                    this.FocusedElement = entrustBs == '1' ? FocusedElement.EntrustPriceBuy
                    : FocusedElement.EntrustPriceSell;
                    return false;
                }
            }
            var isEntrust = false;
            if (entrustBs == '1')
            {
                // With a previous close of 10 and an up ratio of 0.1, the limit is 11, so a buy at
                // 11.01 is rejected. A null buy price counts as 0 and passes.
                var upLimitPrice = (double)snap.PreClose * (1d + GetUpLimitRatio(snap));
                //买入价 大于涨停价
                if (DoubleHelper.DoubleGreaterThan(EntrustPriceBuy ?? 0, upLimitPrice))
                {
                    isEntrust = true;
                }
            }
            else
            {
                // With a previous close of 10 and a down ratio of 0.1, the limit is 9, so a sell
                // at 8.99 is rejected. A null sell price counts as 0 and is rejected.
                var downLimitPrice = (double)snap.PreClose * (1d - GetDownLimitRatio(snap));
                //卖出价 小于跌停价
                if (DoubleHelper.DoubleLessThan(EntrustPriceSell ?? 0, downLimitPrice))
                {
                    isEntrust = true;
                }
            }
            if (isEntrust)
            {
                Bribebex.WPF.Core.MessageBox.Error("委托价格超过涨跌幅限制，请重新输入！正在刷新请稍候！", "错误提示");
                this.FocusedElement = entrustBs == '1' ? FocusedElement.EntrustPriceBuy
                : FocusedElement.EntrustPriceSell;
                return false;
            }
            return true;
            #endregion
        }
        private bool Entrust_Submit_MissingDataValidate(char entrustBs, int entrustAmount)
        {
            #region
            // Buy checks the passed amount and sell checks EntrustAmountSell; either is compared
            // with GetEnableSellAmount(). A null sell amount compares false and passes.
            var sn = entrustBs == '1' ? entrustAmount : EntrustAmountSell;
            if (sn > GetEnableSellAmount())
            {
                Bribebex.WPF.Core.MessageBox.Error("委托数量不可超过可卖数量，请重新输入！正在刷新请稍候！", "错误提示");
                this.FocusedElement = entrustBs == '1' ? FocusedElement.EntrustAmountBuy
                : FocusedElement.EntrustAmountSell;
                return false;
            }
            return true;
            #endregion
        }
        private bool EntrustType_IsLogined(char entrustBs)
        {
            #region
            var entrustTypeInfo = entrustBs == '1' ? EntrustTypeBuy : EntrustTypeSell;
            // Any entrust type other than '0' requires a credit login. On failure, focus goes to
            // the amount box rather than the price box.
            if (entrustTypeInfo.EntrustType != '0' && !IsCrdtLogined)
            {
                Bribebex.WPF.Core.MessageBox.Error(CSErr_Lang.TrdeEntrust.CRDT_Enrust, "错误提示");
                this.FocusedElement = entrustBs == '1' ? FocusedElement.EntrustAmountBuy
                    : FocusedElement.EntrustAmountSell;
                return false;
            }
            return true;
            #endregion
        }
        private bool Entent_Price_Validate(char entrustBs)
        {
            #region
            var code = entrustBs == '1' ? QuoteCodeBuy.ProdCode : QuoteCodeSell.ProdCode;
            var marketCode = entrustBs == '1' ? QuoteCodeBuy.MarketCode : QuoteCodeSell.MarketCode;
            var entrustPrice = entrustBs == '1' ? EntrustPriceBuy : EntrustPriceSell;
            var snap = QuoteHelper.GetSnapshot(code, marketCode, null);
            // Unlike Entrust_Price_UpDown, this uses the snapshot's UpPrice and DownPrice
            // directly. A missing snapshot passes, and a price outside the band asks for
            // confirmation; a null price counts as 0, so it is below any positive DownPrice.
            if (snap != null && (DoubleHelper.DoubleGreaterThan(entrustPrice ?? 0, (double)snap.UpPrice) || DoubleHelper.DoubleLessThan(entrustPrice ?? 0, (double)snap.DownPrice)))
            {
                if (Bribebex.WPF.Core.MessageBox.Confirm("当前证券委托价为浮动限价 ，请确认是否继续委托？ 请点击‘是’继续委托，"
                    + "点击‘否’退出此次委托哦。", "下单提示") == MessageBoxResult.Yes)
                { return true; }
                else
                {
                    this.FocusedElement = entrustBs == '1' ? FocusedElement.EntrustPriceBuy
                    : FocusedElement.EntrustPriceSell;
                    return false;
                }
            }
            return true;
            #endregion

        }
        /// <summary>
        /// 弹出委托确认
        /// </summary>
        private bool EntrustConfirmDisplay(char entrustBs, int entrustAmount)
        {
            #region
            // Copies the side's order fields into a new confirmation dialog model and shows it
            // modally.
            ETFTrendSingleEntrustConfirmViewModel vm = new ETFTrendSingleEntrustConfirmViewModel();
            vm.UpdateGroup(159);
            vm.ExchangeType = entrustBs == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            vm.StockCode = entrustBs == '1' ? StockCodeBuy : StockCodeSell;
            vm.StockName = entrustBs == '1' ? _buyStockName : _sellStockName;
            vm.EntrustBS = entrustBs;
            vm.EntrustProp = entrustBs == '1' ? EntrustPropBuy.Key : EntrustPropSell.Key;
            // A null side price falls back to GetDefaultPrice for that side.
            vm.EntrustPrice = (entrustBs == '1' ? EntrustPriceBuy : EntrustPriceSell) ?? GetDefaultPrice(entrustBs);
            // Buy uses the passed amount and sell uses EntrustAmountSell; a null value becomes 0.
            vm.EntrustAmount = (entrustBs == '1' ? entrustAmount : EntrustAmountSell) ?? 0;
            vm.StockType = entrustBs == '1' ? StockTypeBuy : StockTypeSell;
            vm.EntrustType = entrustBs == '1' ? EntrustTypeBuy.EntrustType : EntrustTypeSell.EntrustType;
            vm.IsRegistration = IsRegistration;


            // ShowDialog returns a nullable result, and only true counts as confirmed; false or
            // null cancels.
            var result = WindowManager.ShowDialog(vm, null, true, false);
            return result == true;
            #endregion
        }
        /// <summary>
        /// 清空委託价格 委托数量
        /// </summary>
        private void ClearEntrustInput()
        {
            #region
            // Despite the general name, this clears only the buy side's price and amount.
            EntrustPriceBuy = null;
            EntrustAmountBuy = null;
            #endregion
        }
        /// <summary>
        /// 清空委託价格 委托数量2
        /// </summary>
        private void ClearEntrustInputSell()
        {
            #region
            // Sell counterpart of the parameterless clear; it empties the sell price and amount.
            EntrustPriceSell = null;
            EntrustAmountSell = null;
            #endregion
        }

        /// <summary>
        /// 清空委託数量
        /// </summary>
        private void ClearEntrustInputBuy()
        {
            #region
            // Clears only the buy amount and keeps the buy price.
            EntrustAmountBuy = null;
            #endregion
        }
        #endregion
    }

}
