using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// What the finance-analysis strategy pieces call and no piece holds, written from its callers:
    /// the running strategies' trade ids, the strategy keys, the screen fields, the rank level, the
    /// quarter, status and data queries.
    /// </summary>
    public partial class QuantizationFinanceAnalysisStrategyViewModel
    {
        // 财务策略的查询与模板类型（QueryFinanceAnalysisInfo、ExecFinanceStrategy 发送的同一类型）
        private const string FinanceAnalysisType = "公布率策略";

        // 选股方案：方案列表、方案条件的配置前缀（与导入设置页同一存储），锁定的默认方案（InitStrategy 排在首位）
        private const string StrategyCount = Constant.CurFinanceStrategyKey;
        private const string StrategyPreKey = Constant.FinanceStrategyPre;
        private const string StrategyLocked = "ZNCL";

        // 运行中的监控策略交易 id（QueryMonitorTemplateStatus 取得，StopTrade 停止）
        private string monitorTradeId;
        // 运行中的披露策略交易 id（QueryDisclosureTemplateStatus 取得，StopExecFinanceStrategy 停止）
        private string disclosureTradeId;
        // 运行中的监控策略名称，其中的季度即当前季度
        private string monitorTradeName;

        /// <summary>
        /// 筛选字段：名称为键，值为 FinanceAnalysisFactInfo 的属性名（SearchCondition 按它取值，名次按总数折成百分位）
        /// </summary>
        private List<ComboxKeyValue> GetComboboxCollectScreenField()
        {
            return new List<ComboxKeyValue>
            {
                new ComboxKeyValue { Key = "本期净资产", Value = "naps_current" },
                new ComboxKeyValue { Key = "上期净资产", Value = "naps_pre" },
                new ComboxKeyValue { Key = "本期净资产名次", Value = "naps_real_current_rank" },
                new ComboxKeyValue { Key = "本期净资产增长率", Value = "naps_grow_current" },
                new ComboxKeyValue { Key = "上期净资产增长率", Value = "naps_grow_pre" },
                new ComboxKeyValue { Key = "本期净资产增长率名次", Value = "naps_grow_real_current_rank" },
                new ComboxKeyValue { Key = "本期营业收入", Value = "operating_revenue_current" },
                new ComboxKeyValue { Key = "上期营业收入", Value = "operating_revenue_pre" },
                new ComboxKeyValue { Key = "本期营业收入名次", Value = "operating_revenue_real_current_rank" },
                new ComboxKeyValue { Key = "本期营业收入增长率", Value = "operating_revenue_grow_current" },
                new ComboxKeyValue { Key = "上期营业收入增长率", Value = "operating_revenue_grow_pre" },
                new ComboxKeyValue { Key = "本期营业收入增长率名次", Value = "operating_revenue_grow_real_current_rank" },
                new ComboxKeyValue { Key = "本期净利润", Value = "net_profit_current" },
                new ComboxKeyValue { Key = "上期净利润", Value = "net_profit_pre" },
                new ComboxKeyValue { Key = "本期净利润名次", Value = "net_profit_real_current_rank" },
                new ComboxKeyValue { Key = "本期净利润增长率", Value = "net_profit_grow_current" },
                new ComboxKeyValue { Key = "上期净利润增长率", Value = "net_profit_grow_pre" },
                new ComboxKeyValue { Key = "本期净利润增长率名次", Value = "net_profit_grow_real_current_rank" },
                new ComboxKeyValue { Key = "本期净资产收益率", Value = "roe_current" },
                new ComboxKeyValue { Key = "上期净资产收益率", Value = "roe_pre" },
                new ComboxKeyValue { Key = "本期净资产收益率名次", Value = "roe_real_current_rank" },
                new ComboxKeyValue { Key = "本期现金流", Value = "cash_flow_current" },
                new ComboxKeyValue { Key = "上期现金流", Value = "cash_flow_pre" },
                new ComboxKeyValue { Key = "本期现金流名次", Value = "cash_flow_real_current_rank" },
                new ComboxKeyValue { Key = "最新营收增长率", Value = "operating_revenue_grow_last" },
                new ComboxKeyValue { Key = "最新净利润增长率", Value = "net_profit_grow_last" },
            };
        }

        /// <summary>
        /// 所选条件类别下的字段：名称含类别的字段；没有字段含它时全部字段
        /// </summary>
        private bool FilterScreenField(ComboxKeyValue field)
        {
            var key = CurCollectScreenFieldKey ?? "";
            return field.Key.Contains(key) || !GetComboboxCollectScreenField().Exists(f => f.Key.Contains(key));
        }

        /// <summary>
        /// 百分位名次的档次：前 20% 为 1，依次到 5；摘要中每项指标一位
        /// </summary>
        private string GetRankLevel(double rank)
        {
            if (double.IsNaN(rank) || rank <= 0)
            {
                return "0";
            }
            return Math.Min(5, (int)Math.Ceiling(rank / 20)).ToString();
        }

        /// <summary>
        /// 查询各季度的披露情况，重建季度列表；keepSelection 时仍选原季度，否则选第一个
        /// </summary>
        private void RefreshDisclosureQuarterInfos(bool keepSelection)
        {
            var data = QuantizationStatic.GetApi().FinanceAnalysisInfoQuery(FinanceAnalysisType);
            if (data.ErrorNo != 0 || data.Result == null || data.Result.publ_info == null)
            {
                return;
            }
            Execute.OnUIThread(() =>
            {
                var current = keepSelection ? CurDisclosureQuarterInfo?.YQ : null;
                DisclosureQuarterInfos.Clear();
                foreach (var publ in data.Result.publ_info)
                {
                    DisclosureQuarterInfos.Add(new DisclosureQuarterInfo
                    {
                        Year = publ.Y,
                        Quarter = publ.Q,
                        YQ = publ.Y + publ.Q,
                        Stocks = publ.stocks,
                        UnpublStocks = publ.unpubl_stocks,
                        PublRate = publ.publ_rate.ToString("0.00%")
                    });
                }
                CurDisclosureQuarterInfo = DisclosureQuarterInfos.FirstOrDefault(q => q.YQ == current) ?? DisclosureQuarterInfos.FirstOrDefault();
            });
        }

        /// <summary>
        /// 可查询的报告期：季度列表中的各季度，原报告期不在其中时选第一个
        /// </summary>
        private void QueryFinanceAnalysisQuarterInfo()
        {
            Execute.OnUIThread(() =>
            {
                var current = CurQueryQuarterInfo;
                QueryQuarterInfos.Clear();
                foreach (var quarter in DisclosureQuarterInfos)
                {
                    QueryQuarterInfos.Add(new ComboxKeyValue { Key = quarter.YQ, Value = quarter.Year + "年" + quarter.Quarter + "季度" });
                }
                if (QueryQuarterInfos.Count > 0)
                {
                    CurQueryQuarterInfo = QueryQuarterInfos.Any(q => q.Key == current) ? current : QueryQuarterInfos[0].Key;
                }
            });
        }

        /// <summary>
        /// 查询报告质量因子（绩差股）监控策略和披露策略的运行状态
        /// </summary>
        private void QueryReportQualityFactor()
        {
            QueryMonitorTemplateStatus();
            QueryDisclosureTemplateStatus();
        }

        /// <summary>
        /// 换季度时列出该季度已发布、未发布的公司
        /// </summary>
        private void CurDisclosureQuarterInfo_Changed()
        {
            if (CurDisclosureQuarterInfo != null)
            {
                QueryIntelligentStockPickingList();
            }
        }

        /// <summary>
        /// 查询所选报告期的财务数据；出错时提示错误，否则提示查询时间
        /// </summary>
        private void QueryProcess()
        {
            var waiting = QueryPrompt;
            QueryFinanceAnalysisInfo();
            LastQueryTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            if (QueryPrompt == waiting || string.IsNullOrEmpty(QueryPrompt))
            {
                QueryPrompt = "查询时间：" + LastQueryTime;
            }
        }

        /// <summary>
        /// 在界面线程按条件重新生成结果列表
        /// </summary>
        private void RefreshFinanceAnalysisData()
        {
            Execute.OnUIThread(AsyncQueryDisclosureReports);
        }

        /// <summary>
        /// 清除查询到的财务数据和结果
        /// </summary>
        private void ClearAll()
        {
            AllData = PersonalData = IndustryData = ValueData = ResultData = null;
            DisclosureBasicDataList.Clear();
            DisclosureBasicDataInfos = null;
            DisclosureDataInfos.Clear();
            CurReturnQY = null;
            CurReturnPublRate = null;
            CurStockNumResult = null;
            QueryPrompt = null;
        }

        /// <summary>
        /// 把当前方案的条件连同运行仓位（启动 100，停止 0）写回用户配置文件
        /// </summary>
        private void ReWriteJsonStrategyFile(int position)
        {
            var item = CurStrategyInfo == null ? null : QuantizationStatic.UserConfig?.GetItem(StrategyPreKey + CurStrategyInfo.StrategyKey);
            item?.SetAttribute("position", position.ToString());
            SaveStrategy();
        }
    }
}
