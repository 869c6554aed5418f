/*
 * Holds the state of one order: the instrument by Code and Market, its target and business
 * amounts, the live entrust number, and the arbitrage category in OrderType.
 */
using SELLAFEN.Common;

using SELLAFEN.DataCenter;

using TORREBEX.Log;

using System.ComponentModel;

namespace SELLAFEN.AlphaTrade
{
    public class OrderInfo
    {
        public int TargetAmount { get; set; }
        public int BussinessAmount { get; set; }
        public int OnTradingAMount { get; set; }
        public char status { get; set; }
        public bool IsTradeAble { get; set; }
        /// <summary>
        /// DefaultValue only describes the default to serializers and designers; the property
        /// starts false simply because a bool defaults to false.
        /// </summary>
        [DefaultValue(false)]
        public bool IsFinish { get; set; }
        public string Code { get; set; }
        public string Market { get; set; }
        public int EntrustNo { get; set; }
        public int Offset { get; set; }
        public ArbitrageTradeCategoriesEnum OrderType { get; set; }
    }
}
