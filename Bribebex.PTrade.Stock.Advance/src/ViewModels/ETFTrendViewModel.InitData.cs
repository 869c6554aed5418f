/*
 * Fills the ETF trend view model's data: the trade-number choices, the quote snapshot list fed by
 * order-book and transaction updates, an estimated balance summed over the component list, and
 * copies of component records. The balance depends on ComponentInfos and on GetEstimateBalance for
 * each item, and a copy depends on IsComponentEditable for the record it copies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;

using System.Threading.Tasks;

using System.Windows.Threading;

using DevExpress.Xpf.Charts;

using DevExpress.Xpf.Grid;

using QUABERIX.Common.Models;

using Newtonsoft.Json;

using Bribebex.PTrade.Core;

using Bribebex.Core;

using Bribebex.PBOXFAST.Infrastructure;

using Bribebex.TradeApi;

using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        private void InitData()
        {
            // Each call builds a new collection of two choices keyed "0" and "1" rather than
            // adding to the existing one.
            TradeNoInfos = new ObservableCollection<ETFTradeNoInfo>
            {
                new ETFTradeNoInfo
                {
                    TradeNoKey = "0",
                    TradeNoValue = "申购优化"
                },
                new ETFTradeNoInfo
                {
                    TradeNoKey = "1",
                    TradeNoValue = "赎回优化"
                }
            };
        }

        private void RefreshOrderBook(List<QuoteSnapshot> item)
        {
            // A new list is built from item, so later changes to the caller's list do not alter
            // FastQuotes; a null item makes the List constructor throw.
            FastQuotes = new List<QuoteSnapshot>(item);
        }
        private void RefreshTransList(List<QuoteSnapshot> item)
        {
            // This does the same as RefreshOrderBook, so whichever update runs last decides
            // FastQuotes.
            FastQuotes = new List<QuoteSnapshot>(item);
        }

        private void ReCalculationEstimateBalance()
        {
            // Starting at zero means an empty ComponentInfos gives 0.0; components estimating
            // 1500.0 and 2500.0 give 4000.0, assigned once after the loop.
            var estimateBalance = 0.0;

            foreach (var item in ComponentInfos)
            {
                estimateBalance += GetEstimateBalance(item);
            }

            EstimateBalance = estimateBalance;
        }

#pragma warning disable 1998

        /// <summary>
        /// Most fields are copied as they stand, but the three visibility flags are worked out
        /// again from IsComponentEditable on the source record.
        /// </summary>
        private ETFComponentInfo CloneComponentInfo(ETFComponentInfo a) => new ETFComponentInfo
        {
            IsChecked = a.IsChecked,
            ComponentMarket = a.ComponentMarket,
            EntrustAmount = a.EntrustAmount,
            CalculateEntrustAmount = a.CalculateEntrustAmount,
            DealAmount = a.DealAmount,
            WaitAmount = a.WaitAmount,
            ComponentPrice = a.ComponentPrice,
            ComponentAmount = a.ComponentAmount,
            ChangePct = a.ChangePct,
            Schedule = a.Schedule,
            ComponentName = a.ComponentName,
            IsReplace = a.IsReplace,
            IsPosition = a.IsPosition,
            ReplaceRatio = a.ReplaceRatio,
            EnableAmount = a.EnableAmount,
            HoldAmount = a.HoldAmount,
            ComponentCode = a.ComponentCode,
            ComponentUnit = a.ComponentUnit,
            PreClose = a.PreClose,
            Status = a.Status,
            ComponentTradeStatus = a.ComponentTradeStatus,
            ReplaceFlag = a.ReplaceFlag,
            MarketValue = a.MarketValue,
            ReplaceBalance = a.ReplaceBalance,
            LastRequestId = a.LastRequestId,
            IsScheduleVisibility = IsComponentEditable(a, "Schedule"),
            IsReplaceVisibility = IsComponentEditable(a, "IsReplace"),
            IsPositionVisibility = IsComponentEditable(a, "IsPosition")
        };
    }
}
