/*
 * Builds the disclosure report rows shown by the finance analysis strategy view and polls the
 * status of two trade templates. AsyncQueryDisclosureReports picks one of four fact lists, sorts
 * it by current net profit, and then either hands off to AsnyQueryChooseStock when a stock code is
 * chosen, or keeps the rows that pass SearchCondition and formats them into DisclosureData entries
 * in DisclosureDataInfos. Both query methods share IsIdle as a busy flag, ResultData as the
 * selected list, and CurStockNumResult as the count line. QueryMonitorTemplateStatus and
 * QueryDisclosureTemplateStatus each ask the API for one named template and turn its answer into
 * state, prompt and trade-id fields.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 量化服务-财报分析策略视图模型
    /// </summary>
    public partial class QuantizationFinanceAnalysisStrategyViewModel : Plugin
    {
        #region 查询自带记录

        /// <summary>
        /// 异步查询披露财报信息
        /// </summary>
        private void AsyncQueryDisclosureReports()
        {
            // IsIdle works as a busy flag. A call made while another query holds it returns at
            // once and does nothing, and every exit path below sets it back to true.
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;

            string CurRankShowStr = null;
            // "简报" with gear "TOP20" reads AllData, and any other gear reads PersonalData. Any
            // other rank type reads IndustryData or ValueData. CurRankShowStr is the tag appended
            // to the end of every Summary.
            if (CurRankType == "简报")
            {
                CurRankShowStr = "yjbb";
                ResultData = CurGearsType == "TOP20" ? AllData : PersonalData;
            }
            else
            {
                CurRankShowStr = "jcgf";
                ResultData = CurGearsType == "TOP20" ? IndustryData : ValueData;
            }

            // The old rows are cleared before the null check, so a missing source list leaves the
            // view empty instead of showing the previous result.
            DisclosureDataInfos.Clear();
            if (ResultData == null)
            {
                IsIdle = true;
                return;
            }
            // List.Sort reorders the selected source list in place, so the chosen data list keeps
            // this order after the query. Any sort type other than "升序" sorts descending.
            if (CurSortType == "升序")
            {
                ResultData.Sort((x1, x2) => x1.net_profit_current.CompareTo(x2.net_profit_current));
            }
            else
            {
                // Negating CompareTo reverses the order, which puts the largest current net profit
                // first.
                ResultData.Sort((x1, x2) => -x1.net_profit_current.CompareTo(x2.net_profit_current));
            }

            //查询单个股票
            if (!string.IsNullOrWhiteSpace(CurChooseStockCode))
            {
                // IsIdle is released before the call because AsnyQueryChooseStock checks the same
                // flag and would otherwise return at once. In single-stock mode the screening
                // conditions are not applied.
                IsIdle = true;
                AsnyQueryChooseStock();
                return;
            }

            //条件查询一体化核心实现逻辑
            int CurQueryFactInfoCount = ResultData.Count;
            // The count of the whole list is both the denominator of the hit rate and the total
            // that SearchCondition uses to turn ranks into percentages.
            foreach (var item in ResultData)
            {
                if (SearchCondition(item, CurQueryFactInfoCount))
                {
                    DisclosureData dclDataInfo = new DisclosureData();
                    // Each current-period field packs the value, its current rank and its rank
                    // difference into one comma-separated string. Each "Pre" field packs the
                    // previous value and previous rank.
                    dclDataInfo.CashFlow = item.cash_flow_current + "," + item.cash_flow_real_current_rank + "," + item.cash_flow_real_rank_dif;
                    dclDataInfo.PreCashFlow = item.cash_flow_pre + "," + item.cash_flow_real_pre_rank;
                    dclDataInfo.CurrentNaps = item.naps_current + "," + item.naps_real_current_rank + "," + item.naps_real_rank_dif;
                    dclDataInfo.PreNaps = item.naps_pre + "," + item.naps_real_pre_rank;
                    dclDataInfo.CurrentNapsGrow = item.naps_grow_current.ToString("f2") + "," + item.naps_grow_real_current_rank + "," + item.naps_grow_real_rank_dif;
                    dclDataInfo.PreNapsGrow = item.naps_grow_pre.ToString("f2") + "," + item.naps_grow_real_pre_rank;
                    // Net profit is divided by 100000000 and shown with three decimals, so
                    // 250000000 becomes "2.500". Operating revenue below uses the same divisor but
                    // two decimals.
                    dclDataInfo.NetProfit = (item.net_profit_current / 100000000).ToString("f3") + "," + item.net_profit_real_current_rank + "," + item.net_profit_real_rank_dif;
                    dclDataInfo.PreNetProfit = (item.net_profit_pre / 100000000).ToString("f3") + "," + item.net_profit_real_pre_rank;
                    dclDataInfo.NetProfitGrow = item.net_profit_grow_current.ToString("f2") + "," + item.net_profit_grow_real_current_rank + "," + item.net_profit_grow_real_rank_dif;
                    dclDataInfo.PreNetProfitGrow = item.net_profit_grow_pre.ToString("f2") + "," + item.net_profit_grow_real_pre_rank;
                    dclDataInfo.NetProfitGrowLast = item.net_profit_grow_last.ToString();
                    dclDataInfo.OperatingRevenue = (item.operating_revenue_current / 100000000).ToString("f2") + "," + item.operating_revenue_real_current_rank + "," + item.operating_revenue_real_rank_dif;
                    dclDataInfo.PreOperatingRevenue = (item.operating_revenue_pre / 100000000).ToString("f2") + "," + item.operating_revenue_real_pre_rank;
                    dclDataInfo.OperatingRevenueGrow = item.operating_revenue_grow_current.ToString("f2") + "," + item.operating_revenue_grow_real_current_rank + "," + item.operating_revenue_grow_real_rank_dif;
                    dclDataInfo.PreOperatingRevenueGrow = item.operating_revenue_grow_pre.ToString("f2") + "," + item.operating_revenue_grow_real_pre_rank; ;
                    dclDataInfo.OperatingRevenueGrowLast = item.operating_revenue_grow_last.ToString();
                    dclDataInfo.ROE = item.roe_current.ToString("f2") + "," + item.roe_real_current_rank + "," + item.roe_real_rank_dif;
                    dclDataInfo.PreROE = item.roe_pre.ToString("f2") + "," + item.roe_real_pre_rank;
                    dclDataInfo.StockCode = item.stock_code;
                    dclDataInfo.StockName = item.stock_name;
                    // Summary starts with naps_current. It then adds six GetRankLevel results
                    // joined with no separator, in the order revenue, revenue growth, net profit,
                    // net profit growth, ROE and cash flow. After those come the two "last" growth
                    // values, CurReturnQY, the gear and the rank tag. Full-width commas separate
                    // the groups, and an ASCII comma separates the two growth values.
                    dclDataInfo.Summary = item.naps_current + "，" + GetRankLevel(item.operating_revenue_current_rank) + GetRankLevel(item.operating_revenue_grow_current_rank) + GetRankLevel(item.net_profit_current_rank) + GetRankLevel(item.net_profit_grow_current_rank) + GetRankLevel(item.roe_current_rank) + GetRankLevel(item.cash_flow_current_rank) + "，" + item.operating_revenue_grow_last + "," + item.net_profit_grow_last + "，" + CurReturnQY + "，" + CurGearsType + "，" + CurRankShowStr;

                    DisclosureDataInfos.Add(dclDataInfo);
                }
            }
            // The hit rate is kept rows over all rows, formatted as a percentage, so 30 of 200
            // gives 0.15. With an empty list the double division 0/0 yields NaN rather than
            // throwing.
            string returnStr = ((Double)DisclosureDataInfos.Count / CurQueryFactInfoCount).ToString("P");
            CurStockNumResult = "条件查询结果：" + DisclosureDataInfos.Count + "只，较全部股票入围率:" + returnStr;

            IsIdle = true;
        }

        /// <summary>
        /// 查询单个个股
        /// </summary>
        private void AsnyQueryChooseStock()
        {
            // The same busy guard as in the multi-row query applies. When that query hands off
            // here, it has already released the flag.
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;

            // Source selection and sorting repeat the multi-row query, so a direct call shows
            // matches in the same order and reads the same list.
            string CurRankShowStr = null;
            if (CurRankType == "简报")
            {
                CurRankShowStr = "yjbb";
                ResultData = CurGearsType == "TOP20" ? AllData : PersonalData;
            }
            else
            {
                CurRankShowStr = "jcgf";
                ResultData = CurGearsType == "TOP20" ? IndustryData : ValueData;
            }

            DisclosureDataInfos.Clear();
            if (ResultData == null)
            {
                IsIdle = true;
                return;
            }
            if (CurSortType == "升序")
            {
                ResultData.Sort((x1, x2) => x1.net_profit_current.CompareTo(x2.net_profit_current));
            }
            else
            {
                ResultData.Sort((x1, x2) => -x1.net_profit_current.CompareTo(x2.net_profit_current));
            }

            int CurQueryFactInfoCount = ResultData.Count;
            foreach (var item in ResultData)
            {
                // A row is formatted for every item before the code test below, and only the
                // matching rows are kept.
                DisclosureData dclDataInfo = new DisclosureData();
                dclDataInfo.CashFlow = item.cash_flow_current + "," + item.cash_flow_real_current_rank + "," + item.cash_flow_real_rank_dif;
                dclDataInfo.PreCashFlow = item.cash_flow_pre + "," + item.cash_flow_real_pre_rank;
                dclDataInfo.CurrentNaps = item.naps_current + "," + item.naps_real_current_rank + "," + item.naps_real_rank_dif;
                dclDataInfo.PreNaps = item.naps_pre + "," + item.naps_real_pre_rank;
                dclDataInfo.CurrentNapsGrow = item.naps_grow_current.ToString("f2") + "," + item.naps_grow_real_current_rank + "," + item.naps_grow_real_rank_dif;
                dclDataInfo.PreNapsGrow = item.naps_grow_pre.ToString("f2") + "," + item.naps_grow_real_pre_rank;
                dclDataInfo.NetProfit = (item.net_profit_current / 100000000).ToString("f3") + "," + item.net_profit_real_current_rank + "," + item.net_profit_real_rank_dif;
                dclDataInfo.PreNetProfit = (item.net_profit_pre / 100000000).ToString("f3") + "," + item.net_profit_real_pre_rank;
                dclDataInfo.NetProfitGrow = item.net_profit_grow_current.ToString("f2") + "," + item.net_profit_grow_real_current_rank + "," + item.net_profit_grow_real_rank_dif;
                dclDataInfo.PreNetProfitGrow = item.net_profit_grow_pre.ToString("f2") + "," + item.net_profit_grow_real_pre_rank;
                dclDataInfo.NetProfitGrowLast = item.net_profit_grow_last.ToString();
                dclDataInfo.OperatingRevenue = (item.operating_revenue_current / 100000000).ToString("f2") + "," + item.operating_revenue_real_current_rank + "," + item.operating_revenue_real_rank_dif;
                dclDataInfo.PreOperatingRevenue = (item.operating_revenue_pre / 100000000).ToString("f2") + "," + item.operating_revenue_real_pre_rank;
                dclDataInfo.OperatingRevenueGrow = item.operating_revenue_grow_current.ToString("f2") + "," + item.operating_revenue_grow_real_current_rank + "," + item.operating_revenue_grow_real_rank_dif;
                dclDataInfo.PreOperatingRevenueGrow = item.operating_revenue_grow_pre.ToString("f2") + "," + item.operating_revenue_grow_real_pre_rank; ;
                dclDataInfo.OperatingRevenueGrowLast = item.operating_revenue_grow_last.ToString();
                dclDataInfo.ROE = item.roe_current.ToString("f2") + "," + item.roe_real_current_rank + "," + item.roe_real_rank_dif;
                dclDataInfo.PreROE = item.roe_pre.ToString("f2") + "," + item.roe_real_pre_rank;
                dclDataInfo.StockCode = item.stock_code;
                dclDataInfo.StockName = item.stock_name;
                dclDataInfo.Summary = item.naps_current + "，" + GetRankLevel(item.operating_revenue_current_rank) + GetRankLevel(item.operating_revenue_grow_current_rank) + GetRankLevel(item.net_profit_current_rank) + GetRankLevel(item.net_profit_grow_current_rank) + GetRankLevel(item.roe_current_rank) + GetRankLevel(item.cash_flow_current_rank) + "，" + item.operating_revenue_grow_last + "," + item.net_profit_grow_last + "，" + CurReturnQY + "，" + CurGearsType + "，" + CurRankShowStr;

                // A row is kept when its stock code contains the selected code. Rows of other
                // stocks are skipped.
                if (item.stock_code.Contains(CurChooseStockCode))
                {
                    DisclosureDataInfos.Add(dclDataInfo);
                }
            }
            // The rate still divides by the whole list. One match among 4000 rows gives 0.00025,
            // which shows as a very small percentage.
            string returnStr = ((Double)DisclosureDataInfos.Count / CurQueryFactInfoCount).ToString("P");
            CurStockNumResult = "条件查询结果：" + DisclosureDataInfos.Count + "只，较全部股票入围率:" + returnStr;

            IsIdle = true;
        }
        #endregion

        #region 策略定期查询逻辑

        /// <summary>
        /// 查询监控策略状态
        /// </summary>
        private void QueryMonitorTemplateStatus()
        {
            // The quarter list is needed to map the running trade's name to a quarter. When the
            // list is empty, the method reports an error and makes no API call.
            if (DisclosureQuarterInfos.Count <= 0)
            {
                IsCanModify = false;
                MonitorState = "error";
                MonitorPrompt = "查询季度信息错误";
                return;
            }

            // The monitor template is looked up by the fixed name "Trade_hist_fact_quarter_jcgf",
            // with null passed as the second argument.
            QuantizationApiResult<TradeTemplateStatusInfo> csTemplateStatusInfo = QuantizationStatic.GetApi().TradeTemplateStatusQuery("Trade_hist_fact_quarter_jcgf", null);

            // A call only counts as successful when ErrorNo is 0 and a Result is present. Anything
            // else goes to the error branch, which shows the API's ErrorInfo.
            if (csTemplateStatusInfo.ErrorNo == 0 && csTemplateStatusInfo.Result != null)
            {
                MonitorState = csTemplateStatusInfo.Result.trade_status;
                // Status "1" stores the trade id and locks editing (IsCanModify false), and the
                // prompt asks the user not to modify.
                if (MonitorState == "1")
                {
                    monitorTradeId = csTemplateStatusInfo.Result.trade_id;
                    IsCanModify = false;
                    // The trade name is taken only once, while monitorTradeName is still null. The first
                    // quarter whose YQ appears in that name becomes the current quarter.
                    if (monitorTradeName == null && csTemplateStatusInfo.Result.trade_name != null && DisclosureQuarterInfos.Count > 0)
                    {
                        monitorTradeName = csTemplateStatusInfo.Result.trade_name;
                        foreach (var item in DisclosureQuarterInfos)
                        {
                            if (monitorTradeName.Contains(item.YQ))
                            {
                                CurDisclosureQuarterInfo = item;
                                // The loop stops at the first matching quarter. If no YQ occurs in
                                // the name, CurDisclosureQuarterInfo keeps its previous value.
                                break;
                            }
                        }
                    }

                    MonitorPrompt = "策略已配置 请勿修改";
                    return;
                }
                else
                {
                    // A stored trade id means the previous poll saw status "1". Clearing it marks
                    // the change, and "策略关闭" is shown for it.
                    if (monitorTradeId != null)
                    {
                        monitorTradeId = null;
                        MonitorPrompt = "策略关闭";
                    }

                    // Any prompt other than the closed message is blanked. So "策略关闭" stays through
                    // later polls, while older text such as an error message is removed.
                    if (MonitorPrompt != "策略关闭")
                    {
                        MonitorPrompt = "";
                    }
                    IsCanModify = true;
                }
            }
            else
            {
                // An API failure locks editing and sets MonitorState to "error". The ErrorInfo
                // text replaces the prompt.
                IsCanModify = false;
                MonitorState = "error";
                MonitorPrompt = csTemplateStatusInfo.ErrorInfo;
                return;
            }
        }

        /// <summary>
        /// 查询披露策略状态
        /// </summary>
        private void QueryDisclosureTemplateStatus()
        {
            // This follows the same pattern for the template "Trade_news_quarter_jcgf". It has no
            // quarter check and does not touch IsCanModify.
            QuantizationApiResult<TradeTemplateStatusInfo> csTemplateStatusInfo = QuantizationStatic.GetApi().TradeTemplateStatusQuery("Trade_news_quarter_jcgf", null);

            if (csTemplateStatusInfo.ErrorNo == 0 && csTemplateStatusInfo.Result != null)
            {
                DisclosureState = csTemplateStatusInfo.Result.trade_status;
                if (DisclosureState == "1")
                {
                    // "策略生效中" is only written when the returned trade id differs from the stored
                    // one. Repeated polls that see the same running trade leave the prompt as it
                    // is.
                    if (disclosureTradeId != csTemplateStatusInfo.Result.trade_id)
                    {
                        disclosureTradeId = csTemplateStatusInfo.Result.trade_id;
                        DisclosurePrompt = "策略生效中";
                    }
                }
                else
                {
                    // As in the monitor check, a stored id with a non-"1" status marks a change,
                    // and "策略关闭" is shown for it.
                    if (disclosureTradeId != null)
                    {
                        disclosureTradeId = null;
                        DisclosurePrompt = "策略关闭";
                    }

                    // Other prompts are blanked, so the closed message persists until the status
                    // becomes "1" with a new trade id.
                    if (DisclosurePrompt != "策略关闭")
                    {
                        DisclosurePrompt = "";
                    }
                }
            }
            else
            {
                // A failed call sets DisclosureState to "error" and shows ErrorInfo. The stored
                // trade id is left as it was.
                DisclosureState = "error";
                DisclosurePrompt = csTemplateStatusInfo.ErrorInfo;
            }
        }

        #endregion

        #region 查询条件过滤
        /// <summary>
        /// 按照添加条件进行过滤查询 也就是条件查询逻辑
        /// </summary>
        /// <param name="factInfo">类型为property类用于获取参数</param>
        /// <param name="totalCount">基于个股总数查询</param>
        /// <returns></returns>
        private bool SearchCondition(FinanceAnalysisFactInfo factInfo, int totalCount)
        {
            // With no screening conditions, every row passes.
            if (ScreenConditionDataInfos.Count > 0)
            {
                // The conditions are combined with AND. The first one a row fails returns false,
                // so later conditions are not checked for that row.
                foreach (var item in ScreenConditionDataInfos)
                {
                    double vData = 0;
                    try
                    {
                        // Reflection reads the property named by ScreenFieldValue. An unknown name
                        // makes GetProperty return null, and the following GetValue call then
                        // throws, which the catch below handles.
                        vData = Convert.ToDouble(factInfo.GetType().GetProperty(item.ScreenFieldValue).GetValue(factInfo));
                        // A NaN field value rejects the row outright rather than failing only this
                        // condition.
                        if (double.IsNaN(vData))
                        {
                            return false;
                        }
                        // Rank fields, whose keys contain "名次", become percentiles of the whole
                        // list. Rank 50 of 200 gives 50 / 200 * 100 = 25.
                        if (item.ScreenFieldKey.Contains("名次"))
                        {
                            vData = vData / totalCount * 100;
                        }
                        switch (item.ScreenFieldValue)
                        {
                            // Absolute profit and revenue amounts are scaled by 100000000 to match
                            // the displayed units. A value of 350000000 compares as 3.5.
                            case "operating_revenue_current":
                            case "operating_revenue_pre":
                            case "net_profit_current":
                            case "net_profit_pre":
                                vData /= 100000000;
                                break;
                            default:
                                break;
                        }
                    }
                    catch (Exception Exp)
                    {
                        // A lookup or conversion failure skips only this condition, so the row can
                        // still pass on the others.
                        continue;
                    }

                    // For "小于", a row is rejected when its value is below ScreenValue. For "大于",
                    // it is rejected when its value is above ScreenValue. Any other type needs
                    // exact equality. Example: "小于", ScreenValue 10 and value 8 returns false.
                    if (item.ScreenType == "小于")
                    {
                        if (vData < item.ScreenValue)
                        {
                            return false;
                        }
                    }
                    else if (item.ScreenType == "大于")
                    {
                        if (vData > item.ScreenValue)
                        {
                            return false;
                        }
                    }
                    else if (vData != item.ScreenValue)
                    {
                        return false;
                    }
                }
            }
            // The row passes when every condition was met or skipped.
            return true;
        }
        #endregion
    }
}
