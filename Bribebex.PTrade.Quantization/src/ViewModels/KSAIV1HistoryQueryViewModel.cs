/*
 * Holds the two history sub-views of the KSAI V1 screen. The constructor gets a historical
 * stock-pool plugin and a historical back-test record plugin from the IoC container by export name
 * and exposes them as bindable properties. Nothing happens when the view is opened.
 */
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Newtonsoft.Json;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export(nameof(KSAIV1HistoryQueryViewModel), typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KSAIV1HistoryQueryViewModel : Plugin
    {
        /// <summary>
        /// Both children join group 168, the group the main view gives to all its panels, so
        /// messages filtered by group reach them together.
        /// </summary>
        public KSAIV1HistoryQueryViewModel()
        {
            HisStockPoolPlugin = IoC.Get<IPlugin>("KSAIV1HisStockPoolViewModel");
            HisStockPoolPlugin.UpdateGroup(168);

            HisBackTestRecordPlugin = IoC.Get<IPlugin>("KSAIV1HisBackTestRecordViewModel");
            HisBackTestRecordPlugin.UpdateGroup(168);
        }

        public override void OnOpened()
        {

        }

        public IPlugin HisStockPoolPlugin
        {
            get { return GetValue(() => HisStockPoolPlugin); }
            set { SetValue(() => HisStockPoolPlugin, value); }
        }

        public IPlugin HisBackTestRecordPlugin
        {
            get { return GetValue(() => HisBackTestRecordPlugin); }
            set { SetValue(() => HisBackTestRecordPlugin, value); }
        }
    }
}
