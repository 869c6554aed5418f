namespace Bribebex.TradeApi
{
    /// <summary>
    /// Member order fixes each value from 0 upward, so new members go at the end unless stored or
    /// exchanged values are renumbered too.
    /// </summary>
    public enum ApiType
    {
        PT,

        UFT,

        UF20,

        CTP,

        FUTUUFT,

        FUTUPTrade,

        Option,

        PTrade,

        Swap,

        /// <summary>The CTP API under the name the futures position query tests.</summary>
        CTPAPI = CTP,

        /// <summary>CTP through the SimNow and live front ends, which send the other code set; numbered after Swap, since CTPAPI reset the count.</summary>
        CTPSimNow = Swap + 1,

        CTPLive,

        /// <summary>Futures counters that the station settings offer (061) and the shell's futures dictionary tests (051).</summary>
        FutuApi,

        Futu,

        TF,

        QSAPI,

        HTAPI,

        Junsheng,

        // The futures interfaces 006's flash-trade window compares with (compare-only: no API of
        // this version reports them).
        CTPStand,

        S1,

        // Function numbers of the OTC direct-sale calls that OTCApi names through ApiType.
        OTC_DIRECT_QRY = 362632,

        OTC_HIS_DIRECT_QRY = 362636,

        OTC_DIRECT_EXCUTE = 362637,

        OTC_OPT_RESET_PWD = 362638,

        OTC_OPT_FREEZE = 362639,

        OTC_OPT_UNFREEZE = 362640,
    }

    /// <summary>
    /// Values also count up from 0 in declaration order; inserting a member shifts every later one.
    /// </summary>
    public enum AlgoControlDefine
    {
        Group,

        Input,

        Checkbox,

        Slider,

        Select,

        InputSelect,

        MultiSelect,

        RadioboxGroup,

        Radiobox,

        NumberInput,

        TimeSelect,

        TimeInputSelect,

        Fixed,

        Stock
    }
}
