/*
 * Drives an ETF order panel with subscribe, purchase and redeem modes. InitialValues picks the
 * starting mode from a setting that lists node types, and each mode change sets the buy/sell flag
 * and entrust property and refreshes the redeemable amount. Confirming a stock code resets the
 * amounts, then loads the amount step and, in basket mode, the basket size. In basket mode the
 * basket count times ReportUnit gives EntrustAmount. Entrust sends subscribe and purchase to their
 * own API calls and any other mode to redemption.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Stock.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ETFEntrustPanelViewModel", typeof(IPlugin))]
    public class ETFEntrustPanelViewModel : StockEntrustPanel
    {
        public enum EntrustUnit
        {
            [Description("份")]
            Portion,
            [Description("篮")]
            Basket
        }
        protected override string ERROR_STOCK_CODE => Global.ERROR_ETF_CODE;

        /// <summary>
        /// The unit appended to the message follows the mode: Subscribe uses the portion unit,
        /// Purchase the batch unit, and any other mode the share unit.
        /// </summary>
        protected override string ERROR_ENTRUST_AMOUNT => Global.ERROR_SHARE_COUNT + (EntrustMode == EntrustMode.Subscribe ? Global.UNIT_PORTION : (EntrustMode == EntrustMode.Purchase ? Global.UNIT_BATCH : Global.UNIT_SHARE));

        protected override string OVER_LIMIT_ENTRUST_AMOUNT =>Global.OVER_LIMIT_SHARE_COUNT+ (EntrustMode == EntrustMode.Subscribe ? Global.UNIT_PORTION : (EntrustMode == EntrustMode.Purchase ? Global.UNIT_BATCH : Global.UNIT_SHARE));

        protected override bool NeedLimitPrice=>false;

        /// <summary>
        /// No price is entered on this panel, so every request built below sends this value of 1 as
        /// its price.
        /// </summary>
        protected override double DefaultEntrustPrice=>1d;

        protected override FocusedElement CodeValidFocusedElement => FocusedElement.EntrustAmount;

        public EntrustMode EntrustMode
        {
            get => GetValue(() => this.EntrustMode);
            set
            {
                SetValue(() => this.EntrustMode, value, async () =>
                {
                    // Subscription is only entered in portions, so switching to Subscribe forces
                    // the unit back to Portion, which also clears both amounts.
                    if (EntrustMode == EntrustMode.Subscribe)
                    {
                        ETFEntrustType = EntrustUnit.Portion;
                    }
                    // Redeem sends '2' as the buy/sell flag and every other mode sends '1'.
                    EntrustBS = EntrustMode == EntrustMode.Redeem ? '2' : '1';
                    EntrustProp = CompanyService.Instance.GetCompany(SecuUser).GetETFRedemptionEntrustProp(EntrustMode);
                    // Only Redeem actually queries a limit; the other modes leave EnableAmount
                    // null.
                    await UpdateEnableAmount();
                });
            }
        }

        public EntrustUnit ETFEntrustType
        {
            get => GetValue(() => this.ETFEntrustType);
            set
            {
                SetValue(() => this.ETFEntrustType, value, () =>
                {
                    // Both amounts are cleared so that a value typed in the old unit is not read
                    // in the new one. UpdateReportUnit refreshes ReportUnit only for Basket, so
                    // Portion keeps the previous ReportUnit.
                    EntrustAmount = 0;
                    BasketEntrustAmount = 0;
                    UpdateReportUnit();
                });
            }
        }

        public int ReportUnit
        {
            get => GetValue(() => this.ReportUnit);
            set
            {
                SetValue(() => this.ReportUnit, value);
            }
        }

        public int BasketEntrustAmount
        {
            get => GetValue(() => this.BasketEntrustAmount);
            set
            {
                SetValue(() => this.BasketEntrustAmount, value, () =>
                {
                    if (IsValidCode())
                    {
                        // Converts baskets to shares; for example, a ReportUnit of 1,000,000 with
                        // 2 baskets gives an EntrustAmount of 2,000,000. With no valid code,
                        // EntrustAmount is left as it was.
                        EntrustAmount = ReportUnit * BasketEntrustAmount;
                    }
                });
            }
        }

        public bool EnableETFSub
        {
            get => GetValue(() => this.EnableETFSub);
            set => SetValue(() => this.EnableETFSub, value);
        }

        protected override void InitialOptions()
        {

        }

        protected override void InitialValues()
        {
            var redeemOrSubscribeNodesNO = SettingService.Read<string>(SettingKeys.REDEEMORSUBSCRIBE_SECU_NODES_NO);
            // The setting is a comma-separated list of node types, and it is matched against the
            // user's node type as text. For example, "1,3" with NodeType 3 enables subscription. A
            // null or empty setting disables it.
            EnableETFSub = !string.IsNullOrEmpty(redeemOrSubscribeNodesNO) && redeemOrSubscribeNodesNO.Split(',').Contains(SecuUser.NodeType.ToString());

            // Assigning the mode runs its setter callback, which sets EntrustBS and EntrustProp
            // and refreshes the enable amount.
            EntrustMode = EnableETFSub ? EntrustMode.Subscribe : EntrustMode.Purchase;
            EntrustAmountInterval = TradeHelper.GetAmountStep(SettingKeys.CONFIG_OTHER_FIELD_VALUE, FunctionKeys.FIELD_VALUE_MIN_TRADE_AMOUNT, CurrentUser.NodeType);
        }

        /// <summary>
        /// Overridden without calling base, so a change of EntrustBS triggers nothing here; the
        /// flag is driven only by the EntrustMode setter.
        /// </summary>
        protected override async void OnEntrustBSChanged()
        {
            await Task.Delay(1);
        }

        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            // InputConfirmResult must be set first because UpdateEntrustAmountInterval and
            // UpdateReportUnit read its StockCode.
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;
            EntrustAmount = 0;
            BasketEntrustAmount = 0;
            UpdateEntrustAmountInterval();
            UpdateReportUnit();
            await UpdateEnableAmount();
        }

        /// <summary>
        /// The old amount is cleared first so a stale value is not shown while the query runs, or
        /// when the mode is not Redeem.
        /// </summary>
        protected override async Task UpdateEnableAmount()
        {
            EnableAmount = null;
            if (EntrustMode == EntrustMode.Redeem && null != InputConfirmResult)
            {
                var enableBuyQryRequest = new EnableBuyQryRequest(SecuUser)
                {
                    StockCode = StockCode,
                    ExchangeType = ExchangeType,
                    EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                    EntrustProp = EntrustProp,
                    EntrustBs = EntrustBS,
                    PtEntrustSrc = TradeMenuId
                };
                EnableAmount = await CompanyService.Instance.GetCompany(SecuUser).GetFundRedeemEnableAmount(enableBuyQryRequest);
            }
        }

        protected override bool CheckInput()
        {
            // The && stops early, so the amount is not checked when the code fails.
            return CheckStockCode() && CheckEntrustAmount();
        }

        protected override void ClearInput()
        {
            base.ClearInput();
            // ReportUnit and the step are reset here because UpdateReportUnit and
            // UpdateEntrustAmountInterval may have set them from the last ETF's basket size.
            ReportUnit = 0;
            BasketEntrustAmount = 0;
            EntrustAmountInterval = TradeHelper.GetAmountStep(SettingKeys.CONFIG_OTHER_FIELD_VALUE, FunctionKeys.FIELD_VALUE_MIN_TRADE_AMOUNT, CurrentUser.NodeType);
        }

        protected override async Task<Reply> Entrust()
        {
            Reply result;
            if (EntrustMode == EntrustMode.Subscribe)
            {
                // Subscription goes through the general entrust call and is the only request that
                // carries AgreementId. A null EntrustAmount is sent as 0 in all three requests.
                var entrustRequest = new EntrustRequest(SecuUser)
                {
                    ExchangeType = ExchangeType,
                    StockCode = StockCode,
                    EntrustAmount = EntrustAmount ?? 0,
                    EntrustPrice = DefaultEntrustPrice,
                    EntrustBs = EntrustBS,
                    EntrustProp = EntrustProp,
                    PtEntrustSrc = TradeMenuId,
                    AgreementId = AgreementId,
                    RiskSignNo = RiskSignNo
                };
                result = await SecuUser.Api.Entrust(entrustRequest);
            }
            else if (EntrustMode == EntrustMode.Purchase)
            {
                var eTFApplyRequest = new ETFApplyRequest(SecuUser)
                {
                    ExchangeType = ExchangeType,
                    StockCode = StockCode,
                    EntrustAmount = EntrustAmount ?? 0,
                    EntrustPrice = DefaultEntrustPrice,
                    EntrustBs = EntrustBS,
                    EntrustProp = EntrustProp,
                    PtEntrustSrc = TradeMenuId,
                    RiskSignNo = RiskSignNo
                };
                result = await SecuUser.SecuApiService.ETFApply(eTFApplyRequest);
            }
            else
            {
                var eTFRedeemRequest = new ETFRedeemRequest(SecuUser)
                {
                    ExchangeType = ExchangeType,
                    StockCode = StockCode,
                    EntrustAmount = EntrustAmount ?? 0,
                    EntrustPrice = DefaultEntrustPrice,
                    EntrustBs = EntrustBS,
                    EntrustProp = EntrustProp,
                    PtEntrustSrc = TradeMenuId,
                    RiskSignNo = RiskSignNo
                };
                result = await SecuUser.SecuApiService.ETFRedeem(eTFRedeemRequest);
            }

            return result;
        }

        protected override bool CheckFundConstractctrlStr(string constractctrlStr)
        {
            // Each character of the control string is a flag for one mode: index 0 must be '1' for
            // Subscribe and index 1 for Purchase. A string too short for the index fails the
            // check, as does any other mode. For example, "01" rejects Subscribe and allows
            // Purchase.
            if (EntrustMode == EntrustMode.Subscribe)
            {
                if (constractctrlStr.Length < 1)
                {
                    return false;
                }
                return constractctrlStr[0] == '1';
            }
            else if (EntrustMode == EntrustMode.Purchase)
            {
                if (constractctrlStr.Length < 2)
                {
                    return false;
                }
                return constractctrlStr[1] == '1';
            }
            return false;
        }

        protected override void UpdateEntrustAmountInterval()
        {
            // The base step is applied first, then replaced by the ETF's ReportUnit when the code
            // is found. The fund-code dictionary is checked before the stock-code dictionary, and
            // if neither has the code the base step stays.
            base.UpdateEntrustAmountInterval();
            if (IsValidCode())
            {
                string stockCode = InputConfirmResult.StockCode;
                if (SecuUser.TradeData.ETFFundCodeDictionary.ContainsKey(stockCode))
                {
                    EntrustAmountInterval = SecuUser.TradeData.ETFFundCodeDictionary[stockCode].ReportUnit;
                }
                else if (SecuUser.TradeData.ETFStockCodeDictionary.ContainsKey(stockCode))
                {
                    EntrustAmountInterval = SecuUser.TradeData.ETFStockCodeDictionary[stockCode].ReportUnit;
                }
            }
        }

        private void UpdateReportUnit()
        {
            // This runs only in basket mode. A code missing from both dictionaries brings a
            // warning and a ReportUnit of 0, so any basket count then gives an EntrustAmount of 0.
            if (IsValidCode() && ETFEntrustType == EntrustUnit.Basket)
            {
                string stockCode = InputConfirmResult.StockCode;
                if (SecuUser.TradeData.ETFFundCodeDictionary.ContainsKey(stockCode))
                {
                    ReportUnit = SecuUser.TradeData.ETFFundCodeDictionary[stockCode].ReportUnit;
                }
                else if (SecuUser.TradeData.ETFStockCodeDictionary.ContainsKey(stockCode))
                {
                    ReportUnit = SecuUser.TradeData.ETFStockCodeDictionary[stockCode].ReportUnit;
                }
                else
                {
                    MessageBox.Warn(string.Format(Global.ERROR_NOT_FOUND_ETF, InputConfirmResult.StockCode));
                    ReportUnit = 0;
                }
            }
        }
    }
}
