using System;
using System.Threading.Tasks;
using System.Text;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Members of the time-momentum screen that its pieces call and no piece holds.
    /// </summary>
    public partial class TimeMomentumTradeViewModel
    {
        /// <summary>Where the screen's log lines are filed.</summary>
        private string logPath = nameof(TimeMomentumTradeViewModel);

        /// <summary>Whether the trade was started (StartTrade) and not stopped since.</summary>
        private bool IsTradeStarted;

        /// <summary>Cleared when a trade starts.</summary>
        private bool DeleteMarketMonitor;

        /// <summary>The last day (yyyyMMdd) on which saved entries keep their state, from the user's settings.</summary>
        private int LifeCycle;

        /// <summary>Set on a quote error; a reconnect then no longer refreshes.</summary>
        private bool _isQuoteError;

        /// <summary>Set once the first snapshot has arrived.</summary>
        private bool _hasQuoteStarted;

        /// <summary>The adapter's snapshot pushes.</summary>
        private event OnQuotePublishedEventHandler QuoteChanged
        {
            add { QuaberixContext.QuoteAdapter.OnPublished += value; }
            remove { QuaberixContext.QuoteAdapter.OnPublished -= value; }
        }

        /// <summary>The quote monitor's connection and error messages.</summary>
        private event Action<QuoteMonitorMessage> QuoteError
        {
            add { EventAggregator.GetEvent<PubSubEvent<QuoteMonitorMessage>>().Subscribe(value); }
            remove { EventAggregator.GetEvent<PubSubEvent<QuoteMonitorMessage>>().Unsubscribe(value); }
        }

        /// <summary>The name of the selected query plug-in, for its error message.</summary>
        private string PluginViewXamlName => Plugin?.GetType().Name;

        private void HandleQuoteChanged(object sender, QuoteSnapshot snapshot)
        {
            _hasQuoteStarted = true;
            QuoteOnPublished(sender, snapshot);
        }

        private void HandleQuoteError(QuoteMonitorMessage message)
        {
            OnQuoteMonitorMessageChanged(message);
        }

        private void HandleErrorRet(Exception ex, string text)
        {
            ex.LogException(text);
        }

        private void OnMultiAccountChanged()
        {
            InitUsers();
        }

        /// <summary>
        /// The load after opening: the order and order-error subscriptions (OnOpened attaches the
        /// quote ones), then the accounts and the query tabs.
        /// </summary>
        private Task LoadDataAsync()
        {
            SubscribeMessage();
            OnRefresh();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closing: the subscriptions end, the timers stop and the withdraw queue is completed, which
        /// ends the withdraw thread.
        /// </summary>
        private void ReleaseResources()
        {
            UnSubscribeMessage();
            mScanTimer.Stop();
            mWithdrawTimer.Stop();
            mErrorTimer.Stop();
            mTaskWithdrawnCollections.CompleteAdding();
        }

        private void SelectAllEntrusts()
        {
            foreach (var item in TimeMomentumEntrustInfos)
            {
                item.IsChecked = IsSelectedAll;
            }
        }

        /// <summary>
        /// A credit account's order of a triggered entry: a collateral buy ('9') up to the
        /// account's buyable amount.
        /// </summary>
        private async void CreEntrust(int amount, TimeMomentumEntrustInfo timeMomentumEntrustInfo, CreUser creUser)
        {
            await EntrustMaxAmount(timeMomentumEntrustInfo, creUser, amount, '9');
        }

        /// <summary>
        /// After the N-day settings changed: each entry takes the new tick length and its N-day
        /// close and high are worked out again; its code is listed.
        /// </summary>
        private void SubCompareCloseChangePct(StringBuilder sb, TimeMomentumEntrustInfo info, int maxTimeline)
        {
            info.TickLength = maxTimeline;
            info.CalHisPrice(CompareNClosePriceDays, CompareNHighPriceDays);
            sb.Append(info.StockCode).Append(' ');
        }

        /// <summary>
        /// When the N-day settings did not change: each entry takes the new tick length; its code is listed.
        /// </summary>
        private void UnSubCompareCloseChangePct(StringBuilder sb, TimeMomentumEntrustInfo info, int maxTimeline)
        {
            info.TickLength = maxTimeline;
            sb.Append(info.StockCode).Append(' ');
        }

        /// <summary>
        /// A query that needs a login asks for the stock user.
        /// </summary>
        private void OnWantLogin()
        {
            EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(new NeedUserMessage { UserType = UserType.Secu });
        }
    }
}
