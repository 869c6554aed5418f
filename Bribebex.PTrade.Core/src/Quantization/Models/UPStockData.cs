/*
 * Carries the code and name of one underlying security as two bindable string properties. The
 * empty constructor sets neither, and nothing checks that the two belong together.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class UPStockData : BindableBase
    {
        public UPStockData()
        {
            
        }
        /// <summary>
        /// 标的证券代码
        /// </summary>
        public string  UPStockCode
        {
            get { return GetValue(() => UPStockCode); }
            set { SetValue(() => UPStockCode, value); }
        }

        /// <summary>
        /// 标的证券名称
        /// </summary>
        public string UPStockName
        {
            get { return GetValue(() => UPStockName); }
            set { SetValue(() => UPStockName, value); }
        }
    }
}
