/*
 * Writes CSV exports of trading data: one account's historical capital flow, the day's lottery-win
 * details for every securities and credit account, and margin compacts. Each method builds a file
 * name from a configured prefix (falling back to _text01) plus account or date parts, and places
 * it in DirectoryPath or, if that is empty, CacheService.FilePath. Each then opens the file for
 * overwrite, registers a CsvHelper class map, writes the header row, and queries and writes the
 * data rows. The capital-flow and lottery methods take their query range from
 * LastModel.TradeData.ExchangeDateInfos: the selected entry and the one before it. Exceptions are
 * logged and not rethrown.
 */
using CsvHelper;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using Bribebex.Debug;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using CsvHelper.TypeConversion;
using System.Collections.Generic;
namespace Bribebex.PTrade.Shell
{
    #region 数据导出
    public partial class FileExportService
    {
        /// <summary>
        /// 导出历史资金流水
        /// </summary>
        private async Task FileExporting(User user, int today)
        {
            // 导出-历史资金
            var fileName = string.Format(CacheService.FileNameHis, string.IsNullOrEmpty(FileNameSaveHis) ? _text01 : FileNameSaveHis, user.FundAccount, user.AssetProp, DateTime.Now.ToString("yyyyMMdd"));
            // The path is joined with CacheService.Slash rather than Path.Combine, so
            // DirectoryPath must not already end with a separator, or the path will contain a
            // doubled one.
            var filePath = (string.IsNullOrEmpty(DirectoryPath) ? CacheService.FilePath : DirectoryPath) + CacheService.Slash + fileName;
            try
            {
                // FileMode.Create replaces any existing file of the same name. The file is created
                // before the query runs, so a failed query still leaves a file behind.
                using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (var textWriter = new StreamWriter(fileStream, Encoding.Default))
                using (var csv = new CsvWriter(textWriter, CultureInfo.InvariantCulture))
                {
                    // The map has to be registered before WriteHeader, so that the header's column
                    // names and order come from the map.
                    csv.Configuration.RegisterClassMap<HisCapitalFlowQryResponseMap>();
                    csv.WriteHeader<HisCapitalFlowQryResponse>();
                    // Ends the header row. Without this call, the first record would be written on
                    // the same line as the header.
                    csv.NextRecord();
                    //单账户查询
                    var index = LastModel.TradeData.ExchangeDateInfos.FindIndex(c => c.Selected);
                    // The range runs from the entry before the selected one up to the selected
                    // one. For example, if the selected index is 3, start is entry 2's InitDate
                    // and end is entry 3's. If the first entry is selected, or none is (FindIndex
                    // gives -1), the index - 1 lookup is out of range, and the exception lands in
                    // the catch block.
                    var start = LastModel.TradeData.ExchangeDateInfos[index - 1].InitDate;
                    var end = LastModel.TradeData.ExchangeDateInfos[index].InitDate;
                    LogHelper.LogInfo(string.Format(ViewModel.String_HisCapitalFlowQryResponse, user.FundAccount, start, end), CacheService.ShellFileExportService);
                    // The await happens inside the using blocks, so the file stays open while the
                    // query runs.
                    var reply = await QuerHisCapitalFlow(user, start, end);
                    if (reply.HasError)
                    {
                        LogHelper.LogError(string.Format(ViewModel.String_HisCapitalFlowQryResponseError, user.FundAccount, reply.ErrorInfo), CacheService.ShellFileExportService);
                        // Returning here leaves a file that holds only the header row.
                        return;
                    };
                    reply.Result.ToList().ForEach(e => { csv.WriteRecord(e); csv.NextRecord(); });
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, so the returned Task completes normally and
                // callers see no failure.
                LogHelper.LogException(ex, CacheService.FileExportServicefFileExporting); //导出历史时遇到异常
            }
        }
        /// <summary>
        /// 导出当日中签明细
        /// </summary>
        public async void FileExportingTodayLuckydraw()
        {
            // The date in the file name comes from the first ExchangeDateInfos entry, while the
            // query range below comes from the selected entry. These are not necessarily the same
            // day.
            var fileName = (string.IsNullOrEmpty(FileNameSaveToday) ? _text01 : FileNameSaveToday) + CacheService.SlashLine + LastModel.TradeData.ExchangeDateInfos[0].InitDate + ViewModel.String_Lotto_AC;
            var filePath = (string.IsNullOrEmpty(DirectoryPath) ? CacheService.FilePath : DirectoryPath) + CacheService.Slash + fileName;

            try
            {
                using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (var textWriter = new StreamWriter(fileStream, Encoding.Default))
                using (var csv = new CsvWriter(textWriter, CultureInfo.InvariantCulture))
                {
                    csv.Configuration.RegisterClassMap<HisLuckyInfoQryResponseMap>();
                    csv.WriteHeader<HisLuckyInfoQryResponse>();
                    csv.NextRecord();
                    var index = LastModel.TradeData.ExchangeDateInfos.FindIndex(c => c.Selected); //当日中签，应该查询 index-1 到 index
                    var start = LastModel.TradeData.ExchangeDateInfos[index - 1].InitDate;
                    var end = LastModel.TradeData.ExchangeDateInfos[index].InitDate;
                    LogHelper.LogInfo(string.Format(ViewModel.String_HisLuckyInSer_msg_null, start, end), CacheService.ShellFileExportService);
                    // Every element of MultiSecuUsers is cast to SecuUser. An element of another
                    // type throws InvalidCastException, which ends the whole export through the
                    // catch block. Accounts are queried one after another, so rows appear grouped
                    // by account.
                    foreach (var user in MultiAccountService.Instance.MultiSecuUsers.ToList().ConvertAll(gg => (SecuUser)gg))
                    {
                        var reply = await HisLuckyInSer(user, start, end);
                        // An error for one account is logged and the loop goes on, so the
                        // remaining accounts are still exported.
                        if (reply.HasError)
                        {
                            LogHelper.LogError(reply.ErrorInfo, ViewModel.ExceptionChannel);
                        }
                        else
                        {
                            // Each row is stamped with the queried account, so the combined file
                            // shows which account every row belongs to.
                            reply.Result.ForEach(e => { e.FundAccount = user.FundAccount; csv.WriteRecord(e); csv.NextRecord(); });
                        }
                    }
                    // Credit accounts are appended after all securities accounts, in the same file
                    // and with the same per-account error handling.
                    if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                    {
                        List<CreUser> creusers = MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(gg => (CreUser)gg);
                        foreach (var user in creusers)
                        {
                            var reply = await HisLuckyInSer(user, start, end);
                            if (reply.HasError)
                            {
                                LogHelper.LogError(reply.ErrorInfo, ViewModel.ExceptionChannel);
                            }
                            else
                            {
                                reply.Result.ForEach(e => { e.FundAccount = user.FundAccount; csv.WriteRecord(e); csv.NextRecord(); });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, CacheService.ViewModelFileExportingTodayLuckydraw); //导出历史时遇到异常
            }
        }

        /// <summary>
        /// 导出融资融券合约
        /// </summary>
        public async void FileExportingMarginCompacts()
        {
            // Today's date in yyyyMMdd form, parsed to an eight-digit integer so it can be
            // compared with each compact's OpenDate below.
            var today = Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd"));
            var fileName = (string.IsNullOrEmpty(FileNameSaveMarginCompact) ? _text01 : FileNameSaveMarginCompact) + CacheService.SlashLine + LastModel.TradeData.ExchangeDateInfos[0].InitDate + ViewModel.String_MarginCompact;
            var filePath = (string.IsNullOrEmpty(DirectoryPath) ? CacheService.FilePath : DirectoryPath) + CacheService.Slash + fileName;
            try
            {
                using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (var textWriter = new StreamWriter(fileStream, Encoding.Default))
                using (var csv = new CsvWriter(textWriter, CultureInfo.InvariantCulture))
                {
                    csv.Configuration.RegisterClassMap<MarginCompactQryResponseMap>();
                    csv.WriteHeader<MarginCompactQryResponse>();
                    csv.NextRecord();
                    // A compact query with BusinFlag 0 is sent through CallAction, and its results
                    // are gathered into a list before filtering.
                    var response = await CallAction(user => user.MarginCompactQry(new MarginCompactQryRequest()
                    {
                        AccountCode = user.FundAccount,
                        BusinFlag = 0
                    })).ToListAsync();
                    // The filter keeps compacts whose CompactStatus is not '3', and also keeps
                    // status-'3' compacts whose OpenDate equals today. FundAccount is copied from
                    // each row's own AccountCode.
                    response.Where(c => c.CompactStatus != '3' || c.OpenDate == today).ToList().ForEach(e => { e.FundAccount = e.AccountCode; csv.WriteRecord(e); csv.NextRecord(); });
                    if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                    {
                        List<CreUser> creusers = MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(gg => (CreUser)gg);
                        foreach (var user in creusers)
                        {
                            // Each credit account is then queried directly with the same request
                            // shape, and its rows are appended after the first batch.
                            var reply = await user.MarginCompactQry(new MarginCompactQryRequest()
                            {
                                AccountCode = user.FundAccount,
                                BusinFlag = 0
                            });
                            if (reply.HasError)
                            {
                                // A failed credit account is logged and skipped. The
                                // rows already written for other accounts stay in the file.
                                LogHelper.LogError(reply.ErrorInfo, ViewModel.ExceptionChannel);
                                continue;
                            }
                            // The filter is the same as for the first batch, but here FundAccount
                            // comes from the queried user rather than from the row.
                            reply.Result.Where(c => c.CompactStatus != '3' || c.OpenDate == today).ToList().ForEach(e =>
                              {
                                  e.FundAccount = user.FundAccount;
                                  csv.WriteRecord(e);
                                  csv.NextRecord();
                              });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; because the method is async void, nothing is
                // reported back to the caller.
                LogHelper.LogException(ex, CacheService.ViewModelFileExportingMarginCompacts); //导出融资融券合约明细失败
            }
        }
    }
    #endregion
}
