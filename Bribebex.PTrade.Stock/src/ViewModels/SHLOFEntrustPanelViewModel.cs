/*
 * Runs a fund order-entry panel with four modes: purchase, subscribe, redeem and cash redemption.
 * Setting EntrustMode calls OnEntrustModeChanged, which resets the entrust property, buy/sell
 * side, amount and seat number, then re-queries availability and the amount step. When a code is
 * confirmed, InitialStockCodeInfo stores the lookup result and runs the same property, step and
 * availability refresh. Purchase and subscribe work from a money balance in EnableBalance, while
 * the redemption modes work from shares in EnableAmount. Entrust sends the order at the fixed
 * DefaultEntrustPrice.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// With the NonShared policy, MEF builds a new instance for each import, so every panel keeps
    /// its own mode, balances and seat number.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("SHLOFEntrustPanelViewModel", typeof(IPlugin))]
    public class SHLOFEntrustPanelViewModel : StockEntrustPanel
    {
        protected override string ERROR_STOCK_CODE
        {
            get { return "请输入证券代码"; }
        }

        protected override string ERROR_ENTRUST_AMOUNT
        {
            // The wording follows the current mode through GetEntrustAmountText, so this message
            // changes whenever EntrustMode changes.
            get { return "请输入" + GetEntrustAmountText(); }
        }

        protected override string OVER_LIMIT_ENTRUST_AMOUNT
        {
            get { return "输入" + GetEntrustAmountText() + "超出限制"; }
        }

        /// <summary>
        /// 是否需要委托价格
        /// </summary>
        protected override bool NeedLimitPrice
        {
            // No price is typed in; availability queries fall back to DefaultEntrustPrice when
            // EntrustPrice is null, and Entrust always sends DefaultEntrustPrice.
            get { return false; }
        }

        protected override FocusedElement CodeValidFocusedElement
        {
            get { return FocusedElement.EntrustPrice; }
        }

        protected override double DefaultEntrustPrice
        {
            // This price is sent with every order from Entrust and fills in for a null
            // EntrustPrice in both availability queries.
            get { return 1.0; }
        }

        public EntrustMode EntrustMode
        {
            get { return GetValue(() => EntrustMode); }
            // OnEntrustModeChanged is passed to SetValue as the change callback, so a new mode
            // resets the order fields and refreshes availability and the step.
            set { SetValue(() => EntrustMode, value, async () => await OnEntrustModeChanged()); }
        }

        /// <summary>
        /// This is the money available for purchase or subscribe. It is null while a query runs,
        /// when the code is invalid, and after ClearAuxiliary.
        /// </summary>
        public double? EnableBalance
        {
            get { return GetValue(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }

        /// <summary>
        /// This value is reset to empty on init, on a mode change and in ClearAuxiliary, and
        /// Entrust sends it as both PropSeatNo and OppLofCode.
        /// </summary>
        public string PropSeatNo
        {
            get { return GetValue(() => PropSeatNo); }
            set { SetValue(() => PropSeatNo, value); }
        }

        protected override void InitialOptions()
        {
        }

        protected override async void OnEntrustBSChanged()
        {
            await Task.Delay(1);
        }

        protected override void InitialValues()
        {
            // Users whose node type is B or N start in Subscribe mode and all others start in
            // Purchase. Assigning the mode here also runs the mode-change callback.
            EntrustMode = (this.SecuUser.NodeType == NodeType.B || this.SecuUser.NodeType == NodeType.N) ?
                EntrustMode.Subscribe : EntrustMode.Purchase;
            // The step stays at 1 until a confirmed code lets UpdateEntrustAmountInterval choose a
            // real step.
            EntrustAmountInterval = 1;
            PropSeatNo = String.Empty;
        }

        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;

            // SetEntrustProp must run before UpdateEnableAmount, because the availability request
            // carries EntrustProp.
            SetEntrustProp();
            UpdateEntrustAmountInterval();
            await UpdateEnableAmount();
        }

        protected override void OnAdjustEntrustRatio(int factor)
        {
            // A factor or step that is not positive leaves the amount unchanged. In the buy modes
            // the balance is split and rounded up: a balance of 10000 with factor 3 gives 3333.3,
            // which becomes 3334 with a step of 1.
            if (factor > 0 && EntrustAmountInterval > 0)
            {
                if (EntrustMode == EntrustMode.Purchase || EntrustMode == EntrustMode.Subscribe)
                {
                    EntrustAmount = (int)Utility.Round((EnableBalance ?? 0) / factor,
                this.EntrustAmountInterval, RoundType.Ceiling);
                }
                else if (EntrustMode == EntrustMode.Redeem || EntrustMode == EntrustMode.CashRedemption)
                {
                    // Redemption modes split the available fund shares, rounded down to the step so
                    // the result never exceeds the redeemable shares.
                    EntrustAmount = Utility.Round((EnableAmount ?? 0) / factor, EntrustAmountInterval, RoundType.Floor);
                }
            }
        }

        /// <summary>
        /// Each mode maps to its trade entrust type. Any other mode leaves EntrustProp unchanged.
        /// </summary>
        protected override void SetEntrustProp()
        {
            if (EntrustMode == EntrustMode.Purchase)
            {
                EntrustProp = TradeEntrustType.OPEN_FUND_PURCHASE;
            }
            else if (EntrustMode == EntrustMode.Subscribe)
            {
                EntrustProp = TradeEntrustType.OPEN_FUND_SUBSCRIBE;
            }
            else if (EntrustMode == EntrustMode.Redeem)
            {
                EntrustProp = TradeEntrustType.OPEN_FUND_REDEMPTION;
            }
            else if (EntrustMode == EntrustMode.CashRedemption)
            {
                EntrustProp = TradeEntrustType.LOF_REDEMPTION_CASH;
            }
        }

        protected override bool CheckFundConstractctrlStr(string constractctrlStr)
        {
            // The first character of the control string allows purchase and the second allows
            // subscribe, and only '1' counts as allowed. A string that is too short, or either
            // redemption mode, returns false.
            if (EntrustMode == EntrustMode.Purchase && constractctrlStr.Length >= 1)
                return constractctrlStr[0] == '1';

            else if (EntrustMode == EntrustMode.Subscribe && constractctrlStr.Length >= 2)
                return constractctrlStr[1] == '1';

            return false;
        }

        protected override void ClearAuxiliary()
        {
            this.InputConfirmResult = null;
            this.EnableAmount = null;
            EnableBalance = null;
            PropSeatNo = String.Empty;
        }

        protected override async Task UpdateEnableAmount()
        {
            // The balance is cleared before the query so a stale value is not shown. The query
            // runs only for a valid code and asks for the buy side '1'.
            if (EntrustMode == EntrustMode.Purchase || EntrustMode == EntrustMode.Subscribe)
            {
                EnableBalance = null;

                if (IsValidCode())
                {
                    var enableBuyQryRequest = new EnableBuyQryRequest(SecuUser)
                    {
                        StockCode = StockCode,
                        ExchangeType = ExchangeType,
                        EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                        EntrustProp = EntrustProp,
                        EntrustBs = '1',
                        PtEntrustSrc = TradeMenuId
                    };
                    EnableBalance = await CompanyService.Instance.GetCompany(SecuUser).GetSHLOFEnableBalance(
                        enableBuyQryRequest);
                }
            }
            else if (EntrustMode == EntrustMode.Redeem || EntrustMode == EntrustMode.CashRedemption)
            {
                EnableAmount = null;
                // Redemption needs a confirmed lookup result rather than IsValidCode. It queries
                // the sell side '2', and once the shares are known, SetDefaultEntrustAmount fills
                // in a default amount.
                if (InputConfirmResult != null)
                {
                    var enableBuyQryRequest = new EnableBuyQryRequest(SecuUser)
                    {
                        StockCode = StockCode,
                        ExchangeType = ExchangeType,
                        EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                        EntrustProp = EntrustProp,
                        EntrustBs = '2',
                        PtEntrustSrc = TradeMenuId
                    };
                    EnableAmount = await CompanyService.Instance.GetCompany(SecuUser).GetFundRedeemEnableAmount(
                        enableBuyQryRequest);
                    SetDefaultEntrustAmount();
                }
            }
        }

        protected override void UpdateEntrustAmountInterval()
        {
            int amountInterval;

            // Buy modes default to a step of 1, while redemption modes start from the exchange
            // step for the stock type and node type.
            if (EntrustMode == EntrustMode.Purchase || EntrustMode == EntrustMode.Subscribe)
            {
                amountInterval = 1;
            }
            else
            {
                amountInterval = TradeHelper.GetAmountStep(StockType, ExchangeType, CurrentUser.NodeType);
            }

            OFCodeTableQryResponse ofCodeTable;
            // A positive unit in the fund code table overrides the default step; for example,
            // Subscribe with AppUnit 100 gives a step of 100. CashRedemption always keeps the
            // exchange step.
            if (IsValidCode() && SecuUser.TradeData.OFCodeInfosDictionary.TryGetValue(StockCode, out ofCodeTable))
            {
                if (EntrustMode == EntrustMode.Purchase)
                {
                    if (ofCodeTable.SubUnit > 0)
                        amountInterval = ofCodeTable.SubUnit;
                }
                else if (EntrustMode == EntrustMode.Subscribe)
                {
                    if (ofCodeTable.AppUnit > 0)
                        amountInterval = (int)ofCodeTable.AppUnit;
                }
                else if (EntrustMode == EntrustMode.Redeem)
                {
                    if (ofCodeTable.RedemptionUnit > 0)
                        amountInterval = (int)ofCodeTable.RedemptionUnit;
                }
            }

            EntrustAmountInterval = amountInterval;
        }

        protected override bool CheckInput()
        {
            // The code is checked first, and because of short-circuiting the amount is checked
            // only when the code passes.
            return CheckStockCode() && CheckEntrustAmount();
        }

        protected override async Task<Reply> Entrust()
        {
            // The order always goes out at DefaultEntrustPrice, whatever value EntrustPrice holds,
            // and a null amount is sent as 0.
            var entrustRequest = new SecuprtEntrustRequest(SecuUser)
            {
                StockCode = StockCode,
                ExchangeType = ExchangeType,
                EntrustBS = EntrustBS,
                EntrustProp = EntrustProp,
                EntrustPrice = DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                AssetProp = SecuUser.AssetProp,
                PropSeatNo = PropSeatNo,
                OppLofCode = PropSeatNo,
                PtEntrustSrc = TradeMenuId,
                AgreementId = this.AgreementId,
                RiskSignNo = this.RiskSignNo
            };

            return await SecuUser.Api.SecuprtEntrust(entrustRequest);
        }

        protected override void UpdateEntrustQueryInfo()
        {
            // A refresh message with Mode 1 is published, tagged with this panel's GroupId and
            // itself as the source.
            this.EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(new AHStockRefreshMessage
            {
                GroupId = this.GroupId,
                Source = this,
                Mode = 1
            });
        }

        /// <summary>
        /// 委托买数量改变后的操作。
        /// </summary>
        public ICommand EntrustAmountChangedCommand
        {
            get
            {
                // Each read of this property builds a new command. The string parameter is parsed
                // as an int, and only the buy modes react to it.
                return new DelegateCommand<string>(e =>
                {
                    if (EntrustMode == EntrustMode.Purchase || EntrustMode == EntrustMode.Subscribe)
                    {
                        // With a positive parameter, an amount below 1000 is raised to 999; for
                        // example, 500 becomes 999. With any other parameter, an amount of 1000 or
                        // less becomes 0.
                        if (int.Parse(e) > 0)
                        {
                            if (EntrustAmount < 1000)
                            {
                                EntrustAmount = 999;
                            }
                        }
                        else
                        {
                            if (EntrustAmount <= 1000)
                            {
                                EntrustAmount = 0;
                            }
                        }
                    }
                });
            }
        }
        /// <summary>
        /// SetEntrustProp runs first because the availability request uses EntrustProp. Here the
        /// step is recomputed after the query, which is the reverse of the order in
        /// InitialStockCodeInfo.
        /// </summary>
        private async Task OnEntrustModeChanged()
        {
            SetEntrustProp();
            // Buy modes send side '1' and both redemption modes send '2', matching the sides used
            // in the availability queries.
            this.EntrustBS = EntrustMode == EntrustMode.Purchase || EntrustMode == EntrustMode.Subscribe ? '1' : '2';
            this.EntrustAmount = 0;
            this.PropSeatNo = string.Empty;
            await UpdateEnableAmount();
            UpdateEntrustAmountInterval();
        }

        private string GetEntrustAmountText()
        {
            string text = string.Empty;

            // Each mode gets its own label for the amount, and any mode other than the first three
            // falls through to the cash-redemption label.
            if (EntrustMode == EntrustMode.Purchase)
            {
                text = "申购金额";
            }
            else if (EntrustMode == EntrustMode.Subscribe)
            {
                text = "申购份额";
            }
            else if (EntrustMode == EntrustMode.Redeem)
            {
                text = "赎回份额";
            }
            else
            {
                text = "现金替代需求份额";
            }

            return text;
        }
    }
}
