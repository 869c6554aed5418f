/*
 * Records one withdrawal: which entrust of which stock, when it was withdrawn, and whether that
 * slice, with its side and trade mode, should be replenished.
 */
using SELLAFEN.Common;

using System;

namespace SELLAFEN.AlphaTrade
{
    public class ATWithdrawInfo
    {
        public string StockCode { get; set; }

        public int EntrustNo { get; set; }

        public int RequsetId { get; set; }

        public DateTime? WithdrawTime { get; set; }

        public bool NeedReplenish { get; set; }

        public ATPortfolioTradeMode TradeMode { get; set; }
        public int SliceIndex { get; set; }

        public EntrustBS EntrustBS { get; set; }

        public Handicap Handicap { get; set; }
    }
}
