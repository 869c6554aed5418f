/*
 * Drives the stock buy/sell entry panel. It keeps order quantity, order balance and the two
 * percentage inputs in step under four entry modes, checks the order, and sends it as one order,
 * as a split batch, or through the base flow. Setters on the four balance inputs call
 * OnEntrustDataChanged, which runs UpdateEntrustBalance; a flag guards that method because it
 * writes those same properties back. Bond type (DICT_STOCK_TYPE_Z) skips the mode logic and
 * derives quantity from balance in thousands. Entrust reads isAutoSplit, which only
 * ConfirmAutoSplit sets, so ConfirmAutoSplit must run first for the auto-split path to be taken.
 * Messages and shortcuts fill side, price and quantity from quotes, positions and RPA messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 股票交易-买卖委托面板-ViewModel
    /// </summary>
    [Export("StockEntrustPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockEntrustPanelViewModel : StockEntrustPanel
    {
        #region RPA买入
        /// <summary>
        /// Confirmation window for RPA-driven orders. It is created on the first RPA message that
        /// needs confirmation, then only hidden and shown again, never recreated.
        /// </summary>
        private System.Windows.Window _rpaEntrustWindow;
        /// <summary>
        /// View model bound to that window. The constructor makes one instance, and each RPA
        /// message overwrites its fields.
        /// </summary>
        private RPAStockEntrustConfirmViewModel entrustFormViewModel;
        #endregion

        /// <summary>
        /// ConfirmAutoSplit sets this from the split rule and IsSupportSecuEntrustSplit, and
        /// Entrust reads it to choose the split path. It keeps its last value until
        /// ConfirmAutoSplit runs again.
        /// </summary>
        private bool isAutoSplit;
        /// <summary>
        /// Whether the user holds the single-target market-order right. It lifts the blocks in
        /// TradeRightCheck and is set once in InitialValues.
        /// </summary>
        private bool isHaveSingleTargetRight;
        /// <summary>
        /// Re-entrancy flag for UpdateEntrustBalance. That method writes EntrustAmountInput and the
        /// other inputs, whose setters call back into it; with the flag set, those nested calls
        /// return at once.
        /// </summary>
        private bool isUpdatingEntrustBalance;

        #region 覆盖属性

        /// <summary>
        /// For bonds, replaces the base price error with text asking for the absolute price of one
        /// bond. Other stock types keep the base text.
        /// </summary>
        protected override string ERROR_ENTRUST_PRICE
        {
            get
            {
                if (StockType != Constant.DICT_STOCK_TYPE_Z)
                {
                    return base.ERROR_ENTRUST_PRICE;
                }
                else
                {
                    return "债券价格应是绝对价格，请将绝对价格折算成“每张债券的价格”填入此栏";
                }
            }
        }

        /// <summary>
        /// For bonds, the text says the order is below 1000 bonds and asks the user to change the
        /// balance input or the quantity setting. CheckEntrustAmount shows it when the quantity is
        /// empty or zero.
        /// </summary>
        protected override string ERROR_ENTRUST_AMOUNT
        {
            get
            {
                if (StockType != Constant.DICT_STOCK_TYPE_Z)
                {
                    return base.ERROR_ENTRUST_AMOUNT;
                }
                else
                {
                    return "债券委托数量小于1000张，请修改右侧余额输入框中的值，或修改“委托数量”设置";
                }
            }
        }

        /// <summary>
        /// Over-limit price text. Bonds reuse the same absolute-price wording as
        /// ERROR_ENTRUST_PRICE.
        /// </summary>
        protected override string OVER_LIMIT_ENTRUST_PRICE
        {
            get
            {
                if (StockType != Constant.DICT_STOCK_TYPE_Z)
                {
                    return base.OVER_LIMIT_ENTRUST_PRICE;
                }
                else
                {
                    return "债券价格应是绝对价格，请将绝对价格折算成“每张债券的价格”填入此栏";
                }
            }
        }

        /// <summary>
        /// Over-limit amount text shown by CheckAmountLimit. Bonds reuse the below-1000-bonds
        /// wording.
        /// </summary>
        protected override string OVER_LIMIT_ENTRUST_AMOUNT
        {
            get
            {
                if (StockType != Constant.DICT_STOCK_TYPE_Z)
                {
                    return base.OVER_LIMIT_ENTRUST_AMOUNT;
                }
                else
                {
                    return "债券委托数量小于1000张，请修改右侧余额输入框中的值，或修改“委托数量”设置";
                }
            }
        }
        #endregion

        #region 属性

        /// <summary>
        /// 委托金额类型列表
        /// </summary>
        public ObservableCollection<EntrustAmountType> EntrustAmountTypeList
        {
            get { return GetValue(() => EntrustAmountTypeList); }
            set { SetValue(() => EntrustAmountTypeList, value); }
        }

        /// <summary>
        /// 委托金额类型
        /// </summary>
        public EntrustAmountType EntrustAmountType
        {
            get { return GetValue(() => EntrustAmountType); }
            set { SetValue(() => EntrustAmountType, value); }
        }

        /// <summary>
        /// 是否支持买入申报
        /// </summary>
        public bool IsSupportBuyRepo
        {
            get { return GetValue(() => IsSupportBuyRepo); }
            set { SetValue(() => IsSupportBuyRepo, value); }
        }

        /// <summary>
        /// 期限(天)
        /// </summary>
        public int? BondTerm
        {
            get { return GetValue(() => BondTerm); }
            set { SetValue(() => BondTerm, value); }
        }

        /// <summary>
        /// 资金占用天数
        /// </summary>
        public int? FundUsedDays
        {
            get { return GetValue(() => FundUsedDays); }
            set { SetValue(() => FundUsedDays, value); }
        }

        /// <summary>
        /// 是否开通统一下单
        /// </summary>
        public bool IsSupportSecuEntrustSplit
        {
            get { return GetValue(() => IsSupportSecuEntrustSplit); }
            set { SetValue(() => IsSupportSecuEntrustSplit, value); }
        }

        #region 余额(按金额委托)

        /// <summary>
        /// 数量(余额委托输入)
        /// </summary>
        public int? EntrustAmountInput
        {
            get { return GetValue(() => EntrustAmountInput); }
            // Each of the four input setters passes OnEntrustDataChanged to SetValue. Editing any
            // of them recomputes the linked values through UpdateEntrustBalance.
            set { SetValue(() => EntrustAmountInput, value, OnEntrustDataChanged); }
        }

        /// <summary>
        /// 余额(余额委托输入)
        /// </summary>
        public double? EntrustBalanceInput
        {
            get { return GetValue(() => EntrustBalanceInput); }
            set { SetValue(() => EntrustBalanceInput, value, OnEntrustDataChanged); }
        }

        /// <summary>
        /// 余额占比(余额委托输入)
        /// </summary>
        public double? EntrustBalancePer
        {
            get { return GetValue(() => EntrustBalancePer); }
            set { SetValue(() => EntrustBalancePer, value, OnEntrustDataChanged); }
        }

        /// <summary>
        /// 数量占比(余额委托输入)
        /// </summary>
        public double? EntrustAmountPer
        {
            get { return GetValue(() => EntrustAmountPer); }
            set { SetValue(() => EntrustAmountPer, value, OnEntrustDataChanged); }
        }
        #endregion

        #endregion

        #region 命令

        /// <summary>
        /// 交易设置命令
        /// </summary>
        public ICommand SplitSettingCommand
        {
            get
            {
                // A new command object is built on every read of the property. The menu-selection
                // message goes out before ShowDialog, so it is published before the settings
                // screen is shown. ShowDialog is modal and blocks until the dialog closes.
                return new DelegateCommand(
                    () =>
                    {
                        var screen = IoC.Get<IScreen>("SystemSettingViewModel");
                        var msg = new SettingMenuSelectMessage
                        {
                            IsParentMenu = false,
                            SelectMeunName = "交易"
                        };
                        EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(msg);
                        WindowManager.ShowDialog(screen);
                    });
            }
        }

        /// <summary>
        /// 委托方式类型
        /// </summary>
        public ICommand EntrustAmountTypeChangedCommand
        {
            get
            {
                // Lets the view rerun the balance calculation when the entry mode changes. The
                // EntrustAmountType setter itself has no change callback.
                return new DelegateCommand(() =>
                {
                    OnEntrustDataChanged();
                });
            }
        }

        #endregion

        #region 构造函数

        public StockEntrustPanelViewModel()
        {
            // IsEnableBalanceSplit is read once here from TradeHelper; nothing in this class
            // refreshes it.
            entrustFormViewModel = new RPAStockEntrustConfirmViewModel();
            IsEnableBalanceSplit = TradeHelper.IsEnableBalanceSplit();
        }
        #endregion

        #region 方法
        /// <summary>
        /// Shared hook for the four input setters and the mode-change command.
        /// </summary>
        protected void OnEntrustDataChanged()
        {
            UpdateEntrustBalance();
        }

        protected override void ClearInput()
        {
            // The base reset runs first. Then the four mode inputs and EntrustBalance are cleared.
            base.ClearInput();
            EntrustAmountInput = null;
            EntrustBalanceInput = null;
            EntrustBalancePer = null;
            EntrustAmountPer = null;
            EntrustBalance = null;
        }

        protected override void OnEntrustBalanceChanged()
        {
            // Bonds derive quantity from balance: the balance in units of 1000, times the quantity
            // interval, truncated to int. Example: balance 50000 with interval 10 gives 50000 /
            // 1000 × 10 = 500. For other types, balance changes do nothing here.
            if (StockType == Constant.DICT_STOCK_TYPE_Z)
            {
                EntrustAmount = (int?)((EntrustBalance / 1000) * EntrustAmountInterval);
            }
        }

        /// <summary>
        /// The empty body replaces the base handling, so quantity changes trigger nothing through
        /// this hook.
        /// </summary>
        protected override void OnEntrustAmountChanged()
        {
        }

        /// <summary>
        /// This is async void, so callers do not wait. For non-bond buys, the enable-buy amount is
        /// refreshed before the balance is recomputed, and the recomputation runs after the await.
        /// Bond price changes trigger nothing.
        /// </summary>
        protected override async void OnEntrustPriceChanged()
        {
            if (StockType != Constant.DICT_STOCK_TYPE_Z)
            {
                if (EntrustBS == Constant.DICT_ENTRUST_BUY)
                {
                    await UpdateEnableBuyAmount();
                }

                UpdateEntrustBalance();
            }
        }

        /// <summary>
        /// Factor 1 takes the whole enable amount. A larger factor divides it and rounds to
        /// EntrustAmountInterval; e.g. enable 1000 with factor 3 passes 333 and step 100 to
        /// Utility.Round. A zero or negative factor, or a zero interval, leaves the amount as it
        /// is. UpdateEntrustBalance(true) then keeps EntrustAmount as the source value.
        /// </summary>
        protected override void OnAdjustEntrustRatio(int factor)
        {
            if (factor == 1)
                EntrustAmount = EnableAmount ?? 0;
            else if (factor > 0 && EntrustAmountInterval > 0)
                EntrustAmount = Utility.Round((EnableAmount ?? 0) / factor, EntrustAmountInterval);

            UpdateEntrustBalance(true);
        }

        /// <summary>
        /// Recomputes the linked inputs from whichever value the current mode treats as input.
        /// IsRatio true means EntrustAmount was just set from outside (ratio buttons, quote
        /// messages) and must be kept. False means the mode's own input drives EntrustAmount. Bonds
        /// and unlisted modes go to the base method.
        /// </summary>
        protected override void UpdateEntrustBalance(bool IsRatio = false)
        {
            if (isUpdatingEntrustBalance)
                return;

            isUpdatingEntrustBalance = true;
            if (StockType != Constant.DICT_STOCK_TYPE_Z && EntrustAmountType == EntrustAmountType.FixedAmount)
            {
                // FixedAmount: the quantity input and EntrustAmount are made equal, in the
                // direction IsRatio gives. Then balance = amount × unit step × price, e.g. 500 × 1
                // × 10.5 = 5250, and both percentages are recomputed.
                int currentUnitStep = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, CurrentUser.NodeType);
                if (EntrustAmountInput != EntrustAmount)
                {
                    if (IsRatio)
                        EntrustAmountInput = EntrustAmount;
                    else
                        EntrustAmount = EntrustAmountInput;
                }
                double? entrustBalanceTemp = EntrustAmount * currentUnitStep;
                EntrustBalance = entrustBalanceTemp * EntrustPrice;
                EntrustBalanceInput = EntrustBalance;
                EntrustBalancePerOperate();
                EntrustAmountPerOperate();
            }
            else if (StockType != Constant.DICT_STOCK_TYPE_Z && EntrustAmountType == EntrustAmountType.FixedBalance)
            {

                // FixedBalance: one interval unit costs price × unit step. The typed balance
                // divided by that cost, truncated and rounded to the interval, gives the quantity.
                // Example: balance 5000, price 10, step 1 gives 500. Nothing changes when the
                // price is null or the result equals the current EntrustAmount.
                int currentUnitStep = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, CurrentUser.NodeType);
                if (EntrustPrice != null)
                {
                    double? entrustBalanceTemp = EntrustPrice * currentUnitStep;
                    if (entrustBalanceTemp > 0 && (entrustBalanceTemp ?? 0) != 0)
                    {
                        int amount = Utility.Round((int)(EntrustBalanceInput / entrustBalanceTemp ?? 0), EntrustAmountInterval);
                        if (amount != EntrustAmount)
                        {
                            if (IsRatio)
                            {
                                // With IsRatio the existing quantity wins, and the balance input
                                // is rewritten to match it.
                                EntrustBalanceInput = EntrustAmount * entrustBalanceTemp;
                            }
                            else
                            {
                                EntrustAmount = amount;
                                EntrustAmountInput = EntrustAmount;
                            }

                            EntrustBalance = EntrustAmount * entrustBalanceTemp;
                            EntrustBalancePerOperate();
                            EntrustAmountPerOperate();
                        }
                    }
                }
            }
            else if (StockType != Constant.DICT_STOCK_TYPE_Z && EntrustAmountType == EntrustAmountType.CapitalRatio)
            {
                // CapitalRatio: a percentage of available capital becomes a balance, then a
                // quantity. Example: enable balance 100000 at 30% gives 30000; at price 20 and
                // step 1 that is 1500 before rounding. Nothing happens when the price is null or
                // the unit cost is not positive.
                int currentUnitStep = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, CurrentUser.NodeType);
                var entrustBalanceTemp = EntrustPrice *currentUnitStep;
                //委托余额
                if (EntrustPrice != null && entrustBalanceTemp > 0)
                {
                    // With IsRatio, EntrustBalancePer is first derived from the externally set
                    // amount, so the lines below reproduce that amount.
                    if (IsRatio)
                    {
                        EntrustBalance = EntrustAmount * entrustBalanceTemp;
                        EntrustBalancePerOperate();
                    }

                    var tempBalance = SecuUser.TradeData.CapitalInfo.EnableBalance * ((EntrustBalancePer / 100) ?? 0);
                    int amount = (int)(tempBalance / entrustBalanceTemp ?? 0);
                    amount = Utility.Round(amount, EntrustAmountInterval);
                    if (amount != EntrustAmount)
                    {
                        EntrustAmount = amount;
                        EntrustAmountInput = EntrustAmount;
                    }
                    EntrustBalance = EntrustAmount * entrustBalanceTemp;
                    EntrustBalanceInput = EntrustBalance;
                    EntrustAmountPerOperate();
                }
            }
            else if (StockType != Constant.DICT_STOCK_TYPE_Z && EntrustAmountType == EntrustAmountType.PositionRatio)
            {
                // PositionRatio: the percentage applies to the enable amount of the first position
                // with this StockCode. Example: enable amount 2000 at 25% gives 500 before
                // rounding. With no matching position, or a null or non-positive percentage, the
                // quantity becomes 0.
                if (IsRatio)
                {
                    // With IsRatio, the percentage is first derived from the externally set
                    // amount, so the recomputation below starts from it.
                    EntrustAmountPerOperate();
                }

                int amountTemp = 0;
                var positionQryResponse = SecuUser.TradeData.PositionInfos.Where(p => p.StockCode == StockCode);
                if (positionQryResponse == null || positionQryResponse.Count() == 0)
                    amountTemp = 0;
                else
                {
                    if ((EntrustAmountPer ?? 0) > 0 && EntrustAmountPer != null)
                    {
                        amountTemp = (int)(positionQryResponse.FirstOrDefault().EnableAmount * ((EntrustAmountPer / 100) ?? 0));
                        amountTemp = Utility.Round(amountTemp, EntrustAmountInterval);
                    }

                }

                if (amountTemp != EntrustAmount)
                {
                    EntrustAmount = amountTemp;
                    EntrustAmountInput = EntrustAmount;
                }

                // Here the balance is only derived: amount × price × unit step, followed by the
                // capital percentage.
                var old = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, CurrentUser.NodeType);
                if (EntrustPrice != null && EntrustAmount != null)
                {
                    double? firstTemp = EntrustPrice * old;
                    EntrustBalance = EntrustAmount * firstTemp;
                    EntrustBalanceInput = EntrustBalance;
                    EntrustBalancePerOperate();
                }

            }
            else
            {
                // Bonds and any mode not handled above use the base calculation.
                base.UpdateEntrustBalance();
            }
            isUpdatingEntrustBalance = false;
        }

        /// <summary>
        /// Share of available capital that EntrustBalance uses, rounded to two decimals and clamped
        /// to 0–100; values under 0.01 become 0. Example: 5250 of 100000 gives 5.25. A null balance
        /// or non-positive available capital gives 0. Writing EntrustBalancePer calls
        /// OnEntrustDataChanged, which returns early only while UpdateEntrustBalance is running.
        /// </summary>
        private void EntrustBalancePerOperate()
        {
            if (EntrustBalance == null)
            {
                EntrustBalancePer = 0;
                return;
            }

            if (SecuUser.TradeData.CapitalInfo.EnableBalance > 0)
            {
                double tempPer = (EntrustBalance.Value / SecuUser.TradeData.CapitalInfo.EnableBalance) * 100;
                tempPer = Math.Round(tempPer, 2);
                if (tempPer < 0.01)
                {
                    tempPer = 0;
                }
                else if (tempPer > 100)
                {
                    tempPer = 100;
                }

                EntrustBalancePer = tempPer;
            }
            else
            {
                EntrustBalancePer = 0;
            }

        }

        /// <summary>
        /// Share of the matching position's enable amount that EntrustAmount represents, with the
        /// same rounding and clamping. Example: 500 of 2000 gives 25. A null amount, an amount
        /// below 1, or no matching position gives 0. A matching position with zero enable amount
        /// leaves the previous value.
        /// </summary>
        private void EntrustAmountPerOperate()
        {
            if (EntrustAmount == null || EntrustAmount.Value < 1)
            {
                EntrustAmountPer = 0;
                return;
            }

            var findOne = SecuUser.TradeData.PositionInfos.Where(p => p.StockCode == StockCode);
            if (findOne != null && findOne.Count() > 0)
            {
                int enableAmount = findOne.FirstOrDefault().EnableAmount;
                if (enableAmount > 0)
                {
                    double tempEntrustAmountPer = (double)EntrustAmount.Value / enableAmount * 100;
                    //保留2位小数,四舍五入
                    tempEntrustAmountPer = Math.Round(tempEntrustAmountPer, 2);
                    if (tempEntrustAmountPer < 0.01)
                    {
                        tempEntrustAmountPer = 0;
                    }
                    else if (tempEntrustAmountPer > 100)
                    {
                        tempEntrustAmountPer = 100;
                    }

                    EntrustAmountPer = tempEntrustAmountPer;
                }
            }
            else
            {
                EntrustAmountPer = 0;
            }
        }

        protected override void InitialOptions()
        {
            base.InitialOptions();
            // The list holds the four modes in this order. InitialValues sets FixedAmount as the
            // default.
            EntrustAmountTypeList = new ObservableCollection<EntrustAmountType>
            {
                EntrustAmountType.FixedAmount,
                EntrustAmountType.FixedBalance,
                EntrustAmountType.CapitalRatio,
                EntrustAmountType.PositionRatio
            };
        }

        protected override void InitialValues()
        {
            base.InitialValues();
            EntrustAmountType = EntrustAmountType.FixedAmount;
            // Company settings decide whether bond buys are allowed. Terminal configuration
            // decides whether unified split orders are.
            IsSupportBuyRepo = CompanyService.Instance.GetCompany(SecuUser).GetIsSupportBuyRepo();
            IsSupportSecuEntrustSplit = TradeHelper.GetTerminalConfig(Constant.CONFIG_ID_IS_SUPPORT_SECU_ENTRUST_SPLIT);
            //是否拥有单标的市价委托权限
            isHaveSingleTargetRight = SpecialRightHelper.GetRightByIndex(0, SpecialRightName.StockMarketEntrust);
            //此单标的市价委托权限是否支持
            if (!SpecialRightHelper.GetRightStrByIndex(0, SpecialRightName.StockMarketEntrust).Split(',').Contains(SecuUser.NodeType.ToString()))
            {
                // The right only counts when its comma-separated string includes this user's
                // NodeType name. Otherwise the right is withdrawn even if granted.
                isHaveSingleTargetRight = false;
            }
        }

        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            // After the base loads the code, bonds without buy-repo support are forced to the sell
            // side. Bonds also take their term and fund-use days from the confirm response.
            await base.InitialStockCodeInfo(inputConfirm);
            if (StockType == Constant.DICT_STOCK_TYPE_Z)
            {
                if (!IsSupportBuyRepo)
                {
                    EntrustBS = Constant.DICT_ENTRUST_SELL;
                }

                BondTerm = inputConfirm.BondTerm;
                FundUsedDays = inputConfirm.FundUsedDays;
            }

            // For these two node types, codes of RoutedStockType.JJ are forced back to the
            // fixed-amount mode.
            if (SecuUser.NodeType == NodeType.InteGritTrader || SecuUser.NodeType == NodeType.ZaoCangFund)
            {
                if (StockType == RoutedStockType.JJ)
                {
                    EntrustAmountType = EntrustAmountType.FixedAmount;
                }
            }

            // Subscribes quotes for this code in the abnormal-behaviour risk service under this
            // panel's GroupId. CheckEntrustRisk later queries the same service.
            AbnormalBehaviorRiskService.SubscribeQuote(inputConfirm.StockCode, inputConfirm.ExchangeType, GroupId);
        }

        protected override void ClearAuxiliary()
        {
            base.ClearAuxiliary();
            // Bond fields are cleared only for bonds. StockAccount is always cleared, dropping any
            // account taken from a position.
            if (StockType == Constant.DICT_STOCK_TYPE_Z)
            {
                BondTerm = null;
                FundUsedDays = null;
            }
            StockAccount = String.Empty;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure shows a message and returns false.
        /// For bonds, the balance must be non-zero and equal amount × 1000 / interval, floored to a
        /// multiple of EntrustBalanceInterval. Example: amount 500, interval 10, balance interval
        /// 1000 gives 50000, so a balance of 50000 passes. The mode checks and a final check then
        /// require a non-zero amount.
        /// </summary>
        protected override bool CheckEntrustAmount()
        {
            if (StockType == Constant.DICT_STOCK_TYPE_Z)
            {
                if (EntrustBalance == null || EntrustBalance == 0)
                {
                    MessageBox.Info("无可买入数量, 请检查您的账户余额是否充足", "下单提示");
                    return false;
                }

                if (Math.Floor(((EntrustAmount.Value * 1000d) / EntrustAmountInterval) / EntrustBalanceInterval) * EntrustBalanceInterval != EntrustBalance)
                {
                    int currentAmountStep = TradeHelper.GetBalanceStep(Constant.DICT_STOCK_TYPE_Z, ExchangeType, CurrentUser.NodeType);
                    int currentBondStep = TradeHelper.GetBalanceStep(Constant.DICT_STOCK_TYPE_Z, ExchangeType, CurrentUser.NodeType);
                    MessageBox.Info(string.Format("委托余额应为{0}的倍数，且须为{1}的整数倍，请修改委托余额或委托数量", currentAmountStep, currentBondStep), "下单提示");
                    return false;
                }
            }

            if (EntrustAmountType == EntrustAmountType.FixedBalance)
            {
                // For FixedBalance, an empty balance and an amount that rounded to zero both send
                // focus back to the balance input.
                if (EntrustBalance == null || EntrustBalance == 0)
                {
                    MessageBox.Info("委托金额无法为空或0", "下单提示");
                    FocusedElement = FocusedElement.EntrustBalanceInput;
                    return false;
                }

                if (EntrustAmount == null || EntrustAmount == 0)
                {
                    MessageBox.Info("委托金额无法为空或0", "下单提示");
                    FocusedElement = FocusedElement.EntrustBalanceInput;
                    return false;
                }
            }

            if (EntrustAmountType == EntrustAmountType.PositionRatio)
            {
                if (EntrustAmount == null || EntrustAmount == 0)
                {
                    MessageBox.Info("委托数量无法为空或0", "下单提示");
                    FocusedElement = FocusedElement.EntrustBalanceInput;
                    return false;
                }
            }

            if (EntrustAmountType == EntrustAmountType.CapitalRatio)
            {
                if (EntrustAmount == null || EntrustAmount == 0)
                {
                    MessageBox.Info("委托数量无法为空或0", "下单提示");
                    FocusedElement = FocusedElement.EntrustBalanceInput;

                    return false;
                }
            }

            // Catch-all for every mode: bonds focus the balance input, other types the quantity
            // input.
            if (EntrustAmount == null || EntrustAmount == 0)
            {
                MessageBox.Info(ERROR_ENTRUST_AMOUNT, "下单提示");
                FocusedElement = StockType == Constant.DICT_STOCK_TYPE_Z ? FocusedElement.EntrustBalanceInput : FocusedElement.EntrustAmountInput;
                return false;
            }

            return true;
        }

        protected override bool CheckAmountLimit()
        {
            // Applies only when NeedLimitAmount is set. An EntrustAmount above LimitAmount is
            // rejected; a null amount compares false and passes.
            if (NeedLimitAmount)
            {
                if (EntrustAmount > LimitAmount)
                {
                    MessageBox.Error(OVER_LIMIT_ENTRUST_AMOUNT, "错误");
                    FocusedElement = StockType == Constant.DICT_STOCK_TYPE_Z ? FocusedElement.EntrustBalanceInput : FocusedElement.EntrustAmountInput;
                    return false;
                }
            }

            return true;
        }

        protected override bool CheckEntrustRisk()
        {
            string securityId = StockCode;
            // The price falls back to DefaultEntrustPrice when none is entered. When the service
            // reports a trigger, a modal dialog decides. Cancel aborts the order; confirm may
            // replace EntrustAmount with a positive riskEntrustAmount before sending.
            var result = AbnormalBehaviorRiskService.CheckEntrustRisk(securityId, EntrustPrice ?? DefaultEntrustPrice, EntrustAmount.Value, EntrustBS);
            if (result.IsTriggered)
            {
                var viewModel = new AbnormalBehaviorRiskComfirmViewModel()
                {
                    EntrustBS = EntrustBS,
                    StockCode = StockCode,
                    StockName = StockName,
                    EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                    EntrustAmount = EntrustAmount.Value,
                    abnormalBehaviorRiskResult = result
                };
                if (WindowManager.ShowDialog(viewModel) == false)
                {
                    return false;
                }
                else
                {
                    if (viewModel.riskEntrustAmount > 0)
                    {
                        EntrustAmount = viewModel.riskEntrustAmount;
                    }
                }
            }

            return true;
        }

        protected override bool ConfirmAutoSplit()
        {
            // Auto-split holds only when TradeHelper says the current amount and settings need
            // splitting and unified split orders are enabled. Declining the prompt stops the
            // order.
            isAutoSplit = TradeHelper.IsAutoSplit(SplitType, SplitModeEnum.SecuSplit, StockType, ExchangeType, EntrustProp, EntrustAmount.Value, CurrentUser.NodeType) && IsSupportSecuEntrustSplit;
            if (isAutoSplit)
            {
                if (MessageBox.Confirm("当前委托数量已超过交易允许的单笔最大委托数量限制，系统将会将此笔委托拆分为多笔，是否继续委托？", "下单提示") != MessageBoxResult.Yes)
                {
                    return false;
                }
            }

            return true;
        }

        protected override async Task<Reply> Entrust()
        {
            // Route choice when unified split is supported: an auto-split with NoSplit type, or
            // any explicit split type, goes through SecuEntrust. Otherwise, exchange type "30"
            // goes to ThirdBoardEntrust and everything else to the base single order. On success,
            // that order's entrust number is registered with the risk service.
            if (IsSupportSecuEntrustSplit && isAutoSplit && SplitType == SplitTypeEnum.NoSplit)//当前委托数量已超过交易允许的单笔最大委托数量限制系统会将此笔委托拆分为多笔
            {
                return await SecuEntrust();
            }
            else if (IsSupportSecuEntrustSplit && SplitType != SplitTypeEnum.NoSplit)
            {
                return await SecuEntrust();
            }
            else
            {
                if (ExchangeType == "30")
                {
                    return await ThirdBoardEntrust();
                }
                Reply rely = await base.Entrust();
                if (!rely.HasError)
                {
                    var response = (rely as Reply<EntrustResponse>).Response;
                    AbnormalBehaviorRiskService.AddRiskEntrustNo(response.EntrustNo);
                }
                return rely;
            }
        }

        private async Task<Reply> SecuEntrust()
        {
            // Builds the split request from the current order. For balance-based split types, the
            // balance is the typed balance in FixedBalance mode and the computed EntrustBalance
            // otherwise. A split price is also taken from TradeHelper.
            SplitParameter splitParameter = new SplitParameter
            {
                SplitType = SplitType,
                SplitMode = SplitModeEnum.SecuSplit,
                StockType = StockType,
                ExchangeType = ExchangeType,
                EntrustProp = EntrustProp,
                EntrustAmount = EntrustAmount.Value,
                IsSplitCountLimt = true,
                NodeType = CurrentUser.NodeType
            };
            if (TradeHelper.IsBalanceSplit(SplitType))
            {
                splitParameter.EntrustBalance = EntrustAmountType == EntrustAmountType.FixedBalance ? (EntrustBalanceInput ?? 0) : (EntrustBalance ?? 0);
                splitParameter.SplitPrice = TradeHelper.GetSplitPrice(StockCode, ExchangeType, EntrustPrice ?? DefaultEntrustPrice, EntrustProp, EntrustBS);
            }

            var amountList = TradeHelper.GetSplitAmountList(splitParameter);
            var maxSplitCount = SettingService.Read<int>(Constant.SPLIT_TOP_LIMIT);
            // An empty split list, or one longer than the SPLIT_TOP_LIMIT setting, returns an
            // error reply without sending anything.
            if (amountList.Count == 0)
            {
                var reply = new Reply();
                reply.SetError("委托降频失败：请降低拆单频率");
                return reply;
            }

            if (amountList.Count > maxSplitCount)
            {
                var reply = new Reply();
                reply.SetError("委托拆分数大于最大拆分数,请降低拆单频率");
                return reply;
            }

            // With BuyScreenBatchTrade on and exchange type not "30", all pieces go in one batch
            // request built from parallel strings. Exchange type, side and prop are appended once
            // per piece with no separator; code, price and amount each end with '|'. Example:
            // three pieces of 100 give the amount string "100|100|100|".
            if (SettingService.Read<bool>("BuyScreenBatchTrade") && ExchangeType != "30")//统一委托
            {
                SecuBatchEntrustRequest request = new SecuBatchEntrustRequest(SecuUser);
                request.EntrustNum = amountList.Count;
                for (var i = 0; i < amountList.Count; i++)
                {
                    request.ExchangeTypeStr += ExchangeType;
                    request.EntrustBsStr += EntrustBS;
                    request.StockCodeStr += StockCode + "|";
                    request.EntrustPriceStr += (EntrustPrice ?? DefaultEntrustPrice) + "|";
                    request.EntrustAmountStr += amountList[i] + "|";
                    request.EntrustPropStr += EntrustProp;
                }

                return await SecuUser.Api.SecuBatchEntrust(request);

            }
            else//普通委托
            {
                // Otherwise one EntrustRequest per piece goes through BatchEntrust. Every
                // non-empty entrust number returned is registered with the risk service.
                List<EntrustRequest> items = amountList.Select(a =>
                   new EntrustRequest(SecuUser)
                   {
                       ExchangeType = ExchangeType,
                       StockAccount = StockAccount,
                       EntrustBs = EntrustBS,
                       StockCode = StockCode,
                       StockName = StockName,
                       EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                       EntrustAmount = a,
                       EntrustProp = EntrustProp,
                       PtEntrustSrc = TradeMenuId,
                       RiskSignNo = RiskSignNo,

                   }).ToList();
                var entrustReply = await SecuUser.BatchEntrust(items);
                foreach (var response in entrustReply.Response.Responses)
                {
                    if (!string.IsNullOrEmpty(response.EntrustNo))
                    {
                        AbnormalBehaviorRiskService.AddRiskEntrustNo(response.EntrustNo);
                    }
                }
                return entrustReply;
            }
        }

        /// <summary>
        /// Reports success by reply type. A batch of normal orders shows the entrust number when
        /// exactly one succeeded, otherwise the count. A unified batch with failures lists each
        /// failed piece: a result character other than '0' marks a failure, and the same index
        /// picks that piece's code, amount and error from the '|'-separated strings. Other replies
        /// use the base message.
        /// </summary>
        protected override void NotifyEntrustSuccess(Reply reply)
        {
            if (reply is Reply<BatchEntrustResponse>)
            {
                var tempReply = reply as Reply<BatchEntrustResponse>;
                if (tempReply.Response.SuccessNum == 1)
                {
                    MessageBox.Success(string.Format("委托成功，委托编号：{0}", GetEntrustNoView(tempReply.Response.Responses[0].EntrustNo)), "委托下单");
                }
                else
                {
                    MessageBox.Success(string.Format("委托成功，共委托{0}笔", tempReply.Response.SuccessNum), "委托下单");
                }
            }
            else if (reply is Reply<SecuBatchEntrustResponse>)
            {
                var tempReply = reply as Reply<SecuBatchEntrustResponse>;
                if (tempReply.Response.FailNum > 0)
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine(string.Format("委托拆分：拆分{0}笔委托,成功{1}笔,失败{2}笔", tempReply.Response.SuccessNum + tempReply.Response.FailNum, tempReply.Response.SuccessNum, tempReply.Response.FailNum));
                    for (int i = 0; i < tempReply.Response.EntrustResult.Length; i++)
                    {
                        if (tempReply.Response.EntrustResult[i] != '0')
                        {
                            var stockCode = tempReply.Response.StockCodeStr.Split('|')[i];
                            var stockAmout = tempReply.Response.EntrustAmountStr.Split('|')[i];
                            var errorMsg = tempReply.Response.EntrustErrinfoStr.Split('|')[i];
                            builder.AppendLine(string.Format("证券代码：{0},委托数量：{1},失败原因：{2}", stockCode, stockAmout, errorMsg));
                        }
                    }

                    MessageBox.Error(builder.ToString(), "错误");
                }
                else
                {
                    MessageBox.Success(string.Format(
                         "委托成功，共委托{0}笔", tempReply.Response.SuccessNum), "委托下单");
                }
            }
            else
            {
                base.NotifyEntrustSuccess(reply);
            }

        }

        /// <summary>
        /// Stock-code and fast-entrust shortcuts are handled here and report true only when the
        /// object has the matching class. A matching type code on the wrong class returns false and
        /// skips the base. Other types go to the base.
        /// </summary>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            if (shortcut.Type == Constant.SHORTCUT_TYPE_STOCK_CODE)
            {
                if (shortcut is StockCodeShortcut scs)
                {
                    HandleStockCodeShortcut(scs);
                    return true;
                }

                return false;
            }
            else if (shortcut.Type == Constant.SHORTCUT_TYPE_FAST_ENTRUST)
            {
                if (shortcut is FastEntrustShortcut fes)
                {
                    HandleFastEntrustShortcut(fes);
                    return true;
                }

                return false;
            }

            return await base.HandleShortcut(shortcut);
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            //买入RPA弹窗
            EventAggregator
                .GetEvent<PubSubEvent<BasketEntrustRAPMeaasge>>()
                .Subscribe(msg =>
                {
                    // Only messages whose SubTabName is "个股买入" reach this handler. Any open RPA
                    // confirm window is hidden before the new order is applied.
                    RPAWindowClose();
                    doRPABuy(msg);
                }, msg => msg.SubTabName == "个股买入");
            SubscribeMessage<WindowRPAMessage>(msg =>
            {
                // An IsRunRPA of zero or less hides the RPA window.
                if (msg.IsRunRPA <= 0)
                {
                    RPAWindowClose();
                }
            });
        }
        #region 子方法
        /// <summary>
        /// Hides rather than closes, so doRPABuy can show the same window again. The call runs on
        /// the UI thread.
        /// </summary>
        private void RPAWindowClose()
        {
            if (_rpaEntrustWindow != null)
            {
                Execute.OnUIThread(() =>
                {
                    _rpaEntrustWindow.Hide();
                });
            }
        }

        private void doRPABuy(BasketEntrustRAPMeaasge args)
        {
            // Copies the message into the panel in order: side, quote code (market code derived
            // from the exchange type), code, prop, amount and price. The confirm window is used
            // only when NeedConfirmEntrust is set; otherwise the fields are just filled.
            EntrustBS = args.EntrustBS;
            QuoteCode quoteCode = new QuoteCode(args.StockCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(args.ExchangeType));
            UpdateQuoteCode(quoteCode);
            StockCode = args.StockCode;
            EntrustProp = args.EntrustProp;
            EntrustAmount = args.EntrustAmount;
            EntrustPrice = args.EntrustPrice;
            if (NeedConfirmEntrust)
            {
                entrustFormViewModel.ExchangeType = ExchangeType;
                entrustFormViewModel.StockCode = StockCode;
                entrustFormViewModel.StockName = StockName;
                entrustFormViewModel.EntrustBS = EntrustBS;
                entrustFormViewModel.EntrustProp = EntrustProp;
                entrustFormViewModel.EntrustPrice = EntrustPrice ?? DefaultEntrustPrice;
                entrustFormViewModel.EntrustAmount = EntrustAmount ?? 0;
                entrustFormViewModel.StockType = StockType;
                // The first use creates the window through ShowWindow. Later uses show the stored
                // window again on the UI thread.
                if (_rpaEntrustWindow == null)
                {
                    _rpaEntrustWindow = WindowManager.ShowWindow(entrustFormViewModel, null, true, true);
                }
                else
                {
                    Execute.OnUIThread(() =>
                    {
                        _rpaEntrustWindow.Show();
                    });
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread without being awaited. It moves focus to the price, loads the
        /// quote, and sets the price from the chosen handicap level. A positive shortcut amount is
        /// rounded to the interval.
        /// </summary>
        private void HandleStockCodeShortcut(StockCodeShortcut scs)
        {
            Task.Run(() =>
            {
                FocusedElement = FocusedElement.EntrustPrice;
                UpdateQuoteCode(scs.QuoteCode);

                HandicapEntrustPrice(scs.Handicap);

                //数量有值
                if (scs.Amount > 0)
                {
                    EntrustAmount = Utility.Round(scs.Amount.Value, EntrustAmountInterval);
                }
            });
        }

        /// <summary>
        /// This is async void and acts only when the current code is valid. With a positive
        /// PositionRate, the enable amount is refreshed first. The amount is then EnableAmount ×
        /// rate, cast to int with 0 as CastTo's fallback, and rounded; e.g. 1000 × 0.5 gives 500.
        /// </summary>
        private async void HandleFastEntrustShortcut(FastEntrustShortcut fes)
        {
            if (IsValidCode())
            {
                EntrustBS = fes.EntrustBS;
                HandicapEntrustPrice(fes.Handicap);

                if (fes.PositionRate != null && fes.PositionRate > 0 && EntrustAmountInterval > 0)
                {
                    await UpdateEnableAmount();

                    EntrustAmount = Utility.Round(Bribebex.Core.ObjectHelper.CastTo<int>(EnableAmount * fes.PositionRate, 0), EntrustAmountInterval);
                }
            }
        }

        /// <summary>
        /// Handicap.None clears the price. Otherwise the price comes from the quote snapshot at the
        /// chosen level, and stays unchanged when no snapshot exists.
        /// </summary>
        private void HandicapEntrustPrice(Handicap handicap)
        {
            if (handicap == Handicap.None)
            {
                EntrustPrice = default(double?);
                return;
            }

            var quoteSnapshot = QuoteHelper.GetSnapshot(StockCode, QuoteCode.MarketCode);
            if (quoteSnapshot != null)
            {
                EntrustPrice = QuoteHelper.GetHandicapPrice(quoteSnapshot, handicap);
            }
        }
        #endregion
        /// <summary>
        /// Enterprise and intermediary users are blocked when the character at index 17 of
        /// StkcodeCtrlStr is "N"; strings of 17 characters or fewer never block. Other users are
        /// blocked for market code "V". In both cases, the single-target right from InitialValues
        /// lifts the block.
        /// </summary>
        protected override bool TradeRightCheck(InputConfirmResponse response)
        {
            if (SecuUser.NodeType == NodeType.Enterprise || SecuUser.NodeType == NodeType.Intermediary)
            {
                if (response.StkcodeCtrlStr.Length > 17 && response.StkcodeCtrlStr.Substring(17, 1) == "N" && !isHaveSingleTargetRight)
                {
                    MessageBox.Error("您没有交易此股票的权限。", "错误");
                    return false;
                }
            }
            else if (response.MarketCode == "V" && !isHaveSingleTargetRight)
            {
                MessageBox.Error("您没有交易此股票的权限。", "错误");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A position double-click sets the side when one is given, takes the position's stock
        /// account, then loads the quote.
        /// </summary>
        protected override void HandlePositionDoubleClickMessage(PositionDoubleClickMessage message)
        {
            if (message.EntrustBS != null)
            {
                EntrustBS = message.EntrustBS.Value;
            }
            StockAccount = message.StockAccount;
            UpdateQuoteCode(message.QuoteCode);
        }

        protected override void OnEntrustBSChanged()
        {
            base.OnEntrustBSChanged();

            // A side change drops any stock account taken from a position.
            StockAccount = string.Empty;
        }

        /// <summary>
        /// Fills the default order size for the active mode. FixedBalance may take a preset balance
        /// and return. Otherwise the base default amount becomes a balance input of price × unit
        /// step × amount, or 0 when the amount is not positive. The other modes take the base
        /// amount, then refresh their own input or percentage.
        /// </summary>
        protected override void SetDefaultEntrustAmount()
        {
            if (EntrustAmountType == EntrustAmountType.FixedBalance)
            {
                bool balanceMode = SettingService.Read<bool>(Constant.IS_TRADE_RELATION);

                // The shared buy/sell setting (IsTradeRelation) is read first, then the side's ('1' meaning buy here).
                // A value of 3 means a preset balance is used instead of an amount.
                var defaultEntrustAmountType = SettingService.Read<int>(balanceMode ? Constant.DEFAULT_AMOUNT_TYPE : EntrustBS == '1' ? Constant.DEFAULT_BUY_AMOUNT_TYPE : Constant.DEFAULT_SELL_AMOUNT_TYPE);
                //优先输入余额
                if (defaultEntrustAmountType == 3)
                {
                    var defaultEntrustBalance = SettingService.Read<double>(balanceMode ? Constant.DEFAULT_FIXED_MONEY : EntrustBS == '1' ? Constant.DEFAULT_BUY_FIXED_MONEY : Constant.DEFAULT_SELL_FIXED_MONEY);
                    EntrustBalance = defaultEntrustBalance;
                    EntrustBalanceInput = EntrustBalance;
                    return;
                }

                base.SetDefaultEntrustAmount();

                //求出所输入的余额
                if (EntrustAmount <= 0)
                {
                    EntrustBalanceInput = 0;
                    return;
                }

                var currentUnitStep = TradeHelperBase.GetAmountUnitStep(StockType, ExchangeType, CurrentUser.NodeType);
                double? UnitBalance = EntrustPrice * currentUnitStep;
                var defaultEntrustBalanceInput = UnitBalance * EntrustAmount;
                EntrustBalanceInput = defaultEntrustBalanceInput;
            }
            else if (EntrustAmountType == EntrustAmountType.FixedAmount)
            {
                base.SetDefaultEntrustAmount();
                EntrustAmountInput = EntrustAmount;
            }
            else if (EntrustAmountType == EntrustAmountType.CapitalRatio)
            {
                base.SetDefaultEntrustAmount();
                EntrustBalancePerOperate();
            }
            else if (EntrustAmountType == EntrustAmountType.PositionRatio)
            {
                base.SetDefaultEntrustAmount();
                EntrustAmountPerOperate();
            }

        }

        /// <summary>
        /// Bonds and stock type "N" cannot stay on the sell side; a sell is switched to buy.
        /// </summary>
        protected override void SetEntrustBS()
        {
            if (StockType == "N" && EntrustBS == Constant.DICT_ENTRUST_SELL)
            {
                EntrustBS = Constant.DICT_ENTRUST_BUY;
            }

            if (StockType == Constant.DICT_STOCK_TYPE_Z && EntrustBS == Constant.DICT_ENTRUST_SELL)
            {
                EntrustBS = Constant.DICT_ENTRUST_BUY;
            }
        }

        /// <summary>
        /// Rejects a price above the up limit or below the down limit in the current snapshot. A
        /// limit of 0 is skipped, and a missing snapshot passes.
        /// </summary>
        protected override bool CheckUpDownPrice()
        {
            QuoteSnapshot quoteSnapshot = QuoteHelper.GetSnapshot(QuoteCode.ProdCode, QuoteCode.MarketCode);
            if (quoteSnapshot != null)
            {
                if ((quoteSnapshot.UpPrice > 0.00M && Bribebex.Core.DoubleHelper.DoubleGreaterThan(EntrustPrice, (double)quoteSnapshot.UpPrice)) ||
                    (quoteSnapshot.DownPrice > 0.00M && Bribebex.Core.DoubleHelper.DoubleLessThan(EntrustPrice, (double)quoteSnapshot.DownPrice)))
                {
                    MessageBox.Error("委托价格超出涨跌幅范围", "错误");
                    FocusedElement = FocusedElement.EntrustPrice;
                    return false;
                }
            }
            return true;
        }

        protected override void UpdateEntrustQueryInfo()
        {
            // Publishes a refresh request for order queries, tagged with this fund account.
            UpdateEntrustByReplyMessage msg = new UpdateEntrustByReplyMessage() { FundAccount = SecuUser.FundAccount };
            EventAggregator.GetEvent<PubSubEvent<UpdateEntrustByReplyMessage>>().Publish(msg);
        }

        /// <summary>
        /// A Price event sets the price and focus and skips the base. An Amount event also sets the
        /// price; when IsAutoFillEntrustAmount is on, it sets the amount and calls
        /// UpdateEntrustBalance(true), so the amount is kept and the mode's inputs follow. Focus
        /// then moves to that mode's input. Other events go to the base.
        /// </summary>
        protected override void HandleStockMarketMessage(StockMarketMessage message)
        {
            if (message.EventType == StockMarketEventType.Price)
            {
                EntrustPrice = message.Price;
                FocusedElement = FocusedElement.EntrustPrice;
                return;
            }

            if (message.EventType == StockMarketEventType.Amount)
            {
                EntrustPrice = message.Price;
                if (IsAutoFillEntrustAmount)
                {
                    EntrustAmount = message.Amount;
                    UpdateEntrustBalance(true);
                    if (EntrustAmountType == EntrustAmountType.FixedAmount)
                    {
                        FocusedElement = FocusedElement.EntrustAmountInput;
                    }
                    else if (EntrustAmountType == EntrustAmountType.FixedBalance)
                    {
                        FocusedElement = FocusedElement.EntrustBalanceInput;
                    }
                    else if (EntrustAmountType == EntrustAmountType.CapitalRatio)
                    {
                        FocusedElement = FocusedElement.EntrustBalancePer;
                    }
                    else if (EntrustAmountType == EntrustAmountType.PositionRatio)
                    {
                        FocusedElement = FocusedElement.EntrustAmountPer;
                    }
                }
            }
            else
            {
                base.HandleStockMarketMessage(message);
            }
        }

        /// <summary>
        /// 确认委托
        /// </summary>
        /// <returns></returns>
        protected override bool ConfirmEntrust()
        {
            // Modal confirmation, with the default price and a zero amount used when fields are
            // empty. Only a true result confirms; false or null cancels.
            StockEntrustConfirmViewModel stockEntrustConfirmViewModel = new StockEntrustConfirmViewModel()
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                StockName = StockName,
                EntrustBS = EntrustBS,
                EntrustProp = EntrustProp,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                StockType = StockType,
                IsStarMarketBond = IsStarMarketBond,
                NoticeNo = NoticeNo,
                NoticeInfo = NoticeInfo,
                IsRegistration = IsRegistration,
                IsShowBondRiskNotice = IsShowBondRiskNotice,
                BondRiskNotice = BondRiskNotice
            };

            return WindowManager.ShowDialog(stockEntrustConfirmViewModel) == true;
        }
        #endregion
    }
}
