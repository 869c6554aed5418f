/*
 * A view model for a fund trade panel, built on the stock entrust panel base, that switches
 * between three modes: Purchase, Redeem and OFPurRed. Setting EntrustMode runs
 * SwitchSubScribeOrRedeem, which recomputes EntrustProp and EntrustBS, re-queries the available
 * figure, resets the entered amount and recomputes the amount step. For Purchase and Redeem the
 * available figure comes from QueryEnableBuy and lands in EnableBalance. For OFPurRed it comes
 * from the company service and lands in EnableAmount. Entrust sends the order at the fixed
 * DefaultEntrustPrice of 1.0.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 净值型基金交易面板
    /// </summary>
    [System.ComponentModel.Composition.Export("OpenedFundTradePanelViewModel", typeof(IPlugin))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class OpenedFundTradePanelViewModel : StockEntrustPanel
	{
        protected override string ERROR_STOCK_CODE
        {
            get { return "请输入正确的基金代码！"; }
        }

        protected override string ERROR_ENTRUST_AMOUNT
        {
            // Purchase gets the yuan unit suffix, and every other mode gets the share unit suffix.
            get { return "请输入正确的申购金额" + (EntrustMode == EntrustMode.Purchase ? "（单位：元）" : EntrustMode == EntrustMode.Redeem ? "（单位：份）" : "（单位：份）"); }
        }

        protected override string OVER_LIMIT_ENTRUST_AMOUNT
        {
            get { return "超出限制的申购金额" + (EntrustMode == EntrustMode.Purchase ? "（单位：元）" : EntrustMode == EntrustMode.Redeem ? "（单位：份）" : "（单位：份）"); }
        }

        /// <summary>
        /// 不需要限价
        /// </summary>
        protected override bool NeedLimitPrice { get { return false; } }

        /// <summary>
        /// 代码合法时重新聚焦的控件
        /// </summary>
        protected override FocusedElement CodeValidFocusedElement { get { return FocusedElement.EntrustAmount; } }

        /// <summary>
        /// 默认委托价格
        /// </summary>
        protected override double DefaultEntrustPrice { get { return 1.0; } }

        /// <summary>
        /// 可申购
        /// </summary>
        public bool IsEnableSubscribe
        {
            get { return GetValue(() => IsEnableSubscribe); }
            set { SetValue(() => IsEnableSubscribe, value); }
        }

        /// <summary>
        /// 申赎模式
        /// </summary>
        public EntrustMode EntrustMode
        {
            get { return GetValue(() => EntrustMode); }
            set { SetValue(() => EntrustMode, value, SwitchSubScribeOrRedeem); }
        }

        /// <summary>
        /// 可用余额
        /// </summary>
        public double? EnableBalance
        {
            get { return GetValue(() => EnableBalance); }
            set { SetValue(() => EnableBalance, value); }
        }

        /// <summary>
        /// IsEnableSubscribe is computed once, here, from SecuUser.NodeType, so SecuUser must
        /// already be usable when the object is constructed.
        /// </summary>
        public OpenedFundTradePanelViewModel()
        {
            IsEnableSubscribe = CalcIsEnableSubscribe();
        }

        /// <summary>
        /// 初始化选项框架
        /// </summary>
        protected override void InitialOptions()
        {
        }

        //委托业务类别属性变化
        protected override async void OnEntrustBSChanged()
        {
            await Task.Delay(1); //这一步可有可无, 优化用户体验, 先完成界面重绘  
        }

        /// <summary>
        /// 初始化值
        /// </summary>
        protected override void InitialValues()
        {
            // Purchase is the default only when IsEnableSubscribe is true. Assigning EntrustMode
            // passes SwitchSubScribeOrRedeem to SetValue as its callback.
            EntrustMode = IsEnableSubscribe ? EntrustMode.Purchase : EntrustMode.Redeem; //默认申购

            // This is only a starting step. UpdateEntrustAmountInterval later replaces it with the
            // fund's own unit when one is found.
            EntrustAmountInterval = TradeHelper.GetAmountStep("", "hs_6010120", CurrentUser.NodeType);
        }

        /// <summary>
        /// 初始化证券代码信息
        /// </summary>
        /// <param name="inputConfirm"></param>
        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            // InputConfirmResult is stored first because the OFPurRed branch of UpdateEnableAmount
            // skips its query while it is null. SetEntrustProp runs before the query because the
            // request carries EntrustProp.
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;

            SetEntrustProp();

            UpdateEntrustAmountInterval();

            await UpdateEnableAmount();            
        }

        //委托比例改变
        protected override void OnAdjustEntrustRatio(int factor)
        {
            // A factor or interval of zero or less leaves EntrustAmount unchanged. Otherwise the
            // available figure is divided by factor, so a factor of 2 halves it, and the result is
            // rounded down with RoundType.Floor against EntrustAmountInterval.
            if (factor > 0 && EntrustAmountInterval > 0)
            {
                if (EntrustMode == EntrustMode.Purchase || EntrustMode == EntrustMode.Redeem)
                {
                    // Purchase and Redeem split EnableBalance and truncate the result to int.
                    // OFPurRed splits EnableAmount instead.
                    EntrustAmount = (int)Utility.Round((EnableBalance ?? 0) / factor, EntrustAmountInterval, RoundType.Floor);
                }
                else if (EntrustMode == EntrustMode.OFPurRed)
                {
                    EntrustAmount = Utility.Round((EnableAmount ?? 0) / factor, EntrustAmountInterval, RoundType.Floor);
                }
            }
        }

        protected override void SetEntrustProp()
        {
            // Purchase maps to "4". Redeem and OFPurRed both map to "7".
            EntrustProp = EntrustMode == EntrustMode.Purchase ? "4" : "7";
        }

        protected override void ClearAuxiliary()
        {
            // Clearing InputConfirmResult also blocks the OFPurRed available-amount query until a
            // new code is confirmed.
            InputConfirmResult = null;
            EnableAmount = null;
            EnableBalance = null;
        }

		/// <summary>
		/// 更新可申购数量
		/// </summary>
		protected override async Task UpdateEnableAmount()
		{
            if (EntrustMode == EntrustMode.Purchase || EntrustMode == EntrustMode.Redeem)
            {
                // EnableBalance is cleared before querying, so an invalid code or an error reply
                // leaves it null instead of holding the previous fund's value.
                EnableBalance = null;

                if (IsValidCode())
                {
                    // When no price is entered, the price falls back to DefaultEntrustPrice, which
                    // is 1.0.
                    var request = new EnableBuyQryRequest(SecuUser) { StockCode = StockCode, ExchangeType = ExchangeType, EntrustPrice = this.EntrustPrice ?? DefaultEntrustPrice, EntrustProp = EntrustProp, EntrustBs = '1', PtEntrustSrc = this.TradeMenuId };

                    var reply = await SecuUser.Api.QueryEnableBuy(request);

                    if (!reply.HasError)
                    {
                        EnableBalance = reply.Response.EnableBuyAmount;
                    }
                }
            }
            else if (EntrustMode == EntrustMode.OFPurRed)
            {
                // This branch is gated on InputConfirmResult rather than IsValidCode, uses
                // EntrustBs '2', and fills in a default amount once the result arrives.
                EnableAmount = null;

                if (InputConfirmResult != null)
                {
                    var request = new EnableBuyQryRequest(SecuUser) { StockCode = StockCode, ExchangeType = ExchangeType, EntrustPrice = this.EntrustPrice ?? DefaultEntrustPrice, EntrustProp = EntrustProp, EntrustBs = '2', PtEntrustSrc = this.TradeMenuId };

                    var ret = await CompanyService.Instance.GetCompany(SecuUser).GetFundRedeemEnableAmount(request);

                    EnableAmount = ret;

                    SetDefaultEntrustAmount();
                }
            }
        }

        /// <summary>
        /// 检测输入合法性
        /// </summary>
        protected override bool CheckInput()
        {
            // Evaluation short-circuits, so the amount is checked only after the code passes.
            return CheckStockCode() && CheckEntrustAmount();
        }
        
        /// <summary>
        /// 委托
        /// </summary>
        protected override async Task<Reply> Entrust()
        {
            // The price is always DefaultEntrustPrice and ignores EntrustPrice. A null
            // EntrustAmount is sent as 0. EntrustBS was set by SwitchSubScribeOrRedeem.
            var request = new EntrustRequest(SecuUser)
            {
                ExchangeType = this.ExchangeType,
                StockCode = this.StockCode,
                EntrustAmount = this.EntrustAmount ?? 0,
                EntrustPrice = DefaultEntrustPrice,
                EntrustBs = EntrustBS,
                EntrustProp = EntrustProp,
                PtEntrustSrc = this.TradeMenuId,
                AgreementId = AgreementId,
                RiskSignNo = RiskSignNo
            };

            var ret = await SecuUser.Api.Entrust(request);
			return ret;
        }

        /// 检查基金是否有委托限制
        protected override bool CheckFundConstractctrlStr(string constractctrlStr)
        {
            // Purchase reads the first character and Redeem the second. For example, "10" allows
            // Purchase but not Redeem. A string too short for the mode's position, or the OFPurRed
            // mode, yields false.
            if (EntrustMode == EntrustMode.Purchase)
            {
                if (constractctrlStr.Length < 1)
                    return false;
                return constractctrlStr[0] == '1';
            }
            else if (EntrustMode == EntrustMode.Redeem)
            {
                if (constractctrlStr.Length < 2)
                    return false;
                return constractctrlStr[1] == '1';
            }
            return false;
        }


        protected override void UpdateEntrustQueryInfo()
        {
            // The message carries this panel's GroupId, the panel itself as Source, and Mode 1,
            // and is broadcast through EventAggregator.
            var query = new AHStockRefreshMessage() { GroupId = this.GroupId, Source = this, Mode = 1 };

            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(query);
        }

        //更新委托单位
        protected override void UpdateEntrustAmountInterval()
        {
            // The base step is set first and is kept unless the code is valid, the fund is in
            // OFCodeInfosDictionary, and the mode's unit is positive. Purchase uses SubUnit,
            // Redeem uses AppUnit and OFPurRed uses RedemptionUnit. The last two are truncated to
            // int.
            base.UpdateEntrustAmountInterval();

            OFCodeTableQryResponse resp;
            if (IsValidCode() && SecuUser.TradeData.OFCodeInfosDictionary.TryGetValue(StockCode, out resp))
            {
                if(EntrustMode == EntrustMode.Purchase)
                {
                    if (resp.SubUnit > 0)
                    {
                        EntrustAmountInterval = resp.SubUnit;
                    }
                }
                else if(EntrustMode == EntrustMode.Redeem)
                {
                    if (resp.AppUnit > 0)
                    {
                        EntrustAmountInterval = (int)resp.AppUnit;
                    }
                }
                else if(EntrustMode == EntrustMode.OFPurRed)
                {
                    if(resp.RedemptionUnit > 0)
                    {
                        EntrustAmountInterval = (int)resp.RedemptionUnit;
                    }
                }
            }
        }

        /// <summary>
        /// Left empty, so no default price is applied to the panel. Orders use DefaultEntrustPrice
        /// instead.
        /// </summary>
        protected override void SetDefaultEntrustPrice()
        {
        }

        //切换申购赎回
        private async void SwitchSubScribeOrRedeem()
        {
            // EntrustProp and EntrustBS are updated before the await because the available-amount
            // request reads EntrustProp. OFPurRed gets '2' and both other modes get '1'.
            SetEntrustProp();

            EntrustBS = (EntrustMode == EntrustMode.OFPurRed) ? '2' : '1';



            // The setter returns once this await starts. The amount reset and the new interval
            // only apply after the query finishes.
            await UpdateEnableAmount();

            EntrustAmount = 0;

            UpdateEntrustAmountInterval();
        }

        private bool CalcIsEnableSubscribe()
        {
            // Subscription is enabled only for the Shaanxi node type.
            if (SecuUser.NodeType != NodeType.Shaanxi)
                return false;

            return true;
        }
    }
}
