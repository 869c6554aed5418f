/*
 * Gathers credit asset records for every credit account held by MultiAccountService, turns each
 * record into one row of _table04, and writes that table to a CSV file named after the current
 * user's InitDate. Each user's query is awaited in turn, so rows land in account order. Once the
 * loop ends, the file path is built from two pairs of path settings, each with a fallback. The
 * table is written once, and _flag18 is cleared at the end whether or not the export succeeded.
 */
using CsvHelper;
using TORREBEX.WPF.Core;
using System;
using System.Linq;
using System.Windows;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.IO;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        /// <summary>
        /// Because the method is async void, callers can't await it or catch its exceptions.
        /// _flag18 is the only sign that it has finished.
        /// </summary>
        private async void ExportCreditAssetInfoFile()
        {
            // With no credit accounts the loop is skipped, but the export below still runs and
            // writes whatever _table04 already holds.
            if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
            {
                // The list is copied with ToList before the awaits, so the loop doesn't walk the
                // service's own collection while each query is pending.
                var users = MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(d => d as CreUser);
                foreach (var user in users)
                {
                    // An empty string is passed as the query argument, and each user's own company
                    // instance serves that user's request.
                    var reply = await CompanyService.Instance.GetCompany(user).GetCreditAssetInfos("");
                    // A failed reply only logs its ErrorInfo. The loop then moves on to the next
                    // user, so one account's failure leaves that account out of the file without
                    // stopping the export.
                    if (reply.HasError)
                    {
                        LogHelper.LogError(reply.ErrorInfo, "ExportCreditAssetInfoFile");
                    }
                    else
                    {
                        // One row is added per returned record, so an account with several records
                        // gives several rows with the same FundAccount.
                        reply.Result.ToList().ForEach(e =>
                        {
                            // This array is positional and must follow the column order of
                            // _table04. Two columns are chosen per record. Market value
                            // uses UnderlyMarketValue when MarketValueFlag is -1 and MarketValue
                            // otherwise. The buying balance uses EnableBalance when
                            // AssureEnbuyBalance is 0.
                            object[] row = new object[]
                            {
                                                                                user.FundAccount,
                                                                                e.SumCompactInterest,
                                                                                e.EnableBailBalance,
                                                                                e.CashAsset,
                                                                                e.FinUsedBail,
                                                                                e.SloUsedBail,
                                                                                e.PerAssurescaleValue,
                                                                                e.FinEnableQuota,
                                                                                e.SloEnableQuota,
                                                                                e.AssureAsset,
                                                                                e.TotalDebit,
                                                                                e.NetAsset,
                                                                                e.MarketValueFlag ==-1? e.UnderlyMarketValue: e.MarketValue,
                                                                                e.EnableOutAsset,
                                                                                e.SumCompactInterest,
                                                                                e.FinCompactBalance,
                                                                                e.FinCompactFare,
                                                                                e.FinCompactInterest,
                                                                                e.FinIncome,
                                                                                e.FinEnrepaidBalance,
                                                                                e.FinEnbuyBalance,
                                                                                e.AssureEnbuyBalance == 0 ? e.EnableBalance : e.AssureEnbuyBalance,
                                                                                e.FinUsedQuota,
                                                                                e.FinMaxQuota,
                                                                                e.OtherCompactBalance,
                                                                                e.OtherCompactInterest,
                                                                                e.SloSellBalance,
                                                                                e.SloMarketValue,
                                                                                e.SloIncome,
                                                                                e.SloEnrepaidBalance,
                                                                                e.SloUsedQuota,
                                                                                e.SloMaxQuota,
                                                                                e.SloCompactBalance,
                                                                                e.SloCompactFare,
                                                                                e.SloCompactInterest,
                                                                                e.AccountCode
                            };
                            // Rows are added to the shared table without clearing it first.
                            // Anything added earlier stays in the output.
                            this._table04.Rows.Add(row);
                        });
                    }
                }
            }
            // An empty or null _text23 falls back to _text25. For example, _text23 "credit" and an
            // InitDate of N give "credit/N.csv".
            string exportFundPosFileName = (string.IsNullOrEmpty(this._text23) ? this._text25 : this._text23) + "/" + this._creUser.InitDate + ".csv";
            // An empty or null _text24 falls back to _text01. With _text24 "D:/out", the example
            // above becomes "D:/out/credit/N.csv".
            string exportFundPosFilePathName = (string.IsNullOrEmpty(this._text24) ? this._text01 : this._text24) + "/" + exportFundPosFileName;
            Exception ex = null;
            // Export failures come back through the out parameter instead of being thrown. The two
            // true flags are passed straight to FileHelper.
            FileHelper.ExportCSVFile(this._table04, exportFundPosFilePathName, out ex, true, true);
            if (ex != null)
            {
                // Only the exception is logged. Nothing is shown to the user, and nothing is
                // retried.
                LogHelper.LogException(ex, "CTP导出负债信息出现异常");
            }
            // This runs after both success and a logged export failure.
            this._flag18 = false;
        }

    }
}
