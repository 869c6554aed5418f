/*
 * Reacts to a strategy selection change or an entrust reload request on the algorithmic entrust
 * view, clearing IsIdle while async work runs. A new strategy is flagged as day-trade and/or JinNa
 * day-trade, and its parameters are loaded. Day-trade strategies also load basket data and query
 * schemes. Proportions are then recalculated.
 */
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class AlgoEntrustViewModel
    {
        #region Methods

        private async void OnSelectedStrategyChanged()
        {
            if (SelectedStrategyInfo != null)
            {
                // IsIdle stays false across every awaited load and is restored only after
                // proportions are recalculated.
                IsIdle = false;

                IsDayTradeStrategy = Service.AlgoConfigInfo.DayTradeStrategyList.Contains(SelectedStrategyInfo.StrategyId);
                IsDayTradeJinNaStrategy = DayTradeJinNaStrategyList.Contains(SelectedStrategyInfo.StrategyId);

                await LoadStrategyParameters(SelectedStrategyInfo);
                if (IsDayTradeStrategy)
                {
                    // Basket data is fetched only when none is held yet, but schemes are
                    // re-queried on every day-trade selection.
                    if (BasketInfos.Count == 0)
                    {
                        await LoadedBasketData();
                    }
                    await QueryalgorithmSchemes();
                }
                // 处理浮动的滚动位置
                if (StockInfos.Count == 0) ResetScrollPosition();

                // 重新计算占比
                CalculateProportions();

                IsIdle = true;
            }
        }

        /// <summary>
        /// 查询策略方案信息
        /// </summary>
        /// <param name="request">策略方案信息查询</param>
        /// <returns>策略方案信息查询结果</returns>
        private async Task<Reply<StrategySchemeInfoQryResponse>> QueryStrategySchemeInfoAsync(StrategySchemeInfoQryRequest request)
        {
            return await SecuUser.Api.QueryStrategySchemeInfo(request);
        }

        private async void ReloadEntrusts()
        {
            IsIdle = false;
            // Focus moves to the stock entrust grid before the refresh starts.
            FocusedElement = FocusedElement.StockEntrustGrid;
            await Service.RefreshSchemeEntrustInfos();
            IsIdle = true;
        }

        #endregion
    }
}
