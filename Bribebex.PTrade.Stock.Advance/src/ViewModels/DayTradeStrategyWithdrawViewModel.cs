/*
 * Shows a confirmation for withdrawing a batch of strategy scheme detail requests, along with
 * error and message text from the caller. Confirming runs ExecuteWithdraw, which calls
 * BatchWithdraw to send each request through SecuUser.Api after stamping it with entrust way,
 * station and the close flag chosen in the view. Failures are gathered into one text. An empty
 * result closes the dialog with true and shows success; otherwise the errors are shown and the
 * dialog stays open. Cancel closes it with false.
 */
using System;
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
    public class DayTradeStrategyWithdrawViewModel : Plugin
    {
        /// <summary>
        /// Menu id from which BatchWithdraw derives each request's entrust way and op station.
        /// </summary>
        private int toolMenuId;

        /// <summary>
        /// The constructor replaces this list; BatchWithdraw sets fields on its items before
        /// sending them.
        /// </summary>
        private List<StrategySchemeDetailWithdrawRequest> withdrawRequests = new List<StrategySchemeDetailWithdrawRequest>();

        public string MessageInfo
        {
            get { return GetValue<string>(() => MessageInfo); }
            set { SetValue(() => MessageInfo, value); }
        }

        public string ErrorInfo
        {
            get { return GetValue<string>(() => ErrorInfo); }
            set { SetValue(() => ErrorInfo, value); }
        }

        /// <summary>
        /// BatchWithdraw writes this to every request as '1' when true and '0' when false.
        /// </summary>
        public bool CloseFlag
        {
            get { return GetValue<bool>(() => CloseFlag); }
            set { SetValue(() => CloseFlag, value); }
        }

        public bool IsShowErrorInfo
        {
            get { return GetValue<bool>(() => IsShowErrorInfo); }
            set { SetValue(() => IsShowErrorInfo, value); }
        }

        public bool IsShowCloseFlag
        {
            get { return GetValue<bool>(() => IsShowCloseFlag); }
            set { SetValue(() => IsShowCloseFlag, value); }
        }

        public DayTradeStrategyWithdrawViewModel(string errorInfo, string messageInfo, List<StrategySchemeDetailWithdrawRequest> withdrawRequests, int toolMenuId, int strategyNo)
        {
            this.toolMenuId = toolMenuId;
            ErrorInfo = errorInfo;
            // The error panel shows only when text was passed; null or empty hides it.
            IsShowErrorInfo = !string.IsNullOrEmpty(ErrorInfo);
            MessageInfo = messageInfo;
            this.withdrawRequests = withdrawRequests;
            // The close-flag option is offered only when strategyNo equals 499; any other number
            // hides it.
            IsShowCloseFlag = strategyNo == 499;
        }

        public ICommand OKCommand
        {
            get
            {
                return new AsyncCommand(ExecuteWithdraw);
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() => { TryClose(false); });
            }
        }

        private async Task ExecuteWithdraw()
        {
            // An empty string means every request succeeded or there were none.
            string result = await BatchWithdraw(withdrawRequests);

            if (!string.IsNullOrEmpty(result))
            {
                MessageBox.Error(result, "Error");
            }
            else
            {
                TryClose(true);
                MessageBox.Success("OK", "Success");
            }
        }

        /// <summary>
        /// Requests are sent one at a time, each awaited before the next, so error lines keep
        /// request order. Returns an empty string when nothing failed; otherwise it returns a
        /// header "total / succeeded / failed" followed by one "SchemeDetailNo: error" line per
        /// failure. Example: 5 requests with 2 failures give "5 / 3 / 2" and then two error lines.
        /// </summary>
        public async Task<string> BatchWithdraw(IList<StrategySchemeDetailWithdrawRequest> requests)
        {
            int failCount = 0;
            int successCount = 0;
            StringBuilder errorBuilder = new StringBuilder();

            foreach (var request in requests)
            {
                request.OpEntrustWay = TradeHelper.GetMenuEntrustWay(toolMenuId, SecuUser);
                request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(toolMenuId, SecuUser);
                request.CloseFlag = CloseFlag ? '1' : '0';

                var reply = await SecuUser.Api.StrategySchemeDetailWithdraw(request);

                if (reply.HasError)
                {
                    failCount++;
                    errorBuilder.AppendLine(string.Format("{0}: {1}", request.SchemeDetailNo, reply.ErrorInfo));
                }
                else
                {
                    successCount++;
                }
            }

            if (failCount > 0)
            {
                // The header is inserted at the front only after the loop, because the counts are
                // final only then.
                errorBuilder.Insert(0, string.Format("{0} / {1} / {2}", successCount + failCount, successCount, failCount) + Environment.NewLine);
            }

            return errorBuilder.ToString();
        }
    }
}
