/*
 * Holds a two-leg option combination order as plain settable properties: strategy code and ID,
 * per-leg code, hold type, option type, direction and open/close fields, stop-loss and stop-profit
 * settings, and price limits. The constructor hands the user to the base Request and then sets the
 * inherited AssetProp to 'B'. Every other property keeps its default until the caller assigns it:
 * null for strings, 0 for numbers and '\0' for chars.
 */
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public class OptionCombEntrustRequest : Request
    {
        /// <summary>
        /// 交易所代码
        /// </summary>
        public string ExchangeType{get;set;}
        /// <summary>
        /// 期权组合策略代码
        /// </summary>
        public string OptCombCode{get;set;}
        /// <summary>
        /// 期权组合策略编码
        /// </summary>
        public string OptCombId{get;set;}
        /// <summary>
        /// 第一腿期权代码
        /// </summary>
        public string FirstOptionCode{get;set;}
        /// <summary>
        /// 第一腿期权代码备兑类型
        /// </summary>
        public char FirstOptHoldType{get;set;}
        /// <summary>
        /// 第二腿期权代码
        /// </summary>
        public string SecondOptionCode{get;set;}
        /// <summary>
        /// 第二腿期权代码备兑类型
        /// </summary>
        public char SecondOptHoldType{get;set;}
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount{get;set;}
        /// <summary>
        /// Unlike its neighbours this has no summary; it is a char, so it reads '\0' if never
        /// assigned.
        /// </summary>
        public char CombBS{get;set;}
        public OptionCombEntrustRequest(IUser user):base(user)
        {
            // Runs after base(user) has finished, so this 'B' replaces whatever the base
            // constructor left in AssetProp.
            this.AssetProp = 'B';
        }
        /// <summary>
        /// Stop prices are doubles, but EntrustPriceLowerLimit and EntrustPriceUpperLimit below are
        /// strings, so each must be filled in its own type.
        /// </summary>
        public double StopLossPrice { get; set; }
        public string StopPriceType { get; set; }
        public string CombTradeCode { get; set; }
        public string EntrustDir { get; set; }
        public string MakeDealType { get; set; }
        public string StopProfitType { get; set; }
        public string StopLossType { get; set; }
        public string UserForceClose { get; set; }
        public string ForceClosePriceType { get; set; }
        public string Remark { get; set; }
        public string EntrustArea { get; set; }
        public string ReservedArea { get; set; }
        /// <summary>
        /// This is a separate property from FirstOptHoldType above, because C# names are
        /// case-sensitive. Setting one leaves the other at '\0', so a caller must set the one that
        /// is actually read.
        /// </summary>
        public char FirstOptholdType { get; set; }
        public char FirstOptionType { get; set; }
        public string FirstEntrustBS { get; set; }
        public string FirstEntrustOC { get; set; }
        public string FirstCoveredFlag { get; set; }
        public string FirstBeforeCompositionMode { get; set; }
        public string FirstReservedArea { get; set; }
        /// <summary>
        /// This is likewise separate from SecondOptHoldType; the two differ only in the case of one
        /// letter and hold independent values.
        /// </summary>
        public char SecondOptholdType { get; set; }
        public char SecondOptionType { get; set; }
        public string SecondEntrustBS { get; set; }
        public string SecondEntrustOC { get; set; }
        public string SecondCoveredFlag { get; set; }
        public string SecondBeforeCompositionMode { get; set; }
        public string SecondReservedArea { get; set; }
        public char EntrustPriceType { get; set; }
        public string EntrustPriceLowerLimit { get; set; }
        public string EntrustPriceUpperLimit { get; set; }
        public double StopProfitPrice { get; set; }
    }
}
