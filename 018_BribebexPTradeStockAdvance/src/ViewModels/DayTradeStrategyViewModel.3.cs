using TORREBEX.Communication;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class DayTradeStrategyViewModel : ToolPlugin
    {
        private void OnSchemeDetailChanged(byte[] data)
        {
            StrategySchemeDetailQryResponse detail = null;
            IT2UnPacker unPacker = TORREBEX.WPF.Core.UcfContext.T2.GetT2UnPacker(data);
            string fundAccount = string.Empty;
            IT2ResultSet resultSet = unPacker;
            // On an empty result set fundAccount stays empty and detail stays null, so nothing is
            // refreshed.
            if (!resultSet.IsEmpty)
            {
                fundAccount = resultSet.GetStr("UNREADABLE_FUND_ACCOUNT_FIELD");
                detail = new StrategySchemeDetailQryResponse
                {
                    SchemeNo = resultSet.GetStr("UNREADABLE_SCHEME_NO_FIELD"),
                    StrategyNo = resultSet.GetInt("UNREADABLE_STRATEGY_NO_FIELD"),
                    SchemeDetailNo = resultSet.GetStr("UNREADABLE_SCHEME_DETAIL_NO_FIELD"),
                    SellAmount = resultSet.GetInt("UNREADABLE_SELL_AMOUNT_FIELD"),
                    BuyAmount = resultSet.GetInt("UNREADABLE_BUY_AMOUNT_FIELD"),
                    SellBalance = resultSet.GetDouble("UNREADABLE_SELL_BALANCE_FIELD"),
                    BuyBalance = resultSet.GetDouble("UNREADABLE_BUY_BALANCE_FIELD"),
                    FloatIncomeBalance = resultSet.GetDouble("UNREADABLE_FLOAT_INCOME_BALANCE_FIELD")
                };
            }
            // The unpacker is released before the account check so it is freed whether or not the
            // push applies to this user.
            TORREBEX.WPF.Core.UcfContext.T2.ReleaseT2UnPacker(unPacker);
            // A push is acted on only when it carries a row and its fund account matches the
            // current user; the refresh runs off the calling thread.
            if (fundAccount == SecuUser.FundAccount && detail != null)
            {
                LogHelper.LogInfo(JsonConvert.SerializeObject(detail), "UNREADABLE_SCHEME_DETAIL_LOG_TITLE");
                Task.Run(() => RefreshAfterSchemeSync());
            }
        }

        private void OnSchemeDealReturned(byte[] data)
        {
            var dealReturn = SecuUser.Api.OnSchemeDealReturn(data);
            if (dealReturn != null)
            {
                // Deals for codes not in SchemeCodeInfos are ignored; only the first entry with a
                // matching code is updated.
                DayTradeStrategySchemeCodeInfo info = SchemeCodeInfos.FirstOrDefault(i => i.StockCode == dealReturn.StockCode);
                if (info != null)
                {
                    LogHelper.LogInfo(JsonConvert.SerializeObject(dealReturn), "UNREADABLE_DEAL_RETURN_LOG_TITLE");
                    // Only EntrustBS '1' adds to the position; any other direction lowers both
                    // current and enable amounts, e.g. CurrentAmount 1000, EnableAmount 600 and a
                    // deal of 200 give 800 and 400.
                    if (dealReturn.EntrustBS == '1')
                    {
                        info.CurrentAmount += dealReturn.BusinessAmount;
                    }
                    else
                    {
                        info.CurrentAmount -= dealReturn.BusinessAmount;
                        info.EnableAmount -= dealReturn.BusinessAmount;
                    }
                }
            }
        }

        private async Task Init()
        {
            // Strategy info is queried only once; later Init calls reuse it.
            if (StrategyInfo == null)
            {
                await RefreshStrategyInfo();
            }

            // IsInited is false while scheme details load and is set true again even when the load
            // fails, after the error is shown.
            IsInited = false;
            var result2 = await RefreshSchemeDetail();

            if (result2.HasError)
            {
                MessageBox.Error(result2.ErrorInfo, "错误");
            }

            IsInited = true;
        }

        private async Task RefreshStrategyInfo()
        {
            SecuUser user = SecuUser;
            StrategyInfoQryRequest request = new StrategyInfoQryRequest
            {
                StrategyNo = user.StrategyNo
            };
            await QueryStrategyInfo(request);
        }

        /// <summary>
        /// Clears history and income lists and both select-all flags before reloading, so the
        /// reload starts from an empty, unselected state.
        /// </summary>
        private void RefreshAll()
        {
            HisSchemeDetailInfos.Clear();
            IncomeInfos.Clear();
            if (IsSelectedAll)
            {
                IsSelectedAll = false;
            }
            if (IsDetailSelectedAll)
            {
                IsDetailSelectedAll = false;
            }
            IsInited = false;
            base.IsIdle = false;
            TaskHelper.Run(new Action(LoadAll));
        }

        private void OnRefresh()
        {
            RefreshAll();
        }

        private void LoadAll()
        {
            // Blocks the worker thread until both history and income loads finish.
            Task.WaitAll(Task.Run(() => RefreshHisSchemeDetails()), Task.Run(() => RefreshIncomeInfos()));
        }

        private void SetSellDirection(DayTradeStrategySchemeCodeInfo info)
        {
            // Strategy number 499 sells with direction '3'; every other strategy uses '2'.
            info.EntrustBS = StrategyInfo.StrategyNo == 499 ? '3' : '2';
        }

        private bool IsSinceStartDate(DayTradeStrategyFloatIncomeQryResponse income)
        {
            // The income date is compared inclusively, so a record dated on the boundary day
            // counts.
            return income.InitDate >= xINVyFwifs;
        }

        private bool IsSinceCompareDate(DayTradeStrategyFloatIncomeQryResponse income)
        {
            return income.InitDate >= WgDVxNUQAy;
        }

        private bool IsOldSelectedSchemeDetail(StrategySchemeDetailQryResponse detail)
        {
            // OldSelectedSchemeDetailInfo must be non-null before this is called.
            return detail.SchemeNo == OldSelectedSchemeDetailInfo.SchemeNo && detail.SchemeDetailNo == OldSelectedSchemeDetailInfo.SchemeDetailNo;
        }

        private async Task<Reply<DayTradeStrategyFloatIncomeQryResponse>> QueryFloatIncome(DayTradeStrategyFloatIncomeQryRequest request)
        {
            TradeApiReply<DayTradeStrategyFloatIncomeQryResponse> result = await base.SecuUser.Api.QryDayTradeStrategyFloatIncomeInfosAsync(request);
            List<Exception> exs = new List<Exception>();
            // On success the default reply is returned, which for a struct means no error is
            // flagged; only the first collected exception is reported.
            Reply<DayTradeStrategyFloatIncomeQryResponse> reply = default(Reply<DayTradeStrategyFloatIncomeQryResponse>);
            if (result.HasError)
            {
                exs.Add(new Exception(result.Error.Info));
            }
            else
            {
                Earniter<DayTradeStrategyFloatIncomeQryResponse> earniter = result.EarnRows();
                earniter.OnException += delegate(Exception ex)
                {
                    logger.Error(ex.Message, ex);
                    exs.Add(ex);
                };
                // Duplicates are removed before filtering by strategy number and strategy init
                // date, and only the remaining records are appended to IncomeInfos without
                // clearing it.
                earniter.DistinctRows(earniter);
                earniter.FilterRows(StrategyInfo.StrategyNo, 0, StrategyInfo.InitDate);
                foreach (DayTradeStrategyFloatIncomeQryResponse record in earniter.Records)
                {
                    IncomeInfos.Add(record);
                }
            }
            if (exs.Count > 0)
            {
                reply = new Reply<DayTradeStrategyFloatIncomeQryResponse>
                {
                    HasError = true,
                    ErrorInfo = exs[0].Message,
                    Exception = exs[0]
                };
            }
            return reply;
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

        /// <summary>
        /// Scheme details are reloaded before strategy info; the returned reply never reports an
        /// error even if either query fails.
        /// </summary>
        private async Task<Reply> RefreshAfterSchemeSync()
        {
            Reply result = new Reply();
            await RefreshSchemeDetail();
            await RefreshStrategyInfo();
            logger.Info("refresh data after group sync from ds success!");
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
    }
}
