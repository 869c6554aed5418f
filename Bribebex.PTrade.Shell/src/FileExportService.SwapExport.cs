/*
 * Exports query results to CSV files, once for a set of multi-account users and three times for a
 * single swap user. Each method builds its target name from a configured value or a fallback, plus
 * Language fragments and a date, then makes sure a directory exists. It writes a header and the
 * records through CsvHelper into a temporary file under a base path, then copies that file over
 * the target. Any exception is logged. After the attempt, whether it succeeded or threw, each
 * method sets its own boolean field to false.
 */
using CsvHelper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;


namespace Bribebex.PTrade.Shell
{
    /// <summary>
    /// 文件导出服务
    /// </summary>
    public partial class FileExportService
    {
        /// <summary>
        /// 多账户业务权益流水文件导出
        /// </summary>
        public async void MultiCompactFlowExport()
        {
            // The prefix is mOfXthaPnt when it is non-empty, otherwise sE9XADQ32R; the account's
            // InitDate is placed between two Language fragments.
            string fileName = (string.IsNullOrEmpty(mOfXthaPnt) ? sE9XADQ32R : mOfXthaPnt)
                + Language.ProcessingTaskCompleted0076 + ((User)_secuUser).InitDate + Language.SoItAvoidsFrequentCompilations0073;

            // If WxOXjcZ050 is null or empty, _text01 serves as the base for the target, the
            // directory and the temp file alike, so all three stay under one root.
            var exportDir = string.IsNullOrEmpty(WxOXjcZ050) ? _text01 : WxOXjcZ050;
            var targetPath = exportDir + Language.ExportPathSeparator + fileName;

            string tempName = Language.Page116taskId0075;

            //没有指定路径创建目录
            string tempDir = (string.IsNullOrEmpty(WxOXjcZ050) ? _text01 : WxOXjcZ050) + Language.ProcessingCompleted0074;
            // CreateDirectory is only reached when the directory is absent, so repeated exports
            // reuse it.
            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(tempDir);
            }

            string basePath = string.IsNullOrEmpty(WxOXjcZ050) ? _text01 : WxOXjcZ050;
            // The temp file name comes from Language.ExportTempFileFormat applied to tempName and
            // is appended directly to basePath, with no separator added here.
            var tempPath = basePath + string.Format(Language.ExportTempFileFormat, tempName);

            try
            {
                // FileMode.Create truncates any temp file left by an earlier run, so stale rows
                // never carry over.
                using (var fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (var writer = new StreamWriter(fileStream, Encoding.Default))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    // With no multi-account users, no header is written, yet the empty temp file
                    // is still copied to the target below.
                    if (MultiAccountService.Instance.MultiCreUsers.Count > 0)
                    {
                        // The class map must be registered before WriteHeader so that the header
                        // row takes its column names and order from the map.
                        csv.Configuration.RegisterClassMap<CompactFlowMap>();
                        csv.WriteHeader<MarginCompactFlowQryResponse>();
                        csv.NextRecord();

                        // ToList copies the user collection, so the loop walks the users present
                        // when the export starts.
                        List<CreUser> users = MultiAccountService.Instance.MultiCreUsers.ToList().ConvertAll(u => u as CreUser);
                        foreach (var user in users)
                        {
                            // Queries run one after another, each awaited before the next user is
                            // queried, so rows are grouped by user in list order.
                            Reply<MarginCompactFlowQryResponse> reply = await CLEq1QRGMX(user);
                            // A failed user is only logged; the loop continues and the other
                            // users' rows still reach the file.
                            if (reply.HasError)
                            {
                                LogHelper.LogError(reply.ErrorInfo, Language.MultiCompactFlowQueryFailed);
                            }
                            else
                            {
                                // Null entries in the result are dropped before writing, so each
                                // written row corresponds to a real record.
                                reply.Result.Where(x => x != null).ToList().ForEach(item =>
                                {
                                    csv.WriteRecord(item);
                                    csv.NextRecord();
                                });
                            }
                        }
                    }
                }

                // The copy runs only after the using blocks have disposed the writers and flushed
                // the data; overwrite is true, so an existing target is replaced.
                File.Copy(tempPath, targetPath, true);
            }
            catch (Exception ex)
            {
                // If writing, querying or copying throws, the copy is skipped or left incomplete,
                // and the method logs the exception instead of raising it.
                LogHelper.LogException(ex, Language.ProcessingTaskCompleted0077);
            }

            // This runs after the try/catch, so the field is cleared on success and on failure
            // alike.
            wCpXYTeV0i = false;
        }

        /// <summary>
        /// 交易成交底表导出
        /// </summary>
        public async void SwapDealDetailExport()
        {
            // The prefix falls back from U4HXKBRYAu to WfhXShi0lt; the date part comes from
            // znQNBAsLy() rather than the user's InitDate.
            string fileName = (string.IsNullOrEmpty(U4HXKBRYAu) ? WfhXShi0lt : U4HXKBRYAu)
                + Language.ProcessingFailed0106 + znQNBAsLy() + Language.SoItAvoidsFrequentCompilations0073;

            string tempName = Language.Page116dgvFailure0152;

            //没有指定路径创建目录
            string tempDir = (string.IsNullOrEmpty(gr9XEAKsX7) ? _text01 : gr9XEAKsX7) + Language.ProcessingCompleted0153;
            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(tempDir);
            }

            // All three paths fall back from gr9XEAKsX7 to _text01 in the same way.
            string basePath = string.IsNullOrEmpty(gr9XEAKsX7) ? _text01 : gr9XEAKsX7;
            var tempPath = basePath + string.Format(Language.ExportTempFileFormat, tempName);
            var exportDir = string.IsNullOrEmpty(gr9XEAKsX7) ? _text01 : gr9XEAKsX7;
            var targetPath = exportDir + Language.ExportPathSeparator + fileName;

            try
            {
                // As in the multi-account export, the temp file is recreated from scratch on every
                // run.
                using (var fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (var writer = new StreamWriter(fileStream, Encoding.Default))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    // When _swapUser is null nothing is queried and an empty file is still copied
                    // to the target.
                    if (_swapUser != null)
                    {
                        // The map registration comes before WriteHeader so the header reflects
                        // SwapDealDetailMap.
                        csv.Configuration.RegisterClassMap<SwapDealDetailMap>();
                        csv.WriteHeader<SwapDealDetailQryResponse>();
                        csv.NextRecord();

                        Reply<SwapDealDetailQryResponse> reply = await SvtqlfttDZ(_swapUser);
                        if (reply.HasError)
                        {
                            // This failure is logged at info level, and unlike the multi-account
                            // export the loop below still walks reply.Result after an error, with
                            // no null filter.
                            LogHelper.LogInfo(reply.ErrorInfo, Language.SwapDealDetailQueryFailed);
                        }

                        foreach (var record in reply.Result)
                        {
                            csv.WriteRecord(record);
                            csv.NextRecord();
                        }
                    }
                }

                // The target is overwritten only once the temp file is closed, and only when
                // nothing above has thrown.
                File.Copy(tempPath, targetPath, true);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, Language.Page116btnSet0174);
            }

            // Cleared unconditionally once the export attempt ends.
            fGgXJhdpR2 = false;
        }

        /// <summary>
        /// 期权预付导出
        /// </summary>
        public async void SwapOptiPrePayExport()
        {
            // The name comes from i1UX4Gxn6Z, or gn8XccknJZ when that is empty, followed by a
            // Language fragment, the znQNBAsLy() date and the common suffix.
            string fileName = (string.IsNullOrEmpty(i1UX4Gxn6Z) ? gn8XccknJZ : i1UX4Gxn6Z)
               + Language.ProcessingFailed0107 + znQNBAsLy() + Language.SoItAvoidsFrequentCompilations0073;

            string tempName = Language.Page116dgvPerNum0175;

            //没有指定路径创建目录
            string tempDir = (string.IsNullOrEmpty(NfFXynw53a) ? _text01 : NfFXynw53a) + Language.ProcessingCompleted0176;
            // The directory is created only when missing; the base falls back from NfFXynw53a to
            // _text01.
            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(tempDir);
            }

            string basePath = string.IsNullOrEmpty(NfFXynw53a) ? _text01 : NfFXynw53a;
            var tempPath = basePath + string.Format(Language.ExportTempFileFormat, tempName);
            var exportDir = string.IsNullOrEmpty(NfFXynw53a) ? _text01 : NfFXynw53a;
            var targetPath = exportDir + Language.ExportPathSeparator + fileName;

            try
            {
                using (var fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (var writer = new StreamWriter(fileStream, Encoding.Default))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    // With no swap user, no query is made, so the temp file holds neither header
                    // nor rows but is still copied.
                    if (_swapUser != null)
                    {
                        csv.Configuration.RegisterClassMap<SwapOptiPrePayMap>();
                        csv.WriteHeader<SwapOptiPrePayQryResponse>();
                        csv.NextRecord();

                        // A single awaited query for the swap user supplies every row of this
                        // file.
                        Reply<SwapOptiPrePayQryResponse> reply = await KoFqoGYrMo(_swapUser);
                        if (reply.HasError)
                        {
                            // After the error is logged, the records in reply.Result are still
                            // iterated and written.
                            LogHelper.LogInfo(reply.ErrorInfo, Language.SwapOptiPrePayQueryFailed);
                        }

                        foreach (var record in reply.Result)
                        {
                            csv.WriteRecord(record);
                            csv.NextRecord();
                        }
                    }
                }

                // The copy overwrites any earlier export carrying the same date in its name.
                File.Copy(tempPath, targetPath, true);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, Language.Page116btnSet0197);
            }

            // Cleared whether or not an exception was caught above.
            h7RXNn355X = false;
        }

        /// <summary>
        /// 期权清算价导出
        /// </summary>
        public async void SwapOptiValueTableExport()
        {
            // The prefix falls back from fXIXmoas2b to woiXbQiJoZ; the Language fragment here
            // differs from the other exports, so their file names do not collide.
            string fileName = (string.IsNullOrEmpty(fXIXmoas2b) ? woiXbQiJoZ : fXIXmoas2b)
                + Language.ProcessingFailed0108 + znQNBAsLy() + Language.SoItAvoidsFrequentCompilations0073;

            string tempName = Language.Page116dgvTabTitle0198;

            //没有指定路径创建目录
            string tempDir = (string.IsNullOrEmpty(otLX7Iq8Qw) ? _text01 : otLX7Iq8Qw) + Language.ProcessingCompleted0199;
            // The directory is created on first use under otLX7Iq8Qw, or under _text01 when that
            // is empty.
            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(tempDir);
            }

            string basePath = string.IsNullOrEmpty(otLX7Iq8Qw) ? _text01 : otLX7Iq8Qw;
            var tempPath = basePath + string.Format(Language.ExportTempFileFormat, tempName);
            var exportDir = string.IsNullOrEmpty(otLX7Iq8Qw) ? _text01 : otLX7Iq8Qw;
            var targetPath = exportDir + Language.ExportPathSeparator + fileName;

            try
            {
                using (var fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (var writer = new StreamWriter(fileStream, Encoding.Default))
                using (var csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    if (_swapUser != null)
                    {
                        // SwapOptiValueTableMap defines the columns for both the header and each
                        // WriteRecord call.
                        csv.Configuration.RegisterClassMap<SwapOptiValueTableMap>();
                        csv.WriteHeader<SwapOptiValueTableQryResponse>();
                        csv.NextRecord();

                        Reply<SwapOptiValueTableQryResponse> reply = await RNIqxQVcFx(_swapUser);
                        if (reply.HasError)
                        {
                            // The query error is logged at info level, and the loop that follows
                            // still runs over reply.Result.
                            LogHelper.LogInfo(reply.ErrorInfo, Language.SwapOptiValueTableQueryFailed);
                        }

                        foreach (var record in reply.Result)
                        {
                            csv.WriteRecord(record);
                            csv.NextRecord();
                        }
                    }
                }

                // The temp file is copied over the target with overwrite enabled.
                File.Copy(tempPath, targetPath, true);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex, Language.Page116btnSet0220);
            }

            // Cleared after the try/catch on every path.
            wHxXOE7xnj = false;
        }
    }
}
