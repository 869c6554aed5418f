/*
 * Requests quote snapshots for product and market codes and collects every snapshot the quote
 * adapter publishes into the shared list on AbnormalBehaviorRiskService, logging each step.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public class AbnormalBehaviorQuoteHandle
    {
        public AbnormalBehaviorQuoteHandle()
        {
            // Hooked up in the constructor, so publishing starts filling the shared list as soon
            // as an instance exists; the handler does not filter by code.
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
        }

        public void Subscribe(QuoteCode quoteCode)
        {
            QuoteHelper.SubscribeSnapshot(quoteCode.ProdCode, quoteCode.MarketCode, this, SubscribeType.Auto);
            LogHelper.LogInfo(string.Format("异常风控日志，订阅成功，代码：{0}，市场：{1}", quoteCode.ProdCode, quoteCode.MarketCode));
        }


        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot snapshot)
        {
            AbnormalBehaviorRiskService.QuoteSnapshotReturns.Add(snapshot);
            LogHelper.LogInfo(string.Format("异常风控日志，收到行情快照，代码：{0}，市场：{1}", snapshot.ProdCode, snapshot.MarketCode));
        }
    }
}
