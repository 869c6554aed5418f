/*
 * Private checks and helpers that the grab-limit-up panel runs around placing a buy or sell order.
 * Each method takes a side char: '1' selects the buy-side properties, and any other value selects
 * the sell side. When a check fails, it shows a message box, moves focus to the offending input
 * and returns false. Several methods share view-model state: GetEntrustTypeView refreshes
 * IsRegistration, which CheckEntrustProp, ConfirmEntrust and GetMarketEntrustPrice then read, and
 * CheckSplitTrade records its decision in isSplitEntrust. The remaining helpers confirm and report
 * orders, clear one side's inputs, publish aggregator events and map margin query results to the
 * plain query type.
 */
using System;
using System.Linq;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using static System.String;
using WF = Bribebex.PBOXFAST.Infrastructure.FocusedElement;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabLimitUpEntrustPanelViewModel : ToolPlugin
    {
        #region Private Methods

        /// <summary>
        /// 代码校验
        /// </summary>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        private bool CheckSecurityCode(char entrustBS)
        {
            // Fails only when HasInputConfirm rejects this side; focus then returns to the
            // matching code box so the user can retype it.
            if (!HasInputConfirm(entrustBS))
            {
                MessageBox.Info("输入的证券代码格式不正确!", "柚子莱莱提示");
                FocusedElement = entrustBS == '1' ? WF.StockCodeBuy : WF.StockCodeSell;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 委托类别判断
        /// </summary>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        private bool CheckEntrustProp(char entrustBS)
        {
            // Each side's values are picked once here, so nothing further down needs to branch on
            // entrustBS to read them.
            var stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            var exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
            var entrustPrice = entrustBS == '1' ? EntrustPriceBuy : EntrustPriceSell;
            var quoteCode = entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell;

            // The market-style branch is entered when the prop text appears within "9Q6R", such as
            // "9" or "R"; per the list in GetEntrustTypeView these are the market, best-own,
            // counterparty and own-first order types, which may be sent without a price.
            if ("9Q6R".Contains(entrustProp))
            {
                // For any stock type other than the three bond kinds listed, a market-style prop
                // passes with no price, except for the registration-mode SZSE company-bond case
                // handled next.
                if (stockType != SecurityProp.Bonds_KZZ
                    && stockType != SecurityProp.Bonds_KNBJ_460
                    && stockType != SecurityProp.Bonds_KNBJ_464)
                {
                    if (!(IsRegistration
                        && SecurityProp.Bonds_CoventionalBonds_CompanyBond.Contains(entrustProp)
                        && exchangeType == ExchangeType.Szse))
                    {
                        return true;
                    }
                }

                // In the registration-mode SZSE company-bond case, a price outside the open range
                // 0 to 10000 asks the user first, but only when a snapshot exists and has a
                // positive limit price. For example, price 0 with UpPrice 110 prompts. If the
                // snapshot is missing, the code falls through, and price 0 is then rejected below
                // while 12000 passes.
                if (IsRegistration
                    && SecurityProp.Bonds_CoventionalBonds_CompanyBond.Contains(entrustProp)
                    && exchangeType == ExchangeType.Szse)
                {
                    //委托价格大于等于10000或者小于等于0
                    if ((entrustPrice ?? 0).DoubleGreaterThanEquals(10000) || (entrustPrice ?? 0).DoubleLessThanEquals(0))
                    {
                        var snapshot = QuoteHelper.GetSnapshot(quoteCode.ProdCode, quoteCode.MarketCode);
                        if (snapshot != null && (snapshot.UpPrice > 0 || snapshot.DownPrice > 0))
                        {
                            // Yes accepts the order as entered; No sends focus back to the price
                            // box and blocks it.
                            if (MessageBox.Confirm("由于行情不支持申报2位小数, 市价委托只支持委托价格为0, 可能造成委托失败.\r\n点击[是]系统自动处理，点击[否]停止委托。", "提示") == MessageBoxResult.Yes)
                            {
                                return true;
                            }

                            this.FocusedElement = entrustBS == '1' ? WF.EntrustPriceBuy : WF.EntrustPriceSell;
                            return false;

                        }
                    }
                }
            }
            // Reached by every non-market prop, by market props on the listed bond types and by
            // the cases not settled above. A null or zero price is rejected; for example, prop "9"
            // on a KZZ stock with an empty price fails here.
            if (!entrustPrice.HasValue || entrustPrice.Value.DoubleEquals(0))
            {
                MessageBox.Info("当前委托类别必须指定价格，请重新输入!", "柚子莱莱提示");
                FocusedElement = entrustBS == '1' ? WF.EntrustPriceBuy : WF.EntrustPriceSell;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 委托数量/金额判断
        /// </summary>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        private bool CheckEntrustAmountOrBalance(char entrustBS)
        {
            // The amount type decides which fields are required: conversion orders need both
            // balance and quantity, while every other type needs only quantity.
            var type = (entrustBS == '1' ? EntrustAmountTypeBuy : EntrustAmountTypeSell);
            var amount = entrustBS == '1' ? EntrustAmountBuy : EntrustAmountSell;
            var balance = entrustBS == '1' ? EntrustBalanceBuy : EntrustBalanceSell;

            if (type is EntrustAmountTypes.bonds_spec_amount)
            {
                // The balance is checked before the quantity, so only the first missing value is
                // reported per attempt.
                if (balance is null or 0d)
                {
                    MessageBox.Info("预交易转股金额不能为空!", "柚子莱莱提示");
                    FocusedElement = entrustBS == '1' ? WF.EntrustBalanceBuy : WF.EntrustBalanceSell;
                    return false;
                }
                if (amount is null or 0)
                {
                    MessageBox.Info("预交易转股数量不能为空!", "柚子莱莱提示");
                    FocusedElement = entrustBS == '1' ? WF.EntrustBalanceBuy : WF.EntrustBalanceSell;
                    return false;
                }
            }
            else if (amount is null or 0)
            {
                MessageBox.Info("委托数量不能为空!", "柚子莱莱提示");
                FocusedElement = entrustBS == '1' ? WF.EntrustAmountBuy : WF.EntrustAmountSell;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 价格偏离度检查
        /// </summary>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        private bool CheckOffsetForEntrustPrice(char entrustBS)
        {
            // The prior close from the quote snapshot is the reference price that the slide limits
            // are measured from.
            var code = entrustBS == '1' ? QuoteCodeBuy.ProdCode : QuoteCodeSell.ProdCode;
            var marketCode = entrustBS == '1' ? QuoteCodeBuy.MarketCode : QuoteCodeSell.MarketCode;

            var snapshot = QuoteHelper.GetSnapshot(code, marketCode);
            // With no snapshot or a zero PreClose there is no reference, so the user decides: Yes
            // lets the order through unchecked, No returns to the price box.
            if (snapshot is null || snapshot.PreClose == 0)
            {
                if (MessageBox.Confirm("暂时无法获取到昨收价,未能有效验证委托价格的合理性，请耐心等待行情数据返回。", "提示") == MessageBoxResult.Yes)
                {
                    return true;
                }

                FocusedElement = entrustBS == '1' ? WF.EntrustPriceBuy : WF.EntrustPriceSell;
                return false;
            }

            var isExceed = false;
            if (entrustBS == '1')
            {
                // The buy ceiling is PreClose × (1 + buy slide rate). If the rate is 0.1 and
                // PreClose is 10.00, the ceiling is 11.00: 11.01 is rejected and 11.00 passes,
                // since the test is strictly greater. A null price counts as 0, so it never
                // exceeds the ceiling.
                var checkPrice = (double)snapshot.PreClose * (1 + GetBuySlideRate());
                if ((EntrustPriceBuy ?? 0).DoubleGreaterThan(checkPrice))
                {
                    isExceed = true;
                }
            }
            else
            {
                // The sell floor is PreClose × (1 − sell slide rate). With PreClose 10.00 and rate
                // 0.1, the floor is 9.00 and 8.99 is rejected. A null price counts as 0, which
                // lies below any positive floor, so it is rejected too.
                var checkPrice = (double)snapshot.PreClose * (1 - GetSellSlideRate());
                if ((EntrustPriceSell ?? 0).DoubleLessThan(checkPrice))
                {
                    isExceed = true;
                }
            }

            if (isExceed)
            {
                MessageBox.Error("您的委托价格已超出滑动限价,请重新输入", "柚子莱莱提示");
                FocusedElement = entrustBS == '1' ? WF.EntrustPriceBuy : WF.EntrustPriceSell;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 委托数量是否超过可委托最大数量限制
        /// </summary>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        private bool CheckEntrustAmountLimit(char entrustBS)
        {
            // The limit comes from GetFocusedAmountMax rather than from the side passed in.
            // Because amount is nullable, the lifted comparison is false for null, and a missing
            // amount passes this check.
            var amount = entrustBS == '1' ? EntrustAmountBuy : EntrustAmountSell;
            var entrustMaxAmount = GetFocusedAmountMax();
            if (amount > entrustMaxAmount)
            {
                MessageBox.Error("您此次输入的委托数量已超出最大委托限制数量", "柚子莱莱提示");
                FocusedElement = entrustBS == '1' ? WF.EntrustAmountBuy : WF.EntrustAmountSell;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 设置等待中
        /// </summary>
        /// <param name="entrustBS"></param>
        private void SetWaitingStatus(char entrustBS)
        {
            // Sets the side's waiting flag only when it is not already set, so a repeated call
            // does not invoke the setter again; nothing here clears the flag.
            if (entrustBS == '1')
            {
                if (IsWaitingBuy) return;
                IsWaitingBuy = true;
            }
            else
            {
                if (IsWaitingSell) return;
                IsWaitingSell = true;
            }
        }

        /// <summary>
        /// 检查分仓
        /// </summary>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        private bool CheckSplitTrade(char entrustBS)
        {
            var splitType = entrustBS == '1' ? SplitTypeBuy : SplitTypeSell;
            // The split mode follows the account kind: margin splitting for credit accounts and
            // securities splitting otherwise.
            var splitMode = UseCredit ? SplitModeEnum.MarginSplit : SplitModeEnum.SecuSplit;
            var stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            var exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
            var amount = entrustBS == '1' ? EntrustAmountBuy : EntrustAmountSell;
            // The result goes to the isSplitEntrust field rather than a local, so it stays set
            // after this method returns. A null amount is passed as 0.
            isSplitEntrust = TradeHelper.IsAutoSplit(splitType, splitMode, stockType, exchangeType, entrustProp, amount ?? 0, SelectedUser.NodeType);
            if (isSplitEntrust)
            {
                // When splitting applies, the user's Yes or No becomes the result; otherwise the
                // check passes without a prompt.
                return MessageBox.Confirm("系统将按当前拆单方式进行拆单报单，确定继续委托?", "柚子莱莱提示") == MessageBoxResult.Yes;
            }

            return true;
        }

        /// <summary>
        /// 判断第三位标识是否为1
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool HasThirdFlag(string value)
        {
            // A string shorter than three characters has no third position, so it returns false
            // instead of indexing past the end. For example, "001" gives true and "01" gives
            // false.
            if (value.Length < 3)
            {
                return false;
            }

            return value[2] == '1';
        }

        /// <summary>
        /// 委托确认
        /// </summary>
        /// <param name="entrustBs"></param>
        /// <returns></returns>
        private bool ConfirmEntrust(char entrustBs)
        {
            // A missing price falls back to MarketOrderPrice() before any prop-based adjustment.
            var entrustPrice = (entrustBs == '1' ? EntrustPriceBuy : EntrustPriceSell) ?? MarketOrderPrice();
            var stockType = entrustBs == '1' ? StockTypeBuy : StockTypeSell;
            var entrustProp = entrustBs == '1' ? EntrustPropBuy : EntrustPropSell;
            var exchangeType = entrustBs == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var stockCode = entrustBs == '1' ? StockCodeBuy : StockCodeSell;
            var stockName = entrustBs == '1' ? buyStockName : sellStockName;
            var amount = entrustBs == '1' ? EntrustAmountBuy : EntrustAmountSell;
            var entrustAmount = amount ?? 0;
            var entrustType = GetEntrustType(stockCode, exchangeType, entrustBs);
            // For stock types other than KZZ and KNBJ_460, and outside the registration SZSE
            // company-bond case, a market-style prop is shown with price 0 in the confirmation.
            if (stockType != SecurityProp.Bonds_KZZ && stockType != SecurityProp.Bonds_KNBJ_460)
            {
                if (!(IsRegistration
                    && SecurityProp.Bonds_CoventionalBonds_CompanyBond.Contains(entrustProp)
                    && exchangeType == ExchangeType.Szse))
                {
                    if ("9Q6R".Contains(entrustProp))
                    {
                        entrustPrice = 0d;
                    }
                }
            }
            var entrustInfo = new TradeConfirmInfo()
            {
                EntrustBS = entrustBs,
                ExchangeType = exchangeType,
                StockCode = stockCode,
                StockName = stockName,
                EntrustPrice = entrustPrice,
                EntrustProp = entrustProp,
                EntrustAmount = entrustAmount,
                EntrustType = entrustType,
            };
            var vm = new EntrustConfirmViewModel()
            {
                EntrustInfo = entrustInfo,
                EntrustAmountContent = "<色块事件型:确定|确定><文本:X3:委托数量:截取部分数值>股"
            };
            // Only an explicit true from the dialog confirms; false and null both count as
            // cancelled.
            return WindowManager.ShowDialog(vm, null, true, false) == true;
        }

        /// <summary>
        /// 委托结果反馈
        /// </summary>
        /// <param name="entrustRes"></param>
        /// <returns></returns>
        private void EntrustSuccess(Reply entrustRes)
        {
            // Batch replies come from split orders. When exactly one sub-order succeeded, its
            // number is shown like a single order; otherwise the success count is reported, for
            // example "共3笔委托" for three.
            if (entrustRes is Reply<BatchEntrustResponse> batchRes)
            {
                if (batchRes.Response.SuccessNum == 1)
                {
                    MessageBox.Success($"您的委托(委托编号: {GetEntrustNoView(batchRes.Response.Responses[0].EntrustNo)})已被接受.", "提示");
                }
                else
                {
                    MessageBox.Success($"您的分仓委托已被接受,共{batchRes.Response.SuccessNum}笔委托.", "提示");
                }
            }
            else
            {
                // Every non-batch reply is expected to be Reply<EntrustResponse>. For any other
                // type the as-cast yields null and the ! only silences the compiler, so reading
                // Response would throw.
                var entrustResponse = (entrustRes as Reply<EntrustResponse>)!.Response;
                MessageBox.Success($"您的委托(委托编号: {GetEntrustNoView(entrustResponse.EntrustNo)})已被接受.", "提示");
            }
        }

        /// <summary>
        /// 获取委托价格(市价)
        /// </summary>
        /// <param name="entrustBs"></param>
        /// <param name="stockType"></param>
        /// <param name="entrustProp"></param>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        private double GetMarketEntrustPrice(char entrustBs, string stockType, string entrustProp, string exchangeType)
        {
            // Uses the same conditions as ConfirmEntrust, but a market-style prop is sent with
            // MarketOrderPrice() instead of 0. In every other case the entered price is kept, or
            // MarketOrderPrice() is used when none was entered.
            var entrustPrice = (entrustBs == '1' ? EntrustPriceBuy : EntrustPriceSell) ?? MarketOrderPrice();

            if (stockType != SecurityProp.Bonds_KZZ && stockType != SecurityProp.Bonds_KNBJ_460)
            {
                if (!(IsRegistration
                    && SecurityProp.Bonds_CoventionalBonds_CompanyBond.Contains(entrustProp)
                    && exchangeType == ExchangeType.Szse))
                {
                    if ("9Q6R".Contains(entrustProp))
                    {
                        entrustPrice = MarketOrderPrice();
                    }
                }
            }

            return entrustPrice;
        }

        /// <summary>
        /// 输入值清空
        /// </summary>
        /// <param name="entrustBS"></param>
        private void ClearAndResetValue(char entrustBS)
        {
            // Only price and amount are reset, to null for these nullable properties; the code and
            // other inputs of the side stay as they are.
            if (entrustBS == '1')
            {
                EntrustPriceBuy = default;
                EntrustAmountBuy = default;
            }
            else
            {
                EntrustPriceSell = default;
                EntrustAmountSell = default;
            }
        }

        /// <summary>
        /// 清空转股的确认数据
        /// </summary>
        /// <param name="entrustBS"></param>
        private void ClearSharesData(char entrustBS)
        {
            // Drops the stored conversion confirmation response for one side, leaving the other
            // side's response in place.
            if (entrustBS == '1')
            {
                buyRsp = null;
            }
            else
            {
                sellRsp = null;
            }
        }

        /// <summary>
        /// 清空证券代码
        /// </summary>
        /// <param name="entrustBS"></param>
        private void ClearStockCode(char entrustBS)
        {
            // Clears only the code property of the given side.
            if (entrustBS == '1')
            {
                StockCodeBuy = null;
            }
            else
            {
                StockCodeSell = null;
            }
        }

        /// <summary>
        /// 添加自选股
        /// </summary>
        /// <param name="entrustBS"></param>
        protected virtual void AddOptional(char entrustBS)
        {
            // Publishes an Add message carrying the side's quote code; the method is virtual so a
            // derived panel can replace this behaviour.
            var quoteCode = entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell;
            var message = new OptionalStockMessage { QuoteCode = quoteCode, EventType = EventType.Add };
            EventAggregator.GetEvent<PubSubEvent<OptionalStockMessage>>().Publish(message);
        }

        /// <summary>
        /// 如果是非交易时段，备注报价模式买入选择委托类型(9 市价/Q 对价/R 本方优先)卖 （9 市价/6 本方最优/Q 对价/R 本方优先）
        /// </summary>
        /// <param name="nodeType"></param>
        /// <param name="entryPrice">报价模式</param>
        /// <returns></returns>
        private string GetEntrustTypeView(string nodeType, string entryPrice)
        {
            var text = string.Empty;
            // Outside market-order hours, the off-hours notice is returned and IsRegistration is
            // left unchanged.
            if (!TradeHelper.GetIsMarketEntrust(entryPrice, nodeType, SelectedUser.NodeType))//非交易时间
            {
                text = "目前非交易时段";
            }
            else
            {
                // A side effect worth keeping in mind: this refreshes IsRegistration, which the
                // validation and pricing methods read later. With the right granted, the list
                // gains Q.
                IsRegistration = SpecialRightHelper.GetRightByIndex(4, ExchangeType.Szse);
                text = IsRegistration ? "9 市价/R 本方优先/6 本方最优/Q 对价" : "9 市价/R 本方优先/6 本方最优";
                // Two overrides apply: a Security node type gives a list without R, and the
                // entryPrice argument matching a KZZ or KNBJ_460 bond type gives the full
                // four-type list whatever the registration right.
                if (nodeType == OrigVirtualPrice.Security.ToString())//停盘
                {
                    text = "9 市价/6 本方最优/Q 对价";
                }
                else if (entryPrice == SecurityProp.Bonds_KZZ || entryPrice == SecurityProp.Bonds_KNBJ_460)
                {
                    text = "9 市价/R 本方优先/6 本方最优/Q 对价";
                }
            }
            return text;
        }

        /// <summary>
        /// 跳转行情菜单WebApi页
        /// </summary>
        /// <param name="quoteCode"></param>
        private void JumpToQuoteMenus(QuoteCode quoteCode)
        {
            // The message carries this panel's GroupId along with the quote code.
            var message = new H5QuoteCodeMessage { QuoteCode = quoteCode, GroupId = GroupId };
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(message);
        }

        /// <summary>
        /// 获取委托股票信用标识
        /// </summary>
        /// <returns></returns>
        private char GetEntrustType(string stockCode, string exchangeType, char entrustBs)
        {
            // Non-credit accounts always get '0'; only credit accounts consult configuration.
            var entrustType = '0';
            if (UseCredit)
            {
                // Both values come from the "ProvinceHelper" config section with '6' as the
                // default. A buy uses the configured value only when the code and exchange appear
                // in TargetStockInfos and '9' otherwise; a sell always uses the other-type value.
                var btEntrustType = ConfigHelper.Read("ProvinceHelper", "BtEntrustTypeConfig", '6', true);
                var otherEntrustType = ConfigHelper.Read("ProvinceHelper", "OtherEntrustTypeConfig", '6', true);
                if (entrustBs == '1')
                {

                    entrustType = TargetStockInfos.FirstOrDefault(o => o.StockCode == stockCode && o.ExchangeType == exchangeType) != null ? btEntrustType : '9';
                }
                else
                {
                    entrustType = otherEntrustType;
                }
            }

            return entrustType;
        }

        /// <summary>
        /// 信用委托查询结果转换为普通委托查询结果
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        private EntrustQryResponse Convert(MarginEntrustQryResponse account)
        {
            // Copies the listed members one by one from the margin response; any
            // EntrustQryResponse member not listed keeps its default value.
            EntrustQryResponse t = new EntrustQryResponse
            {
                RequestId = account.RequestId,
                ExchangeType = account.ExchangeType,
                FundAccount = account.FundAccount,
                StockAccount = account.StockAccount,
                StockCode = account.StockCode,
                EntrustBS = account.EntrustBS,
                BusinessPrice = account.BusinessPrice,
                BusinessAmount = account.BusinessAmount,
                EntrustNo = account.EntrustNo,
                StockName = account.StockName,
                ReportNo = account.ReportNo,
                EntrustProp = account.EntrustProp,
                OrderId = account.OrderId,
                OrigOrderId = account.OrigOrderId,
                BatchNo = account.BatchNo,
                CancelInfo = account.CancelInfo,
                EntrustAmount = account.EntrustAmount,
                EntrustDate = account.EntrustDate,
                EntrustPrice = account.EntrustPrice,
                EntrustStatus = account.EntrustStatus,
                EntrustTime = account.EntrustTime,
                EntrustType = account.EntrustType,
                InitDate = account.InitDate,
                ReportTime = account.ReportTime,
                WithdrawAmount = account.WithdrawAmount,
                BusinessBalance = account.BusinessBalance,
                StockType = account.StockType,
                ClientName = account.ClientName,
                CancelFlag = account.CancelFlag,
                AccountCode = account.AccountCode,
                AssetNo = account.AssetNo
            };

            return t;
        }

        #endregion
    }
}
