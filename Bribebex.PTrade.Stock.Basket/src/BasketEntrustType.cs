/*
 * Bindable option that pairs a buy/sell direction with an entrust type and a short description.
 * Each value is read and written through the BindableBase GetValue/SetValue store, keyed by the
 * lambda naming the property.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket
{
    public class BasketEntrustType : BindableBase
    {
        /// <summary>
        /// 委托买卖类型
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// 委托类型
        /// </summary>
        public char EntrustType
        {
            get { return GetValue(() => EntrustType); }
            set { SetValue(() => EntrustType, value); }
        }

        /// <summary>
        /// 简称
        /// </summary>
        public string Description
        {
            get { return GetValue(() => Description); }
            set { SetValue(() => Description, value); }
        }
    }
}
