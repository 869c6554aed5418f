namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public partial class BasketMonitorViewModel
    {
        // The Windows service that InstallService installs from taltevan.Stock.PBoxService.exe.
        private const string ServiceName = "taltevan.Stock.PBoxService";
    }
}
