/*
 * Plugin that shows the futures user's position and lets the user send it to the order panel. On
 * open it subscribes to init-data and shortcut events, then loads holdings. The init-data handler
 * reloads them silently on a background thread. A row double-click or Ctrl+Q resolves the
 * position's exchange into a market code and checks it against a quote snapshot. It then publishes
 * a message carrying the contract and hedge flag.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Futures.Properties;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Futures.ViewModels
{
    /// <summary>
    /// Exported as a non-shared IPlugin part, so each import gets its own instance with its own
    /// subscriptions.
    /// </summary>
    [NeedUser(UserType = UserType.Futu)]
    [Export("QueryFutuPositionViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryFutuPositionViewModel : QueryPlugin
    {
        public FutuQryHoldResponse FutuPositionInfo
        {
            get { return GetValue<FutuQryHoldResponse>(() => FutuPositionInfo); }
            set { SetValue(() => FutuPositionInfo, value); }
        }

        public QueryFutuPositionViewModel()
        {
        }

        public override async void OnOpened()
        {
            // Both subscriptions are made before the first await, so events raised while the
            // initial query is pending are still handled.
            SubscribeInitData();
            SubscribeShortcuts();
            await Refresh();
        }

        protected override async Task Refresh()
        {
            // The reply only signals success or failure; the holdings themselves are read
            // afterwards from TradeData.HoldInfos.
            Reply reply = await FutuUser.TradeData.QueryHoldInfo();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, Resources.Caption);
                return;
            }

            // Only the first open position is shown; any others are ignored. With no positions the
            // previous value is cleared, so a closed position is not shown.
            FutuPositionInfo = FutuUser.TradeData.HoldInfos.FirstOrDefault();
        }


        #region 订阅消息

        private void SubscribeInitData()
        {
            // Unlike Refresh, a failed query here shows no error and leaves the current position
            // unchanged.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(async c =>
            {
                Reply reply = await FutuUser.TradeData.QueryHoldInfo();
                if (!reply.HasError)
                {
                    FutuPositionInfo = FutuUser.TradeData.HoldInfos.FirstOrDefault();
                }
            }, ThreadOption.BackgroundThread);
        }

        #endregion

        #region DelegateCommand

        /// <summary>
        /// 行双击
        /// </summary>
        public DelegateCommand<FutuQryHoldResponse> RowDoubleClickCommand
        {
            // Each read of the property builds a new command around the same handler.
            get { return new DelegateCommand<FutuQryHoldResponse>(OnRowDoubleClick); }
        }

        private void OnRowDoubleClick(FutuQryHoldResponse info)
        {
            // Null arrives when no position is shown, for example Ctrl+Q with no holdings.
            if (info == null)
            {
                return;
            }
            // The upper-cased code is used both for the snapshot lookup and in the published
            // message.
            string contractCode = info.ContractCode.ToUpper();
            // The exchange type comes from the company configured for this user; an empty result
            // is treated as bad data.
            string exchangeType = CompanyService.Instance.GetCompany(FutuUser).GetFutuPositionExchangeType(info);
            if (string.IsNullOrEmpty(exchangeType))
            {
                MessageBox.Error(Resources.DataError, Resources.Caption);
                return;
            }

            // CTP connections use their own exchange-type mapping; all other API types use the
            // general one.
            var marketCodes = FutuUser.Api.ApiType == ApiType.CTPAPI
                ? MarketExchangeTypeHelper.CTPExchangeTypeToMarketCode(exchangeType)
                : MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(exchangeType);
            if (marketCodes.Count == 0)
            {
                MessageBox.Error(Resources.DataError, Resources.Caption);
                return;
            }
            // Only the first market code is looked up, and the published market code is taken from
            // the snapshot.
            QuoteCode snapshot = QuoteHelper.GetSnapshot(contractCode, marketCodes[0]);
            string marketCode = snapshot.MarketCode;

            FutuPositionDoubleClickMessage message = new FutuPositionDoubleClickMessage
            {
                ContractCode = new QuoteCode { ProdCode = contractCode, MarketCode = marketCode },
                HedgeFlag = info.HedgeType
            };
            EventAggregator.GetEvent<PubSubEvent<FutuPositionDoubleClickMessage>>().Publish(message);
        }

        #endregion

        /// <summary>
        /// 快捷键
        /// </summary>
        private void GetShortcutsMessage(string shortcutKey)
        {
            switch (shortcutKey)
            {
                case "Ctrl+Q":
                    // Ctrl+Q acts on the single displayed position exactly as a double-click on
                    // its row would.
                    OnRowDoubleClick(FutuPositionInfo);
                    break;
            }
        }

        #region 订阅

        /// <summary>
        /// 订阅快捷键
        /// </summary>
        private void SubscribeShortcuts()
        {
            EventAggregator.GetEvent<PubSubEvent<ShortcutsMessage>>().Subscribe(m =>
            {
                GetShortcutsMessage(m.ShortcutKey);
            }
            , c => c.GroupId == GroupId);
        }
        #endregion
    }
}
