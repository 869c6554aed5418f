/*
 * Holds one shareholder account under a fund account, with no logic of its own. Each property
 * stores its value through the BindableBase GetValue/SetValue pair, keyed by a lambda naming that
 * property.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.Models
{
    public class MulStockAccountInfo : BindableBase
    {
        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        /// <summary>
        /// 交易市场代码（1-上证，2-深证，A－上期所， B－郑州证券交易所， C－大连商品交易所， E-深圳B股，shang－中金所， J－黔艾所， N－能交所， W－香港联交所，Z－深圳L股 H－沪B， 3－上海邮币卡， O－美股，P－中科所）
        /// </summary>
        public string ExchangeType
        {
            // Kept as a string rather than a char because some of the market codes listed in the
            // summary above are longer than one character.
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 股东状态
        /// </summary>
        public char HolderStatus
        {
            // A single-character status code, stored as given with no check against any allowed
            // set.
            get { return GetValue(() => HolderStatus); }
            set { SetValue(() => HolderStatus, value); }
        }

        /// <summary>
        /// 股东账号
        /// </summary>
        public string StockAccount
        {
            get { return GetValue(() => StockAccount); }
            set { SetValue(() => StockAccount, value); }
        }
    }
}
