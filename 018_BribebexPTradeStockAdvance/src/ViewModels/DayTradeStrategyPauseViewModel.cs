using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using DelegateCommand = Bribebex.WPF.Core.DelegateCommand;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Shows the details that cannot pause and pauses the others one by one (opened by
    /// DayTradeStrategyViewModel.PauseCommand), as the withdraw dialog withdraws.
    /// </summary>
    public class DayTradeStrategyPauseViewModel : Plugin
    {
        private readonly List<StrategySchemeDetailPauseRequest> pauseRequests;

        private readonly int toolMenuId;

        private readonly int strategyNo;

        /// <summary>
        /// The dialog pauses (the screen opens it only so).
        /// </summary>
        public bool IsPause
        {
            get { return GetValue<bool>(() => IsPause); }
            set { SetValue(() => IsPause, value); }
        }

        public string ErrorInfo
        {
            get { return GetValue<string>(() => ErrorInfo); }
            set { SetValue(() => ErrorInfo, value); }
        }

        public bool IsShowErrorInfo
        {
            get { return GetValue<bool>(() => IsShowErrorInfo); }
            set { SetValue(() => IsShowErrorInfo, value); }
        }

        public DayTradeStrategyPauseViewModel(bool isPause, string errorInfo, List<StrategySchemeDetailPauseRequest> pauseRequests, int toolMenuId, int strategyNo)
        {
            IsPause = isPause;
            ErrorInfo = errorInfo;
            IsShowErrorInfo = !string.IsNullOrEmpty(errorInfo);
            this.pauseRequests = pauseRequests;
            this.toolMenuId = toolMenuId;
            this.strategyNo = strategyNo;
        }

        public ICommand OKCommand
        {
            get { return new AsyncCommand(ExecutePause); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(() => { TryClose(false); }); }
        }

        private async Task ExecutePause()
        {
            StringBuilder errorBuilder = new StringBuilder();
            foreach (var request in pauseRequests)
            {
                request.OpEntrustWay = TradeHelper.GetMenuEntrustWay(toolMenuId, SecuUser);
                request.StrategyNo = strategyNo;
                var reply = await SecuUser.Api.StrategySchemeDetailPause(request);
                if (reply.HasError)
                {
                    errorBuilder.AppendLine(string.Format("{0}: {1}", request.SchemeDetailNo, reply.ErrorInfo));
                }
            }
            if (errorBuilder.Length > 0)
            {
                MessageBox.Error(errorBuilder.ToString(), "Error");
                return;
            }
            TryClose(true);
            MessageBox.Success("OK", "Success");
        }
    }
}
