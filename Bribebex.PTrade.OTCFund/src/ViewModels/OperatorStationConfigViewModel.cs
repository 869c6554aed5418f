/*
 * Dialog state for binding an operator to stations, each given by an IP address and/or a MAC
 * address. OnOpened loads the operator's current bindings into StationInfos. Add and Delete edit
 * only that local list. OK validates every row, sends the whole list in one set request, and sets
 * DialogResult to true only if the reply has no error; Cancel sets it to false. IsIdle is cleared
 * during the query and during OK, and Add and Delete do nothing while it is false.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.OTCFund.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// 操作员绑定机器ViewModel
    /// </summary>
    public class OperatorStationConfigViewModel : Plugin
    {
        #region 构造函数

        /// <summary>
        /// 初始化 <see cref="OperatorStationConfigViewModel"/> 类的新实例.
        /// </summary>
        public OperatorStationConfigViewModel(string operatorNo, string operatorName)
            : base()
        {
            OperatorNo = operatorNo;
            OperatorName = operatorName;
            // Starts with an empty collection so bindings and validation have a non-null list
            // before the query result replaces it.
            StationInfos = new ObservableCollection<TradeApi.OTCOperatorStationQryResponse>();
        }

        #endregion


        #region 依赖属性

        /// <summary>
        /// Gets or sets the Dialog result.
        /// </summary>
        /// <value>
        /// The Dialog result.
        /// </value>
        public bool? DialogResult
        {
            // Null while the dialog is in use; set to true only after a successful save, and to
            // false by Cancel.
            get { return GetValue<bool?>(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        #endregion

        /// <summary>
        /// 操作员号
        /// </summary>
        public string OperatorNo
        {
            get { return GetValue<string>(() => OperatorNo); }
            set { SetValue(() => OperatorNo, value); }
        }

        /// <summary>
        /// 操作员姓名
        /// </summary>
        public string OperatorName
        {
            get { return GetValue<string>(() => OperatorName); }
            set { SetValue(() => OperatorName, value); }
        }

        /// <summary>
        /// 操作站点信息
        /// </summary>
        public ObservableCollection<TradeApi.OTCOperatorStationQryResponse> StationInfos
        {
            get { return GetValue<ObservableCollection<TradeApi.OTCOperatorStationQryResponse>>(() => StationInfos); }
            set { SetValue(() => StationInfos, value); }
        }

        #region 命令

        /// <summary>
        /// Gets the add command.
        /// </summary>
        public ICommand AddCommand
        {
            // A new command is built on every read and no can-execute check is passed, so the
            // IsIdle gating lives inside the execute methods.
            get { return new DelegateCommand(AddCommandExecute); }
        }

        /// <summary>
        /// Gets the delete command.
        /// </summary>
        public ICommand DeleteCommand
        {
            // The command parameter is the row to remove; a null parameter is ignored.
            get { return new DelegateCommand<TradeApi.OTCOperatorStationQryResponse>(DeleteCommandExecute); }
        }

        /// <summary>
        /// Gets the ok command.
        /// </summary>
        public ICommand OKCommand
        {
            get { return new DelegateCommand(OKCommandExecute); }
        }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return new DelegateCommand(CancelCommandExecute); }
        }

        #endregion

        /// <summary>
        /// Executes <see cref="OnOpened"/>
        /// </summary>
        public override async void OnOpened()
        {
            base.OnOpened();
            // Marks the view model busy so Add and Delete are ignored until the query finishes.
            IsIdle = false;
            await QueryOperatorStationInfo();
            // The query returns normally even when the reply has an error, so busy is cleared on
            // that path too.
            IsIdle = true;
        }

        #region 后台命令方法

        /// <summary>
        /// Executes <see cref="AddCommand"/>.
        /// </summary>
        private void AddCommandExecute()
        {
            if (!IsIdle)
                return;
            // The new row is blank, so it fails validation until a NickName and an IP or MAC are
            // entered.
            StationInfos.Add(new TradeApi.OTCOperatorStationQryResponse());
        }

        /// <summary>
        /// Executes <see cref="DeleteCommand"/>.
        /// </summary>
        private void DeleteCommandExecute(TradeApi.OTCOperatorStationQryResponse curItem)
        {
            if (!IsIdle || curItem == null)
                return;
            // Local removal only; the server sees the change when OK sends the list without this
            // row.
            StationInfos.Remove(curItem);
        }

        /// <summary>
        /// Executes <see cref="OKCommand"/>.
        /// </summary>
        private async void OKCommandExecute()
        {
            // Busy for the whole validate-and-save sequence; each exit path below clears it.
            IsIdle = false;

            if (!VerifyMacIp())
            {
                IsIdle = true;
                return;
            }

            // ToList takes a snapshot, so the request sends every current row, unchanged ones
            // included.
            var request = new TradeApi.OTCOperatorStationSetRequest(SecuUser)
            {
                OperatorNo = OperatorNo,
                StationInfos = StationInfos.ToList()
            };
            var reply = await OTCFundService.Instance.Api.SetOTCOperatorStation(request);
            if (reply.HasError)
            {
                // On error the dialog stays open with the user's edits intact, so OK can be
                // retried.
                Bribebex.WPF.Core.MessageBox.Error(reply.ErrorInfo, Resources.Resources.Dialog_Title_Error);
                IsIdle = true;
                return;
            }
            IsIdle = true;
            // Set last, after busy has been cleared.
            DialogResult = true;

        }

        /// <summary>
        /// Executes <see cref="CancelCommand"/>.
        /// </summary>
        private void CancelCommandExecute()
        {
            DialogResult = false;
        }

        /// <summary>
        /// 绑定校验
        /// </summary>
        /// <returns></returns>
        private bool VerifyMacIp()
        {
            // Stops at the first invalid row, so each attempt reports one problem. An empty list
            // passes, and OK then sends an empty list.
            foreach (var curItem in StationInfos)
            {
                // NickName is required first because the IP and MAC messages below insert it.
                if (string.IsNullOrEmpty(curItem.NickName))
                {
                    Bribebex.WPF.Core.MessageBox.Info(Resources.Resources.OperatorStationConfig_Message_NickName, Resources.Resources.Dialog_Title_Info);
                    return false;
                }
                // At least one of IP or MAC is required, and whitespace-only counts as empty; for
                // example, IP "  " with MAC null is rejected here.
                if (string.IsNullOrEmpty(curItem.PtAuthBindIpAddress?.Trim()) && string.IsNullOrEmpty(curItem.AuthBindStation?.Trim()))
                {
                    Bribebex.WPF.Core.MessageBox.Info(Resources.Resources.OperatorStationConfig_Message_Station, Resources.Resources.Dialog_Title_Info);
                    return false;
                }
                // The IP format is checked only when the IP is non-blank; IsIP receives the
                // untrimmed value.
                if (!string.IsNullOrEmpty(curItem.PtAuthBindIpAddress?.Trim()) && !curItem.PtAuthBindIpAddress.IsIP())
                {
                    Bribebex.WPF.Core.MessageBox.Info(string.Format(Resources.Resources.OperatorStationConfig_Ip_VerifyMac_Exception, curItem.NickName), Resources.Resources.Dialog_Title_Info);
                    return false;
                }
                // The same rule applies to the MAC, so a row with a valid IP and an empty MAC
                // passes both checks.
                if (!string.IsNullOrEmpty(curItem.AuthBindStation?.Trim()) && !curItem.AuthBindStation.IsMAC())
                {
                    Bribebex.WPF.Core.MessageBox.Info(string.Format(Resources.Resources.OperatorStationConfig_Mac_VerifyMac_Exception, curItem.NickName), Resources.Resources.Dialog_Title_Info);
                    return false;
                }
            }

            return true;
        }
        #endregion


        #region 业务方法
        /// <summary>
        /// 查询绑定信息
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task QueryOperatorStationInfo()
        {
            var request = new TradeApi.OTCOperatorStationQryRequest(SecuUser)
            {
                OperatorNo = OperatorNo
            };
            var reply = await OTCFundService.Instance.Api.QueryOTCOperatorStation(request);
            if (reply.HasError)
            {
                // On error StationInfos keeps its previous contents, which is the empty initial
                // collection when the dialog opens.
                Bribebex.WPF.Core.MessageBox.Error(string.Format(Resources.Resources.ExceptionMessage_CallReturn, reply.ErrorInfo), Resources.Resources.Dialog_Title_Error);
                return;
            }

            // Swaps in a new collection rather than filling the old one; Add, Delete and OK then
            // work on this new instance.
            StationInfos = new ObservableCollection<TradeApi.OTCOperatorStationQryResponse>(reply.Result);
        }
        #endregion
    }
}
