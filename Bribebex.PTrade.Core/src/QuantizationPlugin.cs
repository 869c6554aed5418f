/*
 * Plugin that exposes a page and the quantization server name; Server is copied once from
 * Global.QuantizationContext.Server at construction and does not follow later changes there.
 */
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class QuantizationPlugin : Plugin, IQuantizationPlugin
    {
        public QuantizationPlugin()
        {
            Server = Global.QuantizationContext.Server;
        }

        public IPage Page
        {
            get { return GetValue(() => Page); }
            set { SetValue(() => Page, value); }
        }
        ///<summary>
        /// 量化服务域名
        /// </summary>
        public string Server { get; set; }
    }
}
