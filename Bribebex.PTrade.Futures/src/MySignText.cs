using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Futures
{
    /// <summary>
    /// Entrust status flags of the trading counter's dictionary that the futures panel tests
    /// orders against (Constant.DICT_ENTRUST_STATUS_0 to _7).
    /// </summary>
    public static class MySignText
    {
        public const char EntrustStatus_Init = Constant.DICT_ENTRUST_STATUS_0;
        public const char EntrustStatus_Repeated = Constant.DICT_ENTRUST_STATUS_1;
        public const char EntrustStatus_Accepted = Constant.DICT_ENTRUST_STATUS_2;
        public const char EntrustStatus_Cnceling = Constant.DICT_ENTRUST_STATUS_3;
        public const char EntrustStatus_Cncel_Part = Constant.DICT_ENTRUST_STATUS_4;
        public const char EntrustStatus_Part = Constant.DICT_ENTRUST_STATUS_7;
    }
}
