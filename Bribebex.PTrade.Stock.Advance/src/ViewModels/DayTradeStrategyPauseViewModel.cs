using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Shows the details that cannot pause and pauses the others one by one (opened by
    /// DayTradeStrategyViewModel.PauseCommand), as the withdraw dialog withdraws.
    /// </summary>
    public class DayTradeStrategyPauseViewModel : DayTradeStrategyDetailsViewModel<StrategySchemeDetailPauseRequest>
    {
        /// <summary>
        /// The dialog pauses (the screen opens it only so).
        /// </summary>
        public bool IsPause
        {
            get { return GetValue<bool>(() => IsPause); }
            set { SetValue(() => IsPause, value); }
        }

        public DayTradeStrategyPauseViewModel(bool isPause, string errorInfo, List<StrategySchemeDetailPauseRequest> pauseRequests, int toolMenuId, int strategyNo)
            : base(errorInfo, pauseRequests, toolMenuId, strategyNo)
        {
            IsPause = isPause;
        }

        protected override async Task<Reply> Send(StrategySchemeDetailPauseRequest request)
        {
            request.StrategyNo = StrategyNo;
            return await SecuUser.Api.StrategySchemeDetailPause(request);
        }

        protected override string SchemeDetailNo(StrategySchemeDetailPauseRequest request) => request.SchemeDetailNo;
    }
}
