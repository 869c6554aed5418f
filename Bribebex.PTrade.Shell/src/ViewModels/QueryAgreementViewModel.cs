/*
 * Lists the agreement sign records for the current securities account and withdraws the ones the
 * user selects. Refresh runs when the view opens or through RefreshCommand: it queries the records
 * through SecuUser.Api and replaces the bound collection. Withdraw takes the checked items, asks
 * the user to confirm, and drops any item whose EnableWithdrawFile is not '1'. If some items were
 * dropped, it asks again before sending a single withdraw request. On success it publishes an
 * ExistMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Text;
using Bribebex.PTrade.Core;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using ExistMessage = Bribebex.PBOXFAST.Infrastructure.ExistMessage;

namespace Bribebex.PTrade.Shell.ViewModels
{
    public class QueryAgreementViewModel : Plugin
    {
        /// <summary>
        /// Only Withdraw locks on this object, and only while it takes its snapshot of the checked
        /// records.
        /// </summary>
        private readonly object syncObj;
        private string SecuAccountName;
        /// <summary>
        /// 获取或设置 约定书签署记录查询响应
        /// </summary>
        public ObservableCollection<AgreementSignRecordQryResponse> AgreementSignRecordInfos
        {
            get => GetValue(() => AgreementSignRecordInfos);
            set => SetValue(() => AgreementSignRecordInfos, value);
        }

        /// <summary>
        /// 全选
        /// 获取或设置 全选
        /// </summary>
        public bool IsSelectedAll
        {
            get => GetValue(() => IsSelectedAll);
            // The callback copies the new value onto every item in the current collection, so one
            // check box sets or clears all rows.
            set => SetValue(() => IsSelectedAll,value,()=>
            {
                foreach (var item in AgreementSignRecordInfos)
                {
                    item.IsChecked = value;
                }
            });
        }

        /// <summary>
        /// 初始化 Bribebex.PTrade.Shell.ViewModels.QueryAgreementViewModel 类的新实例。
        /// </summary>
        public QueryAgreementViewModel()
        {
            syncObj = new object();
            // Read once, when the view model is built; it appears only in the withdraw
            // confirmation text.
            SecuAccountName = SettingService.Read<string>("SecuAccountName");
            AgreementSignRecordInfos = new ObservableCollection<AgreementSignRecordQryResponse>();
        }


        /// <summary>
        /// 打开后触发，刷新约定书签署记录。
        /// </summary>
        public override async void OnOpened() 
        {
            base.OnOpened();
            // Loads the records as soon as the view opens, after the base open handling.
            await Refresh();
        }
        /// <summary>
        /// 获取 撤回约定书Command
        /// </summary>
        public DelegateCommand WithdrawCommand => new DelegateCommand(Withdraw);

        private async void Withdraw()
        {
             var checkedList = new List<AgreementSignRecordQryResponse>();
             var canWithdraws = new List<AgreementSignRecordQryResponse>();
             lock (syncObj)
             {
                 // Takes a fixed list, so the later checks and the request work on the same items
                 // even if the user changes the checkboxes.
                 checkedList =
                     AgreementSignRecordInfos.Where(r => r.IsChecked)
                         .ToList();
             }

             if (checkedList.Count <= 0)
             {
                 Bribebex.WPF.Core.MessageBox.Warn("提示", "请选择需要撤回的约定书！");
                 return;
             }
             if (Bribebex.WPF.Core.MessageBox.Confirm($"是否确定【{SecuAccountName}】撤回选中约定书？") != Bribebex.WPF.Core.MessageBoxResult.Yes)
             {
                 return;
             }
            // Any text collected here means some selected items were rejected; the checks below
            // rely on this.
            StringBuilder warnInfo = new StringBuilder();
             warnInfo.Append(String.Empty);
             foreach (var item in checkedList)
             {
                 // Only '1' allows a withdraw. For example, with three items checked and one
                 // marked '0', warnInfo gets one line and canWithdraws gets two.
                 if (item.EnableWithdrawFile != '1')
                 {
                     warnInfo.AppendLine($"约定书编号：{item.FileNum}约定书版本：{item.FileVersion}不可撤回");
                     continue;
                 }

                 canWithdraws.Add(item);

             }
             // Every checked item was rejected, so the collected lines are shown as an error and
             // no request is sent.
             if (canWithdraws.Count == 0)
             {
                 Bribebex.WPF.Core.MessageBox.Error(warnInfo.ToString(), YKBOXResource.System);
                 return;
             }
             // Some items were rejected and others remain, so the user must accept that only the
             // remaining items are withdrawn.
             if (!string.IsNullOrEmpty(warnInfo.ToString()) && canWithdraws.Count != 0)
             {
                 if (Bribebex.WPF.Core.MessageBox.Confirm($"{warnInfo}剔除以上约定书，是否继续撤回其余约定书？") != Bribebex.WPF.Core.MessageBoxResult.Yes)
                 {
                     return;
                 };
             }
             // One request carries all remaining items together with the terminal's application
             // version.
             var req = new AgreementInfoWithdrawRequest(SecuUser)
             {
                 AgreementInfos = canWithdraws,
                 TerminalVersion = AppEnvironment.AppVersion
             };
             var result = await AgreementInfoWithdrawTask(req);
             if (result.HasError)
             {
                 Bribebex.WPF.Core.MessageBox.Error($"{result.ErrorInfo}", YKBOXResource.System);
             }
             else
             {
                 // A successful withdraw is reported through the event aggregator instead of a
                 // dialog, and the list is not refreshed here.
                 EventAggregator.GetEvent<PubSubEvent<ExistMessage>>().Publish(new ExistMessage()
                 {
                     Remark = "约定书撤回成功！"
                 });
             }
        }

        /// <summary>
        /// 刷新Command
        /// </summary>
        public AsyncCommand RefreshCommand => new AsyncCommand(Refresh);

        private async Task Refresh()
        {
            var result = await AgreementSignRecordTask();
            if (result.HasError)
            {
                Bribebex.WPF.Core.MessageBox.Error($"{result.ErrorInfo}", YKBOXResource.System);
            }
            else
            {
                // Replaces the whole collection rather than updating it in place, so bindings see
                // a new instance through SetValue.
                AgreementSignRecordInfos = new ObservableCollection<AgreementSignRecordQryResponse>(result.Result);
            }
        }

        /// <summary>
        /// 获取 查看约定书内容Command
        /// </summary>
        public DelegateCommand<AgreementSignRecordQryResponse> QueryContentCommand => new DelegateCommand<AgreementSignRecordQryResponse>(QueryContent);
        private void QueryContent(AgreementSignRecordQryResponse request)
        {
            // Opens a modal dialog showing the content of the clicked record.
            var v = new QueryAgreementContentViewModel(request);
                       WindowManager.ShowDialog(v);
        }
        /// <summary>
        /// 获取约定书签署记录查询任务
        /// </summary>
        /// <returns>约定书签署记录查询应答。</returns>
        private async Task<Reply<AgreementSignRecordQryResponse>> AgreementSignRecordTask()
        {
            // The query always sends FileSignFlag '0'.
            var request = new AgreementSignRecordQryRequest(SecuUser)
            {
                FileSignFlag = '0'
            };
            return await SecuUser.Api.QueryAgreementSignRecord(request);
        }

        private async Task<Reply<AgreementInfoWithdrawResponse>> AgreementInfoWithdrawTask(AgreementInfoWithdrawRequest request)
        {
            return await SecuUser.Api.WithdrawAgreementInfo(request);
        }
    }
}
