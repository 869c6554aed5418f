/*
 * Supports the entrust panel's buy and sell sides: it keeps amount and balance consistent, sets
 * price precision, checks an order before it is sent, asks about forced splitting, and shows a
 * confirmation dialog. It then sends a single or batch order and reports the reply. Every method
 * takes a side flag where '1' selects the buy fields and any other character selects the sell
 * fields. Each check that fails shows a message box and sets FocusedElement to the field at fault
 * before returning false, so a caller can stop at the first failure. IsSplit stores its result in
 * IsForceSplit, and CodeLast records the last entrust number in currentOperation.
 */
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 抢单交易（委托面板）
    /// </summary>
    public partial class GrabTradeEntrustPanelViewModel : ToolPlugin
    {
        #region 买入横向版 增减数量 共用方法

        /// <summary>
        /// 委托数量或金额相互更改
        /// </summary>
        /// <param name="entrustBS">买入或卖出标识，1-买入，2-卖出</param>
        private void EntrustAmountChanged(char entrustBS)
        {
            #region 委托数量类型：委托金额

            // In balance mode a typed balance sets the amount in SetEntrustAmountType (and a price
            // change in RefreshEntrustAmountBuy/Sell) as floor(balance / (price * unit step))
            // rounded down to the amount interval; this handler then finds the same amount and
            // leaves the balance. Only an amount that no longer matches the balance snaps the
            // balance to amount * price * step. Example: price 10.00, step 1, interval 100,
            // balance 1050 gives amount 100 and the balance stays 1050.
            if ((entrustBS == '1' ? EntrustAmountTypeBuy : EntrustAmountTypeSell) == EntrustAmountType.FixedBalance)
            {
                // The buy branch reads only buy-side properties and the else branch only sell-side
                // ones, so a caller with a flag other than '1' always edits the sell side.
                if (entrustBS == '1')
                {
                    var amountUnitStep = TradeHelperBase.GetAmountUnitStep(StockTypeBuy, ExchangeTypeBuy, GetCurrentUser().NodeType);
                    var reserved = EntrustPriceBuy * amountUnitStep;
                    // The cast to int truncates the quotient before rounding to the interval. When
                    // price or step is null or zero there is no divisor, so the comparison amount
                    // becomes 0.
                    var entrustAmount = (reserved ?? 0) != 0 ? Utility.Round((int)(EntrustBalanceBuy / reserved ?? 0), EntrustAmountBuyInterval, RoundType.Floor) : 0;

                    if (entrustAmount != EntrustAmountBuy)
                    {
                        // Nullable arithmetic means a null amount or price leaves the balance null
                        // rather than zero.
                        EntrustBalanceBuy = EntrustAmountBuy * reserved;
                    }
                }
                else
                {
                    var amountUnitStep = TradeHelperBase.GetAmountUnitStep(StockTypeSell, ExchangeTypeSell, GetCurrentUser().NodeType);
                    var reserved = EntrustPriceSell * amountUnitStep;
                    var entrustAmount = (reserved ?? 0) != 0 ? Utility.Round((int)(EntrustBalanceSell / reserved ?? 0), EntrustAmountSellInterval, RoundType.Floor) : 0;

                    if (entrustAmount != EntrustAmountSell)
                    {
                        EntrustBalanceSell = EntrustAmountSell * reserved;
                    }
                }
            }

            #endregion

            #region 委托数量类型：委托数量

            else
            {
                if (entrustBS == '1')
                {
                    // The step comes from stock type, exchange type and the current user's node
                    // type, so the same amount can yield different balances on different markets.
                    var amountUnitStep = TradeHelperBase.GetAmountUnitStep(StockTypeBuy, ExchangeTypeBuy, GetCurrentUser().NodeType);
                    var reserved = EntrustAmountBuy * amountUnitStep;
                    // In amount mode the balance is always recomputed from the amount. Example:
                    // amount 200, step 1, price 10.50 gives balance 2100.
                    EntrustBalanceBuy = reserved * EntrustPriceBuy;
                }
                else
                {
                    var amountUnitStep = TradeHelperBase.GetAmountUnitStep(StockTypeSell, ExchangeTypeSell, GetCurrentUser().NodeType);
                    var reserved = EntrustAmountSell * amountUnitStep;
                    EntrustBalanceSell = reserved * EntrustPriceSell;
                }
            }

            #endregion

        }

        #endregion

        #region 买入横向版 自动填价 共用方法

        /// <summary>
        /// 设置报单价格精度
        /// </summary>
        /// <param name="entrustBS">买入或卖出标识，1-买入，2-卖出</param>
        private void FillEntrustPrice(char entrustBS)
        {
            //重新赋予报单价的精度
            if (entrustBS == '1')
            {
                // The null argument is passed straight through to QuoteHelper.GetSnapshot.
                // QuoteCodeBuy is dereferenced here, so it must be set before this runs.
                var snapshot = QuoteHelper.GetSnapshot(QuoteCodeBuy.ProdCode, QuoteCodeBuy.MarketCode, null);
                // The market's own precision wins when the snapshot carries MarketInfo. Otherwise
                // the digits are derived from the price interval by Utility.GetPrecision.
                BuyPricePrecision = snapshot != null && snapshot.MarketInfo != null
                    ? snapshot.MarketInfo.PricePrecision
                    : Utility.GetPrecision(EntrustPriceBuyInterval);
            }
            else
            {
                var snapshot = QuoteHelper.GetSnapshot(QuoteCodeSell.ProdCode, QuoteCodeSell.MarketCode, null);
                SellPricePrecision = snapshot != null && snapshot.MarketInfo != null
                    ? snapshot.MarketInfo.PricePrecision
                    : Utility.GetPrecision(EntrustPriceSellInterval);
            }
        }

        #endregion

        #region 买入横向版 委托前验证 共用方法

        /// <summary>
        /// 是否选中了有效的行
        /// </summary>
        /// <param name="entrustBS">买入或卖出标识，1-买入，2-卖出</param>
        /// <returns></returns>
        private bool IsSelectedRowValid(char entrustBS)
        {
            if (entrustBS == '1')
            {
                // A row counts as selected only when a quote code exists, the typed stock code
                // still equals its product code, and the side's confirm response has been
                // received.
                return QuoteCodeBuy != null && StockCodeBuy == QuoteCodeBuy.ProdCode && buyConfirmResponse != null;
            }
            return QuoteCodeSell != null && StockCodeSell == QuoteCodeSell.ProdCode && sellConfirmResponse != null;
        }

        /// <summary>
        /// 委托前验证（选中行、委托价格、委托数量）
        /// </summary>
        /// <param name="entrustBS">买入或卖出标识，1-买入，2-卖出</param>
        /// <returns></returns>
        private bool BeforeEntrustValidate(char entrustBS)
        {
            // The && operators short-circuit, so the checks run as focus, then price, then amount.
            // Only the first failure shows a message. The price-range and size checks are separate
            // methods and are not part of this chain.
            return BeforeEntrustValidateFocus(entrustBS) && BeforeEntrustValidatePrice(entrustBS) && BeforeEntrustValidateAmount(entrustBS);
        }

        /// <summary>
        /// 委托前验证（是否选中行）
        /// </summary>
        /// <returns></returns>
        private bool BeforeEntrustValidateFocus(char entrustBS)
        {
            if (!IsSelectedRowValid(entrustBS))
            {
                MessageBox.Info("请选中一行数据", "提示");
                // Focus goes to the split combo box, the control used to pick the row on each
                // side.
                FocusedElement = entrustBS == '1' ? FocusedElement.BuySplitComboBox : FocusedElement.SellSplitComboBox;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 委托前验证（委托价格）
        /// </summary>
        /// <returns></returns>
        private bool BeforeEntrustValidatePrice(char entrustBS)
        {
            // The side's values are read once into locals so the rest of the method can be written
            // once for both sides.
            string stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            string exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            string entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
            double? entrustPrice = entrustBS == '1' ? EntrustPriceBuy : EntrustPriceSell;
            QuoteCode quoteCode = entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell;

            //市价委托
            if (Constants.EntrustPropListPerBlock.Contains(entrustProp))
            {
                //国债逆回购
                if (stockType != GlobalBankReverseStockType && stockType != BankReverseStockType && stockType != MarketMakingStockType)
                {
                    //新股申购
                    if (!(IsRegistration && Constants.EntrustPropListPerISCM.Contains(entrustProp) && exchangeType == Constant.SZ_EXCHANGE_TYPE)) return true;
                }

                // This is reached by a market-price property on a special stock type, or by a
                // Shenzhen new-share subscription while IsRegistration is set. Only the latter
                // gets the limit-up prompt.
                if (IsRegistration && Constants.EntrustPropListPerISCM.Contains(entrustProp) && exchangeType == Constant.SZ_EXCHANGE_TYPE)
                {
                    // A price that is missing, at least 10000, or not positive triggers the
                    // prompt. Example: price 0 with a snapshot UpPrice of 11.50 asks the user to
                    // accept the limit-up default.
                    if (entrustPrice == null || DoubleHelper.DoubleGreaterThanEquals(entrustPrice ?? 0, 10000) || DoubleHelper.DoubleLessThanEquals(entrustPrice ?? 0, 0))
                    {
                        var snapshot = QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode);
                        if (snapshot != null)
                        {
                            // If the snapshot is missing or has no limit prices, no prompt is
                            // shown and the zero check below decides. There a price of 10000 or
                            // more passes and a null or zero price is rejected.
                            if (snapshot.UpPrice > 0 || snapshot.DownPrice > 0)
                            {
                                if (MessageBox.Confirm("新股申购，委托价格默认为涨停价!是否继续", "询问") == MessageBoxResult.Yes)
                                {
                                    return true;
                                }
                                FocusedElement = entrustBS == '1' ? FocusedElement.BuyPriceTextBox : FocusedElement.SellPriceTextBox;
                                return false;
                            }
                        }
                    }
                }
            }

            // Every path that does not return early ends here, so a limit-price order and a
            // special stock type with a market-price property both need a non-zero price.
            if (entrustPrice == null || DoubleHelper.DoubleEquals(entrustPrice ?? 0, 0))
            {
                MessageBox.Info("委托价格不能为零或空", "提示");
                FocusedElement = entrustBS == '1' ? FocusedElement.BuyPriceTextBox : FocusedElement.SellPriceTextBox;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 委托前验证（委托数量）
        /// </summary>
        /// <returns></returns>
        private bool BeforeEntrustValidateAmount(char entrustBS)
        {
            // The amount type decides which fields must be filled. In balance mode the amount is
            // derived from the balance, so both must be non-zero.
            var entrustAmountType = entrustBS == '1' ? EntrustAmountTypeBuy : EntrustAmountTypeSell;
            var entrustAmount = entrustBS == '1' ? EntrustAmountBuy : EntrustAmountSell;
            var entrustBalance = entrustBS == '1' ? EntrustBalanceBuy : EntrustBalanceSell;

            if (entrustAmountType == EntrustAmountType.FixedBalance)
            {
                if (entrustBalance == null || (double)entrustBalance == 0)
                {
                    MessageBox.Info("委托金额不能为零或空", "提示");
                    FocusedElement = entrustBS == '1' ? FocusedElement.BuyMoneyTextBox : FocusedElement.SellMoneyTextBox;
                    return false;
                }
                // A non-zero balance can still floor to amount 0. Example: balance 500, price 10,
                // step 1, interval 100 gives 50 shares, rounded down to 0. That is why this
                // message can appear after the balance check has passed.
                if (entrustAmount == null || entrustAmount == 0)
                {
                    MessageBox.Info("委托数量不能为零或空", "提示");
                    // Focus stays on the money box because in balance mode the amount is changed
                    // through the balance.
                    FocusedElement = entrustBS == '1' ? FocusedElement.BuyMoneyTextBox : FocusedElement.SellMoneyTextBox;
                    return false;
                }
            }
            else
            {
                if (entrustAmount == null || entrustAmount == 0)
                {
                    MessageBox.Info("委托数量不能为零或空", "提示");
                    FocusedElement = entrustBS == '1' ? FocusedElement.BuyEntrustCountTextBox : FocusedElement.SellEntrustCountTextBox;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 委托前验证（委托价格）
        /// </summary>
        /// <returns></returns>
        private bool BeforeEntrustValidatePriceChange(char entrustBS)
        {
            //涨跌幅判断
            string prodCode = entrustBS == '1' ? QuoteCodeBuy.ProdCode : QuoteCodeSell.ProdCode;
            // QuoteCodeBuy or QuoteCodeSell is dereferenced without a check.
            // BeforeEntrustValidateFocus verifies it is non-null, so that check must run before
            // this one.
            string marketCode = entrustBS == '1' ? QuoteCodeBuy.MarketCode : QuoteCodeSell.MarketCode;
            var snapshot = QuoteHelper.GetSnapshot(prodCode, marketCode);

            // Without a previous close there is no reference for the bounds, so the user may
            // choose to send anyway.
            if (snapshot == null || snapshot.PreClose == 0)
            {
                if (MessageBox.Confirm("获取昨收价失败,请检查行情是否断开!是否继续进行委托？", "询问") == MessageBoxResult.Yes)
                {
                    return true;
                }
                FocusedElement = entrustBS == '1' ? FocusedElement.BuyPriceTextBox : FocusedElement.SellPriceTextBox;
                return false;
            }

            bool isOver = false;
            if (entrustBS == '1')
            {
                // Buy checks only the upper bound and sell only the lower one. Example: previous
                // close 10.00 and LimitBuyPrice 0.1 reject buy prices above 11.00;
                // LimitSellPrice 0.1 rejects sell prices below 9.00.
                var overValue = (double)snapshot.PreClose * (1 + LimitBuyPrice);
                // A null buy price counts as 0 and can never exceed the upper bound.
                if (DoubleHelper.DoubleGreaterThan(EntrustPriceBuy ?? 0, overValue))
                {
                    isOver = true;
                }
            }
            else
            {
                var overValue = (double)snapshot.PreClose * (1 - LimitSellPrice);
                // A null sell price counts as 0 and falls below any positive lower bound, so it is
                // rejected.
                if (DoubleHelper.DoubleLessThan(EntrustPriceSell ?? 0, overValue))
                {
                    isOver = true;
                }
            }

            if (isOver)
            {
                MessageBox.Error("委托价格超过上限或下限", "信息");
                FocusedElement = entrustBS == '1' ? FocusedElement.BuyPriceTextBox : FocusedElement.SellPriceTextBox;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 委托前验证（委托数量）
        /// </summary>
        /// <returns></returns>
        private bool BeforeEntrustValidateAmountSize(char entrustBS)
        {
            var entrustAmount = entrustBS == '1' ? EntrustAmountBuy : EntrustAmountSell;
            // Both sides compare against LimitAmount; a null amount compares false and
            // passes.
            var maxBuyAmountSizeNumber = LimitAmount;
            // Comparing a nullable with > is false when either side is null, so a null LimitAmount
            // also lets every amount through.
            if (entrustAmount > maxBuyAmountSizeNumber)
            {
                MessageBox.Error("委托数量超过上限", "信息");
                FocusedElement = entrustBS == '1' ? FocusedElement.BuyEntrustCountTextBox : FocusedElement.SellEntrustCountTextBox;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 将委托按钮设为等待状态
        /// </summary>
        /// <param name="entrustBS"></param>
        private void SetEntrustWaiting(char entrustBS)
        {
            // The method only raises the side's waiting flag and returns early if it is already
            // set, so repeated calls have no further effect.
            if (entrustBS == '1')
            {
                if (IsWaitingBuy)
                {
                    return;
                }
                IsWaitingBuy = true;
            }
            else
            {
                if (IsWaitingSell)
                {
                    return;
                }
                IsWaitingSell = true;
            }
        }

        #endregion

        #region 买入横向版 批量委托 逻辑（是否拆单）共用方法

        /// <summary>
        /// 判断是否自动拆单，如果是拆单，判断是否下单
        /// </summary>
        /// <returns></returns>
        private bool IsSplit(char entrustBS)
        {
            var splitType = entrustBS == '1' ? SplitTypeBuy : SplitTypeSell;
            // Credit accounts use the margin split mode and all other accounts the securities
            // split mode. TradeHelper.IsAutoSplit receives the mode together with the side's order
            // details.
            var mode = this.UseCredit ? SplitModeEnum.MarginSplit : SplitModeEnum.SecuSplit;
            var stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            var exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
            // A null amount is passed as 0.
            var entrustAmount = entrustBS == '1' ? EntrustAmountBuy ?? 0 : EntrustAmountSell ?? 0;
            // IsForceSplit stays set after this method returns, so later steps can read whether
            // the amount exceeded the split maximum.
            IsForceSplit = TradeHelper.IsAutoSplit(splitType, mode, stockType, exchangeType, entrustProp, entrustAmount, GetCurrentUser().NodeType);//判断是否最大数量拆解
            // IsSplit returns false only when a forced split is needed and the user declines.
            // Every other case returns true.
            if (IsForceSplit && MessageBox.Confirm("本次委托数量大于系统默认的拆单最大值，是否确认继续委托？", "提示") != MessageBoxResult.Yes)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region 买入横向版 一键委托 共用方法

        #endregion

        #region 买入横向版 确认面板 共用方法

        /// <summary>
        /// 确认面板
        /// </summary>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        private bool Confirm(char entrustBS)
        {
            // The entrust type shown in the dialog comes from GetCollateralRatio for the side.
            var entrustType = GetCollateralRatio(entrustBS);
            // A missing price falls back to GetDefaultFactor so the dialog always has a value.
            var entrustPrice = entrustBS == '1' ? EntrustPriceBuy ?? GetDefaultFactor() : EntrustPriceSell ?? GetDefaultFactor();
            var stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            var entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
            var exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var stockCode = entrustBS == '1' ? StockCodeBuy : StockCodeSell;
            var stockName = entrustBS == '1' ? stockNameBuy : stockNameSell;
            var entrustAmount = entrustBS == '1' ? EntrustAmountBuy ?? 0 : EntrustAmountSell ?? 0;


            // The exemption here lists only GlobalBankReverseStockType and BankReverseStockType.
            // BeforeEntrustValidatePrice also exempts MarketMakingStockType.
            if (stockType != GlobalBankReverseStockType && stockType != BankReverseStockType)
            {
                //交易-公共参数-交易设置-新股申购自动填入价格
                if (!(IsRegistration && Constants.EntrustPropListPerISCM.Contains(entrustProp) && exchangeType == Constant.SZ_EXCHANGE_TYPE))
                {
                    if (Constants.EntrustPropListPerBlock.Contains(entrustProp))
                    {
                        // A market-price property shows price 0 in the dialog. A Shenzhen
                        // new-share subscription under IsRegistration keeps its typed or default
                        // price.
                        entrustPrice = 0;
                    }
                }
            }

            var confirmInfo = new TradeConfirmInfo()
            {
                EntrustBS = entrustBS,
                ExchangeType = exchangeType,
                StockCode = stockCode,
                StockName = stockName,
                EntrustPrice = entrustPrice,
                EntrustProp = entrustProp,
                EntrustAmount = entrustAmount,
                EntrustType = entrustType
            };
            // The dialog gets the assembled order details and a fixed label for the amount row.
            var model = new EntrustConfirmViewModel() { EntrustInfo = confirmInfo, EntrustAmountContent = "委托数量" };

            // ShowDialog returns a nullable bool, so a closed or cancelled dialog (false or null)
            // counts as not confirmed.
            return WindowManager.ShowDialog(model, null, true, false) == true;
        }

        #endregion

        #region 买入横向版 确认面板后 委托 共用方法

        /// <summary>
        /// 委托
        /// </summary>
        /// <returns></returns>
        private async Task<Reply> Entrust(char entrustBS)
        {
            // The task is created before the try block. Awaiting it inside the block turns an
            // exception raised during the await into a ServiceError reply instead of letting it
            // escape.
            var task = entrustBS == '1' ? this.SendEntrust(entrustBS) : this.SendEntrust(entrustBS);

            try
            {
                return await task;
            }
            catch (Exception)
            {
                return ServiceError("服务异常！");
            }
        }

        /// <summary>
        /// 参数设置中默认合同号显示字段，获取key值
        /// </summary>
        /// <returns></returns>
        private bool GetKeyFlagFromXML(string exchangeNo)
        {
            // Strings shorter than three characters yield false, so the index below is always in
            // range.
            if (exchangeNo.Length < 3)
            {
                return false;
            }
            // Only the third character is checked. Example: "001" gives true and "000" gives
            // false.
            return exchangeNo[2] == '1';
        }

        #endregion

        #region 买入横向版 多个委托 共用方法

        /// <summary>
        /// 拆单委托
        /// </summary>
        /// <param name="amountList"></param>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        private async Task<Reply> EntrustMany(List<int> amountList, char entrustBS)
        {
            // Each element of amountList is one child order amount, and the whole list goes to
            // BatchEntrustAsync together with the side.
            var task = entrustBS == '1' ? this.BatchEntrustAsync(entrustBS, amountList) : this.BatchEntrustAsync(entrustBS, amountList);
            try
            {
                // As in Entrust, a failure while awaiting the batch becomes a ServiceError reply.
                return await task;
            }
            catch (Exception)
            {
                return ServiceError("服务异常！");
            }
        }

        /// <summary>
        /// 拆单委托 弹窗处理
        /// </summary>
        /// <param name="reply"></param>
        /// <returns></returns>
        private void RaiseReply(Reply reply)
        {
            // A batch reply and a single reply are told apart by their runtime type. Any reply
            // that is not a batch is read as Reply<EntrustResponse>.
            if (reply is Reply<BatchEntrustResponse>)
            {
                var batchEntrustResponse = (reply as Reply<BatchEntrustResponse>);

                // With exactly one success the message shows that order's number from the first
                // response. Any other count, including zero, shows the success count.
                if (batchEntrustResponse.Response.SuccessNum == 1)
                {
                    // GetEntrustNoView formats the raw entrust number for display.
                    MessageBox.Success($"下单成功，委托编号[{GetEntrustNoView(batchEntrustResponse.Response.Responses[0].EntrustNo)}]", "下单成功");
                }
                else
                {
                    MessageBox.Success($"下单成功，成功数量共计[{batchEntrustResponse.Response.SuccessNum}]", "下单成功");
                }
            }
            else
            {
                var result = (reply as Reply<EntrustResponse>).Response;
                MessageBox.Success($"下单成功，委托编号[{GetEntrustNoView(result.EntrustNo)}]", "下单成功");
            }
        }

        /// <summary>
        /// 拆单进行委托 获取最后一笔合同号，为了一键撤单
        /// </summary>
        /// <param name="reply"></param>
        private void CodeLast(Reply reply)
        {
            // currentOperation keeps the number of the last single order so that a later one-click
            // cancel can target it.
            if (reply is Reply<BatchEntrustResponse>)
            {
                var batchEntrustResponse = (reply as Reply<BatchEntrustResponse>);
                // A batch with more than one success leaves currentOperation unchanged, because no
                // single order number can be chosen.
                if (batchEntrustResponse.Response.SuccessNum == 1)
                {
                    currentOperation = batchEntrustResponse.Response.Responses[0].EntrustNo;
                }
            }
            else
            {
                var result = (reply as Reply<EntrustResponse>).Response;
                // A single order always overwrites currentOperation with its entrust number.
                currentOperation = result.EntrustNo;
            }
        }

        #endregion
    }
}
