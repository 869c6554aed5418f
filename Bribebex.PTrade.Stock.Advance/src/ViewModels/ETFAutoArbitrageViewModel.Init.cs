/*
 * Resets the view model and loads settings, the timer and process data, then awaits position,
 * entrust and ETF queries before subscribing to events and refreshing the monitor and process
 * views.
 */
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFAutoArbitrageViewModel
    {
        private async void Init()
        {
            ClearData();
            MonitorTip = string.Format(Properties.Resources.sTxMRxlHQWHxsxSSWCt);
            IsDataLoaded = false;
            LoadSettting();
            InitTimer();
            loadProcessInfos();

            var pos = await SecuUser.TradeData.QueryPositionInfo();
            var entrust = await SecuUser.TradeData.QueryEntrustInfo();
            await QryETFs();
            // Event subscription and both refreshes run only after the awaited QryETFs call has
            // completed.
            SubscribeEvents();
            RefreshMonitorInfos();
            RefreshProcessInfos();
        }
    }
}
