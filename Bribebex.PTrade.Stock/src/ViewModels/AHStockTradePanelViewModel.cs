/*
 * Hong Kong stock order panel, exported as a non-shared plugin, whose hooks are driven by the
 * StockEntrustPanel base class. It sets default direction, property and step sizes. When a code is
 * confirmed it takes the server's name and type, refreshes steps and precision, then fills in the
 * default price and, after the enable amount is refreshed, the default amount. It also submits the
 * entrust request, publishes a refresh message tagged with its GroupId, and starts the
 * enable-amount timer on timing updates.
 */
namespace Bribebex.PTrade.Stock.ViewModels
{
    #region 命名空间引用
    using System;
    using System.ComponentModel.Composition;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    using Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Models;

    using Bribebex.TradeApi;
    using Bribebex.Core;
    using Bribebex.WPF.Core;

    using ReqArg = Bribebex.TradeApi.SecuprtEntrustRequest;
    using RepArg = Bribebex.TradeApi.Reply<Bribebex.TradeApi.EntrustResponse>;
    #endregion

    /// <summary>
    /// 港股下单面板
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("AHStockTradePanelViewModel", typeof(IPlugin))]
    public class AHStockTradePanelViewModel : StockEntrustPanel
    {
        #region 抽象方法实现
        /// <summary>
        /// This panel leaves the options hook empty.
        /// </summary>
        protected override void InitialOptions()
        {
        }

        /// <summary>
        /// 初始化默认值等
        /// </summary>
        protected override void InitialValues()
        {
            EntrustBS = '1';
            EntrustProp = "0";

            // The steps depend on the security type, the exchange and the current user's node type.
            EntrustAmountInterval = TradeHelper.GetAmountStep(this.StockType, this.ExchangeType, CurrentUser.NodeType);
            EntrustPriceInterval = TradeHelper.GetPriceStep(this.StockType, this.ExchangeType, CurrentUser.NodeType);
        }

        /// <summary>
        /// The confirmed response is stored and its name and type are assigned before the Update
        /// calls below run.
        /// </summary>
        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            //使用服务端返回的证券代码、指定交易、证券类型
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;


            UpdateEntrustPriceInterval();
            UpdateEntrustAmountInterval();

            UpdatePricePrecision();

            // 初始化委托价格
            SetDefaultEntrustPrice();

            // Awaited so SetDefaultEntrustAmount runs only after the enable amount update has
            // finished.
            await UpdateEnableAmount();

            // 初始化委托数量
            SetDefaultEntrustAmount();
        }

        protected override async Task<Reply> Entrust()
        {
            // An unset price falls back to DefaultEntrustPrice and an unset amount is sent as 0;
            // otherwise the amount is cast to int, so any fractional part is dropped.
            return await SecuUser.Api.SecuprtEntrust(new ReqArg(SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = (EntrustAmount == null) ? 0 : (int)EntrustAmount,
                EntrustBS = EntrustBS,
                EntrustProp = EntrustProp,
                AssetProp = SecuUser.AssetProp,
                PtEntrustSrc = TradeMenuId,
                AgreementId = AgreementId,
                RiskSignNo = RiskSignNo
            });
        }

        protected override void UpdateEntrustQueryInfo()
        {
            // The message carries this panel as Source and its GroupId.
            var message = new AHStockRefreshMessage
            {
                GroupId = GroupId,
                Source = this,
                Mode = 1
            };

            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(message);
        }

        /// <summary>
        /// 注册低频度的行情更新事件
        /// </summary>
        protected override void RegisterSecuEntrustUpdateMessages()
        {
            // Low-frequency timing messages are routed to QuotePriceChanged.
            SubscribeMessage<TimingUpdateMessage>(QuotePriceChanged);
        }

        #endregion

        #region 构造函数
        public AHStockTradePanelViewModel()
        {

        }
        #endregion

        #region 方法
        void QuotePriceChanged(TimingUpdateMessage sender)
        {
            // Start is called only when the timer is idle and the code passes IsValidCode, so
            // repeated timing messages don't start it again and an invalid code never starts it.
            if (!enableAmountUpdateTimer.Enabled && IsValidCode())
            {
                enableAmountUpdateTimer.Start();
            }
        }
        #endregion

    }
}
