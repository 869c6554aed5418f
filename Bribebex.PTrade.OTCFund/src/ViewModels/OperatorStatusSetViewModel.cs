/*
 * Lets a user freeze, unfreeze or delete one OTC operator. OnOpened builds the offered actions
 * from the current OperStatus, so callers must set OperatorNo and OperStatus before it runs.
 * OKCommand asks for confirmation, sends the matching request through OTCFundService and reports
 * the outcome through DialogResult. On an error reply it shows the message and stays open for
 * another try.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    public class OperatorStatusSetViewModel : Plugin
    {
        /// <summary>
        /// OperList starts empty and is filled only in OnOpened.
        /// </summary>
        public OperatorStatusSetViewModel()
        {
            OperList = new ObservableCollection<string>();
        }
        public bool? DialogResult
        {
            get => GetValue(() => DialogResult);
            set => SetValue(() => DialogResult, value);
        }
        public string OperatorNo
        {
            get => GetValue(() => OperatorNo);
            set => SetValue(() => OperatorNo, value);
        }
        public string OperatorName
        {
            get => GetValue(() => OperatorName);
            set => SetValue(() => OperatorName, value);
        }
        /// <summary>
        /// Status code read in OnOpened: '0' offers freeze and delete, '1' offers unfreeze and
        /// delete, and any other value offers no action at all.
        /// </summary>
        public char OperStatus
        {
            get => GetValue(() => OperStatus);
            set => SetValue(() => OperStatus, value);
        }
        public ObservableCollection<string> OperList
        {
            get => GetValue(() => OperList);
            set => SetValue(() => OperList, value);
        }
        /// <summary>
        /// Holds one of the OperList labels, which OKCommand compares against the same literal
        /// strings, so a label must be changed in both places at once.
        /// </summary>
        public string SelectedOper
        {
            get => GetValue(() => SelectedOper);
            set => SetValue(() => SelectedOper, value);
        }
        public override void OnOpened()
        {
            base.OnOpened();
            if(OperStatus=='0')
            {
                OperList.Add("冻结");
                OperList.Add("删除");
            }
            else if (OperStatus == '1')
            {
                OperList.Add("解冻");
                OperList.Add("删除");
            }

            // Focus is set after the action list is filled.
            this.FocusedElement = FocusedElement.FirstEditor;
        }

        public ICommand OKCommand => new DelegateCommand(async () =>
        {
            // With nothing selected, no request is sent and the dialog stays open.
            if (string.IsNullOrEmpty(this.SelectedOper))
            {
                MessageBox.Warn("请选操作。", "提示");
                return;
            }
            else if (MessageBox.Confirm(string.Format( "是否要{0}操作员{1}?", 
                this.SelectedOper, this.OperatorNo), "提示") != MessageBoxResult.Yes)
            {
                return;
            }
            // IsIdle stays false while the request runs and is set back to true only on an error
            // reply.
            this.IsIdle = false;
            var reply = new Reply();
            // Dispatches by exact label text; each helper's typed reply is stored in the base
            // Reply so one error check covers all three.
            if(this.SelectedOper=="冻结")
                reply = await this.FreezeOperatorAsync(this.OperatorNo);
            else if(this.SelectedOper == "解冻")
                reply = await this.UnfreezeOperatorAsync(this.OperatorNo);
            else if(this.SelectedOper == "删除")
                reply = await this.DelOperatorAsync(this.OperatorNo);
            // On failure DialogResult stays unset, so the user can pick again.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误");
                this.IsIdle = true;
                return;
            }
            // Only a successful reply sets DialogResult to true.
            this.DialogResult = true;
        });


        /// <summary>
        /// Cancel sends no request.
        /// </summary>
        public ICommand CancelCommand => new DelegateCommand(() => this.DialogResult = false);


        /// <summary>
        /// Builds the request from SecuUser plus the operator number and awaits the service call.
        /// </summary>
        private async Task<Reply<OTCOperatorDelResponse>> DelOperatorAsync(string operatorNo)
        {
            return await OTCFundService.Instance.Api.DelOTCOperator(
                                        new OTCOperatorDelRequest(this.SecuUser)
                                        {
                                            OperatorNo = operatorNo
                                        });
        }
        /// <summary>
        /// Same pattern as DelOperatorAsync, with the freeze request and call.
        /// </summary>
        private async Task<Reply<OTCOperatorFreezeResponse>> FreezeOperatorAsync(string operatorNo)
        {            
            return await OTCFundService.Instance.Api.FreezeOTCOperator(
                                        new OTCOperatorFreezeRequest(this.SecuUser)
                                        {
                                            OperatorNo = operatorNo
                                        });            
        }

        /// <summary>
        /// Same pattern again, with the unfreeze request and call.
        /// </summary>
        private async Task<Reply<OTCOperatorUnfreezeResponse>> UnfreezeOperatorAsync(string operatorNo)
        {            
            return await OTCFundService.Instance.Api.UnfreezeOTCOperator(
                                        new OTCOperatorUnfreezeRequest(this.SecuUser)
                                        {
                                            OperatorNo = operatorNo
                                        });
        }
    }
}
