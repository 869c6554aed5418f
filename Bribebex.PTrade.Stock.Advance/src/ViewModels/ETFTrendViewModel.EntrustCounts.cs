/*
 * Derives the counts and status text shown for the selected ETF trade number, and holds the
 * request, predicate and message handlers used around them. Each Calculate method first checks
 * TradeNoInfo.TradeNoKey. The sentinel keys "-1" and "-2" read the on-screen ComponentInfos or
 * fixed values. Any other key is parsed to an int and used to index ETFTrendViewModels, whose
 * ETFProcessInfo Status, TradeType, EntrustCount and CompleteCount pick the result. EntrustAsync
 * and WithdrawAsync stamp the menu's entrust way and station on a request before sending it, and
 * the pre-init handler stops the timers and then saves ETFTrendViewModels to a per-account,
 * per-date JSON file.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.Threading;
using Newtonsoft.Json;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class ETFTrendViewModel :  EntrustPanel , IToolPlugin
    {
        private string CalculateEntrustStatus()
        {
            // Stays empty for any status other than "0", "1" or "2", so an unrecognised status
            // returns an empty string rather than a code.
            string entrustStatus = string.Empty;

            // The keys "-1" and "-2" are never parsed as numbers here. Every other key must parse
            // as an int, because it indexes ETFTrendViewModels and a non-numeric key throws a
            // FormatException.
            if (this.TradeNoInfo.TradeNoKey == "-1" || this.TradeNoInfo.TradeNoKey =="-2")
            {
                entrustStatus = "0";//未申报
            }
            else
            {
                string status = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                switch (status)
                {
                    case "0":
                        entrustStatus = "0"; //未处理完成
                        break;
                    // Statuses "1" and "2" both map to "2", so a process with Status "1" reports
                    // the same code as one with Status "2".
                    case "1":
                        entrustStatus = "2"; //已处理完成
                        break;
                    case "2":
                        entrustStatus = "2"; //已处理完成
                        break;
                    default:
                        break;
                }
            }
            return entrustStatus;
        }
        /// <summary>
        /// Status "0" gives the process's EntrustCount, and every other status, listed or not,
        /// gives 1. For example, Status "3" with EntrustCount 7 still returns 1.
        /// </summary>
        private int CalculateEntrustCount()
        {
            // Both sentinel keys count the on-screen components. Only numeric keys go on to
            // int.Parse and the indexer.
            if (this.TradeNoInfo.TradeNoKey == "-1" || this.TradeNoInfo.TradeNoKey == "-2")
            {
                // Blank or whitespace component codes are skipped, so three rows with one empty
                // code count as 2.
                return ComponentInfos.Count(c =>!string.IsNullOrWhiteSpace( c.ComponentCode));
            }
            else
            {
                string status = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                switch (status)
                {
                    case "0":
                        return this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.EntrustCount;
                    case "1": //已处理完成
                        return 1;
                    case "2":
                        return 1;
                    case "3":
                        return 1;
                    case "4":
                        return 1;
                    default:
                        return 1;
                }
            }
        }
        /// <summary>
        /// Returns 1 for both sentinel keys and for every status except "3" and "4". Those two
        /// count the non-blank codes in the process's own ComponentDictionary rather than in
        /// ComponentInfos.
        /// </summary>
        private int CalculateActualCount()
        {
            if (this.TradeNoInfo.TradeNoKey == "-1" || this.TradeNoInfo.TradeNoKey == "-2")
            {
                return 1;
            }
            else
            {
                string status = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                switch (status)
                {
                    case "0":
                        return 1;
                    case "1":
                        return 1;
                    case "2":
                        return 1;
                    case "3":
                        {
                            // Reads of ComponentDictionary take the same lock object as other code
                            // that uses keySyncAdd, so the values are not counted while another
                            // holder of that lock changes them.
                            lock (this.keySyncAdd)
                            {
                                // For example, a dictionary of 5 entries where one code is
                                // whitespace returns 4. Returning inside the lock still releases
                                // it on exit.
                                return this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ComponentDictionary.Values.Count(c => !string.IsNullOrWhiteSpace(c.ComponentCode));
                            }
                        }
                    case "4":
                        {
                            lock (this.keySyncAdd)
                            {
                                return this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ComponentDictionary.Values.Count(c => !string.IsNullOrWhiteSpace(c.ComponentCode));
                            }
                        }
                    default:
                        return 1;
                }
            }
        }
        /// <summary>
        /// Same shape as CalculateEntrustCount: sentinel keys count non-blank on-screen components,
        /// status "0" gives EntrustCount, and any other status gives 1.
        /// </summary>
        private int CalculateSuccessCount()
        {
            if (this.TradeNoInfo.TradeNoKey == "-1" || this.TradeNoInfo.TradeNoKey == "-2")
            {
                return ComponentInfos.Count(c => !string.IsNullOrWhiteSpace(c.ComponentCode));
            }
            else
            {
                string status = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                switch (status)
                {
                    case "0":
                        return this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.EntrustCount;
                    case "1": //已处理完成
                        return 1;
                    case "2":
                        return 1;
                    default:
                        return 1;
                }
            }
        }
        /// <summary>
        /// Starts from the count of non-blank on-screen components and replaces it with
        /// EntrustCount in three cases: TradeType "1" or "2" with Status "0", or TradeType "3" at
        /// any status. For example, TradeType "2" with Status "1" keeps the on-screen count, while
        /// TradeType "3" with Status "4" returns EntrustCount.
        /// </summary>
        private int CalculateFinishedSuccessCount()
        {
            int successCount = 0;
            if (this.TradeNoInfo.TradeNoKey == "-1" || this.TradeNoInfo.TradeNoKey == "-2")
            {
                successCount = ComponentInfos.Count(c => !string.IsNullOrWhiteSpace(c.ComponentCode));
            }
            else
            {
                string tradeType = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.TradeType;
                string status = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                int compeleteCount = ComponentInfos.Count(c => !string.IsNullOrWhiteSpace(c.ComponentCode));
                if (tradeType == "1" && status == "0")
                {
                    compeleteCount = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.EntrustCount;
                }
                else if (tradeType == "2" && status == "0")
                {
                    compeleteCount = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.EntrustCount;
                }
                else if (tradeType == "3")
                {
                    compeleteCount = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.EntrustCount;
                }
                successCount = compeleteCount;
            }
            return successCount;
        }
        /// <summary>
        /// Uses the same fallback to the on-screen component count. It takes EntrustCount for
        /// TradeType "1" only at Status "4", and for TradeType "2" at every status. For example,
        /// TradeType "1" with Status "0" returns the on-screen count.
        /// </summary>
        private int CalculateUnFinishedSuccessCount()
        {
            int successCount = 0;
            if (this.TradeNoInfo.TradeNoKey == "-1" || this.TradeNoInfo.TradeNoKey == "-2")
            {
                successCount = ComponentInfos.Count(c => !string.IsNullOrWhiteSpace(c.ComponentCode));
            }
            else
            {
                string tradeType = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.TradeType;
                string status = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                int compeleteCount = ComponentInfos.Count(c => !string.IsNullOrWhiteSpace(c.ComponentCode));
                if (tradeType == "1" && status == "4")
                {
                    compeleteCount = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.EntrustCount;
                }
                else if (tradeType == "2")
                {
                    compeleteCount = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.EntrustCount;
                }
                successCount = compeleteCount;
            }
            return successCount;
        }
        /// <summary>
        /// The fail count is CompleteCount only while status is "0". Every other status, and both
        /// sentinel keys, give 0.
        /// </summary>
        private int CalculateFailCount()
        {
            if (this.TradeNoInfo.TradeNoKey == "-1" || this.TradeNoInfo.TradeNoKey == "-2")
            {
                return 0;
            }
            else
            {
                string status = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                switch (status)
                {
                    case "0":
                        return this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.CompleteCount;
                    case "1": //已处理完成
                        return 0;
                    case "2":
                        return 0;
                    case "3":
                        return 0;
                    case "4":
                        return 0;
                    default:
                        return 0;
                }
            }
        }
        /// <summary>
        /// Returns CompleteCount only when Status is "4". The sentinel keys and all other statuses
        /// give 0.
        /// </summary>
        private int CalculateUnFinishCount()
        {
            if (this.TradeNoInfo.TradeNoKey == "-1" || this.TradeNoInfo.TradeNoKey == "-2")
            {
                return 0;
            }
            if (this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status == "4")
            {
                return this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.CompleteCount;
            }
            return 0;
        }
        /// <summary>
        /// Gives the same values as CalculateFailCount: CompleteCount at Status "0" and 0
        /// otherwise, including for the sentinel keys.
        /// </summary>
        private int CalculateWithDrawCount()
        {
            if (this.TradeNoInfo.TradeNoKey == "-1" || this.TradeNoInfo.TradeNoKey == "-2")
            {
                return 0;
            }
            else
            {
                string status = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.Status;
                switch (status)
                {
                    case "0":
                        return this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.CompleteCount;
                    case "1": //已处理完成
                        return 0;
                    case "2":
                        return 0;
                    default:
                        return 0;
                }
            }
        }
        /// <summary>
        /// Reads CompleteCount directly whatever the status. Sentinel keys give 0.
        /// </summary>
        private int CalculateCompleteCount()
        {
            int completeCount = 0;
            if (this.TradeNoInfo.TradeNoKey == "-1" || this.TradeNoInfo.TradeNoKey == "-2")
            {
                completeCount = 0;
            }
            else
            {
                completeCount = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)].ETFProcessInfo.CompleteCount;
            }
            return completeCount;
        }

        /// <summary>
        /// Writes the entrust way and station, both derived from ToolMenuId and SecuUser, into the
        /// caller's request object. It then submits the request with the given request number and
        /// returns the Api's int result unchanged.
        /// </summary>
        private int EntrustAsync(EntrustRequest entrustRequest, int reqno)
        {
            //委托方式,不同委托方式对应不同功能菜单的委托
            entrustRequest.OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser);
            //操作站点，从不同功能菜单委托的站点号
            entrustRequest.OpStation = TradeHelper.GetOpStationWithEntrustExtra(this.ToolMenuId, this.SecuUser);
            return this.SecuUser.Api.EntrustAsync(entrustRequest, reqno);
        }

        /// <summary>
        /// Stamps the same two fields as EntrustAsync, but sends through SecuUser.SecuApiService
        /// instead of SecuUser.Api.
        /// </summary>
        private int WithdrawAsync(WithdrawRequest request, int reqno)
        {
            request.OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, this.SecuUser);
            request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(this.ToolMenuId, this.SecuUser);
            return this.SecuUser.SecuApiService.WithdrawAsync(request, reqno);
        }

        private bool IsCurrentTradeNo(ETFProcessInfo processInfo)
        {
            // Compares as integers, so a key such as "-1" matches TradeNo -1 and "012" matches 12,
            // while a non-numeric key throws here.
            return processInfo.TradeNo == int.Parse(this.TradeNoInfo.TradeNoKey);
        }

        /// <summary>
        /// Predicates for searching query results and component lists. Each compares one field of
        /// the item with this.StockCode using ordinal string equality.
        /// </summary>
        private bool MatchStockCode(ETFCodeQryResponse response)
        {
            return response.StockCode == this.StockCode;
        }

        private bool MatchFundCode(ETFCodeQryResponse response)
        {
            return response.FundCode == this.StockCode;
        }

        private bool FindComponentInfoRecord(ETFComponentInfo etfComponentInfo)
        {
            return etfComponentInfo.ComponentCode == this.StockCode;
        }

        private void PreInitMessageFunc(PreInitMessage msg)
        {
            // The timers are stopped before the save, so no further ticks from them are scheduled
            // before the state is written.
            this.dispatcherTimer.Stop();
            this.autoTradeTimer.Stop();
            this.etfTradeNoTimer.Stop();
            // The file name combines FundAccount and InitDate, so each account and date has its
            // own saved copy. For example, account A on date D writes Data\ETFProcess-A-D.json.
            DataHelper.SaveUserJsonData(string.Format(@"Data\ETFProcess-{0}-{1}.json", this.SecuUser.FundAccount, this.SecuUser.InitDate), this.ETFTrendViewModels);
        }

        private void SecuEntrustUpdateFunc(SecuEntrustUpdateMessage msg)
        {
            // Each entrust update carried by the message is passed unchanged to
            // UpdateETFProcessInfo.
            this.UpdateETFProcessInfo(msg.EntrustInfo);
        }

        private bool MatchProcessTradeNo(ETFTradeNoInfo tradeNoInfo)
        {
            // Compares as strings instead of parsing the key, so TradeNo 12 matches "12" but not
            // "012", and a non-numeric key does not throw here.
            return tradeNoInfo.TradeNoKey == this.ProcessInfo.TradeNo.ToString();
        }

        private bool MatchCurrentComponent(ETFComponentInfo etfComponentInfo)
        {
            // Matches by ComponentCode alone, against the currently selected ComponentInfo.
            return etfComponentInfo.ComponentCode == this.ComponentInfo.ComponentCode;
        }
    }
}
