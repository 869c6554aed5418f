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
