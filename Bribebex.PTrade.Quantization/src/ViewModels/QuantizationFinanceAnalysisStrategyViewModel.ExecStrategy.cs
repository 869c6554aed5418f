/*
 * This part of the finance-analysis view model turns the current quarter's disclosure rate into
 * server-side strategy parameters, a template strategy and a trade, and it stops and removes a
 * trade by its stored ID. It also runs a set of finance queries and copies their results into the
 * bound collections and properties. Each call goes through QuantizationStatic.GetApi() in
 * sequence, and each later step runs only when the step before it reports success. Every failure
 * is shown through MessageBox.Error. The strategy methods finish by calling
 * ReWriteJsonStrategyFile, with 100 after adding and 0 after stopping.
 */
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using System;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.HttpRequest;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    public partial class QuantizationFinanceAnalysisStrategyViewModel : Plugin
    {
        /// <summary>
        /// 执行策略
        /// </summary>
        void ExecFinanceStrategy()
        {
            // Turns the percent text into a fraction: "35%" becomes "35", then 35, then 0.35. If
            // PublRate is null or is not numeric once the "%" is removed, this line throws before
            // any API call is made.
            var cur_publ_rate = double.Parse(CurDisclosureQuarterInfo.PublRate.Replace("%", "")) / 100;
            // The rate is registered under the current year-quarter key before the template is
            // created. If this fails, no template or trade is added.
            var addParamsApiResult = QuantizationStatic.GetApi().FinanceAnalysisTemplateParamsAdd("公布率策略"
                , CurDisclosureQuarterInfo.YQ, cur_publ_rate.ToString());
            if (addParamsApiResult.ErrorNo == 0)
            {
                var strategyResult = QuantizationStatic.GetApi().TradeTemplateStrategyAdd("公布率策略");
                if (strategyResult.ErrorNo == 0 && strategyResult.Result != null)
                {
                    string templateStrategyID = strategyResult.Result.strategy_id;
                    // A null or empty ID leaves this branch without adding a trade and without
                    // showing any message.
                    if (templateStrategyID != null && templateStrategyID != "")
                    {
                        // The current time is appended to make the trade name distinct. The start
                        // and end dates are both set to today.
                        var addResult = QuantizationStatic.GetApi().AddTrade("财务策略-公布率策略" + DateTime.Now.ToString(), "公布率策略", templateStrategyID
                            , DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"), null, null, "1", null, "1.0", "1.0", null);
                        if (addResult.Status == "success")
                        {
                            // Only a successful add stores the returned message in monitorTradeId.
                            monitorTradeId = addResult.Message;
                        }
                        else
                        {
                            MessageBox.Error("添加策略失败" + addResult.Message, "策略提示");
                        }
                    }
                }
                else
                {
                    MessageBox.Error("添加策略失败" + strategyResult.ErrorInfo, "策略提示");
                }
            }
            else
            {
                MessageBox.Error("设置公布率策略失败" + addParamsApiResult.ErrorInfo, "策略提示");
            }
            // This runs whatever the outcome of the steps above, so the file is rewritten even
            // after a failure.
            ReWriteJsonStrategyFile(100);

        }

        /// <summary>
        /// 停止执行策略
        /// </summary>
        void StopExecFinanceStrategy()
        {
            // Uses disclosureTradeId, not the monitorTradeId set when the strategy was executed.
            var result = QuantizationStatic.GetApi().StopTrade(disclosureTradeId);
            if (result.Status == "success")
            {
                // The trade is deleted and the ID cleared only after a successful stop. After a
                // failure the ID is kept, so the stop can be tried again.
                QuantizationStatic.GetApi().DeleteTrade(disclosureTradeId);
                disclosureTradeId = null;
                DisclosurePrompt = "";

            }
            else
            {
                MessageBox.Error("设置公布率策略失败" + result.Message, "策略提示");
            }

            // Runs on both success and failure.
            ReWriteJsonStrategyFile(0);
        }

        /// <summary>
        /// 生成json策略
        /// </summary>
        void GenJsonFinanceStrategy()
        {
            // Follows the same path as ExecFinanceStrategy, but it has no parameter step and does
            // not keep the returned trade message.
            var strategyResult = QuantizationStatic.GetApi().TradeTemplateStrategyAdd("财务策略-执行策略");
            if (strategyResult.ErrorNo == 0 && strategyResult.Result != null)
            {
                string templateStrategyID = strategyResult.Result.strategy_id;
                if (templateStrategyID != null && templateStrategyID != "")
                {
                    var addResult = QuantizationStatic.GetApi().AddTrade("财务策略-执行策略" + DateTime.Now.ToString(), "财务策略-执行策略", templateStrategyID
                        , DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"), null, null, "1", null, "1.0", "1.0", null);
                    if (addResult.Status != "success")
                    {
                        MessageBox.Error("添加策略失败" + addResult.Message, "策略提示");
                    }
                }
            }
            else
            {
                MessageBox.Error("添加策略失败" + strategyResult.ErrorInfo, "策略提示");
            }

            ReWriteJsonStrategyFile(100);
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        void QueryFinanceAnalysisInfo()
        {
            // Five queries are sent for the same quarter: one unsorted, then revenue and net
            // profit in ascending order, then both in descending order. Only the unsorted one
            // fills DisclosureBasicDataList.
            var dataSZ = QuantizationStatic.GetApi().FinanceAnalysisInfoQuery("公布率策略", CurQueryQuarterInfo, null, null);
            var dataSD = QuantizationStatic.GetApi().FinanceAnalysisInfoQuery("公布率策略", CurQueryQuarterInfo, "asc", "OperatingRevenue");
            var dataCX = QuantizationStatic.GetApi().FinanceAnalysisInfoQuery("公布率策略", CurQueryQuarterInfo, "asc", "NetProfit");
            var dataZF = QuantizationStatic.GetApi().FinanceAnalysisInfoQuery("公布率策略", CurQueryQuarterInfo, "desc", "OperatingRevenue");
            var dataHB = QuantizationStatic.GetApi().FinanceAnalysisInfoQuery("公布率策略", CurQueryQuarterInfo, "desc", "NetProfit");

            // The list is cleared before the result is checked. A failed or empty query therefore
            // leaves it empty, not stale.
            DisclosureBasicDataList.Clear();
            if (dataSZ.ErrorNo == 0 && dataSZ.Result != null && dataSZ.Result.fact_rank != null)
            {

                foreach (var item in dataSZ.Result.fact_rank)
                {
                    var newItem = new DisclosureBasicData();
                    newItem.CashFlow = item.cash_flow;
                    // The raw value is divided by 100000000, so 300000000 becomes 3.
                    // OperatingRevenue below is scaled the same way.
                    newItem.NetProfit = item.net_profit / 100000000;
                    newItem.NetProfitGrow = item.net_profit_grow;
                    newItem.OperatingRevenue = item.operating_revenue / 100000000;
                    newItem.OperatingRevenueGrow = item.operating_revenue_grow;
                    newItem.ROE = item.roe;
                    newItem.Percent = item.percent;
                    newItem.NetProfitRatio = item.net_profit_ratio;
                    newItem.CurrentNaps = item.naps;
                    newItem.CurrentNapsGrow = item.naps_grow;
                    
                    DisclosureBasicDataList.Add(newItem);

               
                }
            }
            else if (dataSZ.ErrorNo != 0)
            {
                QueryPrompt = dataSZ.ErrorInfo;
            }

            // Runs after the list has been rebuilt, whether or not the query succeeded.
            CombineCondition();

            // Each of the four sorted results writes CurReturnQY and CurReturnPublRate. The last
            // query to answer decides them, so a failure in dataHB nulls both values even if the
            // earlier queries succeeded. "P0" formats 0.35 as a whole percent, such as 35%.
            if (dataSD.ErrorNo == 0 && dataSD.Result != null)
            {
                CurReturnQY = dataSD.Result.YQ;
                CurReturnPublRate = dataSD.Result.publ_rate.ToString("P0");
                AllData = dataSD.Result.fact_info;
            }
            else if (dataSD.ErrorNo != 0)
            {
                QueryPrompt = dataSD.ErrorInfo;
                CurReturnQY = null;
                CurReturnPublRate = null;
                AllData = null;
            }
            if (dataCX.ErrorNo == 0 && dataCX.Result != null)
            {
                CurReturnQY = dataCX.Result.YQ;
                CurReturnPublRate = dataCX.Result.publ_rate.ToString("P0");
                PersonalData = dataCX.Result.fact_info;
            }
            else if (dataCX.ErrorNo != 0)
            {
                QueryPrompt = dataCX.ErrorInfo;
                CurReturnQY = null;
                CurReturnPublRate = null;
                PersonalData = null;
            }
            if (dataZF.ErrorNo == 0 && dataZF.Result != null)
            {
                CurReturnQY = dataZF.Result.YQ;
                CurReturnPublRate = dataZF.Result.publ_rate.ToString("P0");
                IndustryData = dataZF.Result.fact_info;
            }
            else if (dataZF.ErrorNo != 0)
            {
                QueryPrompt = dataZF.ErrorInfo;
                CurReturnQY = null;
                CurReturnPublRate = null;
                IndustryData = null;
            }
            if (dataHB.ErrorNo == 0 && dataHB.Result != null)
            {
                CurReturnQY = dataHB.Result.YQ;
                CurReturnPublRate = dataHB.Result.publ_rate.ToString("P0");
                ValueData = dataHB.Result.fact_info;
            }
            else if (dataHB.ErrorNo != 0)
            {
                QueryPrompt = dataHB.ErrorInfo;
                CurReturnQY = null;
                CurReturnPublRate = null;
                ValueData = null;
            }
            // A prompt equal to this success text is cleared, so QueryPrompt stays non-empty only
            // for other messages.
            if (QueryPrompt == "请求成功")
            {
                QueryPrompt = "";
            }
            // IsIdle is set back to true before the refresh, after all five queries have returned.
            IsIdle = true;
            RefreshFinanceAnalysisData();
        }
    }
}
