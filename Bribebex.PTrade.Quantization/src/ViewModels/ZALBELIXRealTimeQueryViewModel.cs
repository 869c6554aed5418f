/*
 * A panel that hosts a stock-deal plugin and shows a clock. On open it resolves the plugin and
 * starts a one-second repeating timer that writes the current time to TimeNow. On close the timer
 * is disposed.
 */
using System;
using System.ComponentModel.Composition;
using System.Timers;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using IoC = Bribebex.WPF.Core.IoC;
namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("ZALBELIXRealTimeQueryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXRealTimeQueryViewModel : Plugin
    {
        private System.Timers.Timer _timer;

        public ZALBELIXRealTimeQueryViewModel()
        {

        }

        public override void OnOpened()
        {
            ZALBELIXStockDealPlugin = IoC.Get<IPlugin>("ZALBELIXStockDealViewModel");
            ZALBELIXStockDealPlugin.UpdateGroup((int)XGroup.量化);

            // Any earlier timer is disposed before a new one is made, so opening again does not
            // leave two timers firing.
            _timer?.Dispose();
            _timer = new Timer(1000) { AutoReset = true };
            _timer.Elapsed += Timer_Elapsed;
            _timer.Start();
        }

        public override void OnClosed()
        {
            _timer?.Dispose();
            base.OnClosed();
        }

        public string TimeNow
        {
            get => GetValue(() => TimeNow);
            set => SetValue(() => TimeNow, value);
        }
        public IPlugin ZALBELIXStockDealPlugin
        {
            get => GetValue(() => ZALBELIXStockDealPlugin);
            set => SetValue(() => ZALBELIXStockDealPlugin, value);
        }


        /// <summary>
        /// A System.Timers.Timer without a SynchronizingObject raises this event on a thread-pool
        /// thread. TimeNow is therefore set off the UI thread, once per second, in the "HH:mm:ss"
        /// format, for example "09:30:05".
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var date = DateTime.Now;
            TimeNow = date.ToString("HH:mm:ss");
        }
    }
}
