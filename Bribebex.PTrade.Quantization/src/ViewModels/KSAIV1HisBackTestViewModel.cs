/*
 * Loads the user's template back-test records in pages of 20 and lets the user refresh, rename,
 * delete or resume them. OnOpened, refresh and delete all go through InitBackTestRecord, which
 * fetches the pages on a pool thread and then replaces BackTestRecord with a new collection. Each
 * action checks and clears the inherited IsIdle flag first and sets it back before it returns
 * normally, so a command that arrives while another is running is ignored. Row checkboxes and the
 * select-all box are kept in step by IsCheckedAction and IsAllCheckedAction. Resuming hands the
 * chosen record's fields to a back-test window and stores its id in a static field that blocks a
 * second resume.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Threading.Tasks;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.ViewModels;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a new instance for each import, exported as IPlugin under this
    /// contract name.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared), Export("KSAIV1HisBackTestViewModel", typeof(IPlugin))]
    public class KSAIV1HisBackTestViewModel : Bribebex.PTrade.Core.Plugin
    {
        public KSAIV1HisBackTestViewModel() : base()
        {
              // Starts empty so bindings have a collection before OnOpened fills it.
              BackTestRecord = new ObservableCollection<BackTestRecordData>(); 
        }

        public string InfoPrompt
        {
            get { return GetValue(() => InfoPrompt); }
            set { SetValue(() => InfoPrompt, value); }
        }

        public ObservableCollection<BackTestRecordData> BackTestRecord
        {
            get { return GetValue(() => BackTestRecord); }
            set { SetValue(() => BackTestRecord, value); }
        }

        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }

        public ICommand RefreshCommand
        {
            get
            {
                // Each read of a command property builds a new DelegateCommand around the private
                // action.
                return new DelegateCommand(new Action(RefreshAction));
            }
        }

        public ICommand UpdataCommand
        {
            get
            {
                // The parameter is the row the command was invoked on.
                return new DelegateCommand<BackTestRecordData>(new Action<BackTestRecordData>(UpdataAction));
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(new Action(DeleteAction));
            }
        }

        // 继续回测
        public ICommand BackTestCommand
        {
            get
            {
                return new DelegateCommand<BackTestRecordData>(new Action<BackTestRecordData>(BackTestAction));
            }
        }

        public ICommand IsCheckedCommand
        {
            get
            {
                // The parameter is the row checkbox's new state.
                return new DelegateCommand<bool>(new Action<bool>(IsCheckedAction));
            }
        }

        public ICommand IsAllCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(new Action<bool>(IsAllCheckedAction));
            }
        }

        public override void OnOpened()
        {
            this.InitBackTestRecord();
        }

        /// <summary>
        /// 刷新action
        /// </summary>
        private void RefreshAction()
        {
            this.InitBackTestRecord();
        }

        /// <summary>
        /// 删除action
        /// </summary>
        private void DeleteAction()
        {
            if (!base.IsIdle)
            {
                return;
            }
            base.IsIdle = false;

            // Stops at the first checked row; with none checked the user is told and nothing is
            // deleted.
            bool isAnyChecked = false;
            foreach (var child in BackTestRecord)
            {
                if (child.IsChecked)
                {
                    isAnyChecked = true;
                    break;
                }
            }
            if (!isAnyChecked)
            {
                MessageBox.Info("请勾选至少一条信息!", "提示");
                base.IsIdle = true;
                return;
            }

            // Any answer other than Yes cancels and gives the idle flag back.
            if (MessageBox.Confirm("确认删除模板回测操作？", "确认") != MessageBoxResult.Yes)
            {
                base.IsIdle = true;
                return;
            }

            // Keeps only the most recent failure text, so if two of three deletes fail only the
            // second error is shown.
            string deleteInfo = "";
            foreach (var record in BackTestRecord)
            {
                if (record.IsChecked)
                {
                    //先停止，再删除
                    QuantizationStatic.GetApi().TemplateBackTestTerminate(record.BackTestId);

                    // Only the delete's result decides failure; the terminate call's result is not
                    // checked.
                    QuantizationApiResult result = QuantizationStatic.GetApi().TemplateBackTestDelete(record.BackTestId);
                    if (result.ErrorNo != 0)
                        deleteInfo = result.ErrorInfo;
                }
            }
            if (deleteInfo != "")
                MessageBox.Error(deleteInfo, "删除失败");

            // IsIdle must be restored first, because InitBackTestRecord returns at once while the
            // flag is false and the list would not reload.
            base.IsIdle = true;
            this.InitBackTestRecord();
        }

        /// <summary>
        /// update record name
        /// </summary>
        private void UpdataAction(BackTestRecordData record)
        {
            if (!base.IsIdle)
            {
                return;
            }
            base.IsIdle = false;

            // The dialog gets the id and old name; the row is renamed locally only when ShowDialog
            // returns true, so cancel or a null result leaves it unchanged.
            KSAIV1ReNameViewModel renameView = new KSAIV1ReNameViewModel();
            renameView.BackTestID = record.BackTestId;
            renameView.OldName = record.BackTestName;
            bool? result = base.WindowManager.ShowDialog(renameView, null);
            if (result.HasValue && result == true)
            {
                record.BackTestName = renameView.NewName;
            }

            base.IsIdle = true;
        }

        /// <summary>
        /// 继续回测
        /// </summary>
        /// <param name="record"></param>
        private void BackTestAction(BackTestRecordData record)
        {
            if (!base.IsIdle)
            {
                return;
            }
            base.IsIdle = false;

            // The id lives in a static field, so it is shared across instances; a non-null value
            // means a resumed run is already open.
            if (QuantizationStatic.ZALBELIXBackTestId != null)
            {
                MessageBox.Info("请等待当前回测完成再开启新的回测!", "提示");
                base.IsIdle = true;
                return;
            }

            //避免出现模板回测键值被重置
            QuantizationStatic.ZALBELIXBackTestId = record.BackTestId;
            KSAIV1BackTestViewModel backTestView = new KSAIV1BackTestViewModel();
            // Reverses the mapping made during loading: "日" becomes "day" and any other label
            // becomes "minute".
            if (record.Frequency == "日")
                backTestView.CurBackTestFrequency = "day";
            else
                backTestView.CurBackTestFrequency = "minute";

            // These strings come straight from the loaded record; dates must be exactly eight
            // digits in year, month, day order for ParseExact to accept them.
            backTestView.BackTestFund = Decimal.Parse(record.BaseCapital);
            backTestView.StartDate = DateTime.ParseExact(record.StartTime, "yyyyMMdd", null);
            backTestView.EndDate = DateTime.ParseExact(record.EndTime, "yyyyMMdd", null);
            backTestView.BackTestID = record.BackTestId;
            backTestView.BackTestName = "继续回测：" + record.BackTestName;

            //避免弹出窗口后再点击另一项，导致进入两个回测界面
            base.WindowManager.ShowWindow(backTestView, null, false, true);
            // The flag is given back right after ShowWindow returns.
            base.IsIdle = true;
        }

        /// <summary>
        /// Keeps the select-all box consistent with the rows: unchecking any row clears it, and
        /// checking a row sets it only if every row is now checked.
        /// </summary>
        private void IsCheckedAction(bool obj)
        {
            //表示本次是设置为false，此时需要设置全选为false
            if (!obj && this.IsSelectedAll != obj)
            {
                this.IsSelectedAll = obj;
            }
            //表示本次是设置为true，需要遍历数组判断是否全部选中，再设置相应值
            else
            {
                if (obj && this.IsSelectedAll != obj)
                {
                    foreach (var record in this.BackTestRecord)
                    {
                        if (!record.IsChecked)
                        {
                            // One unchecked row is enough to leave select-all off; e.g. with three
                            // rows and only two checked, checking one of those two changes
                            // nothing.
                            return;
                        }
                    }
                    this.IsSelectedAll = obj;
                }
            }

        }

        /// <summary>
        /// Copies the select-all state onto every row; it does not set IsSelectedAll itself.
        /// </summary>
        private void IsAllCheckedAction(bool obj)
        {
            foreach (var item in this.BackTestRecord)
            {
                item.IsChecked = obj;
            }
        }

        /// <summary>
        /// 请求并初始化模板回测记录
        /// </summary>
        private void InitBackTestRecord()
        {
            // A refresh requested while a load or another action is running is dropped, not
            // queued.
            if (!base.IsIdle)
            {
                return;
            }
            base.IsIdle = false;

            // Clears any earlier error text before the new request.
            this.InfoPrompt = "";
            try
            {
                // The loop runs on a pool thread, so IsIdle stays false until it finishes; the
                // catch below only sees exceptions thrown while starting the task, and those
                // raised inside it are caught within the task, which hands IsIdle back.
                Task.Run(() =>
                {
                    try
                    {
                    // New rows arrive unchecked, so select-all is reset to match.
                    this.IsSelectedAll = false;
                    int nIndex = 1;
                    // Rows are gathered in a local collection and assigned once at the end, rather
                    // than added one by one to the bound collection from the pool thread.
                    ObservableCollection<BackTestRecordData> templateBacktestList = new ObservableCollection<BackTestRecordData>();
                    while (true)
                    {
                        // Page size is "20" and page numbers start at 1.
                        QuantizationApiResult<TemplateBackTestListInfo> result = QuantizationStatic.GetApi().TemplateBackTestListQuery("20", nIndex.ToString());
                        if (result.ErrorNo == 0 && result.Result.backtest_list != null)
                        {
                            foreach (var item in result.Result.backtest_list)
                            {
                                BackTestRecordData info = new BackTestRecordData();
                                info.IsChecked = false;
                                info.BackTestId = item.backtest_id;
                                info.BackTestName = item.name;
                                info.CreateTime = item.time;
                                info.Profit = item.algorithm_period_return;
                                info.Progress = item.speed_of_progress;
                                // Shown as the start and end strings joined with "~".
                                info.RangeTime = item.startTime + "~" + item.endTime;
                                info.BaseCapital = item.baseCapital;
                                info.StartTime = item.startTime;
                                info.EndTime = item.endTime;
                                // Any frequency other than "day", including null, is shown as
                                // minutes.
                                if (item.frequency == "day")
                                    info.Frequency = "日";
                                else
                                    info.Frequency = "分钟";
                                info.MaxDrawdown = item.max_drawdown;
                                templateBacktestList.Add(info);
                            }

                            // Stops after the last reported page; with total_page 3, pages 1, 2
                            // and 3 are read and the loop breaks when nIndex is 3.
                            if (result.Result.total_page <= nIndex)
                                break;
                            else
                                nIndex++;
                            //为了防止索引溢出，此处必须限制回测记录的查询条数
                            if (nIndex > 10)
                            {
                                // Reached after page 10 when more pages remain, so at most 10
                                // pages of 20, that is 200 records, are loaded.
                                break;
                            }
                        }
                        else
                        {
                            // A failed page, or a success with no list, shows the error text and
                            // ends the loop; rows from earlier pages are still assigned below.
                            this.InfoPrompt = result.ErrorInfo;
                            break;
                        }
                    }
                    this.BackTestRecord = templateBacktestList;
                    
                    base.IsIdle = true;
                    }
                    catch (Exception ex)
                    {
                        // An exception inside the task shows its message and gives the flag back,
                        // leaving BackTestRecord as it was.
                        this.InfoPrompt = ex.Message;
                        base.IsIdle = true;
                    }
                });
            }
            catch (Exception e)
            {
                this.InfoPrompt = e.Message;
                base.IsIdle = true;
            }
        }
    }
}
