/*
 * Entrust panel view model for REITs, exported to MEF as a non-shared plugin, that customises the
 * hooks of StockEntrustPanel. When input is confirmed, IsSHSubscribe is set by comparing the
 * exchange type with Constant.SH_EXCHANGE_TYPE, and most behaviour hangs on that flag: the entrust
 * property, the amount step, the amount error tip and how the order is sent. For SH codes the
 * order is built directly as a SecuprtEntrustRequest with a fixed price. Other codes go through
 * the base Entrust. Timing messages restart the enable-amount timer when it has stopped.
 */
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("REITsEntrustPanelViewModel", typeof(IPlugin))]
    public class REITsEntrustPanelViewModel : StockEntrustPanel
    {
        protected override string ERROR_STOCK_CODE => "请在行情栏设置证券代码！";
        /// <summary>
        /// The tip is appended on every read, so the message always reflects the current
        /// IsSHSubscribe value.
        /// </summary>
        protected override string ERROR_ENTRUST_AMOUNT => "委托数量必须为100的倍数" + AmountTip();
        protected override string OVER_LIMIT_ENTRUST_AMOUNT => "委托数量已超出限制数量" + AmountTip();
        protected override Boolean NeedLimitPrice => false;
        protected override FocusedElement CodeValidFocusedElement => FocusedElement.StockCode;
        /// <summary>
        /// Entrust sends this value as the price for SH orders, whatever EntrustPrice holds.
        /// </summary>
        protected override Double DefaultEntrustPrice => 1;

        public EntrustMode EntrustMode
        {
            get { return GetValue(() => EntrustMode); }
            set { SetValue(() => EntrustMode, value); }
        }

        public Boolean IsSHSubscribe
        {
            get { return GetValue(() => IsSHSubscribe); }
            set { SetValue(() => IsSHSubscribe, value); }
        }

        public String ReitsExpandType
        {
            get { return GetValue(() => ReitsExpandType); }
            set { SetValue(() => ReitsExpandType, value); }
        }

        public ObservableCollection<ConfigItem> ReitsExpandTypeInfos
        {
            get { return GetValue(() => ReitsExpandTypeInfos); }
            set { SetValue(() => ReitsExpandTypeInfos, value); }
        }

        public String ReitsExpandTypeInfo
        {
            get { return GetValue(() => ReitsExpandTypeInfo); }
            set { SetValue(() => ReitsExpandTypeInfo, value); }
        }


        protected override void InitialOptions()
        {
            // Option keys reuse the two exchange-type constants. The selected key is later sent as
            // ReitsExpandType in some SH orders.
            List<ConfigItem> list = new List<ConfigItem>
            {
                new ConfigItem
                {
                    Key = Constant.SH_EXCHANGE_TYPE,
                    Name = "标准出库"
                },
                 new ConfigItem
                 {
                     Key = Constant.SZ_EXCHANGE_TYPE,
                     Name = "现金替代"
                 }
            };
            ReitsExpandTypeInfos = new ObservableCollection<ConfigItem>(list);
            // The first option is the default selection. This indexing assumes the list built
            // above is never empty.
            ReitsExpandTypeInfo = ReitsExpandTypeInfos[0].Key;
        }

        /// <summary>
        /// 委托方向改变
        /// </summary>
        protected override async void OnEntrustBSChanged()
        {
            // The only work here is a 1 ms await, so changing direction triggers nothing further
            // in this panel.
            await Task.Delay(1);
        }

        /// <summary>
        /// 委托价格改变
        /// </summary>
        protected override async void OnEntrustPriceChanged()
        {
            await Task.Delay(1);
        }

        /// <summary>
        /// 初始化主面板信息
        /// </summary>
        protected override void InitialValues()
        {
            EntrustPrice = 1;
            EntrustBS = Constant.DICT_ENTRUST_BUY;
            EntrustMode = EntrustMode.OptimalMarketMakers;
            IsSHSubscribe = true;
            ReitsExpandType = string.Empty;
            // Because EntrustMode was just set, this starts EntrustProp at the OptimalMarketMakers
            // type name.
            EntrustProp = EntrustMode.GetTypeName(EntrustMode);
            EntrustAmountInterval = 1;
        }

        /// <summary>
        /// 证券代码变化事件处理
        /// </summary>
        /// <returns></returns>
        protected override async Task OnQuoteCodeSelected()
        {
            if (QuoteCode != null)
            {
                // Picks the entrust property from the quote's market: an SH exchange type gives
                // OptimalMarketMakers, anything else gives BestPrice. When QuoteCode is null, the
                // base handler is skipped too.
                EntrustProp = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode) == Constant.SH_EXCHANGE_TYPE ? EntrustMode.GetTypeName(EntrustMode.OptimalMarketMakers) : EntrustMode.GetTypeName(EntrustMode.BestPrice);
                await base.OnQuoteCodeSelected();
            }
        }

        /// <summary>
        /// 初始化股票信息
        /// </summary>
        /// <param name="inputConfirm"></param>
        /// <returns></returns>
        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;
            // This flag must be set before the calls below, because SetEntrustProp and
            // UpdateEntrustAmountInterval both read it.
            IsSHSubscribe = (inputConfirm.ExchangeType == Constant.SH_EXCHANGE_TYPE);
            ReitsExpandType = inputConfirm.ReitsExpandType;
            SetEntrustProp();
            SetDefaultEntrustPrice();
            UpdateEntrustAmountInterval();
            // The enable amount is awaited before the amount is reset, so the default is applied
            // only after the update finishes.
            await UpdateEnableAmount();
            SetDefaultEntrustAmount();
        }

        protected override void SetEntrustProp()
        {
            EntrustProp = IsSHSubscribe ? EntrustMode.GetTypeName(EntrustMode.OptimalMarketMakers) : EntrustMode.GetTypeName(EntrustMode.BestPrice);
        }

        /// <summary>
        /// 设置可委托数量步长
        /// </summary>
        protected override void UpdateEntrustAmountInterval()
        {
            // SH codes step by 1 and others by 1000. This matches the tip that, on the non-SH
            // exchange, shares equal quantity times 1000.
            EntrustAmountInterval = IsSHSubscribe ? 1 : 1_000;
        }

        /// <summary>
        /// 设置默认委托数量
        /// </summary>
        protected override void SetDefaultEntrustAmount()
        {
            EntrustAmount = 0;
        }

        /// <summary>
        /// 设置默认委托价格
        /// </summary>
        protected override void SetDefaultEntrustPrice()
        {
            EntrustPrice = 1;
        }

        /// <summary>
        /// 检测输入条件是否满足
        /// </summary>
        /// <returns></returns>
        protected override Boolean CheckInput()
        {
            // Short-circuits, so the amount is not checked when the code fails. No price check is
            // made.
            return CheckStockCode() //证券代码
                && CheckEntrustAmount(); //委托数量
        }

        /// <summary>
        /// 委托
        /// </summary>
        /// <returns></returns>
        protected override async Task<Reply> Entrust()
        {
            if (IsSHSubscribe)
            {
                var request = new SecuprtEntrustRequest(SecuUser)
                {
                    StockCode = StockCode,
                    ExchangeType = ExchangeType,
                    EntrustBS = EntrustBS,
                    EntrustProp = EntrustProp,
                    EntrustPrice = DefaultEntrustPrice,
                    EntrustAmount = EntrustAmount ?? 0,
                    AssetProp = SecuUser.AssetProp,
                    PtEntrustSrc = TradeMenuId,
                    AgreementId = AgreementId,
                    RiskSignNo = RiskSignNo,
                    ReitsExpandType = ReitsExpandType == EntrustMode.GetTypeName(EntrustMode.BestPrice) ? ReitsExpandTypeInfo : ReitsExpandType,
                };
                return await SecuUser.Api.SecuprtEntrust(request);
            }
            else 
            {
                // Non-SH codes use the inherited order path, so the fixed price above does not
                // apply to them.
                return await base.Entrust();
            }
        }

        protected override void RegisterSecuEntrustUpdateMessages()
        {
            base.RegisterSecuEntrustUpdateMessages();
            // Keeps the base subscriptions and adds a timing subscription that drives
            // OnTimingUpdate.
            SubscribeMessage<TimingUpdateMessage>(OnTimingUpdate);
        }

        private string AmountTip()
        {
            if (!IsSHSubscribe)
            {
                // The message names the Shenzhen exchange and tells the user that shares equal
                // quantity times 1000.
                return "（当前为深交所，输入股数 = 数量 * 1000份）";
            }
            else 
            {
                return "";
            }
        }

        private void OnTimingUpdate(TimingUpdateMessage _)
        {
            // Starts the timer only when it is stopped and the code is valid, so repeated ticks
            // never restart a running timer.
            if (!enableAmountUpdateTimer.Enabled && IsValidCode())
            {
                enableAmountUpdateTimer.Start();
            }
        }
    }
}
