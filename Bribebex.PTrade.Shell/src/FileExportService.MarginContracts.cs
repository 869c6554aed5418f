/*
 * Exports margin-trading contract data for every account in the multi-account service to CSV
 * files, then copies each export under an archive name. Each of the three async void exporters
 * builds that name from a prefix field and the security user's InitDate, picks an output folder
 * from a configured path or the fallback _text01, writes a header through a CsvHelper class map,
 * and queries each credit user in turn, appending rows. The first two keep only contracts whose
 * status is not '3' or that opened today and then set a flag field to false. The third writes
 * every flow record and swallows all errors.
 */
using CsvHelper;
using CsvHelper.Configuration;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;


namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        /// <summary>
        /// Writes the opening contract list for all credit users, passing each query result through
        /// the user's company service before filtering and writing.
        /// </summary>
        private async void mQuotacontact()
        {
            // This starting value is always overwritten, because both branches below assign a new
            // prefix.
            string namePrefix = "合约流水_";
            if (string.IsNullOrEmpty(this.mJFBf6GrVW))
            {
                namePrefix = this.Q1lBef1agH + "合约流水_";
            }
            else
            {
                namePrefix = this.mJFBf6GrVW + "合约流水_";
            }
            // The archive name is prefix plus the security user's InitDate plus ".csv", so a
            // second run with the same InitDate produces the same name.
            string archiveName = namePrefix + ((Bribebex.PBOXFAST.Infrastructure.User)this._secuUser).InitDate + ".csv";
            string fileName = "期初合约流水";
            // The archive folder is created up front so a missing directory is not the reason the
            // run fails.
            string archiveFolder = (string.IsNullOrEmpty(this.nXiB9Z7oxD) ? this._text01 : this.nXiB9Z7oxD) + "\\今日查询的期初合约";
            if (!Directory.Exists(archiveFolder))
            {
                Directory.CreateDirectory(archiveFolder);
            }
            string exportFolder = string.IsNullOrEmpty(this.nXiB9Z7oxD) ? this._text01 : this.nXiB9Z7oxD;
            string exportPath = exportFolder + string.Format("\\{0}.csv", fileName);
            string archiveRoot = string.IsNullOrEmpty(this.nXiB9Z7oxD) ? this._text01 : this.nXiB9Z7oxD;
            string archivePath = archiveRoot + "\\今日查询的期初合约" + archiveName;
            try
            {
                // FileMode.Create truncates any earlier export. The nested usings dispose the CSV
                // writer, stream writer and file stream in that order, so all rows are flushed and
                // the file is closed before File.Copy reads it.
                using (FileStream fileStream = new FileStream(exportPath, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    using (StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.Default))
                    {
                        using (CsvWriter csv = new CsvWriter(streamWriter, CultureInfo.InvariantCulture))
                        {
                            // With no credit users, nothing is written, not even a header, yet the
                            // empty file is still created and copied.
                            if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                            {
                                // The map must be registered before WriteHeader so the header
                                // columns match the mapped record columns.
                                csv.Configuration.RegisterClassMap<MarginContractMap>();
                                csv.WriteHeader<MarginCompactQryResponse>();
                                csv.NextRecord();
                                // Today becomes an eight-digit year-month-day integer so it can be
                                // compared directly with each contract's OpenDate.
                                int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
                                // ToList takes a copy of the user collection, so the awaits below
                                // iterate that copy.
                                List<CreUser> tmpCreUsers = Bribebex.PTrade.Core.MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll<CreUser>(x => x as CreUser);
                                foreach (CreUser user in tmpCreUsers)
                                {
                                    // Users are queried one at a time, so rows appear in user
                                    // order. A failed query is logged and only that user is
                                    // skipped.
                                    var investorAccountQryResponse = await this.QueryContract(user);
                                    if (investorAccountQryResponse.HasError)
                                    {
                                        LogHelper.LogError(investorAccountQryResponse.ErrorInfo, "FileExportService/mQuotacontact6");
                                    }
                                    else
                                    {
                                        // The raw query result is handed to the company object for
                                        // this user, and the rows written are the ones that call
                                        // returns.
                                        var listmarginCompactInfos  = await CompanyService.Instance.GetCompany(user).GetMarginCompactInfos(investorAccountQryResponse.Result);
                                        // For Org_11 nodes each contract reports its own
                                        // AccountCode as the fund account; other nodes stamp the
                                        // user's FundAccount on every row.
                                        if (user.NodeType == NodeType.Org_11)
                                        {
                                            // Filter example: a status '3' contract opened on an
                                            // earlier day is dropped, the same contract opened
                                            // today is kept, and any other status is kept
                                            // regardless of date.
                                            listmarginCompactInfos
                                                .Where(c => c.CompactStatus != '3' || c.OpenDate == today).ToList()
                                                .ForEach(e =>
                                                {
                                                    e.FundAccount = e.AccountCode;
                                                    csv.WriteRecord(e);
                                                    csv.NextRecord();
                                                });
                                        }
                                        else
                                        {
                                            listmarginCompactInfos.Where(c => c.CompactStatus != '3' || c.OpenDate == today).ToList().ForEach(e =>
                                            {
                                                e.FundAccount = user.FundAccount;
                                                csv.WriteRecord(e);
                                                csv.NextRecord();
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The copy runs only after the usings have closed the file, and it overwrites an
                // archive of the same name.
                File.Copy(exportPath, archivePath, true);
            }
            catch (Exception arg)
            {
                // Any exception, including one from a query or a write, ends the export, and the
                // archive copy is skipped.
                LogHelper.LogException(arg, "FileExportService/mQuotacontact16");
            }
            // The flag is set to false after both success and failure, because this line sits
            // outside the try.
            this.cmhBZCCcox = false;
        }

        /// <summary>
        /// 导出合约余额
        /// </summary>
        /// <returns></returns>
        private async void mBalanceExporter()
        {
            // Works like mQuotacontact, but uses its own prefix and folder fields and writes the
            // query results directly through MarginFinanceMap without the company-service step.
            string namePrefix = "合约流水_";
            if (string.IsNullOrEmpty(this.fHRBpJ2Ldh))
            {
                namePrefix = this.cGGBvSwWCW + "合约流水_";
            }
            else
            {
                namePrefix = this.fHRBpJ2Ldh + "合约流水_";
            }
            string archiveName = namePrefix + ((Bribebex.PBOXFAST.Infrastructure.User)this._secuUser).InitDate + ".csv";
            string fileName = "融合约余额";
            // The export is named 融合约余额, but archive copies go under the same 今日查询的期初合约 folder
            // text used by mQuotacontact.
            string archiveFolder = (string.IsNullOrEmpty(this.yPpB1aq3aV) ? this._text01 : this.yPpB1aq3aV) + "\\今日查询的期初合约";
            if (!Directory.Exists(archiveFolder))
            {
                Directory.CreateDirectory(archiveFolder);
            }
            string exportFolder = string.IsNullOrEmpty(this.yPpB1aq3aV) ? this._text01 : this.yPpB1aq3aV;
            string exportPath = exportFolder + string.Format("\\{0}.csv", fileName);
            string archiveRoot = string.IsNullOrEmpty(this.yPpB1aq3aV) ? this._text01 : this.yPpB1aq3aV;
            string archivePath = archiveRoot + "\\今日查询的期初合约" + archiveName;
            try
            {
                using (FileStream fileStream = new FileStream(exportPath, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    using (StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.Default))
                    {
                        using (CsvWriter csv = new CsvWriter(streamWriter, CultureInfo.InvariantCulture))
                        {
                            if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                            {
                                // MarginFinanceMap decides the columns here even though the record
                                // type matches the one in mQuotacontact.
                                csv.Configuration.RegisterClassMap<MarginFinanceMap>();
                                csv.WriteHeader<MarginCompactQryResponse>();
                                csv.NextRecord();
                                int today = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
                                List<CreUser> tmpCreUsers = Bribebex.PTrade.Core.MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll<CreUser>(x => x as CreUser);
                                foreach (CreUser item in tmpCreUsers)
                                {
                                    // val.Result is filtered as returned; no per-company
                                    // conversion is applied.
                                    Reply<MarginCompactQryResponse> val = await this.QueryContract(item);
                                    if (val.HasError)
                                    {
                                        LogHelper.LogError(val.ErrorInfo, "FileExportService/mBalanceExporter6");
                                    }
                                    else
                                    {
                                        if (item.NodeType == NodeType.Org_11)
                                        {
                                            // The same status-or-opened-today filter applies, with
                                            // Org_11 rows again taking their own AccountCode.
                                            val.Result.Where((MarginCompactQryResponse c) => c.CompactStatus != '3' || c.OpenDate == today).ToList().ForEach(delegate (MarginCompactQryResponse e)
                                            {
                                                e.FundAccount = e.AccountCode;
                                                csv.WriteRecord<MarginCompactQryResponse>(e);
                                                csv.NextRecord();
                                            });
                                        }
                                        else
                                        {
                                            val.Result.Where((MarginCompactQryResponse c) => c.CompactStatus != '3' || c.OpenDate == today).ToList().ForEach(delegate (MarginCompactQryResponse e)
                                            {
                                                e.FundAccount = item.FundAccount;
                                                csv.WriteRecord<MarginCompactQryResponse>(e);
                                                csv.NextRecord();
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // This runs only if every query and write above completed without throwing.
                File.Copy(exportPath, archivePath, true);
            }
            catch (Exception arg)
            {
                LogHelper.LogException(arg, "FileExportService/mBalanceExporter16");
            }
            // Ru5BHbo8Rn is cleared whether or not the export succeeded.
            this.Ru5BHbo8Rn = false;
        }

        /// <summary>
        /// Writes the contract flow records of every credit user to 昨融合约流水.csv with no status
        /// filter and no flag reset.
        /// </summary>
        private async void mflow()
        {
            // The outer and inner empty catches together mean no error from this method is logged
            // or rethrown.
            try
            {
                // This initial value never survives, since both branches below replace it with a
                // 合约流水_ prefix.
                string namePrefix = "融资融券_";
                if (string.IsNullOrEmpty(this.Q1lBef1agH))
                {
                    namePrefix = this.Q1lBef1agH + "合约流水_";
                }
                else
                {
                    namePrefix = this.mJFBf6GrVW + "合约流水_";
                }

                var archiveName = namePrefix + ((Bribebex.PBOXFAST.Infrastructure.User)this._secuUser).InitDate + ".csv";
                string fileName = "昨融合约流水";
                // Flow archives use their own 今日查询的融期初合约流水 folder text, built from the same folder
                // fields as mQuotacontact.
                string archiveFolder = (string.IsNullOrEmpty(this.nXiB9Z7oxD) ? this._text01 : this.nXiB9Z7oxD) + "\\今日查询的融期初合约流水";
                if (!Directory.Exists(archiveFolder))
                {
                    Directory.CreateDirectory(archiveFolder);
                }
                string exportFolder = string.IsNullOrEmpty(this.nXiB9Z7oxD) ? this._text01 : this.nXiB9Z7oxD;
                string exportPath = exportFolder + string.Format("\\{0}.csv", fileName);
                string archiveRoot = string.IsNullOrEmpty(this.nXiB9Z7oxD) ? this._text01 : this.nXiB9Z7oxD;
                string archivePath = archiveRoot + "\\今日查询的融期初合约流水" + archiveName;
                try
                {
                    using (FileStream fileStream = new FileStream(exportPath, FileMode.Create, FileAccess.Write, FileShare.Write))
                    {
                        using (StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.Default))
                        {
                            using (CsvWriter csv = new CsvWriter(streamWriter, CultureInfo.InvariantCulture))
                            {
                                // Unlike the other two exporters, the header is written even when
                                // there are no credit users.
                                csv.Configuration.RegisterClassMap<MarginContractFlowMap>();
                                csv.WriteHeader<MarginCompactFlowQryResponse>();
                                csv.NextRecord();

                                // Each user's flow query is awaited in turn, and a failed reply is
                                // logged before moving on.
                                List<CreUser> tmpCreUsers = Bribebex.PTrade.Core.MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll<CreUser>(x => x as CreUser);
                                foreach (CreUser item in tmpCreUsers)
                                {
                                    Reply<MarginCompactFlowQryResponse> res = await this.QueryContractFlow(item);
                                    if (res.HasError)
                                    {
                                        LogHelper.LogError(res.ErrorInfo, "FileExportService/mflow6");
                                    }
                                    else
                                    {
                                        // Every returned flow record is written, and each row
                                        // takes the user's FundAccount regardless of node type.
                                        res.Result.ForEach(delegate (MarginCompactFlowQryResponse e)
                                        {
                                            e.FundAccount = item.FundAccount;
                                            csv.WriteRecord<MarginCompactFlowQryResponse>(e);
                                            csv.NextRecord();
                                        });
                                    }
                                }
                            }
                        }
                    }
                    // The copy depends on the file having been closed by the usings above, and it
                    // replaces an existing archive of the same name.
                    File.Copy(exportPath, archivePath, true);
                }
                catch
                {
                }
            }
            catch { }
        }
    }
}
