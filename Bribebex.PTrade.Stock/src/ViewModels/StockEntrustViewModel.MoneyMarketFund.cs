/*
 * Drives a money market fund entry panel for subscriptions and redemptions, built on
 * StockEntrustPanel and exported through MEF with a new instance per import. EntrustMode is the
 * shared switch: it picks EntrustProp, the buy/sell direction, which limit is fetched
 * (EnableBalance for purchase, EnableAmount for redeem), the amount step and the unit shown in
 * error messages. Confirming a code runs InitialStockCodeInfo, and changing mode runs
 * EntrustModeChanged. Both refresh the entrust property, the amount step and the available limit.
 * Submitting goes through input checks, a confirmation dialog, a batch of apply or redeem requests
 * split by SplitType, and a success message that reads the batch reply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 货币基金交易面板视图模型
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("MoneyMarketFundEntrustPanelViewModel", typeof(IPlugin))]
    public class MoneyMarketFundEntrustPanelViewModel : StockEntrustPanel
    {
        /// <summary>
        /// 错误信息：证券代码有误
        /// </summary>
        protected override string ERROR_STOCK_CODE
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "产品代码有误"; }
        }

        /// <summary>
        /// 错误信息：产品数量有误
        /// </summary>
        protected override string ERROR_ENTRUST_AMOUNT
        {
            // The unit suffix follows EntrustMode, so the same amount error reads differently for
            // purchase and redeem.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "产品数量有误" + (EntrustMode == EntrustMode.Purchase ? "（单位：份）" : "（单位：万份）"); }
        }

        /// <summary>
        /// 超过最大可委托量：产品数量有误
        /// </summary>
        protected override string OVER_LIMIT_ENTRUST_AMOUNT
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "超过最大可委托量，产品数量有误" + (EntrustMode == EntrustMode.Purchase ? "（单位：份）" : "（单位：万份）"); }
        }

        /// <summary>
        /// 委托价格是否必要输入
        /// </summary>
        protected override bool NeedLimitPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// 验证有效后下一个聚焦的控件
        /// </summary>
        protected override FocusedElement CodeValidFocusedElement
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FocusedElement.EntrustAmount; }
        }

        /// <summary>
        /// Used as the price fallback in the availability queries and as the fixed price in the
        /// confirmation dialog and in every submitted request, so the panel never needs a typed
        /// price.
        /// </summary>
        protected override double DefaultEntrustPrice
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return 0.01; }
        }

        /// <summary>
        /// 操作状态：申购、赎回
        /// </summary>
        public EntrustMode EntrustMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EntrustMode); }
            // EntrustModeChanged is handed to SetValue as the callback, which is how a mode switch
            // refreshes the entrust property, direction, limit and step.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EntrustMode, value, EntrustModeChanged); }
        }

        /// <summary>
        /// 当前委托买入申购上限的金额
        /// </summary>
        public double? EnableBalance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EnableBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EnableBalance, value); }
        }

        /// <summary>
        /// 委托拆单模式列表
        /// </summary>
        public List<SplitTypeEnum> SplitTypeList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => SplitTypeList); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => SplitTypeList, value); }
        }

        /// <summary>
        /// 拆单数量(拆单模式为固定数量时使用)
        /// </summary>
        public int? SplitAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => SplitAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => SplitAmount, value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MoneyMarketFundEntrustPanelViewModel()
        {
            // The panel offers only these two split modes; FixedAmountSplit also needs
            // SplitAmount, which CheckSplitAmount enforces.
            SplitTypeList = new List<SplitTypeEnum> { SplitTypeEnum.NoSplit, SplitTypeEnum.FixedAmountSplit };
        }

        /// <summary>
        /// 初始化选项
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitialOptions()
        {
        }

        /// <summary>
        /// 买卖方向改变时
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override async void OnEntrustBSChanged()
        {
            //防止冲突，需要异步
            await Task.Delay(1);
        }

        /// <summary>
        /// 初始化数值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitialValues()
        {
            // Assigned through the property setter, so the mode-change callback is wired in from
            // the first initialisation.
            EntrustMode = EntrustMode.Purchase;

            //最小委托量
            EntrustAmountInterval = TradeHelper.GetAmountStep("511810", "1", CurrentUser.NodeType);
        }

        /// <summary>
        /// 初始化股票代码相关信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            // Stored first because the redeem branch of UpdateEnableAmount only queries when
            // InputConfirmResult is non-null.
            InputConfirmResult = inputConfirm;

            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;

            // Must run before the query below, since the availability request carries EntrustProp.
            SetEntrustProp();

            UpdateEntrustAmountInterval();

            await UpdateEnableAmount();
        }

        /// <summary>
        /// 快速委托比例调整
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnAdjustEntrustRatio(int factor)
        {
            // A zero or negative factor, or no valid amount step, leaves EntrustAmount unchanged.
            if (factor > 0 && EntrustAmountInterval > 0)
            {
                if (EntrustMode == EntrustMode.Purchase)
                {
                    // Purchase splits the available balance. For example, with EnableBalance 10500
                    // and factor 2, the value 5250 is passed to Utility.Round with Floor and the
                    // step. The result is cast to int, and a null balance counts as 0.
                    EntrustAmount = (int)Utility.Round((EnableBalance ?? 0) / factor, EntrustAmountInterval, RoundType.Floor);
                }
                else if (EntrustMode == EntrustMode.Redeem)
                {
                    // Redeem splits the available share amount in the same way, again treating
                    // null as 0.
                    EntrustAmount = Utility.Round((EnableAmount ?? 0) / factor, EntrustAmountInterval, RoundType.Floor);
                }
            }
        }

        /// <summary>
        /// 设置委托属性
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SetEntrustProp()
        {
            //设置委托属性
            if (EntrustMode == EntrustMode.Purchase)
            {
                EntrustProp = "0I";
            }
            else
            {
                EntrustProp = "0V";
            }
        }

        /// <summary>
        /// 清空与账户无关的数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ClearAuxiliary()
        {
            // Clearing the confirm result also stops the redeem-side availability query until
            // another code is confirmed.
            InputConfirmResult = null;

            EnableAmount = null;
            EnableBalance = null;
        }

        /// <summary>
        /// 更新可委托数量
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override async Task UpdateEnableAmount()
        {
            if (EntrustMode == EntrustMode.Purchase)
            {
                // The old limit is cleared before the query, so an invalid code or a failed reply
                // leaves it null instead of stale.
                EnableBalance = null;

                if (IsValidCode())
                {
                    var request = new EnableBuyQryRequest(SecuUser)
                    {
                        StockCode = StockCode,
                        ExchangeType = ExchangeType,
                        EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                        EntrustProp = EntrustProp,
                        EntrustBs = '1',
                        PtEntrustSrc = base.TradeMenuId
                    };
                    // The reply's EnableBuyAmount is stored as a balance used by
                    // OnAdjustEntrustRatio; on error EnableBalance stays null.
                    var reply = await SecuUser.Api.QueryEnableBuy(request);
                    if (!reply.HasError)
                    {
                        EnableBalance = reply.Response.EnableBuyAmount;
                    }
                }
            }
            else if (EntrustMode == EntrustMode.Redeem)
            {
                // As with purchase, the previous redeemable amount is dropped first so a skipped
                // query leaves null.
                EnableAmount = null;

                if (InputConfirmResult != null)
                {
                    var request = new EnableBuyQryRequest(SecuUser)
                    {
                        StockCode = StockCode,
                        ExchangeType = ExchangeType,
                        EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                        EntrustProp = EntrustProp,
                        EntrustBs = '2'
                    };
                    request.PtEntrustSrc = base.TradeMenuId;   
                    // The redeemable amount comes from the company-specific service for this user
                    // rather than from QueryEnableBuy. The base SetDefaultEntrustAmount then runs
                    // on the new value.
                    EnableAmount = await CompanyService.Instance.GetCompany(SecuUser).GetFundRedeemEnableAmount(request);

                    SetDefaultEntrustAmount();
                }
            }
        }

        /// <summary>
        /// 检查输入信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CheckInput()
        {
            // The && chain stops at the first failing check, so only that check's message and
            // focus change are shown.
            return CheckStockCode() && CheckEntrustAmount() && CheckSplitAmount();
        }

        /// <summary>
        /// 用户确认委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ConfirmEntrust()
        {
            // Purchase amounts are shown multiplied by 100, matching the factor used in Entrust;
            // redeem amounts are shown as entered.
            var vm = new StockEntrustConfirmViewModel
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                StockName = StockName,
                EntrustBS = EntrustBS,
                EntrustProp = EntrustProp,
                EntrustPrice = DefaultEntrustPrice,
                //份
                EntrustAmount = EntrustMode == EntrustMode.Purchase ? EntrustAmount.Value * 100 : EntrustAmount.Value,
                StockType = StockType,
                IsStarMarketBond = IsStarMarketBond
            };

            // A cancelled or closed dialog yields false or null, and both count as not confirmed.
            var result = WindowManager.ShowDialog(vm);
            if (result != true)
            {
                //没有确认
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行委托
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override async Task<Reply> Entrust()
        {
            var entrustAmountList = new List<int>();
            if (SplitType == SplitTypeEnum.FixedAmountSplit)
            {
                // In fixed-amount mode SplitHelper turns the total into a list of per-order
                // amounts. Otherwise the list holds the single entered amount, so both paths yield
                // one request per list entry.
                entrustAmountList = SplitHelper.FixedAmountSplit(EntrustAmount.Value, 1000, SplitAmount.Value, 1);
            }
            else
            {
                entrustAmountList.Add(EntrustAmount.Value);
            }

            Reply reply;

            if (EntrustMode == EntrustMode.Purchase)
            {
                // Each purchase entry becomes an ETFApplyRequest with its amount times 100. All of
                // them are sent together through BatchETFApply.
                var requests = entrustAmountList
                  .Select(t => new ETFApplyRequest(SecuUser)
                  {
                      ExchangeType = ExchangeType,
                      EntrustBs = EntrustBS,
                      StockCode = StockCode,
                      EntrustPrice = DefaultEntrustPrice,
                      EntrustAmount = t * 100,
                      EntrustProp = EntrustProp,
                      PtEntrustSrc = base.TradeMenuId
                  }).ToList();

                reply = await SecuUser.BatchETFApply(requests);
            }
            else
            {
                // Redeem entries are sent unscaled as ETFRedeemRequest objects through
                // BatchETFRedeem.
                var requests = entrustAmountList
                       .Select(t => new ETFRedeemRequest(SecuUser)
                       {
                           ExchangeType = ExchangeType,
                           EntrustBs = EntrustBS,
                           StockCode = StockCode,
                           EntrustPrice = DefaultEntrustPrice,
                           EntrustAmount = t,
                           EntrustProp = EntrustProp,
                           PtEntrustSrc = base.TradeMenuId
                       }).ToList();

                reply = await SecuUser.BatchETFRedeem(requests);
            }

            return reply;
        }

        /// <summary>
        /// 委托是否成功
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void NotifyEntrustSuccess(Reply reply)
        {
            // Batch replies are handled here; any other reply type falls back to the base
            // notification.
            var batchReply = reply as Reply<BatchEntrustResponse>;
            if (batchReply != null)
            {
                // With exactly one successful order, its contract number is shown through
                // GetEntrustNoView. Any other count is reported as a number of successful orders.
                if (batchReply.Response.SuccessNum == 1)
                {
                    MessageBox.Success($"委托成功！合同编号{GetEntrustNoView(batchReply.Response.Responses[0].EntrustNo)}", "提示");
                }
                else
                {
                    MessageBox.Success($"委托成功，成功笔数：{batchReply.Response.SuccessNum}", "提示");
                }
            }
            else
            {
                base.NotifyEntrustSuccess(reply);
            }
        }

        /// <summary>
        /// 从返回串验证是否货币基金
        /// </summary>
        /// <param name="constractctrlStr"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CheckFundConstractctrlStr(string constractctrlStr)
        {
            // Only purchase mode can pass. For example, "01" passes because its second character
            // is '1', while "0" fails the length check, and redeem mode always returns false.
            if (EntrustMode == EntrustMode.Purchase)
            {
                if (constractctrlStr.Length < 2)
                {
                    return false;
                }

                if (constractctrlStr[1] == '1')
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 更新委托查询
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UpdateEntrustQueryInfo()
        {
            // The message carries this panel's GroupId, the panel itself as Source, and Mode 1,
            // and is published through the event aggregator so subscribers can refresh their query
            // views.
            var message = new AHStockRefreshMessage
            {
                GroupId = GroupId,
                Source = this,
                Mode = 1
            };

            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(message);
        }

        /// <summary>
        /// 更新最小委托量
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UpdateEntrustAmountInterval()
        {
            // The base step is applied first and only replaced when the fund's own info gives a
            // positive unit.
            base.UpdateEntrustAmountInterval();

            // The unit comes from the user's cached OFCodeInfosDictionary keyed by StockCode. A
            // code missing from the cache keeps the base step.
            if (IsValidCode() && SecuUser.TradeData.OFCodeInfosDictionary.TryGetValue(StockCode, out var qryResponse))
            {
                if (EntrustMode == EntrustMode.Purchase)
                {
                    var unit = qryResponse.AppUnit;
                    if (unit > 0)
                    {
                        // For example, an AppUnit of 100 makes purchase amounts step by 100; the
                        // int cast drops any fraction.
                        EntrustAmountInterval = (int)unit;
                    }
                }
                else if (EntrustMode == EntrustMode.Redeem)
                {
                    var unit = qryResponse.RedemptionUnit;
                    if (unit > 0)
                    {
                        // Redeem uses RedemptionUnit instead of AppUnit, so switching mode can
                        // change the step.
                        EntrustAmountInterval = (int)unit;
                    }
                }
            }
        }

        /// <summary>
        /// 操作状态切换时处理
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void EntrustModeChanged()
        {
            // EntrustProp and EntrustBS are set before the await, so the availability query is
            // sent with the new mode's property.
            SetEntrustProp();

            // Redeem maps to direction '2' and purchase to '1', the same codes the availability
            // requests use.
            EntrustBS = EntrustMode == EntrustMode.Redeem ? '2' : '1';

            await UpdateEnableAmount();

            // The amount is reset only after the limit query finishes, and the step is refreshed
            // last for the new mode.
            EntrustAmount = 0;

            UpdateEntrustAmountInterval();
        }

        /// <summary>
        /// Fixed-amount splitting needs a per-order amount. A null or zero SplitAmount shows a
        /// prompt, moves focus to the split field, and blocks submission.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckSplitAmount()
        {
            //货币基金的委托拆单模式检验逻辑
            if (SplitType == SplitTypeEnum.FixedAmountSplit && (SplitAmount == null || SplitAmount == 0))
            {
                MessageBox.Info("请输入每单固定数量", "提示");
                FocusedElement = FocusedElement.SPLIT_AMOUNT;
                return false;
            }
            return true;
        }
    }
}
