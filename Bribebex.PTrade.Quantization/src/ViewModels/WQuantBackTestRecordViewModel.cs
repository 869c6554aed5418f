/*
 * Lists saved back-test records fetched page by page from the quantization API, and lets the user
 * refresh, rename, delete, rerun or export one, or open its result through a published message. An
 * IsIdle flag works as a busy gate: most actions return at once while it is false, clear it while
 * they work and set it again when done. Loading runs on a worker task that builds a new
 * collection, swaps it in whole and then frees the gate. Opening the view subscribes to notices,
 * so a later "OpenBackTestResultView" notice triggers a reload.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// MEF exports this class as an IPlugin under the given contract name, and NonShared makes each
    /// import get its own instance.
    /// </summary>
    [Export("WQuantBackTestRecordViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WQuantBackTestRecordViewModel : Plugin
    {
        public WQuantBackTestRecordViewModel()
            : base()
        {
            // The empty list gives bindings a collection before the first load finishes, and the
            // export switch is read once from settings here.
            BackTestRecord = new ObservableCollection<BackTestRecordData>();
            this.EnableExport = SettingService.Read<bool>("EnableExport");
        }
        public override void OnOpened()
        {
            // The subscription is made before the first load, so a notice that arrives during or
            // after loading still triggers a reload.
            EventAggregator.GetEvent<PubSubEvent<WQuantNoticeMessage>>().Subscribe(OnMessageReceived);
            UpdataBackTestRecord();
        }

        /// <summary>
        /// Parameters passed to this plugin are ignored.
        /// </summary>
        public override void UpdateParam(object param)
        {

        }
        public bool EnableExport
        {
            get { return GetValue<bool>(() => EnableExport); }
            set { SetValue(() => EnableExport, value); }
        }
        public string InfoPrompt
        {
            get { return GetValue<string>(() => InfoPrompt); }
            set { SetValue(() => InfoPrompt, value); }
        }
        public ObservableCollection<BackTestRecordData> BackTestRecord
        {
            get { return GetValue<ObservableCollection<BackTestRecordData>>(() => BackTestRecord); }
            set { SetValue(() => BackTestRecord, value); }
        }

        public BackTestRecordData CurBackTestInfo
        {
            get { return GetValue<BackTestRecordData>(() => CurBackTestInfo); }
            set { SetValue(() => CurBackTestInfo, value); }
        }

        public BackTestRecordData OldSelectTradeInfo
        {
            get { return GetValue<BackTestRecordData>(() => OldSelectTradeInfo); }
            set { SetValue(() => OldSelectTradeInfo, value); }
        }
        /// <summary>
        /// Each read of a command property builds a new DelegateCommand around its handler, and the
        /// typed ones receive the bound BackTestRecordData as their parameter.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(Refresh);
            }
        }
        public ICommand UpdataCommand
        {
            get
            {
                return new DelegateCommand<BackTestRecordData>(RenameInfoClick);
            }
        }
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand<BackTestRecordData>(DeleteRecord);
            }
        }
        public ICommand BackTestCommand
        {
            get
            {
                return new DelegateCommand<BackTestRecordData>(BackTest);
            }
        }
        public ICommand DoubleClickCommand
        {
            get
            {
                return new DelegateCommand<BackTestRecordData>(RecordClick);
            }
        }
        public ICommand ExportCommand => new DelegateCommand<BackTestRecordData>(OnExport);

        private void Refresh()
        {
            UpdataBackTestRecord();
        }

        private void DeleteRecord(BackTestRecordData obj)
        {
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;
            var result = MessageBox.Confirm("是否确认删除回测任务！", "删除");
            if (result == MessageBoxResult.Cancel)
            {
                IsIdle = true; return;
            }
            // The terminate result is ignored, so a record that is not running can still be
            // deleted, and only the delete call's ErrorNo decides whether an error is shown.
            QuantizationStatic.GetApi().TemplateBackTestTerminate(obj.BackTestId);
            QuantizationApiResult apiResult = QuantizationStatic.GetApi().TemplateBackTestDelete(obj.BackTestId);
            if (apiResult.ErrorNo != 0)
            {
                MessageBox.Error(apiResult.ErrorInfo, "删除错误");
            }
            // IsIdle must be restored before the reload, because UpdataBackTestRecord returns
            // without doing anything while the gate is closed.
            IsIdle = true;
            UpdataBackTestRecord();
        }
        private void RenameInfoClick(BackTestRecordData obj)
        {
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;
            ZALBELIXReNameViewModel rename = new ZALBELIXReNameViewModel();
            rename.BackTestID = obj.BackTestId;
            rename.OldName = obj.BackTestName;
            // Only a dialog result of true copies the new name onto the row, and the list is not
            // reloaded, so the row shows the new name directly.
            var result = WindowManager.ShowDialog(rename, null);
            if ((result.HasValue) && result.Value == true)
            {
                obj.BackTestName = rename.NewName;
            }
            IsIdle = true;
        }
        private void BackTest(BackTestRecordData obj)
        {
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;
            // A non-null static WQuantBackTestId means a back-test is already running, so only one
            // can run at a time.
            if (QuantizationStatic.WQuantBackTestId != null)
            {
                MessageBox.Info("请等待当前回测完成或终止当前回测", "提示");
                IsIdle = true; return;
            }
            // The id is claimed before the inputs are parsed, which is why the parse failure path
            // below sets it back to null.
            QuantizationStatic.WQuantBackTestId = obj.BackTestId;
            WQuantBackTestViewModel viewModel = new WQuantBackTestViewModel();
            // The rerun always uses daily frequency, whatever the record's own Frequency was.
            viewModel.CurBackTestFrequency = "day";

            // Saved capital and dates must parse, as a decimal and as "yyyy-MM-dd" (e.g.
            // "2023-01-31"); a bad value clears the running id and frees the screen.
            try
            {
                viewModel.BackTestFund = decimal.Parse(obj.BaseCapital);
                viewModel.StartDate = DateTime.ParseExact(obj.StartTime, "yyyy-MM-dd", null);
                viewModel.EndDate = DateTime.ParseExact(obj.EndTime, "yyyy-MM-dd", null);
            }
            catch (Exception ex)
            {
                QuantizationStatic.WQuantBackTestId = null;
                MessageBox.Error(ex.Message, "提示");
                IsIdle = true; return;
            }
            viewModel.BackTestID = obj.BackTestId;
            viewModel.BackTestName = "调整回测 " + obj.BackTestName;
            WindowManager.ShowWindow(viewModel, null, false, true);
            IsIdle = true;
        }
        /// <summary>
        /// This handler has no busy gate, and a null record does nothing.
        /// </summary>
        private void RecordClick(BackTestRecordData record)
        {
            if (record != null)
            {
                WQuantMessage message = new WQuantMessage();
                message.Type = "OpenBackTestResultView";
                message.Id = record.BackTestId;
                EventAggregator.GetEvent<PubSubEvent<WQuantMessage>>().Publish(message);
            }

        }

        private void OnExport(BackTestRecordData record)
        {
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;

            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "请选择文件路径";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string dir = dialog.SelectedPath;
                string errorInfo;
                // The result of the call is not used, and success is judged only by whether
                // errorInfo comes back null or empty.
                QuantizationStatic.GetApi().TemplateBackTestExport(record.BackTestId, dir, out errorInfo);

                if (string.IsNullOrEmpty(errorInfo))
                {
                    MessageBox.Success("导出成功，可在所选目录中查看回测结果", "导出成功");
                }
                else
                {
                    MessageBox.Error($"回测结果导出失败，错误信息：{errorInfo}", "删除错误");
                }
            }
            // Cancelling the folder dialog skips the export and only reopens the gate.
            IsIdle = true;
        }

        private void UpdataBackTestRecord()
        {
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;
            InfoPrompt = "";
            try
            {
                // The catch below only handles a failure to start the task, because exceptions
                // thrown inside RefreshBackTestRecord do not reach it, and the gate is reopened at
                // the end of that method.
                Task.Run(new Action(RefreshBackTestRecord));
            }
            catch (Exception ex)
            {
                InfoPrompt = ex.Message;
                IsIdle = true;
            }

        }

        private void OnMessageReceived(WQuantNoticeMessage data)
        {
            // Only this exact message text causes a reload, and all other notices are ignored.
            if (data.Message == "OpenBackTestResultView")
            {
                UpdataBackTestRecord();
            }
        }

        private void RefreshBackTestRecord()
        {
            // Pages are fetched from 1 while total_page is greater than the current page, up to 10
            // pages. For example, with total_page 15, pages 1 to 10 load, page becomes 11, and the
            // while test ends the loop.
            int page = 1;
            ObservableCollection<BackTestRecordData> backTestRecord = new ObservableCollection<BackTestRecordData>();
            do
            {
                QuantizationApiResult<TemplateBackTestListInfo> apiResult = QuantizationStatic.GetApi().TemplateBackTestListQuery("name", page.ToString());
                if (apiResult.ErrorNo == 0 && apiResult.Result != null && apiResult.Result.backtest_list != null)
                {
                    foreach (BackTestInfo info in apiResult.Result.backtest_list)
                    {
                        BackTestRecordData data = new BackTestRecordData();
                        data.IsChecked = false;
                        data.BackTestId = info.backtest_id;
                        data.BackTestName = info.name;
                        data.CreateTime = info.time;
                        data.Profit = info.algorithm_period_return;
                        data.Progress = info.speed_of_progress;
                        data.RangeTime = info.startTime + " 至 " + info.endTime;
                        data.BaseCapital = info.baseCapital;
                        data.StartTime = info.startTime;
                        data.EndTime = info.endTime;
                        // Any frequency other than "day", including null, is labelled per-minute.
                        if (info.frequency == "day")
                        {
                            data.Frequency = "每日";
                        }
                        else
                        {
                            data.Frequency = "每分钟";
                        }
                        // Every row gets the same fixed drawdown of 0.01 rather than a value from
                        // the API.
                        data.MaxDrawdown = 0.01M;
                        backTestRecord.Add(data);
                    }
                    if (apiResult.Result.total_page > page)
                    {
                        page++;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    // A failed page stops paging but keeps the rows already gathered, and shows
                    // the API's error text.
                    InfoPrompt = apiResult.ErrorInfo;
                    break;
                }
            }
            while (page <= 10);
            // An empty result shows the no-data notice only when no error text was set just above.
            if (backTestRecord.Count == 0 && string.IsNullOrEmpty(InfoPrompt))
            {
                InfoPrompt = "没有历史回测数据，请增加回测数据！";
            }
            // The previous selection is matched by BackTestId against the new rows and becomes
            // null when that id is no longer listed, while CurBackTestInfo itself is left
            // unchanged.
            OldSelectTradeInfo = CurBackTestInfo;
            if (OldSelectTradeInfo != null)
            {
                OldSelectTradeInfo = backTestRecord.FirstOrDefault(a => a.BackTestId == OldSelectTradeInfo.BackTestId);
            }


            // The whole collection is replaced through the property setter instead of being
            // updated item by item.
            BackTestRecord = backTestRecord;

            // Reopens the gate that UpdataBackTestRecord closed before it started this task.
            IsIdle = true;
        }
    }
}
