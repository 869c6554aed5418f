// Left out (named in the README): members of other versions of the day-trade strategy screen,
// moved out of its pieces. Nothing of this version calls them, and they are written against
// classes and fields no file holds (a TradeApiReply/Earniter API layer, an ITS query service, a
// float-income model with 5/10/20/50-day rates, order-push handlers); this version's twins are
// the Reply-form wrappers of DayTradeStrategyViewModel.SchemeQueries.cs.
using DevExpress.Xpf.Grid;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Converters;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class DayTradeStrategyViewModel : ToolPlugin
    {
    
        /// <summary>
        /// 查询
        /// </summary>
        private async Task Query()
        {
            // StrategyInfo is cleared first, so a failed or empty reply leaves FinishAll and
            // EodInfo with no strategy.
            StrategyInfo = null;
            StrategySchemeDetailsDataQryRequest qryRequest = new StrategySchemeDetailsDataQryRequest(SecuUser)
            {
                SchemeCodeList = new List<string>(),
                SchemeDetailNo = "",
                SchemeDetailStatus = Convert.ToChar(0)
            };

            var reply = await ITSQueryService.GetStrategySchemeDetailsData(qryRequest);
            if (!reply.Success)
            {
                MessageBox.Error(reply.Message, "出错啦");
                return;
            }

            var replyInfo = reply.GetResponse<List<StrategySchemeDetailQryResponse>>();

            if (replyInfo == null || replyInfo.Count <= 0)
                return;

            //策略信息
            StrategyInfo = reply.GetResponse<List<StrategyInfoQryResponse>>().FirstOrDefault();

            // The old rows are cleared only after a non-empty reply, so a failed query keeps the
            // previous list on screen.
            lock (qO7V9JFCpE)
            {
                SchemeDetailInfos.Clear();
            }

            //方案信息
            if (SchemeDetailInfos == null)
            {
                SchemeDetailInfos = new ObservableCollection<StrategySchemeDetailQryResponse>(replyInfo);
            }
            else
            {
                foreach (var info in replyInfo)
                {
                    SchemeDetailInfos.Add(info);
                }
            }
        }

        /// <summary>
        /// EOD查询
        /// </summary>
        private async Task EodInfo()
        {
            // StrategyInfo must be set by a successful Query before this runs; it is dereferenced
            // without a null check.
            var reply = await ITSQueryService.GetDayTradeStrategyFloatIncome(StrategyInfo.StrategyNo,SchemeCodeInfos.Select(a => a.SchemeCode).ToList());
            if (!reply.Success)
            {
                MessageBox.Error(reply.Message, "出错啦");
                return;
            }

            var replyInfo = reply.GetResponse<List<DayTradeStrategyFloatIncomeQryResponse>>();

            if (replyInfo == null || replyInfo.Count <= 0)
                return;

            // An empty reply keeps the previous income list, so an export after it still writes
            // the older data.
            fabV5WpoN8 = replyInfo;
        }

        /// <summary>
        /// 导出csv文件
        /// </summary>
        private void ExportCSVFile()
        {
            DataTable dataTable = new DataTable();
            string[] tableHeader = new string[] { "打板日期", "5日收益率", "5日平均值", "10日收益率", "10日平均值",
                                                    "20日收益率","20日平均值", "50日收益率", "50日平均值","交易品种",
                                                  "发行方案编码", "方案状态", "发行资金量", "剩余资金","成交数量",
                                                  "昨收盘价", "买入价", "买入数量", "盈亏" };
            foreach (string item in tableHeader)
            {
                dataTable.Columns.Add(item);
            }

            Bribebex.PBOXFAST.Infrastructure.Converters.DictionaryConverter dicConverter = new Bribebex.PBOXFAST.Infrastructure.Converters.DictionaryConverter();
            SchemeDetailStatusConverter statusConverter = new SchemeDetailStatusConverter();

            // Each day's detail rows are added before the day's own summary row, so in the CSV a
            // summary comes after its children.
            fabV5WpoN8.ForEach(item =>
            {
                DataRow dataRow = dataTable.NewRow();

                dataRow[tableHeader[0]] = item.InitDate;
                // Rates are exported as text with a literal percent sign, for example 1.25 becomes
                // "1.25%".
                dataRow[tableHeader[1]] = item.Income5Date.ToString() + "%";
                dataRow[tableHeader[2]] = item.Income5Average.ToString() + "%" ;
                dataRow[tableHeader[3]] =  item.Income10Date.ToString() + "%";
                dataRow[tableHeader[4]] =  item.Income10Average.ToString() + "%";
                dataRow[tableHeader[5]] =  item.Income20Date.ToString() + "%";
                dataRow[tableHeader[6]] =  item.Income20Average.ToString() + "%";
                dataRow[tableHeader[7]] =  item.Income50Date.ToString() + "%";
                dataRow[tableHeader[8]] =  item.Income50Average.ToString() + "%";

                if (item.DetailIncome.Count != 0)
                {
                    item.DetailIncome.ToList().ForEach(dayTradeItemInfo =>
                    {
                        DataRow dataRowChildren = dataTable.NewRow();
                        dataRowChildren[tableHeader[0]] = dayTradeItemInfo.InitDate;
                        dataRowChildren[tableHeader[1]] = dayTradeItemInfo.Income5Date.ToString() + "%";
                        dataRowChildren[tableHeader[2]] = dayTradeItemInfo.Income5Average.ToString() + "%";
                        dataRowChildren[tableHeader[3]] = dayTradeItemInfo.Income10Date.ToString() + "%";
                        dataRowChildren[tableHeader[4]] = dayTradeItemInfo.Income10Average.ToString() + "%";
                        dataRowChildren[tableHeader[5]] = dayTradeItemInfo.Income20Date.ToString() + "%";
                        dataRowChildren[tableHeader[6]] = dayTradeItemInfo.Income20Average.ToString() + "%";
                        dataRowChildren[tableHeader[7]] = dayTradeItemInfo.Income50Date.ToString() + "%";
                        dataRowChildren[tableHeader[8]] = dayTradeItemInfo.Income50Average.ToString() + "%";
                        dataRowChildren[tableHeader[9]] = dayTradeItemInfo.SecuCode;

                        dataRowChildren[tableHeader[10]] = dayTradeItemInfo.SchemeDetailNo;
                        // The status goes through the same converter the grid uses, so the CSV
                        // shows the status text rather than the raw code.
                        dataRowChildren[tableHeader[11]] = statusConverter.Convert(dayTradeItemInfo.SchemeDetailStatus, typeof(char), null, null);
                        dataRowChildren[tableHeader[12]] = dayTradeItemInfo.ReportAmount;
                        dataRowChildren[tableHeader[13]] = dayTradeItemInfo.EnableAmount;
                        dataRowChildren[tableHeader[14]] = dayTradeItemInfo.CurrentAmount;
                        dataRowChildren[tableHeader[15]] = dayTradeItemInfo.PreclosePrice.ToString();
                        dataRowChildren[tableHeader[16]] = dayTradeItemInfo.BuyPrice.ToString();
                        dataRowChildren[tableHeader[17]] = dayTradeItemInfo.CurVolume;
                        dataRowChildren[tableHeader[18]] = dayTradeItemInfo.CurIncome.ToString();

                        dataTable.Rows.Add(dataRowChildren);
                    });
                }

                dataTable.Rows.Add(dataRow);
            });

            // Underscores stand in for the time separators because colons are not allowed in
            // Windows file names, for example "2024-01-05 14_30_00_Day".
            if (FileHelper.ExportCSVFile(dataTable, DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss") + "_Day"))
            {
                Notification.Success("导出成功！");
            }
        }

        /// <summary>
        /// 行情初始化
        /// </summary>
        private void QuoteInitialize()
        {
            try
            {
                var subscriber = MC2SubscriberPool.Instance.GetMC2Subscriber(SecuUser);

                // The handler is attached before subscribing, so pushes that arrive right after a
                // subscription are still received.
                subscriber.OnPublished += subscriber_OnPublished;

                //全部委托回报订阅
                QueryAllOrderSubscribe(subscriber);

                //全部成交回报订阅
                QueryAllReportSubscribe(subscriber);

                //全部撤单回报订阅
                QueryAllWithdrawalSubscribe(subscriber);

                //全部撤销成交回报订阅
                QueryAllWithdrawalReportSubscribe(subscriber);
            }
            catch (Exception ex)
            {
                // A failure here stops all four subscriptions, while each subscribe method catches
                // its own error so one failed topic does not block the others.
                UcfContext.LogException(ex);
                Notification.Error($"策略方案处理失败，异常错误：{ex.Message}！");
            }

        }

        /// <summary>
        /// 全部委托回报订阅
        /// </summary>
        /// <param name="subscriber"></param>
        private void QueryAllOrderSubscribe(IMC2Subscriber subscriber)
        {
            // The topic name comes from settings and is read again in the callback to route
            // pushes, so the same key must be used in both places.
            var topicName = SettingService.Read<string>("AllOrder");

            try
            {
                MC2SubscribeParameter subParam = new MC2SubscribeParameter();
                subParam.TopicName = topicName;
                // The user_code filter limits pushes to this fund account; 10000 is the timeout
                // passed to Subscribe.
                subParam.SetFilter("user_code", SecuUser.FundAccount);
                subscriber.Subscribe(subParam, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"全部委托订阅失败，异常错误：{ex.Message}！");
            }

        }

        /// <summary>
        /// 全部成交回报订阅
        /// </summary>
        /// <param name="subscriber"></param>
        private void QueryAllReportSubscribe(IMC2Subscriber subscriber)
        {
            var topicName = SettingService.Read<string>("AllReport");

            try
            {
                MC2SubscribeParameter subParam = new MC2SubscribeParameter();
                subParam.TopicName = topicName;
                subParam.SetFilter("user_code", SecuUser.FundAccount);
                subscriber.Subscribe(subParam, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"全部成交订阅失败，异常错误：{ex.Message}！");
            }

        }

        /// <summary>
        /// 全部撤单回报订阅
        /// </summary>
        /// <param name="subscriber"></param>
        private void QueryAllWithdrawalSubscribe(IMC2Subscriber subscriber)
        {
            var topicName = SettingService.Read<string>("AllWithdrawal");

            try
            {
                MC2SubscribeParameter subParam = new MC2SubscribeParameter();
                subParam.TopicName = topicName;
                subParam.SetFilter("user_code", SecuUser.FundAccount);
                subscriber.Subscribe(subParam, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"全部撤单订阅失败，异常错误：{ex.Message}！");
            }

        }

        /// <summary>
        /// 全部撤销成交回报订阅
        /// </summary>
        /// <param name="subscriber"></param>
        private void QueryAllWithdrawalReportSubscribe(IMC2Subscriber subscriber)
        {
            var topicName = SettingService.Read<string>("AllWithdrawalReport");

            try
            {
                MC2SubscribeParameter subParam = new MC2SubscribeParameter();
                subParam.TopicName = topicName;
                subParam.SetFilter("user_code", SecuUser.FundAccount);
                subscriber.Subscribe(subParam, 10000);
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                Notification.Error($"全部撤销成交订阅失败，异常错误：{ex.Message}！");
            }

        }

        /// <summary>
        /// 全部委托回报处理
        /// </summary>
        /// <param name="MsgData"></param>
        private void AllOrderProcess(byte[] MsgData)
        {
            StrategySchemeDetailQryResponse ret = null;
            string userCode = string.Empty;
            var unpacker = UcfContext.T2.GetT2UnPacker(MsgData);
            if (!unpacker.IsEmpty)
            {
                //资金账号
                userCode = unpacker.GetStr("user_code");
                ret = new StrategySchemeDetailQryResponse
                {
                    SchemeNo = unpacker.GetStr("scheme_code"),
                    StrategyNo = unpacker.GetInt("strategy_code"),
                    SchemeDetailNo = unpacker.GetStr("scheme_detail_code"),
                    SchemeDetailStatus = unpacker.GetChar("order_state")
                };
            }
            UcfContext.T2.ReleaseT2UnPacker(unpacker);

            // The account is checked again against the unpacked user_code, and an empty unpacker
            // leaves ret null, so a malformed push changes nothing.
            if (userCode != SecuUser.FundAccount || ret == null)
                return;

            Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo(JsonConvert.SerializeObject(ret), "新策略方案-全部委托回报");

            var schemeDetailInfo = SchemeDetailInfos.FirstOrDefault(a => a.SchemeDetailNo == ret.SchemeDetailNo);
            if (schemeDetailInfo != null)
            {
                schemeDetailInfo.SchemeDetailStatus = ret.SchemeDetailStatus;
            }

            // The scheme lookup needs the matched detail row, because the order push carries no
            // secu_code; with no matching detail nothing is adjusted.
            var SchemeCodeInfo = schemeDetailInfo == null ? null : SchemeCodeInfos.FirstOrDefault(a => a.SchemeCode == schemeDetailInfo.SchemeCode);
            if (SchemeCodeInfo != null)
            {
                // An order push adds the scheme detail's full ReportAmount back to the scheme's
                // available amount, using the amount already held in SchemeDetailInfos rather than
                // any quantity in the push.
                SchemeCodeInfo.SchemeEnableAmount += schemeDetailInfo.ReportAmount;
            }

        }

        /// <summary>
        /// 全部成交回报处理
        /// </summary>
        /// <param name="MsgData"></param>
        private void AllReportProcess(byte[] MsgData)
        {
            StrategySchemeDetailQryResponse ret = null;
            string userCode = string.Empty;
            var unpacker = UcfContext.T2.GetT2UnPacker(MsgData);
            if (!unpacker.IsEmpty)
            {
                //资金账号
                userCode = unpacker.GetStr("user_code");
                ret = new StrategySchemeDetailQryResponse
                {
                    SchemeNo = unpacker.GetStr("scheme_code"),
                    SchemeDetailNo = unpacker.GetStr("scheme_detail_code"),
                    SchemeDetailStatus = unpacker.GetChar("order_state"),
                    ExchangeType = unpacker.GetStr("exchange_type"),
                    SchemeCode = unpacker.GetStr("secu_code"),
                    ReportAmount = unpacker.GetInt("withdrawal_qty"),
                    StrategyNo = unpacker.GetInt("strategy_code")
                };

                ret.CurrentAmount = ret.ReportAmount;
                ret.EnableAmount = ret.ReportAmount;
            }
            UcfContext.T2.ReleaseT2UnPacker(unpacker);

            if (userCode != SecuUser.FundAccount || ret == null)
                return;

            Bribebex.PBOXFAST.Infrastructure.LogHelper.LogInfo(JsonConvert.SerializeObject(ret), "新策略方案-全部成交回报");
            // Income is recalculated off the calling thread; the available amount below is
            // adjusted without waiting for it.
            Task.Run(() => TodayDayTradeStrategySchemeCurrentIncome(ret));

            var SchemeCodeInfo = SchemeCodeInfos.FirstOrDefault(a => a.SchemeCode == ret.SchemeCode);
            if (SchemeCodeInfo != null)
            {
                // A fill push subtracts the pushed quantity from the scheme's available amount,
                // the reverse of the order push, which adds the detail's ReportAmount.
                SchemeCodeInfo.SchemeEnableAmount -= ret.ReportAmount;
            }
        }
    
        private async Task<string> PauseSchemeDetails(IList<StrategySchemeDetailPauseRequest> requests)
        {
            string result = null;
            // Requests go one at a time in list order; the first failure stops the loop and
            // earlier pauses stay applied. Null means all succeeded, including an empty list.
            foreach (StrategySchemeDetailPauseRequest request in requests)
            {
                TradeApiReply<StrategySchemeDetailPauseResponse> result2 = await base.SecuUser.Api.PauseStrategySchemeAsync(request);
                if (result2.HasError)
                {
                    result = result2.Error.Info;
                    break;
                }
            }
            return result;
        }

        private async Task<string> BuildSchemeDetails(IList<StrategySchemeDetailBuildRequest> requests)
        {
            string result = null;
            // Same ordering as pausing: sequential, stops at the first error, returns null when
            // every build succeeded.
            foreach (StrategySchemeDetailBuildRequest request in requests)
            {
                TradeApiReply<StrategySchemeDetailBuildResponse> result2 = await base.SecuUser.Api.BuildStrategySchemeDetailAsync(request);
                if (result2.HasError)
                {
                    result = result2.Error.Info;
                    break;
                }
            }
            return result;
        }

        private async Task<Reply<StrategySchemeEntrustResponse>> EntrustSchemes(List<DayTradeStrategySchemeCodeInfo> infos)
        {
            Reply<StrategySchemeEntrustResponse> result = new Reply<StrategySchemeEntrustResponse>();
            StrategySchemeEntrustRequest entrustRequest = new StrategySchemeEntrustRequest
            {
                EntrustList = (from i in infos
                               select i.ToStrategySchemeEntrust()).ToArray(),
                EntrustType = '-',
                EntrustWay = StrategyInfo.EntrustWay,
                SchemeType = SecuUser.StrategyNo,
                Remarks = string.Format("[daytrade]{0}_{1}", SecuUser.UserNo, base.SecuUser.CfUser.TelNo.Substring(base.SecuUser.CfUser.TelNo.Length - 4))
            };
            TradeApiReply<StrategySchemeEntrustResponse> response = await base.SecuUser.Api.EntrustStrategySchemeAsync(entrustRequest);
            if (response.HasError)
            {
                result.HasError = true;
                result.ErrorInfo = response.Error.Info;
                result.ErrorCode = response.Error.Code;
                result.ErrorMessage = response.Error.Message;
            }
            else
            {
                result.HasError = false;
                result.Response = response.Result;
            }
            return result;
        }

        private async Task<Reply<StrategySchemeDetailWithdrawResponse>> WithdrawSchemeDetail(string schemeDetailNo, char ofFlag = ' ')
        {
            StrategySchemeDetailWithdrawResponse response = null;
            Reply<StrategySchemeDetailWithdrawResponse> result = new Reply<StrategySchemeDetailWithdrawResponse>();
            StrategySchemeDetailWithdrawRequest request = new StrategySchemeDetailWithdrawRequest
            {
                SchemeDetailNo = new string[1]
                {
                    schemeDetailNo
                }
            };
            // Only one detail number is sent, so only the first element of the response array is
            // used.
            TradeApiReply<StrategySchemeDetailWithdrawResponse[]> result2 = await SecuUser.Api.WithdrawStrategySchemeAsync(request);
            if (result2.HasError)
            {
                result.HasError = true;
                result.ErrorInfo = result2.Error.Info;
                result.ErrorMessage = result2.Error.Message;
                result.ErrorCode = result2.Error.Code;
            }
            else
            {
                response = result2.Response[0];
                result.Response = response;
            }
            return result;
        }

        private async Task<Reply<StrategySchemeDetailQryResponse>> QuerySchemeDetails()
        {
            Reply<StrategySchemeDetailQryResponse> result = new Reply<StrategySchemeDetailQryResponse>();
            // Details are queried by the user's strategy number, not by StrategyInfo.
            StrategySchemeDetailQryRequest strategySchemeDetailQryRequest = new StrategySchemeDetailQryRequest
            {
                StrategyNo = SecuUser.StrategyNo
            };
            TradeApiReply<StrategySchemeDetailQryResponse[]> result2 = await SecuUser.Api.QueryStrategySchemeDetailAsync(strategySchemeDetailQryRequest);
            if (result2.HasError)
            {
                result.HasError = true;
                result.ErrorInfo = result2.Error.Info;
                result.ErrorMessage = result2.Error.Message;
                result.ErrorCode = result2.Error.Code;
            }
            else
            {
                // The detail list is cleared and refilled under schemeDetailLock so other holders
                // of the same lock never see it half rebuilt; lockTaken makes the finally release
                // only a lock that was actually entered.
                object @lock = schemeDetailLock;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(@lock, ref lockTaken);
                    SchemeDetailInfos.Clear();
                    Earniter<StrategySchemeDetailQryResponse> earniter = EarnResult(result2);
                    // Reading stops at the first null row, so any rows after a null are not added
                    // or cached.
                    while (earniter.CanRead)
                    {
                        StrategySchemeDetailQryResponse strategySchemeDetailQryResponse = earniter.Read();
                        if (strategySchemeDetailQryResponse != null)
                        {
                            // With select-all on, the row matching the previously selected detail
                            // is re-checked and becomes the new OldSelectedSchemeDetailInfo, so
                            // the selection follows the fresh object instead of the discarded one.
                            if (OldSelectedSchemeDetailInfo != null && IsSelectedAll && strategySchemeDetailQryResponse.SchemeNo == OldSelectedSchemeDetailInfo.SchemeNo && strategySchemeDetailQryResponse.SchemeDetailNo == OldSelectedSchemeDetailInfo.SchemeDetailNo)
                            {
                                strategySchemeDetailQryResponse.IsChecked = true;
                                if (OldSelectedSchemeDetailInfo != null && IsSelectedAll)
                                {
                                    OldSelectedSchemeDetailInfo = strategySchemeDetailQryResponse;
                                }
                            }
                            else if (strategySchemeDetailQryResponse.SchemeDetailStatus != '5' && IsSelectedAll)
                            {
                                strategySchemeDetailQryResponse.IsChecked = true;
                                if (OldSelectedSchemeDetailInfo != null && IsSelectedAll)
                                {
                                    OldSelectedSchemeDetailInfo = strategySchemeDetailQryResponse;
                                }
                            }
                            SchemeDetailInfos.Add(strategySchemeDetailQryResponse);
                            // Cache key is "94" + SchemeNo + SchemeDetailNo + "99", e.g. scheme
                            // "A1" and detail "7" give "94A1799".
                            StringBuilder stringBuilder = new StringBuilder("94");
                            stringBuilder.Append(strategySchemeDetailQryResponse.SchemeNo);
                            stringBuilder.Append(strategySchemeDetailQryResponse.SchemeDetailNo);
                            stringBuilder.Append("99");
                            Bribebex.PBOXFAST.Infrastructure.Global.Cache.Set(stringBuilder.ToString(), strategySchemeDetailQryResponse);
                            continue;
                        }
                        break;
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(@lock);
                    }
                }
            }
            return result;
        }
    
        /// <summary>
        ///     收益查询分页更换
        /// </summary>
        /// <param name="page"></param>
        private async void QueryIncome(PagingInfo page)
        {
            // Without a selected strategy, the income query does nothing and shows no message.
            if (StrategyInfo != null)
            {
                if (IncomeBeginDate > IncomeEndDate)
                {
                    MessageBox.Warn("开始日期不能大于结束日期", "提示");
                    return;
                }

                // The 90-day limit is checked on the StartDate and EndDate strings, which must be
                // in yyyy-MM-dd form or ParseExact throws; the order check above uses
                // IncomeBeginDate and IncomeEndDate.
                var endDate = DateTime.ParseExact(EndDate, "yyyy-MM-dd", null);
                var startDate = DateTime.ParseExact(StartDate, "yyyy-MM-dd", null);
                var span = endDate.Subtract(startDate);
                // TimeSpan.Days counts whole days, so 2024-01-01 to 2024-03-31 gives 90 and
                // passes, while one more day gives 91 and is rejected.
                if (span.Days > 90)
                {
                    MessageBox.Info("开始收益统计时间和结束统计时间范围大于90天，请精确查询日期范围", "限制");
                    return;
                }
                // IsIncomeIdle stays false while the request is pending and is set back to true
                // after both success and error.
                IsIncomeIdle = false;
                // The old results are cleared before the await, so an error leaves the list empty.
                IncomeInfos = new ObservableCollection<DayTradeStrategyFloatIncomeQryResponse>();
                var incomeReq = new DayTradeStrategyFloatIncomeQryRequest(SecuUser)
                {
                    BeginDate = IncomeBeginDate,
                    EndDate = IncomeEndDate,
                    StrategyNo = StrategyInfo.StrategyNo,
                };
                var res = await QueryStrategyFloatIncomeAsync(incomeReq);
                if (res.HasError)
                {
                    MessageBox.Error(res.ErrorInfo, "提示");
                }
                else
                {
                    // Only rows that pass IsIncomeVisible are shown.
                    var list = new List<DayTradeStrategyFloatIncomeQryResponse>(res.Result.Where(IsIncomeVisible));
                    IncomeInfos = new ObservableCollection<DayTradeStrategyFloatIncomeQryResponse>(list);
                }
                IsIncomeIdle = true;
            }
        }
    
        private async Task<Reply> SaveAsync()
        {
            return await SaveStrategyAsync();
        }

        /// <summary>
        /// The save's Reply is discarded, so IsIdle is set even when the save reports failure; only
        /// an exception stops it.
        /// </summary>
        private async Task SaveAndSetIdleAsync()
        {
            await SaveStrategyAsync();
            IsIdle = true;
        }
    
        /// <summary>
        /// 行情回调
        /// </summary>
        /// <param name="MsgId"></param>
        /// <param name="MsgData"></param>
        /// <param name="RecvData"></param>
        void subscriber_OnPublished(int MsgId, byte[] MsgData, TORREBEX.Communication.SubscribeRecvData RecvData)
        {
            var topicName = RecvData.TopicName;

            int strategyCode = 0;
            // The unpacker is read once just to get strategy_code and released straight away; each
            // process method unpacks the same bytes again for its own fields.
            var unpacker = UcfContext.T2.GetT2UnPacker(MsgData);
            if (!unpacker.IsEmpty)
            {
                // A missing strategy_code reads as 0, which fails the 499/500 check below, so the
                // message is ignored.
                strategyCode = unpacker.GetInt("strategy_code", 0);
            }
            UcfContext.T2.ReleaseT2UnPacker(unpacker);

            // Pushes are filtered to the account by subscription, but only strategy codes 499 and
            // 500 are handled here; every other strategy's push is dropped before any topic
            // matching.
            if (strategyCode != 499 && strategyCode != 500)
                return;

            //全部委托
            if (topicName == SettingService.Read<string>("AllOrder"))
            {
                AllOrderProcess(MsgData);
            }
            //全部成交
            else if (topicName == SettingService.Read<string>("AllReport"))
            {
                AllReportProcess(MsgData);
            }
            //全部撤单
            else if (topicName == SettingService.Read<string>("AllWithdrawal"))
            {
                AllWithdrawalProcess(MsgData);
            }
            //全部撤销成交
            else if (topicName == SettingService.Read<string>("AllWithdrawalReport"))
            {
                AllWithdrawalReportProcess(MsgData);
            }

        }
    }
}
