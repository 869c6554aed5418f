using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 智能算法统计 持仓: the position tab of SmartAlgoTradeViewModel's history group, what the selected scheme
    /// (SmartAlgoService.CurrSchemeInfo) bought and sold of each of its codes over the settings' dates, as the
    /// counter's float income query computes it (the dates of SmartAlgoQueryHisInfoViewModel's detail query).
    /// </summary>
    [Export("QuerySchemeHisPositionViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuerySchemeHisPositionViewModel : ListQueryPlugin<DayTradeStrategyFloatIncomeQryResponse>
    {
        protected override Task<Reply<DayTradeStrategyFloatIncomeQryResponse>> Query()
        {
            var scheme = SmartAlgoService.Instance.CurrSchemeInfo;
            if (scheme == null)
            {
                return Task.FromResult(new Reply<DayTradeStrategyFloatIncomeQryResponse>());
            }
            return SecuUser.Api.QueryDayTradeStrategyFloatIncome(new DayTradeStrategyFloatIncomeQryRequest(SecuUser)
            {
                StrategyNo = scheme.StrategyNo,
                SchemeNo = scheme.SchemeNo,
                BeginDate = int.Parse(SettingService.GetStartDate().ToString("yyyyMMdd")),
                EndDate = int.Parse(SettingService.GetEndDate().ToString("yyyyMMdd"))
            });
        }
    }
}
