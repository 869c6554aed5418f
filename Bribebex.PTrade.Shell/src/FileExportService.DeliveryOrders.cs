/*
 * Exports per-account trading data to CSV files: purchase quotas, delivery orders and historical
 * capital flows. Each public entry point walks the securities accounts and then the credit
 * accounts held by MultiAccountService, awaiting one account at a time. The delivery-order and
 * capital-flow exports write one file per account and query the span from the previous exchange
 * date to the current one, taken from MainUser's exchange calendar. The purchase-quota export
 * gathers every account's quotas first and then writes a single file from PurchaseQuotaRecords.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CsvHelper;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Shell
{
    public partial class FileExportService
    {
        public async void ExportPurchaseQuotas()
        {
            if (MainUser != null)
            {
                // Each securities account is queried in turn; a failed reply is logged and
                // skipped, so one bad account does not stop the others.
                foreach (SecuUser user in MultiAccountService.Instance.MultiSecuUsers.ToList<User>().ConvertAll<SecuUser>(user => user as SecuUser))
                {
                    var reply = await this.QuerySecuPurchaseQuotaAsync(user);
                    if (reply.HasError)
                    {
                        LogHelper.LogError(reply.ErrorInfo, "FileExportService.ExportPurchaseQuotas");
                    }
                    else
                    {
                        reply.Result.ForEach(quota => this.AddPurchaseQuota(user, quota));
                    }
                }
            }

            // The credit accounts are checked by count, not by the MainUser guard above, so they
            // are queried even when MainUser is null.
            if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
            {
                foreach (CreUser user in MultiAccountService.Instance.MultiCreUsers.ToList<User>().ConvertAll<CreUser>(user => user as CreUser))
                {
                    var reply = await this.QueryCrePurchaseQuotaAsync(user);
                    if (reply.HasError)
                    {
                        LogHelper.LogError(reply.ErrorInfo, "FileExportService.ExportPurchaseQuotas");
                    }
                    else
                    {
                        reply.Result.ForEach(quota => this.AddPurchaseQuota(user, quota));
                    }
                }
            }

            // The file name falls back to DefaultPurchaseQuotaFileName when none is configured and
            // is suffixed with MainUser's InitDate. For example, name "Q" gives
            // "Q_<InitDate>.csv".
            string filePath = (string.IsNullOrEmpty(this.PurchaseQuotaFileName) ? this.DefaultPurchaseQuotaFileName : this.PurchaseQuotaFileName) + "_" + ((User)MainUser).InitDate + ".csv";
            // The directory falls back to _text01, and a backslash is always placed between
            // directory and file name.
            string fileFullPath = (string.IsNullOrEmpty(this.PurchaseQuotaDirectory) ? this._text01 : this.PurchaseQuotaDirectory) + "\\" + filePath;
            Exception exception = null;
            // The CSV is written only after every query above has been awaited, so it holds
            // whatever AddPurchaseQuota collected from all accounts. Failures come back through
            // the ref parameter, not as a thrown exception.
            FileHelper.ExportCSVFile(this.PurchaseQuotaRecords, fileFullPath, ref exception, true, true);
            if (exception != null)
            {
                LogHelper.LogException(exception, "导出申购额度");
            }
        }
        public async void ExportDeliveryOrders()
        {
            if (MainUser == null)
            {
                return;
            }

            // Accounts are exported one after another, each awaited, so no two exports write files
            // at the same time.
            foreach (SecuUser user in MultiAccountService.Instance.MultiSecuUsers.ToList<User>().ConvertAll<SecuUser>(user => user as SecuUser))
            {
                await this.ExportDeliveryOrderAsync(user);
            }

            if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
            {
                foreach (CreUser user in MultiAccountService.Instance.MultiCreUsers.ToList<User>().ConvertAll<CreUser>(user => user as CreUser))
                {
                    await this.ExportDeliveryOrderAsync(user);
                }
            }
        }
        /// <summary>
        /// Writes one account's delivery orders to a dated CSV. Errors are logged and not rethrown,
        /// so the calling loop goes on to the next account.
        /// </summary>
        public async Task ExportDeliveryOrderAsync(User user)
        {
            // Despite its name, this holds only the date stamp used in the file name.
            string directory = DateTime.Now.ToString("yyyyMMdd");
            // The file name pattern is "<name>_<FundAccount>(<AssetProp>)_<yyyyMMdd>.csv". Fund
            // account 123 with asset property 0 gives "<name>_123(0)_<yyyyMMdd>.csv".
            string filePath = string.Format("{0}_{1}({2})_{3}.csv", string.IsNullOrEmpty(this.DeliveryOrderFileName) ? this.DefaultDeliveryOrderFileName : this.DeliveryOrderFileName, user.FundAccount, user.AssetProp, directory);
            string fileFullPath = (string.IsNullOrEmpty(this.DeliveryOrderDirectory) ? this._text01 : this.DeliveryOrderDirectory) + "\\" + filePath;

            try
            {
                // FileMode.Create truncates any file already there, so running the export again on
                // the same day replaces that account's file.
                using (var fs = new FileStream(fileFullPath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Write))
                {
                    using (var sw = new StreamWriter(fs, Encoding.Default))
                    {
                        using (var csv = new CsvWriter(sw, CultureInfo.InvariantCulture))
                        {
                            //写物理表头
                            csv.Configuration.RegisterClassMap<DeliverQryResponseMap>();
                            // The class map must be registered before WriteHeader so that the
                            // header row uses the mapped column names.
                            csv.WriteHeader<DeliveryOrderQryResponse>();
                            csv.NextRecord();

                            // The query range is taken from MainUser's calendar for every account.
                            // If the calendar holds dates A, B, C and today is C, the index is 2,
                            // the start is B and the end is C.
                            int curDateIndex = MainUser.TradeData.ExchangeDateInfos.FindIndex(e => e.InitDate == TimeUtils.CurrentDay);
                            int startDate = MainUser.TradeData.ExchangeDateInfos[curDateIndex - 1].InitDate;
                            int endDate = MainUser.TradeData.ExchangeDateInfos[curDateIndex].InitDate;

                            LogHelper.LogInfo($"导出 FundAccount：{user.FundAccount} 从{startDate}到{endDate}的资金流水", "FileExportService.ExportDeliveryOrderAsync");
                            var response = await this.QueryDeliveryOrdersAsync(user, startDate, endDate);
                            // The header is already written, so a failed query leaves a file that
                            // holds only the header row.
                            if (response.HasError)
                            {
                                LogHelper.LogError($"导出 FundAccount：{user.FundAccount} 资金流水失败 {response.ErrorInfo}", "FileExportService.ExportDeliveryOrderAsync");
                                return;
                            }
                            var res = response.Result.ToList();
                            // Each record is followed by NextRecord, which ends its CSV line.
                            res.ForEach(e =>
                            {
                                csv.WriteRecord(e);
                                csv.NextRecord();
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogException(e, "导出交割单");
            }
        }
        /// <summary>
        /// Same flow as ExportDeliveryOrders: securities accounts first, then credit accounts, each
        /// awaited in turn.
        /// </summary>
        public async void ExportHisCapitalFlows()
        {
            if (MainUser == null)
            {
                return;
            }

            foreach (SecuUser user in MultiAccountService.Instance.MultiSecuUsers.ToList<User>().ConvertAll<SecuUser>(user => user as SecuUser))
            {
                await this.ExportHisCapitalFlowAsync(user);
            }

            if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
            {
                foreach (CreUser user in MultiAccountService.Instance.MultiCreUsers.ToList<User>().ConvertAll<CreUser>(user => user as CreUser))
                {
                    await this.ExportHisCapitalFlowAsync(user);
                }
            }
        }
        /// <summary>
        /// Writes one account's historical capital flows to a CSV under LocalPath.DATA_PATH, using
        /// the same previous-to-current exchange-date range as the delivery-order export.
        /// </summary>
        public async Task ExportHisCapitalFlowAsync(User user)
        {
            string directory = DateTime.Now.ToString(DefaultSettings.DATE_STR_FORMATTER);
            // ExportHistoryCapitalFlowPath is the leading part of the file name, followed by fixed
            // text, the fund account, the asset property in brackets and the date stamp.
            string filePath = string.Format("{0}资金流水_{1}({2})_{3}.csv", this.ExportHistoryCapitalFlowPath, user.FundAccount, user.AssetProp, directory);
            // No separator is added here, so any path separator must already be part of DATA_PATH
            // or ExportHistoryCapitalFlowPath.
            string fileFullPath = LocalPath.DATA_PATH + filePath;

            try
            {
                using (var fs = new FileStream(fileFullPath, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    using (var sw = new StreamWriter(fs, Encoding.Default))
                    {
                        var csv = new CsvWriter(sw, CultureInfo.InvariantCulture);

                        //写物理表头
                        csv.Configuration.RegisterClassMap<HisCapitalFlowQryResponseMap>();
                        csv.WriteHeader<HisCapitalFlowQryResponse>();
                        csv.NextRecord();

                        // The range is computed from MainUser's calendar, not from the account
                        // being exported.
                        int curDateIndex = MainUser.TradeData.ExchangeDateInfos.FindIndex(e => e.InitDate == TimeUtils.CurrentDay);
                        int startDate = MainUser.TradeData.ExchangeDateInfos[curDateIndex - 1].InitDate;
                        int endDate = MainUser.TradeData.ExchangeDateInfos[curDateIndex].InitDate;

                        LogHelper.LogInfo($"导出 FundAccount：{user.FundAccount} 从{startDate}到{endDate}的资金流水", "FileExportService.ExportHisCapitalFlowAsync");
                        var response = await this.QueryHisCapitalFlowAsync(user, startDate, endDate);
                        if (response.HasError)
                        {
                            // Returning here leaves the file with only the header row.
                            LogHelper.LogError($"导出 FundAccount：{user.FundAccount} 资金流水失败 {response.ErrorInfo}", "FileExportService.ExportHisCapitalFlowAsync");
                            return;
                        }
                        response.Result.ToList().ForEach(e =>
                        {
                            csv.WriteRecord(e);
                            csv.NextRecord();
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // The full path is included in the log so that a failed file can be located.
                LogHelper.LogException(e, "导出历史资金流水: fileFullPath==>" + fileFullPath);
            }
        }
    }
}
