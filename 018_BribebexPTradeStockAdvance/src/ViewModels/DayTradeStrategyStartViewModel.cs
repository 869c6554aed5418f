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
    /// Shows the details that cannot start and starts the others one by one (opened by
    /// DayTradeStrategyViewModel.StartCommand), as the withdraw dialog withdraws.
    /// </summary>
    public class DayTradeStrategyStartViewModel : Plugin
    {
        private readonly List<StrategySchemeDetailBuildRequest> startRequests;

        private readonly int toolMenuId;

        private readonly int strategyNo;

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

        public DayTradeStrategyStartViewModel(string errorInfo, List<StrategySchemeDetailBuildRequest> startRequests, int toolMenuId, int strategyNo)
        {
            ErrorInfo = errorInfo;
            IsShowErrorInfo = !string.IsNullOrEmpty(errorInfo);
            this.startRequests = startRequests;
            this.toolMenuId = toolMenuId;
            this.strategyNo = strategyNo;
        }

        public ICommand OKCommand
        {
            get { return new AsyncCommand(ExecuteStart); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(() => { TryClose(false); }); }
        }

        private async Task ExecuteStart()
        {
            StringBuilder errorBuilder = new StringBuilder();
            foreach (var request in startRequests)
            {
                request.OpEntrustWay = TradeHelper.GetMenuEntrustWay(toolMenuId, SecuUser);
                request.StrategyNo = strategyNo;
                var reply = await SecuUser.Api.StrategySchemeDetailBuild(request);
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
