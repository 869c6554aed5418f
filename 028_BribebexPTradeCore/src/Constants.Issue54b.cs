namespace Bribebex.PTrade.Core
{
    public static partial class Constants
    {
        /// <summary>The separator of 018's fast-trade batch order strings (the '|' its batch reply is split by).</summary>
        public const string CurrencyTradeCnDivide = "|";

        /// <summary>The market order properties whose price the fast-trade panel replaces by the default price, and
        /// whose price check it skips (the "QRSTUV" of MultiEntrustPanel's same rules).</summary>
        public const string EntrustPropListPerBlock = "QRSTUV";

        /// <summary>Those of them that a registration account sends with its price on the Shanghai exchange (the "QRSU"
        /// of MultiEntrustPanel's same rules).</summary>
        public const string EntrustPropListPerISCM = "QRSU";
    }
}
