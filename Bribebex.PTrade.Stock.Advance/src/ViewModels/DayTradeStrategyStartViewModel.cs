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
    public class DayTradeStrategyStartViewModel : DayTradeStrategyDetailsViewModel<StrategySchemeDetailBuildRequest>
    {
        public DayTradeStrategyStartViewModel(string errorInfo, List<StrategySchemeDetailBuildRequest> startRequests, int toolMenuId, int strategyNo)
            : base(errorInfo, startRequests, toolMenuId, strategyNo)
        {
        }

        protected override async Task<Reply> Send(StrategySchemeDetailBuildRequest request)
        {
            request.StrategyNo = StrategyNo;
            return await SecuUser.Api.StrategySchemeDetailBuild(request);
        }

        protected override string SchemeDetailNo(StrategySchemeDetailBuildRequest request) => request.SchemeDetailNo;
    }

    /// <summary>
    /// The start and pause dialogs of the day-trade strategy screen: the details refused before
    /// sending are shown, and OK sends the rest one by one, keeping the dialog open with each
    /// failure.
    /// </summary>
    public abstract class DayTradeStrategyDetailsViewModel<TRequest> : Plugin where TRequest : Request
    {
        private readonly List<TRequest> requests;

        private readonly int toolMenuId;

        protected int StrategyNo { get; }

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

        protected DayTradeStrategyDetailsViewModel(string errorInfo, List<TRequest> requests, int toolMenuId, int strategyNo)
        {
            ErrorInfo = errorInfo;
            IsShowErrorInfo = !string.IsNullOrEmpty(errorInfo);
            this.requests = requests;
            this.toolMenuId = toolMenuId;
            StrategyNo = strategyNo;
        }

        public ICommand OKCommand
        {
            get { return new AsyncCommand(Execute); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(() => { TryClose(false); }); }
        }

        protected abstract Task<Reply> Send(TRequest request);

        protected abstract string SchemeDetailNo(TRequest request);

        private async Task Execute()
        {
            StringBuilder errorBuilder = new StringBuilder();
            foreach (var request in requests)
            {
                request.OpEntrustWay = TradeHelper.GetMenuEntrustWay(toolMenuId, SecuUser);
                var reply = await Send(request);
                if (reply.HasError)
                {
                    errorBuilder.AppendLine(string.Format("{0}: {1}", SchemeDetailNo(request), reply.ErrorInfo));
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
