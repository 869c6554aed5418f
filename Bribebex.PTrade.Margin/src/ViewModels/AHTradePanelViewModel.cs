/*
 * Drives an order panel for placing AH stock orders on top of the margin entrust panel. It fixes
 * the order side, property and type, then fills stock details once a code is confirmed. Orders go
 * out through the credit user's API, and a successful order publishes a refresh message. Timing
 * messages start the enable-amount timer whenever it is stopped and the code is valid.
 */
namespace Bribebex.PTrade.Margin.ViewModels
{
    using System;
    using Bribebex.Core;
    using Bribebex.WPF.Core;
    using System.ComponentModel.Composition;
    using Bribebex.PBOXFAST.Infrastructure;
    using System.Threading.Tasks;
    using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
    /// <summary>
    /// AH股下单 
    /// </summary>
    [Export("AHTradePanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AHTradePanelViewModel : MarginEntrustPanel
    {

        protected override void InitialOptions()
        {
        }

        protected override void InitialValues()
        {
            // The value '1' is the one that UpdateEnableAmount treats as the buy side, so it reads
            // EnableBuyAmount.
            this.EntrustBS = '1';
            this.EntrustProp = "0";
            this.EntrustType = '9';

            // Both steps depend on the exchange, the stock code and the user's node type, and they
            // are recomputed in InitialStockCodeInfo once a code is confirmed.
            this.EntrustAmountInterval = TradeHelper.GetAmountStep(this.ExchangeType, this.StockCode, this.CurrentUser.NodeType);
            this.EntrustPriceInterval = TradeHelper.GetPriceStep(this.ExchangeType, this.StockCode, this.CurrentUser.NodeType);
        }

        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            this.InputConfirmResult = inputConfirm;

            this.StockName = inputConfirm.StockName;
            this.StockType = inputConfirm.StockType;
            this.UpdateEntrustPriceInterval();
            this.UpdateEntrustAmountInterval();
            this.UpdatePricePrecision();
            // Price settings come first because UpdateEnableAmount queries only when EntrustPrice
            // is non-null and non-zero. The default amount is set only after that query has
            // updated EnableAmount.
            this.SetDefaultEntrustPrice();

            await this.UpdateEnableAmount();

            this.SetDefaultEntrustAmount();
        }

        /// <summary>
        /// 沪港下单
        /// </summary>
        /// <returns></returns>
        protected override async Task<Reply> Entrust()
        {
            // An empty price falls back to DefaultEntrustPrice. An empty amount is sent as 0.
            var request = new SecuprtEntrustRequest(this.CreUser)
            {
                ExchangeType = this.ExchangeType,
                StockCode = this.StockCode,
                EntrustPrice = this.EntrustPrice ?? this.DefaultEntrustPrice,
                EntrustAmount = this.EntrustAmount ?? 0,
                EntrustBS = this.EntrustBS,
                EntrustProp = this.EntrustProp,
                EntrustType = this.EntrustType,
                AssetProp = this.CreUser.AssetProp,
                PtEntrustSrc = this.TradeMenuId,
                AgreementId = this.AgreementId
            };

            return await this.CreUser.Api.SecuprtEntrust(request);
        }

        /// <summary>
        ///  委托成功后，更新当前股票的持仓
        /// </summary>
        protected override void UpdateEntrustQueryInfo()
        {
            var eventMessage = new AHStockRefreshMessage
            {
                GroupId = GroupId,
                Source = this,
                Mode = 1
            };
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(eventMessage);
        }

        protected override async Task UpdateEnableAmount()
        {
            // If EntrustPrice is null it counts as 0, so no query is made and EnableAmount is
            // cleared.
            if (this.QuoteCode != null && (this.EntrustPrice ?? 0) != 0)
            {
                var result = await this.QueryMaxEntrustAmount();

                if (!result.HasError)
                {
                    // Any side other than '1' takes EnableAmount instead of EnableBuyAmount.
                    this.EnableAmount = this.EntrustBS == '1' ? result.Response.EnableBuyAmount : result.Response.EnableAmount;
                }
                else
                {
                    // A failed query clears the amount rather than keeping a stale value.
                    this.EnableAmount = null;
                }
            }
            else
            {
                this.EnableAmount = null;
            }
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        protected override void RegisterSecuEntrustUpdateMessages()
        {
            //股票仓位刷新
            this.SubscribeMessage<TimingUpdateMessage>(OnTimingUpdate);
        }

        void OnTimingUpdate(TimingUpdateMessage message)
        {
            // The timer is started only when it is stopped, so repeated timing messages never
            // restart a timer that is already running.
            if (!this.enableAmountUpdateTimer.Enabled && this.IsValidCode())
            {
                this.enableAmountUpdateTimer.Start();
            }
        }
    }
}
