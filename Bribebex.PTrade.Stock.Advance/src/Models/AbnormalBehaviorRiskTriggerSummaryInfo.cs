using System.Collections.ObjectModel;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 一组异常行为风险触发记录：取组内首条的账户、证券与指标，各条的描述作为明细
    /// </summary>
    public class AbnormalBehaviorRiskTriggerSummaryInfo : RiskTriggerInfoQryResponse
    {
        public ObservableCollection<RiskTriggerInfoQryResponse> RiskIndexDetailInfos { get => GetValue(() => RiskIndexDetailInfos); set => SetValue(() => RiskIndexDetailInfos, value); }
    }
}
