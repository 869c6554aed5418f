/*
 * Handles pushed scheme messages and reloads the day-trade strategy data shown by this view model.
 * A scheme-detail push is unpacked from T2 data and, when it belongs to the current fund account,
 * triggers a background reload of scheme details and strategy info. Deal returns adjust the held
 * and available amounts of the matching scheme code in place. Init and RefreshAll reload the data
 * while IsInited is held false, and float-income records are filtered by strategy and date before
 * they are appended.
 */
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
        /// <summary>
        /// Reads the first result set of the pushed message into a detail object along with its
        /// fund account.
        /// </summary>
        private void OnSchemeDetailChanged(byte[] data)
        {
            StrategySchemeDetailQryResponse detail = null;
            IT2UnPacker unPacker = TORREBEX.WPF.Core.UcfContext.T2.GetT2UnPacker(data);
            string fundAccount = string.Empty;
            IT2ResultSet resultSet = (IT2ResultSet)unPacker;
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
            // The unpacker is released on every path, after its fields have been read into local
            // values.
            TORREBEX.WPF.Core.UcfContext.T2.ReleaseT2UnPacker(unPacker);
            // An empty result set leaves fundAccount empty and detail null, so nothing is logged
            // or refreshed.
            if (fundAccount == SecuUser.FundAccount && detail != null)
            {
                LogHelper.LogInfo(JsonConvert.SerializeObject(detail), "UNREADABLE_SCHEME_DETAIL_LOG_TITLE");
                // The refresh is not awaited, so the handler returns at once and the returned
                // Reply is dropped.
                Task.Run(() => RefreshAfterSchemeSync());
            }
        }

        /// <summary>
        /// A null parse result, or a stock code with no entry in SchemeCodeInfos, is ignored.
        /// </summary>
        private void OnSchemeDealReturned(byte[] data)
        {
            var dealReturn = SecuUser.Api.OnSchemeDealReturn(data);
            if (dealReturn != null)
            {
                DayTradeStrategySchemeCodeInfo info = SchemeCodeInfos.FirstOrDefault(i => i.SchemeCode == dealReturn.StockCode);
                if (info != null)
                {
                    LogHelper.LogInfo(JsonConvert.SerializeObject(dealReturn), "UNREADABLE_DEAL_RETURN_LOG_TITLE");
                    // Example: with BusinessAmount 100, EntrustBS '1' raises CurrentAmount by 100
                    // and leaves EnableAmount as it is, while any other value lowers both
                    // CurrentAmount and EnableAmount by 100.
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

        /// <summary>
        /// Strategy info is fetched only when it is missing. An error shows a message box, but
        /// IsInited is still set back to true.
        /// </summary>
        private async Task Init()
        {
            if (StrategyInfo == null)
            {
                await RefreshStrategyInfo();
            }

            IsInited = false;
            var detailResult = await ShowSchemeDetailInfos();

            if (detailResult.HasError)
            {
                MessageBox.Error(detailResult.ErrorInfo, "错误");
            }

            IsInited = true;
        }

        private async Task RefreshStrategyInfo()
        {
            await QueryStrategyInfo();
        }

        private void RefreshAll()
        {
            // Both collections are cleared here because the loads append to them rather than
            // replace them.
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
            // LoadAll runs off the calling thread, and IsIdle is set false before it starts.
            TaskHelper.Run(new Action(LoadAll));
        }

        private void OnRefresh()
        {
            RefreshAll();
        }

        private void LoadAll()
        {
            // WaitAll blocks this background thread until both loads end, and it rethrows any
            // failure as an AggregateException.
            Task.WaitAll(Task.Run(() => LoadHisIncomeInfos()), Task.Run(() => RefreshIncomeInfos()));
        }

        private void SetSellDirection(DayTradeStrategySchemeCodeInfo info)
        {
            // StrategyInfo must be set. Strategy number 499 gets '3', and every other strategy
            // gets '2'.
            info.EntrustBS = StrategyInfo.StrategyNo == 499 ? '3' : '2';
        }

        private bool IsSinceStartDate(DayTradeStrategyFloatIncomeQryResponse income)
        {
            // The bound is inclusive and uses hisDetailStartDate, unlike IsSinceCompareDate, which
            // uses startDate.
            return income.InitDate >= hisDetailStartDate;
        }

        private bool IsSinceCompareDate(DayTradeStrategyFloatIncomeQryResponse income)
        {
            return income.InitDate >= startDate;
        }

        private bool IsOldSelectedSchemeDetail(StrategySchemeDetailQryResponse detail)
        {
            // Both SchemeNo and SchemeDetailNo must match, and OldSelectedSchemeDetailInfo must be
            // non-null.
            return detail.SchemeNo == OldSelectedSchemeDetailInfo.SchemeNo && detail.SchemeDetailNo == OldSelectedSchemeDetailInfo.SchemeDetailNo;
        }

        private async Task<Reply<DayTradeStrategyFloatIncomeQryResponse>> QueryFloatIncome(DayTradeStrategyFloatIncomeQryRequest request)
        {
            Reply<DayTradeStrategyFloatIncomeQryResponse> reply = await QueryDayTradeStrategyFloatIncome(request);
            if (!reply.HasError)
            {
                // Only the strategy's records dated on or after the income start date are
                // appended to IncomeInfos, which is not cleared here.
                foreach (DayTradeStrategyFloatIncomeQryResponse record in reply.Result.Where(r => r.StrategyNo == StrategyInfo.StrategyNo && IsSinceCompareDate(r)))
                {
                    IncomeInfos.Add(record);
                }
            }
            // The reply is returned unchanged, so callers still see any error. On error, nothing
            // is added.
            return reply;
        }

        /// <summary>
        /// Scheme details are reloaded before strategy info. The detail reply is not inspected, and
        /// the returned Reply is a new default instance.
        /// </summary>
        private async Task<Reply> RefreshAfterSchemeSync()
        {
            Reply result = new Reply();
            await ShowSchemeDetailInfos();
            await RefreshStrategyInfo();
            LogHelper.LogInfo("refresh data after group sync from ds success!", "DayTradeStrategyViewModel");
            return result;
        }
    }
}
