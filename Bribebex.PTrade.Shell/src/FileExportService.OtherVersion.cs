// Members of FileExportService that another version repeats or holds alone; the built version holds
// each of its own once (see the README's "Left out" list). Not compiled.
using System.Collections.Concurrent;
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        // From FileExportService.Helpers.cs: the main piece declares and creates this map as _charMap.
        private Dictionary<char, char> charMap;

        // From FileExportService.MessageSave.cs: the main piece declares and creates both queues.
        private readonly BlockingCollection<MessageBase> _messageQueue = new BlockingCollection<MessageBase>();
        private readonly BlockingCollection<NotifyMessage> _notifyQueue = new BlockingCollection<NotifyMessage>();

        // From FileExportService.MessageSave.cs: the version's OnUserLogin (FileExportService.MessageReceive.cs) stores
        // the five users; this one hands on to a LoginInitWork that no piece holds.
        private void OnUserLogin(UserLoginMessage msg)
        {
            LoginInitWork(msg);
        }

        // From FileExportService.MessageSave.cs: the main piece declares these as _text01 (default folder),
        // _text05/_text06/_text07 (daily-stock name, folder, default name) and _text08/_text09/_text10
        // (deal-log name, folder, default name).
        private string _path = "";
        private string _securuDate = "";
        private string _entrustDate = "";
        private string _endDate = "";
        private string _creditDate = "";
        private string _endNotifyDate = "";
        private string _endEntrustDate = "";
        // From FileExportService.MessageSave.cs: the main piece reads these four trading-window times as
        // _settingTime1.._settingTime4.
        private DateTime _morning;
        private DateTime _morningend;
        private DateTime _afternoon;
        private DateTime _afternoonend;

        // From FileExportService.MessageSave.cs: another version's option pre-pay exports, called by nothing
        // here; they query through a RequestAsync base and Option*Qry types that no part holds.
        private async Task<Reply<SwapDealDetailQryResponse>> SwapTradeMenuItem_SwapDealDetailQryResponse(SwapUser swaUser)
        {
            // OptionType 1 and SearchState 0 match the filter used by the export queries, so these
            // results line up with what gets exported.
            SwapDealDetailQryRequest request = new SwapDealDetailQryRequest
            {
                AccountCode = swaUser.AccountCode,
                OptionType = 1,
                SearchState = 0
            };
            // ConfigureAwait(false) keeps the continuation off the UI thread, since the caller
            // does not need the WPF context.
            return await RequestAsync<Bribebex.TradeApi.SwapDealDetailQryResponse, SwapDealDetailQryRequest>(request, swaUser).ConfigureAwait(false);

        }


        private async Task<Reply<SwapOptiPrePayQryResponse>> SwapMenuItem_SwapOptiPrePayQryResponse(SwapUser swaUser)
        {


            SwapOptiPrePayQryRequest request = new SwapOptiPrePayQryRequest
            {
                AccountCode = swaUser.AccountCode,
                OptionType = 1,
                SearchState = 0
            };
            return await RequestAsync<Bribebex.TradeApi.SwapOptiPrePayQryResponse, SwapOptiPrePayQryRequest>(request, swaUser).ConfigureAwait(false);
        }


        private async Task<Reply<SwapOptiPrepayFlowQryResponse>> SwapMenuItem_SwapOptiPrepayFlowQryResponse(SwapUser swaUser)
        {

            SwapOptiPrepayFlowQryRequest request = new SwapOptiPrepayFlowQryRequest
            {
                AccountCode = swaUser.AccountCode,
                OptionType = 1,
                SearchState = 0
            };
            return await RequestAsync<Bribebex.TradeApi.SwapOptiPrepayFlowQryResponse, SwapOptiPrepayFlowQryRequest>(request, swaUser).ConfigureAwait(false);
        }


        private async Task<Reply<SwapOptiStruDetailQryResponse>> SwapMenuItem_SwapOptiStruDetailQryResponse(SwapUser swaUser)
        {
            SwapOptiStruDetailQryRequest request = new SwapOptiStruDetailQryRequest
            {
                AccountCode = swaUser.AccountCode,
                OptionType = 1,
                SearchState = 0
            };
            return await RequestAsync<Bribebex.TradeApi.SwapOptiStruDetailQryResponse, SwapOptiStruDetailQryRequest>(request, swaUser).ConfigureAwait(false);
        }


        /// <summary>
        /// Exports only when the exchange's current init date matches the user's init date, i.e.
        /// the user's data belongs to the current trading day.
        /// </summary>
        private bool IsOptionEntrustExport(OptionUser optionUser)
        {
            // Passing null asks the cached trade data for the exchange date entry with no request
            // filter; an absent entry means no export.
            ExchangeDateQryResponse response = optionUser.TradeDataDic.Get<ExchangeDateQryRequest, ExchangeDateQryResponse>(null) as ExchangeDateQryResponse;
            if (response == null)
            {
                return false;
            }
            return response.InitDate == optionUser.InitDate;
        }


        private async Task SwapGoOnSave()
        {
            bool flag = false;
            // Rechecked before every query, because the awaited requests can run long enough for
            // the export window to close in between.
            flag = this.IsSave() && this.IsOptionEntrustExport(this._creditSecuUser as OptionUser);
            if (flag)
            {
                // The delegate fills in the request before sending, with OptionType 1 and
                // SearchState 0, the same values the swap query requests use.
                List<Bribebex.TradeApi.OptionPrePayQryResponse> result = await base.RequestAsync<Bribebex.TradeApi.OptionPrePayQryResponse>(delegate (Bribebex.TradeApi.OptionPrePayQryRequest m)
                {
                    m.OptionType = 1;
                    m.SearchState = 0;
                    return true;
                }, this._creditSecuUser, "OptionPrePayQryResponse").ConfigureAwait(false);
                // The same setting is read again as the last argument below, so this standalone
                // call only repeats that lookup.
                ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0");
                // Results are added to or replace the export for the current session under this
                // title.
                GoOnAddOrCover(result, this._creditSecuUser, "垫资委托查询(委外版", SearchScope.CurrentSession, ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0"));
            }
            flag = this.IsSave() && this.IsOptionEntrustExport(this._creditSecuUser as OptionUser);
            if (flag)
            {
                List<Bribebex.TradeApi.OptionPrepayFlowQryResponse> prepayFlows = await base.RequestAsync<Bribebex.TradeApi.OptionPrepayFlowQryResponse>(delegate (Bribebex.TradeApi.OptionPrepayFlowQryRequest m)
                {
                    m.OptionType = 1;
                    m.SearchState = 0;
                    return true;
                }, this._creditSecuUser, "OptionPrepayFlowQryResponse").ConfigureAwait(false);
                ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0");
                GoOnAddOrCover(prepayFlows, this._creditSecuUser, "垫资流水查询(委外版", SearchScope.CurrentSession, ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0"));
            }
            flag = this.IsSave() && this.IsOptionEntrustExport(this._creditSecuUser as OptionUser);
            if (flag)
            {
                List<Bribebex.TradeApi.OptionStruDetailQryResponse> struDetails = await base.RequestAsync<Bribebex.TradeApi.OptionStruDetailQryResponse>(delegate (Bribebex.TradeApi.OptionStruDetailQryRequest m)
                {
                    m.OptionType = 1;
                    m.SearchState = 0;
                    return true;
                }, this._creditSecuUser, "OptionStruDetailQryResponse").ConfigureAwait(false);
                ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0");
                GoOnAddOrCover(struDetails, this._creditSecuUser, "垫资不计提成交查询(委外版", SearchScope.CurrentSession, ConfigManager.Setting("AccountDic", this._secuExport ? "1" : "0"));
            }
        }

        // From FileExportService.CreditAssetInfo.cs: another version's credit and CTP exports; their settings
        // (Init*ExportFilePath, Export*FilePathDate), the table dtSecuContractStateMQ and the user
        // _credUser stand in no piece of this version.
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
