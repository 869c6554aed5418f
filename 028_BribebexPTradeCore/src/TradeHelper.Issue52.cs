using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    public static partial class TradeHelper
    {
        /// <summary>
        /// The Shanghai and Shenzhen exchange types (001's Constant.SH_EXCHANGE_TYPE and SZ_EXCHANGE_TYPE), under the
        /// names 018's multi-account order screen reads them by.
        /// </summary>
        public const string ExchangeType__SH = Constant.SH_EXCHANGE_TYPE;
        public const string ExchangeType__SZ = Constant.SZ_EXCHANGE_TYPE;
    }
}
