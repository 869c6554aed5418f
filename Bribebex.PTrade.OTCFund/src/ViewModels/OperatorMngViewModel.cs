/*
 * View model for a screen that lists OTC operators and launches dialogs to maintain them. Opening
 * the screen queries the operator service for the current user, and the result replaces
 * OperatorList. Each command takes the selected row, ignores a null selection, and opens a dialog
 * seeded from that row. Only the add, modify and status dialogs trigger a new query, and only when
 * they close with true.
 */
using System;
using Bribebex.TradeApi;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.Windows.Input;
using System.Threading.Tasks;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// MEF exports this class as an IPlugin under the contract name "OperatorMngViewModel", and
    /// NonShared gives each import its own instance.
    /// </summary>
    [Export("OperatorMngViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class OperatorMngViewModel: QueryPlugin
    {
        public OperatorMngViewModel()
        {
            // Starts with an empty collection so bindings have a list before the first query
            // finishes.
            this.OperatorList = new ObservableCollection<OTCOperatorQryResponse>();
        }

        public ObservableCollection<OTCOperatorQryResponse> OperatorList
        {
            get { return GetValue(() => OperatorList); }
            set { SetValue(() => OperatorList, value); }
        }

        /// <summary>
        /// The method is async void because it overrides a void method, and it loads the list only
        /// after the base open logic has run.
        /// </summary>
        public async override void OnOpened()
        {
            base.OnOpened();
            await this.OnRefresh();
        }

        protected async override Task Refresh()
        {
            var rsp = await QueryOperator();
            // On error the message is shown and the previous list is kept unchanged.
            if (rsp.HasError)
            {
                MessageBox.Error(rsp.ErrorInfo, "OTCFund.OTCFund");
            }
            else
            {
                // Swaps in a new collection through the property setter instead of editing the
                // existing items in place.
                this.OperatorList = new ObservableCollection<OTCOperatorQryResponse>(rsp.Result);
            }
        }

        /// <summary>
        /// 添加操作员
        /// </summary>
        public ICommand AddCommand
        {
            // Each read of the property builds a new DelegateCommand, and the same holds for the
            // commands below.
            get { return new DelegateCommand(this.Add); }
        }

        /// <summary>
        /// 修改操作员
        /// </summary>
        public ICommand ModifyCommand
        {
            get { return new DelegateCommand<OTCOperatorQryResponse>(this.Modify); }
        }

        /// <summary>
        /// 重置密码
        /// </summary>
        public ICommand ResetPwdCommand
        {
            get { return new DelegateCommand<OTCOperatorQryResponse>(this.ResetPwd); }
        }

        /// <summary>
        /// 设置状态
        /// </summary>
        public ICommand SetStatusCommand
        {
            get { return new DelegateCommand<OTCOperatorQryResponse>(this.SetStatus); }
        }

        /// <summary>
        /// 设置席位
        /// </summary>
        public ICommand SetStationCommand
        {
            get { return new DelegateCommand<OTCOperatorQryResponse>(this.SetStation); }
        }

        private async void Add()
        {
            var add = new OperatorSetViewModel() { IsAdd = true };

            // ShowDialog returns a nullable bool, so false and null both leave the list as it is.
            bool? showDialog = this.WindowManager.ShowDialog(add);

            if (showDialog == true)
            {
                await this.OnRefresh();
            }
        }

        private async void Modify(OTCOperatorQryResponse @operator)
        {
            if (@operator == null)
            {
                return;
            }

            // Uses the same dialog as Add, pre-filled with the row's number, name and kind and
            // switched to edit mode.
            var add = new OperatorSetViewModel()
            {
                OperatorNo = @operator.OperatorNo,
                OperatorName = @operator.OperatorName,
                OperatorKind = @operator.OperatorKind,
                IsAdd = false,
            };

            bool? showDialog = this.WindowManager.ShowDialog(add);

            if (showDialog == true)
            {
                await this.OnRefresh();
            }
        }

        private void ResetPwd(OTCOperatorQryResponse operator1)
        {
            if (operator1 == null)
            {
                return;
            }
            // Uses the same dialog again with IsReset set, but OperatorKind is not copied here.
            var add = new OperatorSetViewModel()
            {
                OperatorNo = operator1.OperatorNo,
                OperatorName = operator1.OperatorName,
                IsReset = true,
                IsAdd = false,
            };

            // The dialog result is ignored, so the list is not queried again.
            this.WindowManager.ShowDialog(add);
        }

        private async void SetStatus(OTCOperatorQryResponse @operator)
        {
            if (@operator == null)
            {
                return;
            }

            var add = new OperatorStatusSetViewModel()
            {
                OperatorNo = @operator.OperatorNo,
                OperatorName = @operator.OperatorName,
                OperStatus = @operator.OperStatus,
            };

            bool? showDialog = this.WindowManager.ShowDialog(add);

            if (showDialog == true)
            {
                await this.OnRefresh();
            }
        }

        private void SetStation(OTCOperatorQryResponse e)
        {
            if (e == null)
            {
                return;
            }

            // The station dialog receives only the operator number and name, and its result is
            // ignored.
            var operatorStationConfigViewModel = new OperatorStationConfigViewModel(e.OperatorNo, e.OperatorName);

            this.WindowManager.ShowDialog(operatorStationConfigViewModel);
        }

        private async Task<Reply<OTCOperatorQryResponse>> QueryOperator()
        {
            // The request is built from SecuUser, and the returned Reply carries the HasError,
            // ErrorInfo and Result values that Refresh checks.
            var request = new OTCOperatorQryRequest(SecuUser);
            return await OTCFundService.Instance.Api.QueryOTCOperator(request);
        }
    }
}
