/*
 * Pairs a buy/sell side code with its display text. SmartAlgoBasketComponentInfo holds one as
 * BasketEntrustBsInfo, and the two values are set independently.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class SmartAlgoEntrustBs : BindableBase
    {
        /// <summary>
        /// 买卖方向
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }

        }

        /// <summary>
        /// 买卖方向（中文）
        /// </summary>
        public string Description
        {
            get { return GetValue(() => Description); }
            set { SetValue(() => Description, value); }
        }
    }
}
