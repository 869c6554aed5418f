/*
 * Gathers the shareholder codes of every user held by MultiAccountService into one observable list
 * for display. The constructor creates the collection once, and OnOpened refills that same
 * instance. It reads the ordinary-account users first and the credit-account users second, so
 * ordinary rows come before credit rows. Each source entry becomes a MulStockAccountInfo with its
 * exchange type, code and holder status, plus the owning user's fund account.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
    public class MulStockAccountViewModel : Plugin
    {
        public ObservableCollection<MulStockAccountInfo> StockAccountInfos
        {
            get { return GetValue(() => StockAccountInfos); }
            set { SetValue(() => StockAccountInfos, value); }
        }

        public MulStockAccountViewModel()
        {
            // The collection is created only here and is afterwards cleared and refilled in place,
            // so a view bound to this instance sees changes without the property being replaced.
            StockAccountInfos = new ObservableCollection<MulStockAccountInfo>();
        }

        public override void OnOpened()
        {
            // Each call clears the existing collection before filling it, so opening the
            // view again lists every shareholder code once.
            base.OnOpened();
            StockAccountInfos.Clear();
            // 收集普通账户的股东代码
            MultiAccountService.Instance.MultiSecuUsers.ToList().ConvertAll(item => item as SecuUser).ForEach(e =>
            {
                // ToList copies the user's codes before the loop runs.
                e.TradeData.StockAccountInfos.ToList().ForEach(o =>
                {
                    // One row per shareholder code; the fund account is repeated on every code
                    // that belongs to it.
                    StockAccountInfos.Add(new MulStockAccountInfo
                    {
                        ExchangeType = o.ExchangeType,
                        FundAccount = e.FundAccount,
                        StockAccount = o.StockAccount,
                        HolderStatus = o.HolderStatus
                    });
                });
            });

            // 收集信用账户的股东代码
            MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(item => item as CreUser).ForEach(e =>
            {
                e.TradeData.StockAccountInfos.ToList().ForEach(o =>
                {
                    // Credit rows are built with the same fields as ordinary rows, so nothing in a
                    // row marks it as coming from a credit user.
                    StockAccountInfos.Add(new MulStockAccountInfo
                    {
                        ExchangeType = o.ExchangeType,
                        FundAccount = e.FundAccount,
                        StockAccount = o.StockAccount,
                        HolderStatus = o.HolderStatus
                    });
                });
            });
        }
    }
}
