using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Option
{
    /// <summary>
    /// 期权委托的默认值
    /// </summary>
    internal static class Default
    {
        public const string OPTION_ENTRUST_PROP = Constant.DICT_ENTRUST_PROP_0;
    }
}
