/*
 * Holds char constants, grouped by name prefix, for one-character code fields. Because they are
 * const, each value is compiled into the code that reads it, so a changed value reaches another
 * assembly only after that assembly is rebuilt. The same character is reused across groups: '1' is
 * D_Sell, PD_Net, OF_Close, HF_Speculation, TC_IOC and more. A bare char is therefore only
 * meaningful together with the field it came from.
 */
namespace Bribebex.TradeApi
{
    public static class Dictionary
    {
        /// <summary>
        /// The D_ pair is '0' and '1'. PD_ below starts at '1', so '0' is not one of its values.
        /// </summary>
        public const char D_Buy = '0';
        public const char D_Sell = '1';

        public const char PD_Net = '1';
        public const char PD_Long = '2';
        public const char PD_Short = '3';

        /// <summary>
        /// OF_ codes run without gaps from '0' to '6'.
        /// </summary>
        public const char OF_Open = '0';
        public const char OF_Close = '1';
        public const char OF_ForceClose = '2';
        public const char OF_CloseToday = '3';
        public const char OF_CloseYesterday = '4';
        public const char OF_ForceOff = '5';
        public const char OF_LocalForceClose = '6';

        public const char HF_Speculation = '1';
        public const char HF_Arbitrage = '2';
        public const char HF_Hedge = '3';

        /// <summary>
        /// TC_, VC_ and HF_ all start at '1'. A '0' in their fields matches none of these
        /// constants.
        /// </summary>
        public const char TC_IOC = '1';
        public const char TC_GFS = '2';
        public const char TC_GFD = '3';
        public const char TC_GTD = '4';
        public const char TC_GTC = '5';
        public const char TC_GFA = '6';

        public const char VC_AV = '1';
        public const char VC_MV = '2';
        public const char VC_CV = '3';

        /// <summary>
        /// CC_ codes run '1' to '9' and then continue in letters 'A' to 'F' and 'H'. They cannot be
        /// range-checked as digits, so compare against the named constants.
        /// </summary>
        public const char CC_Immediately = '1';
        public const char CC_Touch = '2';
        public const char CC_TouchProfit = '3';
        public const char CC_ParkedOrder = '4';
        public const char CC_LastPriceGreaterThanStopPrice = '5';
        public const char CC_LastPriceGreaterEqualStopPrice = '6';
        public const char CC_LastPriceLesserThanStopPrice = '7';
        public const char CC_LastPriceLesserEqualStopPrice = '8';
        public const char CC_AskPriceGreaterThanStopPrice = '9';
        public const char CC_AskPriceGreaterEqualStopPrice = 'A';
        public const char CC_AskPriceLesserThanStopPrice = 'B';
        public const char CC_AskPriceLesserEqualStopPrice = 'C';
        public const char CC_BidPriceGreaterThanStopPrice = 'D';
        public const char CC_BidPriceGreaterEqualStopPrice = 'E';
        public const char CC_BidPriceLesserThanStopPrice = 'F';
        public const char CC_BidPriceLesserEqualStopPrice = 'H';

        /// <summary>
        /// OPT_ has sixteen values: '1' to '9', then 'A' to 'G'. Like CC_, it mixes digits and
        /// letters.
        /// </summary>
        public const char OPT_AnyPrice = '1';
        public const char OPT_LimitPrice = '2';
        public const char OPT_BestPrice = '3';
        public const char OPT_LastPrice = '4';
        public const char OPT_LastPricePlusOneTicks = '5';
        public const char OPT_LastPricePlusTwoTicks = '6';
        public const char OPT_LastPricePlusThreeTicks = '7';
        public const char OPT_AskPrice1 = '8';
        public const char OPT_AskPrice1PlusOneTicks = '9';
        public const char OPT_AskPrice1PlusTwoTicks = 'A';
        public const char OPT_AskPrice1PlusThreeTicks = 'B';
        public const char OPT_BidPrice1 = 'C';
        public const char OPT_BidPrice1PlusOneTicks = 'D';
        public const char OPT_BidPrice1PlusTwoTicks = 'E';
        public const char OPT_BidPrice1PlusThreeTicks = 'F';
        public const char OPT_FiveLevelPrice = 'G';

        /// <summary>
        /// FCC_ starts at '0' with FCC_NotForceClose and runs to '7'.
        /// </summary>
        public const char FCC_NotForceClose = '0';
        public const char FCC_LackDeposit = '1';
        public const char FCC_ClientOverPositionLimit = '2';
        public const char FCC_MemberOverPositionLimit = '3';
        public const char FCC_NotMultiple = '4';
        public const char FCC_Violation = '5';
        public const char FCC_Other = '6';
        public const char FCC_PersonDeliv = '7';

        /// <summary>
        /// AF_ has only two values, '0' and '3'. No AF_ constant here is '1' or '2'.
        /// </summary>
        public const char AF_Delete = '0';
        public const char AF_Modify = '3';
    }
}
