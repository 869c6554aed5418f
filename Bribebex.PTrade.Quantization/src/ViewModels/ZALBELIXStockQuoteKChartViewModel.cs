using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 量化组合回测-个股走势和K线图
    /// </summary>
    [Export("ZALBELIXStockQuoteKChartViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXStockQuoteKChartViewModel : Plugin
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ZALBELIXStockQuoteKChartViewModel()
        {
        }
    }
}
