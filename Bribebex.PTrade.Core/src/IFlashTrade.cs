/*
 * A view-backed plugin that receives FlashTradeData through GetParam.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public interface IFlashTrade : IPlugin, IViewAware
    {
        void GetParam(FlashTradeData data);
    }
}
