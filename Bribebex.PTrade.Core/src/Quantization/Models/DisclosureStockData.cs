/*
 * Holds a stock code, stock name and reservation state, all strings, read and written through the
 * inherited expression-keyed GetValue/SetValue accessors.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class DisclosureStockData : BindableBase
    {
        /// <summary>
        /// The only constructor, so all three values must be supplied; each goes through its setter
        /// and is stored as given, nulls included.
        /// </summary>
        public DisclosureStockData(string stockcode, string stockname, string state)
        {
            StockCode = stockcode;
            StockName = stockname;
            State = state;
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        /// <summary>
        /// 证券名字
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }
        /// <summary>
        /// 预约状态
        /// </summary>
        public string State
        {
            get { return GetValue(() => State); }
            set { SetValue(() => State, value); }
        }

    }
}
