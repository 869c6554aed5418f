/*
 * Exports three swap-account queries (option prepay flow, structure detail and deals) to dated CSV
 * files. Each method writes rows into a fixed temporary file under the configured export
 * directory, or _text01 when none is set. It then copies that file over the dated target and
 * clears its own exporting flag. Rows are written only when _swapUser is set. Deal rows are first
 * enriched with a compo flag from the shared compoFlagCache, which UpdateCompoFlag fills from
 * sub-contract queries.
 */
using CsvHelper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Shell {
	public partial class FileExportService {
        private async void ExportOptiPrepayFlow() {
            // The base name, configured or default, is followed by "/", so it acts as a subfolder
            // under the export directory, and each day's date from GetTodayInt names a separate
            // file.
            string fileName = (string.IsNullOrEmpty(this.prepayFlowFileName) ? defaultPrepayFlowFileName : this.prepayFlowFileName) + "/" + GetTodayInt() + ".csv";
            string tempName = "PrepayFlow.csv";
            //路径
            string path_dir = (string.IsNullOrEmpty(this.prepayFlowExportDirectory) ? _text01 : this.prepayFlowExportDirectory) + "\\data";

            //不存在文件夹就创建一个
            if(!Directory.Exists(path_dir)) {
                Directory.CreateDirectory(path_dir);
            }
            //先在临时文件夹生成
            string tempBy = string.IsNullOrEmpty(this.prepayFlowExportDirectory) ? _text01 : this.prepayFlowExportDirectory;
            // The temporary name is fixed per export kind, so every run reuses it and
            // FileMode.Create truncates the previous contents.
            string fileNameA = tempBy + string.Format("/tt_temp.A{0}", tempName);
            string tempMI = string.IsNullOrEmpty(this.prepayFlowExportDirectory) ? _text01 : this.prepayFlowExportDirectory;
            string tempZV = tempMI + "/" + fileName;

            try {
                // The copy below runs only after this using block ends, so the CsvWriter and
                // StreamWriter have flushed every row to disk first.
                using(FileStream SaveFileStream = new FileStream(fileNameA, FileMode.Create, FileAccess.Write, FileShare.Write))
                using(StreamWriter SteamWriter = new StreamWriter(SaveFileStream, Encoding.Default))
                using(CsvWriter excel = new CsvWriter(SteamWriter, CultureInfo.InvariantCulture)) {
                    // When _swapUser is null the temp file stays empty, and that empty file is
                    // still copied over today's target.
                    if(_swapUser != null) {
                        // The map must be registered before WriteHeader so the header and the
                        // records use the same columns.
                        excel.Configuration.RegisterClassMap<SwapOptiPrepayFlowMap>();
                        excel.WriteHeader<SwapOptiPrepayFlowQryResponse>();
                        excel.NextRecord();
                        Reply<SwapOptiPrepayFlowQryResponse> a2 = await QueryOptiPrepayFlow(_swapUser);
                        // A failed query is only logged, and the loop still writes whatever
                        // a2.Result holds.
                        if(a2.HasError) {
                            LogHelper.LogInfo(a2.ErrorInfo, "查询期权预付金流水失败");
                        }
                        foreach(SwapOptiPrepayFlowQryResponse result in a2.Result) {
                            excel.WriteRecord(result);
                            excel.NextRecord();
                        }
                    }
                }
                // Overwrite is true, so a rerun on the same day replaces the file. If the target
                // subfolder is missing, the copy throws, and the catch below logs it.
                File.Copy(fileNameA, tempZV, true);
            } catch(Exception ex) {
                LogHelper.LogException(ex, "期权预付金流水记录异常");
            }
            // The catch swallows every exception, so the flag is cleared after both success and
            // failure.
            isExportingPrepayFlow = false;
        }

        private async void ExportOptiStruDetail() {
            // This follows the same temp-then-copy steps as the prepay export, with the
            // structure-detail map and query.
            string fileName = (string.IsNullOrEmpty(this.struDetailFileName) ? defaultStruDetailFileName : this.struDetailFileName) + "/" + GetTodayInt() + ".csv";
            string tempName = "StruDetail.csv";
            //路径
            string path_dir = (string.IsNullOrEmpty(this.struDetailExportDirectory) ? _text01 : this.struDetailExportDirectory) + "\\data";

            //不存在文件夹就创建一个
            if(!Directory.Exists(path_dir)) {
                Directory.CreateDirectory(path_dir);
            }
            //先在临时文件夹生成
            string tempBy = string.IsNullOrEmpty(this.struDetailExportDirectory) ? _text01 : this.struDetailExportDirectory;
            string fileNameA = tempBy + string.Format("/tt_temp.A{0}", tempName);
            string tempMI = string.IsNullOrEmpty(this.struDetailExportDirectory) ? _text01 : this.struDetailExportDirectory;
            string tempZV = tempMI + "/" + fileName;

            try {
                using(FileStream SaveFileStream = new FileStream(fileNameA, FileMode.Create, FileAccess.Write, FileShare.Write))
                using(StreamWriter SteamWriter = new StreamWriter(SaveFileStream, Encoding.Default))
                using(CsvWriter excel = new CsvWriter(SteamWriter, CultureInfo.InvariantCulture)) {
                    if(_swapUser != null) {
                        excel.Configuration.RegisterClassMap<SwapOptiStruDetailMap>();
                        excel.WriteHeader<SwapOptiStruDetailQryResponse>();
                        excel.NextRecord();
                        Reply<SwapOptiStruDetailQryResponse> a2 = await QueryOptiStruDetail(_swapUser);
                        if(a2.HasError) {
                            LogHelper.LogInfo(a2.ErrorInfo, "查询结构明细失败");
                        }
                        foreach(SwapOptiStruDetailQryResponse result in a2.Result) {
                            excel.WriteRecord(result);
                            excel.NextRecord();
                        }
                    }
                }
                File.Copy(fileNameA, tempZV, true);
            } catch(Exception ex) {
                LogHelper.LogException(ex, "结构明细记录异常");
            }
            // The flag is cleared even when the export failed and was logged.
            isExportingStruDetail = false;
        }

        private async void ExportDeal() {
            // This starts from the current user's trade date and is lowered to the earliest
            // InitDate among the deals. For example, if the user's date is 20 and a deal has 19,
            // the file is named after 19.
            int tradeDate = ((User)currentUser).InitDate;

            string tempName = "Deal.csv";
            // Unlike the other two exports, the target is copied only when there is at least one
            // deal. With no rows or no _swapUser, the existing dated file is left untouched.
            bool hasData = false;
            string path_dir = (string.IsNullOrEmpty(this.dealExportDirectory) ? _text01 : this.dealExportDirectory) + "\\data";
            if(!Directory.Exists(path_dir)) {
                Directory.CreateDirectory(path_dir);
            }
            string tempVo = string.IsNullOrEmpty(this.dealExportDirectory) ? _text01 : this.dealExportDirectory;
            string fileNameA = tempVo + string.Format("/tt_temp.A{0}", tempName);
            try {
                using(FileStream SaveFileStream = new FileStream(fileNameA, FileMode.Create, FileAccess.Write, FileShare.Write))
                using(StreamWriter SteamWriter = new StreamWriter(SaveFileStream, Encoding.Default))
                using(CsvWriter excel = new CsvWriter(SteamWriter, CultureInfo.InvariantCulture)) {
                    if(_swapUser != null) {
                        excel.Configuration.RegisterClassMap<SwapDealQryResponseMap>();
                        excel.WriteHeader<SwapDealQryResponse>();
                        excel.NextRecord();
                        Reply<SwapDealQryResponse> a2 = await QuerySwapDeal(_swapUser);
                        if(a2.HasError) {
                            LogHelper.LogInfo(a2.ErrorInfo, "查询当日成交失败");
                        }
                        if(a2.Result.Count > 0) {
                            hasData = true;
                        }
                        foreach(var r in a2.Result) {
                            tradeDate = Math.Min(tradeDate, r.InitDate);
                            // AssetProp is overwritten from the swap user before the row is
                            // written, whatever the query returned.
                            r.AssetProp = ((User)_swapUser).AssetProp;
                            // Each row waits for its compo flag in turn, and a cache hit avoids a
                            // query.
                            await UpdateCompoFlag(r, _swapUser);
                            excel.WriteRecord(r);
                            excel.NextRecord();
                        }
                    }
                }
                // The day is the trading date tradeDate, as an eight-digit year-month-day number,
                // so each day gets its own file and reruns on the same day overwrite it.
                string fileName = (string.IsNullOrEmpty(this.dealFileName) ? defaultDealFileName : this.dealFileName) + "/" + tradeDate + ".csv";
                string tempZV = (string.IsNullOrEmpty(this.dealExportDirectory) ? _text01 : this.dealExportDirectory) + "/" + fileName;
                if(hasData) { File.Copy(fileNameA, tempZV, true); }
            } catch(Exception ex) {
                LogHelper.LogException(ex, "当日成交记录异常");
            }
            isExportingDeal = false;
        }

        /// <summary>
        /// This looks up the deal's ContractId in compoFlagCache. On a miss, it queries every
        /// sub-contract of the ParentContractId, caches each returned flag, and sets info's flag
        /// when one matches. If nothing matches, info keeps its existing CompoFlag and its
        /// ContractId stays uncached, so the next deal with that contract queries again. TryAdd
        /// keeps the first flag stored for a contract.
        /// </summary>
        private async Task UpdateCompoFlag(SwapDealQryResponse info, SwapUser user) {
            string compoFlag;
            if(!this.compoFlagCache.TryGetValue(info.ContractId, out compoFlag)) {
                // 如果查询不到期货合约代码
                var rsp = await user.Api.QuerySwapSubContractType(new SwapSubContractTypeQryRequest(user) {
                    ContractId = info.ParentContractId
                });
                if(rsp.HasError) {
                    // The error is logged and not thrown, so the deal is still written with its
                    // unchanged CompoFlag.
                    LogHelper.LogInfo($"QuerySwapSubContractType error. ContractId={info.ContractId},ParentContractId = { info.ParentContractId },err info={rsp.ErrorInfo}", null);
                } else {
                    foreach(var item in rsp.Result) {
                        // Caching every sibling sub-contract lets later deals on the same parent
                        // skip the query.
                        compoFlagCache.TryAdd(item.ContractId, item.CompoFlag);
                        if(item.ContractId == info.ContractId) {
                            info.CompoFlag = item.CompoFlag;
                        }
                    }
                }
            } else {
                info.CompoFlag = compoFlag;
            }
        }
    }
}
