/*
 * Drives an entry panel that keeps a queried maximum enable amount in step with the stock code and
 * EntrustProp. A confirmed code stores the stock's name and type and recomputes the amount unit
 * and step. It then awaits the maximum query and only after that sets the default amount. Changing
 * EntrustProp repeats the query and the default. Validation covers only code and amount, no price
 * limit applies, and the default price is 1.
 */
using System;
using System.ComponentModel.Composition;

using Bribebex.TradeApi;

using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Margin.ViewModels;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 融资融券卖券还款及担保品买入委托页面
    /// </summary>
    [Export("MarginResaleEntrustPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarginResaleEntrustPanelViewModel : MarginEntrustPanel
    {
        protected async override System.Threading.Tasks.Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            this.InputConfirmResult = inputConfirm;
            this.StockName = inputConfirm.StockName;
            this.StockType = inputConfirm.StockType;

            UpdateEntrustAmountUnit();
            UpdateEntrustAmountInterval();
            // The await must finish before SetDefaultEntrustAmount runs, so the default is based
            // on the freshly queried EnableAmount.
            await UpdateEnableAmount();
            SetDefaultEntrustAmount();
        }

        protected async override void OnEntrustPropChanged()
        {
            // The order matches InitialStockCodeInfo, so a new EntrustProp is reflected in the
            // enable amount before the default is set.
            await UpdateEnableAmount();
            SetDefaultEntrustAmount();
        }

        protected override string ERROR_STOCK_CODE
        {
            get { return "代码不正确"; }
        }

        protected override string ERROR_ENTRUST_AMOUNT
        {
            get
            {
                // FinancingFlag.EntrustFlagRZ gets the first wording, and any other EntrustProp
                // gets the second.
                return EntrustProp == FinancingFlag.EntrustFlagRZ ? "超可融数量" : "超可融券数量";
            }
        }

        protected override string OVER_LIMIT_ENTRUST_AMOUNT
        {
            get
            {
                return EntrustProp == FinancingFlag.EntrustFlagRZ ? "超单笔融资融券申请金额" : "超单笔融资融券申请数量";
            }
        }

        protected override bool NeedLimitPrice
        {
            get { return false; }
        }

        protected override FocusedElement CodeValidFocusedElement
        {
            get { return FocusedElement.StockCode; }
        }

        protected override void InitialOptions()
        {
        }

        protected override void InitialValues()
        {
            this.EntrustType = '9';
            this.EntrustBS = '2';
            this.EntrustProp = FinancingFlag.EntrustFlagRZ;
            // The step and unit are derived from the EntrustType assigned just above, so that
            // assignment must come first.
            this.EntrustAmountInterval = TradeHelper.GetAmountStep(EntrustType.ToString(), ExchangeType, CurrentUser.NodeType, "", ' ');
            this.EntrustAmountUnit = TradeHelper.GetAmountUnit(EntrustType.ToString(), ExchangeType, CurrentUser.NodeType);
        }

        protected override double DefaultEntrustPrice
        {
            get { return 1d; }
        }

        protected override bool CheckInput()
        {
            // The && short-circuits, so the amount is not checked while the code is invalid.
            return CheckStockCode() && CheckEntrustAmount();
        }

        protected override void ClearAuxiliary()
        {
            // Both values come from the last code confirmation and query, so clearing them
            // prevents reuse for the next code.
            InputConfirmResult = null;
            EnableAmount = null;
        }

        /// <summary>
        /// 更新最大可融/券数
        /// </summary>
        protected async override System.Threading.Tasks.Task UpdateEnableAmount()
        {
            // Every path assigns EnableAmount. An invalid code or a query error both leave it null
            // rather than keeping a stale maximum.
            if (IsValidCode())
            {
                var dialog = await QueryMaxEntrustAmount();
                if (!dialog.HasError)
                {
                    this.EnableAmount = dialog.Response.EnableAmount;
                }
                else
                {
                    this.EnableAmount = null;
                }
            }
            else
            {
                EnableAmount = null;
            }
        }
    }
}
