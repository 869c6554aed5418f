using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// The algo portal that AlgoDataCenter opens when the plug-ins have started (PostInitMessage): it loads the
    /// accounts' algo data into the data centre once. Nothing of this version publishes PostInitMessage.
    /// </summary>
    public class AlgoPortal
    {
        public AlgoPortal(object userParams)
        {
            UserParams = userParams;
        }

        /// <summary>
        /// The start parameters the message carried.
        /// </summary>
        public object UserParams { get; }

        /// <summary>
        /// Loads every account's strategies, schemes, instructions, orders and deals (once, as RefreshUserStrategyList does).
        /// </summary>
        public async void InitView()
        {
            await AlgoDataCenter.Instance.RefreshUserStrategyList();
        }
    }

    /// <summary>
    /// The algo strategy manager that AlgoDataCenter.RefreshStrategyInfo reloads: it asks the counter again for the
    /// strategies of each account the data centre serves.
    /// </summary>
    public class AlgoStrategyManage
    {
        public static AlgoStrategyManage Instance { get; } = new AlgoStrategyManage();

        public async System.Threading.Tasks.Task LoadRefreshAlgoStrategyInfo()
        {
            foreach (var user in MultiAccountService.Instance.MultiSecuUsers)
            {
                await AlgoDataCenter.Instance.RefreshUserStrategyInfo(user);
            }
        }
    }
}
