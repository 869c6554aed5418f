/*
 * Shows the user's backtest records and lets them refresh, delete, rename or re-run them. Loading
 * runs on a background task that pages through the API and swaps in a freshly built collection.
 * Every action is guarded by the inherited IsIdle flag: it is cleared on entry and set back on
 * every exit path, so a second action started meanwhile returns at once. Re-running also uses the
 * static QuantizationStatic.ZALBELIXBackTestId, which, while non-null, blocks starting another
 * backtest. The row checkboxes and the select-all box are kept in step by the two checked
 * commands.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.Windows.Input;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System;
using Bribebex.PTrade.Quantization.HttpRequest;
using TORREBEX.Log;
using System.Linq.Expressions;
using Bribebex.PTrade.Quantization.ViewModels;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// NonShared gives each opened view its own instance and its own record list.
    /// </summary>
    [Export("ZALBELIXHisBackTestViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXHisBackTestViewModel : Plugin
    {
        public ZALBELIXHisBackTestViewModel()
            : base()
        {
            // Starts empty so the grid binds to a real collection before the first load finishes.
            BackTestRecord = new ObservableCollection<BackTestRecordData>();
        }

        /// <summary>
        /// The list is loaded each time the view opens.
        /// </summary>
        public override void OnOpened()
        {
            GetQuantCallBackTestList();
        }
        #region【 定 义 】
        /// <summary>
        /// 状态提示
        /// </summary>
        public string InfoPrompt
        {
            get { return base.GetValue(() => InfoPrompt); }
            set { base.SetValue(() => InfoPrompt, value); }
        }
        /// <summary>
        /// 回测记录
        /// </summary>           
        public ObservableCollection<BackTestRecordData> BackTestRecord
        {
            get { return base.GetValue(() => BackTestRecord); }
            set { base.SetValue(() => BackTestRecord, value); }
        }
        /// <summary>
        /// 选中标志
        /// </summary>           
        public bool IsSelectedAll
        {
            get { return base.GetValue(() => IsSelectedAll); }
            set { base.SetValue(() => IsSelectedAll, value); }
        }

        #endregion

        #region【 指 令 】

        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(RefreshCommandAct);
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public ICommand UpdataCommand
        {
            get
            {
                return new DelegateCommand<BackTestRecordData>(UpdataCommandAct);
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(DeleteCommandAct);
            }
        }

        /// <summary>
        /// 回测
        /// </summary>
        public ICommand BackTestCommand
        {
            get
            {
                return new DelegateCommand<BackTestRecordData>(BackTestCommandAct);
            }
        }

        public ICommand IsCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(IsCheckedCommanct);
            }
        }


        public ICommand IsAllCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(IsAllCheckedCommanct);
            }
        }

        #endregion

        #region【 方 法 】
        /// <summary>
        /// 刷新
        /// </summary>
        private void RefreshCommandAct()
        {
            GetQuantCallBackTestList();
        }
        /// <summary>
        /// 删除
        /// </summary>
        private void DeleteCommandAct()
        {

            // Returns if another action is running; every return path below sets IsIdle back to
            // true.
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;
            bool isexistselect = false;
            // Confirms that at least one row is checked before asking the user for confirmation.
            foreach (BackTestRecordData item in BackTestRecord)
            {
                if (item.IsChecked)
                {
                    isexistselect = true;
                    break;
                }
            }

            if (!isexistselect)
            {
                MessageBox.Info("请先选择要删除的回测数据！", "系统提示");
                IsIdle = true;
                return;
            }


            // Any answer other than Yes cancels the delete.
            if (MessageBox.Confirm("确认要删除选择的回测数据吗？", "系统确认") != MessageBoxResult.Yes)
            {
                IsIdle = true;
                return;
            }

            string errorinfo = "";
            // Each checked record is first terminated and then deleted; only the delete result's
            // ErrorNo is checked.
            foreach (BackTestRecordData item in BackTestRecord)
            {
                if (item.IsChecked)
                {
                    QuantizationStatic.GetApi().TemplateBackTestTerminate(item.BackTestId); //终止

                    QuantizationApiResult result = QuantizationStatic.GetApi().TemplateBackTestDelete(item.BackTestId);//删除

                    if (result.ErrorNo != 0)
                    {
                        // Each failure replaces the previous message, so the text shown afterwards
                        // comes from the last failed delete.
                        errorinfo = result.ErrorInfo;
                    }

                }
            }

            if (errorinfo != "")
            {
                MessageBox.Error(errorinfo, "错误");
            }

            // IsIdle must be restored before the reload, because GetQuantCallBackTestList returns
            // without doing anything while IsIdle is false.
            IsIdle = true;

            GetQuantCallBackTestList();//重新列表

        }
        /// <summary>
        /// 修改名称
        /// </summary>
        /// <param name="backDataModel"></param>
        private void UpdataCommandAct(BackTestRecordData backDataModel)
        {
            if (!IsIdle)
            {
                return;
            }

            IsIdle = false;
            // The rename dialog receives the record's ID and current name and reports back through
            // NewName.
            ZALBELIXReNameViewModel vm = new ZALBELIXReNameViewModel();
            vm.BackTestID = backDataModel.BackTestId;
            vm.OldName = backDataModel.BackTestName;
            var refreshResult = base.WindowManager.ShowDialog(vm);
            // ShowDialog returns a nullable bool; only true updates the row, and only locally,
            // because no reload follows.
            if (refreshResult == true)
            {
                backDataModel.BackTestName = vm.NewName;
            }

            IsIdle = true;
        }
        /// <summary>
        /// 再次回测
        /// </summary>
        private void BackTestCommandAct(BackTestRecordData backDataModel)
        {

            if (!IsIdle)
            {
                return;
            }

            IsIdle = false;

            // A non-null static ID means a backtest is already running in this process, so only
            // one can run at a time.
            if (QuantizationStatic.ZALBELIXBackTestId != null)
            {
                MessageBox.Info("存在正在回测的记录：请等待完成或者中止！", "系统提示");
                IsIdle = true;
                return;
            }

            // The slot is claimed before the window opens, so a second click is refused at the
            // check above.
            QuantizationStatic.ZALBELIXBackTestId = backDataModel.BackTestId;

            ZALBELIXBackTestViewModel viewmodel = new ZALBELIXBackTestViewModel();

            // Reverses the label mapping done while loading: "日回测" goes back to "Day", and any
            // other label becomes "Minute".
            if (backDataModel.Frequency == "日回测")
            {
                viewmodel.CurBackTestFrequency = "Day";
            }
            else
            {
                viewmodel.CurBackTestFrequency = "Minute";
            }
           
            // The stored strings must parse: BaseCapital as a decimal and the dates in the exact
            // form yyyy-MM-dd, for example "2020-01-02".
            viewmodel.BackTestFund = decimal.Parse(backDataModel.BaseCapital);
            viewmodel.StartDate = DateTime.ParseExact(backDataModel.StartTime, "yyyy-MM-dd", null);
            viewmodel.EndDate = DateTime.ParseExact(backDataModel.EndTime, "yyyy-MM-dd", null);
            viewmodel.BackTestID = backDataModel.BackTestId;
            viewmodel.BackTestName = "再回测---" + backDataModel.BackTestName;

            // The window is shown modelessly, so this method returns and frees IsIdle while the
            // new backtest window stays open.
            base.WindowManager.ShowWindow(viewmodel, null, false);

            IsIdle = true;

        }

        /// <summary>
        /// Unchecking a row clears select-all. Checking a row sets select-all only when every row
        /// is checked. The index counts rows up to the first unchecked one, so with three rows
        /// where the second is unchecked, index stops at 1, which is not 3, and select-all stays
        /// off. An empty list gives 0 == 0.
        /// </summary>
        private void IsCheckedCommanct(bool b)
        {
            if (b == false && IsSelectedAll != b)
            {
                IsSelectedAll = b;
            }
            else if (b == true && IsSelectedAll != b)
            {
                int index = 0;
                foreach (var item in BackTestRecord)
                {
                    if (item.IsChecked == false)
                    {
                        break;
                    }
                    index++;
                }
                if (index == BackTestRecord.Count)
                {
                    IsSelectedAll = b;
                }
            }
        }

        /// <summary>
        /// Copies the select-all state to each row; it does not write IsSelectedAll itself.
        /// </summary>
        private void IsAllCheckedCommanct(bool b)
        {
            foreach (var item in BackTestRecord)
            {
                item.IsChecked = b;
            }
        }


        /// <summary>
        /// 获取回测列表
        /// </summary>
        private void GetQuantCallBackTestList()
        {
            if (!IsIdle)
            {
                return;
            }

            IsIdle = false;

            // The previous prompt is cleared before a new load starts.
            InfoPrompt = "";
            try
            {
                // The task is not awaited, so this method returns at once while IsIdle stays false
                // until the task finishes. The outer catch only sees failures in starting the
                // task.
                Task myTask2 = Task.Run(() =>
                {
                  try
                  {
                    IsSelectedAll = false;

                    // Pages are numbered from 1.
                    int pageIndex = 1;

                    // Rows are gathered in a separate collection and assigned in one step, so the
                    // bound list is replaced whole rather than growing row by row.
                    ObservableCollection<BackTestRecordData> tempRecord = new ObservableCollection<BackTestRecordData>();

                    do
                    {
                        // Requests pages of 10. The loop stops once total_page is reached, so a
                        // total_page of 3 fetches pages 1, 2 and 3 and breaks at 3. It also stops
                        // after page 10, giving at most 100 records.
                        var result = QuantizationStatic.GetApi().TemplateBackTestListQuery("10", pageIndex.ToString());

                        if (result.ErrorNo == 0 && result.Result != null && result.Result.backtest_list != null)
                        {
                            foreach (var item in result.Result.backtest_list)
                            {
                                BackTestRecordData temp = new BackTestRecordData();
                                temp.IsChecked = false;
                                temp.BackTestId = item.backtest_id;
                                temp.BackTestName = item.name;
                                temp.CreateTime = item.time;
                                temp.Profit = item.algorithm_period_return;
                                temp.Progress = item.speed_of_progress;
                                // Shown as, for example, "2020-01-02~2020-06-30"; the start and
                                // end are also kept separately for re-running.
                                temp.RangeTime = item.startTime + "~" + item.endTime;
                                temp.BaseCapital = item.baseCapital;
                                temp.StartTime = item.startTime;
                                temp.EndTime = item.endTime;
                                // Any frequency value other than "Day" is labelled as a minute
                                // backtest.
                                if (item.frequency == "Day")
                                {
                                    temp.Frequency = "日回测";
                                }
                                else
                                {
                                    temp.Frequency = "分钟回测";
                                }
                               
                                temp.MaxDrawdown = item.max_drawdown;
                                tempRecord.Add(temp);
                            }
                            if (result.Result.total_page <= pageIndex)
                            {
                                break;
                            }
                            pageIndex++;
                        }
                        else
                        {
                            // A failed page stops paging. Rows from earlier pages are still shown,
                            // but if none were gathered, the error text is replaced by the
                            // empty-list prompt below.
                            InfoPrompt = result.ErrorInfo;
                            break;
                        }

                    } while (pageIndex <= 10);

                    if (tempRecord.Count == 0)
                    {
                        InfoPrompt = "当前暂无回测记录！";
                    }

                    BackTestRecord = tempRecord;

                    // IsIdle is restored on both the success path and the exception path, so a
                    // failed load does not block later actions.
                    IsIdle = true;
                  }
                  catch (Exception ex)
                  {
                    InfoPrompt = ex.Message;
                    IsIdle = true;
                  }
                });
            }
            catch (Exception ex)
            {
                InfoPrompt = ex.Message;
                IsIdle = true;
            }
        }
        #endregion
    }
}
