namespace Bribebex.PTrade.Futures
{
    /// <summary>
    /// Entrust status flags of the trading counter's dictionary that the futures panel tests
    /// orders against (the same codes as Constant.DICT_ENTRUST_STATUS_0 to _7).
    /// </summary>
    public static class MySignText
    {
        public const char EntrustStatus_Init = '0';
        public const char EntrustStatus_Repeated = '1';
        public const char EntrustStatus_Accepted = '2';
        public const char EntrustStatus_Cnceling = '3';
        public const char EntrustStatus_Cncel_Part = '4';
        public const char EntrustStatus_Part = '7';
    }
}
