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
        /// The method is async void, so the caller regains control at the first await and cannot
        /// wait for the file to be written or see its outcome.
        /// </summary>
        private async void ExportMarginLiabilitiesFile()
        {
            if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
            {
                // Every entry in MultiCreUsers must be a CreUser. The "as" cast turns any other
                // entry into null, and the first use of user.Api would then throw.
                var users = MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(d => d as CreUser);
                foreach (var user in users)
                {
                    var request = new MarginEnSloSecuRequest(user);
                    var reply = await user.Api.QueryMarginEnSloSecu(request);
                    // A failed query only logs the error and moves on to the next account, so the
                    // file still gets the rows of the accounts that answered.
                    if (reply.HasError)
                    {
                        LogHelper.LogError(reply.ErrorInfo, "ExportMarginLiabilitiesFile");
                    }
                    else
                    {
                        reply.Result.ToList().ForEach(e =>
                        {
                            // Each row is stamped with the account it was queried for, so rows
                            // from several accounts in one file can be told apart.
                            e.FundAccount = user.FundAccount;
                            // The order of values here must match the column order of
                            // dtSecuContractStateMQ, because Rows.Add fills the columns by
                            // position.
                            this.dtSecuContractStateMQ.Rows.Add(new object[]
                            {
                                e.UnitBusinessType,
                                e.StockCode,
                                e.TotalEnsloQty,
                                e.SellQty,
                                e.BuyQty,
                                e.EnEntrustQty,
                                e.SloRateAmt,
                                e.ContactAmtfrezeQty,
                                e.EnType,
                                e.FundAccount
                            });
                        });
                    }
                }
            }
            // A non-empty dated folder takes precedence over the fixed one. For example, with an
            // empty dated value, a fixed folder "secu" and _text01 "D:/out", the file is
            // "D:/out/secu/" + InitDate + ".csv".
            string exportSecuContractStateFileName = (string.IsNullOrEmpty(this.InitSecuContractStateExportFilePathDate) ? this.InitSecuContractStateExportFilePath : this.InitSecuContractStateExportFilePathDate) + "/" + this._creUser.InitDate + ".csv";
            string exportSecuContractStateFilePathName = (string.IsNullOrEmpty(this.ExportSecuContractStateFilePathDate) ? this._text01 : this.ExportSecuContractStateFilePathDate) + "/" + exportSecuContractStateFileName;
            Exception ex = null;
            // This runs even when there are no credit accounts, so the table is written with
            // whatever rows it already holds.
            FileHelper.ExportCSVFile(this.dtSecuContractStateMQ, exportSecuContractStateFilePathName, out ex, true, true);
            if (ex != null)
            {
                LogHelper.LogException(ex, "CTP导出融券负债信息出现异常");
            }
        }

        private async void ExportCreditAssetInfoFile()
        {
            if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
            {
                var users = MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(d => d as CreUser);
                foreach (var user in users)
                {
                    // An empty string is passed as the query argument, and every returned record
                    // is added for this account.
                    var reply = await CompanyService.Instance.GetCompany(user).GetCreditAssetInfos("");
                    if (reply.HasError)
                    {
                        LogHelper.LogError(reply.ErrorInfo, "ExportCreditAssetInfoFile");
                    }
                    else
                    {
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
                            this._table04.Rows.Add(row);
                        });
                    }
                }
            }
            string exportFundPosFileName = (string.IsNullOrEmpty(this._text23) ? this._text25 : this._text23) + "/" + this._creUser.InitDate + ".csv";
            string exportFundPosFilePathName = (string.IsNullOrEmpty(this._text24) ? this._text01 : this._text24) + "/" + exportFundPosFileName;
            Exception ex = null;
            FileHelper.ExportCSVFile(this._table04, exportFundPosFilePathName, out ex, true, true);
            if (ex != null)
            {
                LogHelper.LogException(ex, "CTP导出负债信息出现异常");
            }
            // The flag is cleared only after the write attempt, whether or not that attempt raised
            // an exception.
            this._flag18 = false;
        }

        private async void ExportMarglorneVex()
        {
            string exportMarglorneVexPositionFileName = (string.IsNullOrEmpty(this.InitMarglorneVexPositionExportFilePathDate) ? this.InitMarglorneVexPositionExportFilePath : this.InitMarglorneVexPositionExportFilePathDate) + "/" + this._creUser.InitDate + ".csv";
            string exportMarglorneVexPositionFilePathName = (string.IsNullOrEmpty(this.ExportMarglorneVexPositionFilePathDate) ? this._text01 : this.ExportMarglorneVexPositionFilePathDate) + "/" + exportMarglorneVexPositionFileName;
            try
            {
                // FileMode.Create truncates any existing file for the same date, so each run
                // replaces the previous contents rather than appending.
                using (var stream = new FileStream(exportMarglorneVexPositionFilePathName, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    // Encoding.Default is the system ANSI code page, so readers of the file must
                    // use that same code page.
                    using (var writer = new StreamWriter(stream, System.Text.Encoding.Default))
                    {
                        // InvariantCulture keeps decimal points and number formats the same
                        // whatever the machine locale is.
                        using (var csv = new CsvWriter(writer, System.Globalization.CultureInfo.InvariantCulture))
                        {
                            // With no credit accounts, not even a header is written, and the file
                            // created above is left empty.
                            if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                            {
                                // The map must be registered before WriteHeader so that the header
                                // and every record use the mapped column names and order.
                                csv.Configuration.RegisterClassMap<MarglorneVexInfoQryResponseMap>();

                                // NextRecord ends the header line. Without it, the first record
                                // would continue on the same line.
                                csv.WriteHeader<MarglorneVexInfoQryResponse>();
                                csv.NextRecord();
                                var users = MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(d => d as CreUser);
                                foreach (var user in users)
                                {
                                    var request = new MarglorneVexInfoQryRequest(user);
                                    // Records are written as each account's reply arrives, so the
                                    // file stream stays open across the awaits.
                                    var reply = await user.Api.QueryMarglorneVexInfo(request);
                                    if (reply.HasError)
                                    {
                                        LogHelper.LogError(reply.ErrorInfo, "ExportMarglorneVex");
                                    }
                                    else
                                    {
                                        reply.Result.ToList().ForEach(e =>
                                        {
                                            e.FundAccount = user.FundAccount;
                                            // FundAccount is set before writing so that the mapped
                                            // account column carries this user.
                                            csv.WriteRecord<MarglorneVexInfoQryResponse>(e);
                                            csv.NextRecord();
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "CTP导出标的证券信息状态出现异常");
            }
        }

        private async void ExportQryrightCommissionRate()
        {
            // The path is built the same way as for the other exports: a dated folder wins over
            // the fixed one, and the file is named by InitDate.
            string exportNLCommissionRateFileName = (string.IsNullOrEmpty(this.InitNLCommissionRateExportFilePathDate) ? this.InitNLCommissionRateExportFilePath : this.InitNLCommissionRateExportFilePathDate) + "/" + this._creUser.InitDate + ".csv";
            string exportNLCommissionRateFilePathName = (string.IsNullOrEmpty(this.ExportNLCommissionRateFilePathDate) ? this._text01 : this.ExportNLCommissionRateFilePathDate) + "/" + exportNLCommissionRateFileName;

            try
            {
                using (var stream = new FileStream(exportNLCommissionRateFilePathName, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    using (var writer = new StreamWriter(stream, System.Text.Encoding.Default))
                    {
                        using (var csv = new CsvWriter(writer, System.Globalization.CultureInfo.InvariantCulture))
                        {
                            // The map must be registered before WriteHeader so that the header and
                            // every record use the mapped column names and order.
                            csv.Configuration.RegisterClassMap<FutuQryCommissionRateResponseMap>();

                            csv.WriteHeader<FutuQryCommissionRateResponse>();
                            csv.NextRecord();

                            // Only the single account _credUser is queried here, not every entry
                            // in MultiCreUsers.
                            var reply = await this._credUser.Api.QueryCommissionRate(new FutuQryCommissionRateRequest(this._credUser));
                            // On error the file keeps only its header line.
                            if (reply.HasError)
                            {
                                LogHelper.LogError(reply.ErrorInfo, "ExportQryrightCommissionRate");
                            }
                            else
                            {
                                reply.Result.ToList().ForEach(e =>
                                {
                                    e.FundAccount = this._credUser.FundAccount;
                                    csv.WriteRecord<FutuQryCommissionRateResponse>(e);
                                    csv.NextRecord();
                                });
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "CTP导出权利仓手续费状态出现异常");
            }
        }

        /// <summary>
        /// The outer try also covers building the path strings, which the inner try does not reach.
        /// Both catches log under the same message.
        /// </summary>
        private async void ExportQryrightMarginRate()
        {
            try
            {
                string exportNLMarginRateFileName = (string.IsNullOrEmpty(this.InitNLMarginRateExportFilePathDate) ? this.InitNLMarginRateExportFilePath : this.InitNLMarginRateExportFilePathDate) + "/" + this._creUser.InitDate + ".csv";
                string exportNLMarginRateFilePathName = (string.IsNullOrEmpty(this.ExportNLMarginRateFilePathDate) ? this._text01 : this.ExportNLMarginRateFilePathDate) + "/" + exportNLMarginRateFileName;

                try
                {
                    // FileMode.Create truncates any existing file for this date, and the header is
                    // written before the query runs.
                    using (var stream = new FileStream(exportNLMarginRateFilePathName, FileMode.Create, FileAccess.Write, FileShare.Write))
                    {
                        using (var writer = new StreamWriter(stream, System.Text.Encoding.Default))
                        {
                            using (var csv = new CsvWriter(writer, System.Globalization.CultureInfo.InvariantCulture))
                            {
                                csv.Configuration.RegisterClassMap<FutuQryMarginRateResponseMap>();

                                csv.WriteHeader<FutuQryMarginRateResponse>();
                                csv.NextRecord();

                                // Only the single account _credUser is queried here. On error the
                                // file keeps only its header line.
                                var reply = await this._credUser.Api.QueryMarginRate(new FutuQryMarginRateRequest(this._credUser));
                                if (reply.HasError)
                                {
                                    LogHelper.LogError(reply.ErrorInfo, "ExportQryrightMarginRate");
                                }
                                else
                                {
                                    reply.Result.ToList().ForEach(e =>
                                    {
                                        e.FundAccount = this._credUser.FundAccount;
                                        csv.WriteRecord<FutuQryMarginRateResponse>(e);
                                        csv.NextRecord();
                                    });
                                }

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex, "CTP导出权利仓保证金状态出现异常");
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, "CTP导出权利仓保证金状态出现异常");
            }
        }
    }
}
