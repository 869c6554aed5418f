using System;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

// ReSharper disable BadControlBracesIndent

namespace Bribebex.PTrade.Menu.Trade.ViewModels
{
    /// <summary>
    ///     交易界面
    /// </summary>
    public class TradeViewModel : BindableBase
    {
        public TradeViewModel()
        {
            // The cast throws InvalidCastException if the registered IGlobal is not a Global. It
            // sits outside the try, so the constructor fails. The result is unused.
            var ignore1 = (Global)IoC.Get<IGlobal>();

            // Each is resolved in its own try, so a failure of one does not prevent the other.
            try
            {
                MarketPlugin = IoC.Get<IPlugin>("Bribebex.PTrade.Menu.Trade.Plugins.RationalMarket.TianJiDaTongPlugin");
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }

            try
            {
                TradePlugin = IoC.Get<IPlugin>("TradePluginV2");
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        ///     投顾市场插件
        /// </summary>
        public IPlugin MarketPlugin
        {
            get => GetValue(() => MarketPlugin);
            set => SetValue(() => MarketPlugin, value);
        }

        /// <summary>
        ///     交易插件
        /// </summary>
        public IPlugin TradePlugin
        {
            get => GetValue(() => TradePlugin);
            set => SetValue(() => TradePlugin, value);
        }
    }
}
