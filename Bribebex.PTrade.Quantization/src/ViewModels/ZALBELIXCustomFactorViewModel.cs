/*
 * Drives a dialog that creates or edits one custom factor entry, and keeps five child plugins
 * pointed at the same template. The host first calls UpdateParam with six strings. That call
 * either seeds the navigation list or fetches it, and forwards argument arrays built from those
 * strings to the child plugins. OnOpened then sets the title and records the name used to detect a
 * rename. Previous and Next step around the shared list under a lock and send the new id to the
 * two wizard-factor plugins. OK runs the add or rename request on a worker task, guarded by
 * IsIdle.
 */
namespace Bribebex.PTrade.Quantization.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using QuantizationStatic = Bribebex.PTrade.Quantization.QuantizationStatic;
    using Bribebex.PTrade.Quantization.HttpRequest;
    using Bribebex.PTrade.Quantization.Models;
    using Bribebex.WPF.Core;
    using System.Threading.Tasks;
    using System.Collections;

    [Export("ZALBELIXCustomFactorViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXCustomFactorViewModel : Plugin
    {
        /// <summary>
        /// Resolves every child plugin by its export name when the object is built, so all five
        /// exist before UpdateParam forwards arguments to them.
        /// </summary>
        public ZALBELIXCustomFactorViewModel()
        {
            ZALBELIXMarketPlugin = IoC.Get<IPlugin>("ZALBELIXMarketViewModel");
            StrategyBeforeWizardFactorPlugin = IoC.Get<IPlugin>("StrategyBeforeWizardFactorPlugin");
            StrategyHandleWizardFactorPlugin = IoC.Get<IPlugin>("StrategyBeforeWizardFactorPlugin");
            ZALBELIXBlackPlugin = IoC.Get<IPlugin>("ZALBELIXBlackPlugin");
            ZALBELIXBlockPlugin = IoC.Get<IPlugin>("ZALBELIXBlockViewModel");
        }

        /// <summary>
        /// ksai市场状态插件
        /// </summary>
        public IPlugin ZALBELIXMarketPlugin
        {
            get
            {
                return GetValue(() => ZALBELIXMarketPlugin);
            }
            set
            {
                SetValue(() => ZALBELIXMarketPlugin, value);
            }
        }

        /// <summary>
        /// 策略前置因子插件
        /// </summary>
        public IPlugin StrategyBeforeWizardFactorPlugin
        {
            get
            {
                return GetValue(() => StrategyBeforeWizardFactorPlugin);
            }
            set
            {
                SetValue(() => StrategyBeforeWizardFactorPlugin, value);
            }
        }

        /// <summary>
        /// 策略后置因子插件
        /// </summary>
        public IPlugin StrategyHandleWizardFactorPlugin
        {
            get
            {
                return GetValue(() => StrategyHandleWizardFactorPlugin);
            }
            set
            {
                SetValue(() => StrategyHandleWizardFactorPlugin, value);
            }
        }

        /// <summary>
        /// 黑白名单插件
        /// </summary>
        public IPlugin ZALBELIXBlackPlugin
        {
            get
            {
                return GetValue(() => ZALBELIXBlackPlugin);
            }
            set
            {
                SetValue(() => ZALBELIXBlackPlugin, value);
            }
        }

        /// <summary>
        /// 标的屏蔽插件
        /// </summary>
        public IPlugin ZALBELIXBlockPlugin
        {
            get
            {
                return GetValue(() => ZALBELIXBlockPlugin);
            }
            set
            {
                SetValue(() => ZALBELIXBlockPlugin, value);
            }
        }

        /// <summary>
        /// 页面标题
        /// </summary>
        public string TitleName
        {
            get
            {
                return GetValue(() => TitleName);
            }
            set
            {
                SetValue(() => TitleName, value);
            }
        }

        /// <summary>
        /// 是否是新建自定义因子
        /// </summary>
        public bool IsAdd
        {
            // Chooses the title in OnOpened, the add branch of the OK worker and the early return
            // in GetTradeTemplate; a successful add clears it.
            get
            {
                return GetValue(() => IsAdd);
            }
            set
            {
                SetValue(() => IsAdd, value);
            }
        }

        /// <summary>
        /// 选中交易模版是否允许更名
        /// </summary>
        public bool IsEnableReName
        {
            // Navigation sets this to true when the chosen entry's content is "system", otherwise
            // false. GetTradeTemplate(true) then keeps only entries of that same kind in the list.
            get
            {
                return GetValue(() => IsEnableReName);
            }
            set
            {
                SetValue(() => IsEnableReName, value);
            }
        }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string InfoPrompt
        {
            get
            {
                return GetValue(() => InfoPrompt);
            }
            set
            {
                SetValue(() => InfoPrompt, value);
            }
        }

        /// <summary>
        /// 交易模版ID
        /// </summary>
        public string StrategyID
        {
            get
            {
                return GetValue(() => StrategyID);
            }
            set
            {
                SetValue(() => StrategyID, value);
            }
        }

        /// <summary>
        /// 交易模版名称
        /// </summary>
        public string StrategyName
        {
            get
            {
                return GetValue(() => StrategyName);
            }
            set
            {
                SetValue(() => StrategyName, value);
            }
        }

        /// <summary>
        /// 上一个按钮是否可用
        /// </summary>
        public bool IsPreviousEnable
        {
            get
            {
                return GetValue(() => IsPreviousEnable);
            }
            set
            {
                SetValue(() => IsPreviousEnable, value);
            }
        }

        /// <summary>
        /// 下一个按钮是否可用
        /// </summary>
        public bool IsNextEnable
        {
            get
            {
                return GetValue(() => IsNextEnable);
            }
            set
            {
                SetValue(() => IsNextEnable, value);
            }
        }

        /// <summary>
        /// 策略名称是否修改过
        /// </summary>
        public bool IsNameChanged
        {
            // OnOpened resets this to false, and only a successful rename sets it to true.
            get
            {
                return GetValue(() => IsNameChanged);
            }
            set
            {
                SetValue(() => IsNameChanged, value);
            }
        }

        /// <summary>
        /// Each read builds a new DelegateCommand; the other three commands below follow the same
        /// pattern.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(RefreshCommandExecute);
            }
        }

        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(OKCommandExecute);
            }
        }

        public ICommand PreviousCommand
        {
            get
            {
                return new DelegateCommand(PreviousCommandExecute);
            }
        }

        public ICommand NextCommand
        {
            get
            {
                return new DelegateCommand(NextCommandExecute);
            }
        }

        /// <summary>
        /// Baseline name for rename detection. OnOpened and each navigation step reset it, and a
        /// successful rename moves it forward; the OK worker sends a rename only when StrategyName
        /// differs from it.
        /// </summary>
        private string previousStrategyName;
        /// <summary>
        /// Navigation list, null until UpdateParam or GetTradeTemplate(true) fills it. Both of them
        /// replace the whole list rather than editing it in place.
        /// </summary>
        private List<ZALBELIXCommonStrategyInfo> zalbelixCommonStrategyInfoList;
        /// <summary>
        /// Guards replacing the list against the index lookups in Previous and Next, since
        /// GetTradeTemplate(true) also runs from the OK worker task.
        /// </summary>
        private readonly object strategyListLock = new object();

        /// <summary>
        /// Sets the title and the rename baseline each time the dialog opens. The list and button
        /// state come from the earlier UpdateParam call.
        /// </summary>
        public override void OnOpened()
        {
            previousStrategyName = StrategyName;
            IsNameChanged = false;
            // A new entry has no siblings to step through yet, so both navigation buttons start
            // off.
            if (IsAdd)
            {
                TitleName = "新建自定义因子";
                this.IsPreviousEnable = false;
                this.IsNextEnable = false;
            }
            else
            {
                TitleName = "编辑自定义因子";
            }
            IList<KeyValuePair<string, string>> ps = new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>("strategy_id", StrategyID) };
            // The result of this query is not kept; the navigation list is filled by UpdateParam
            // or GetTradeTemplate instead.
            QuantizationStatic.GetApi().TradeTemplateParamsQuery("cgi-bin/zalbelix_common_strategy.py", "zalbelix_common_strategy", "query_zalbelix_common_strategy_info", ps, null);
        }

        private void OKCommandExecute()
        {
            this.OKCommandSimpleThread();
        }

        private void PreviousCommandExecute()
        {
            // Both buttons go off first; GetTradeTemplate(false) at the end turns them back on
            // only if the list holds more than one entry.
            this.IsPreviousEnable = false;
            this.IsNextEnable = false;

            ZALBELIXCommonStrategyInfo newItem;
            lock (strategyListLock)
            {
                // FindIndex gives -1 when StrategyID is not in the list.
                int currentItemIndex = zalbelixCommonStrategyInfoList.FindIndex(item => item.id == StrategyID);
                int newItemIndex = currentItemIndex - 1;
                // Wraps to the last entry. With Count 4, index 0 gives 3, and an id not found (-1)
                // also gives 3.
                if (currentItemIndex <= 0)
                {
                    newItemIndex = zalbelixCommonStrategyInfoList.Count - 1;
                }
                newItem = zalbelixCommonStrategyInfoList[newItemIndex];
            }
            StrategyID = newItem.id;
            StrategyName = newItem.name;
            previousStrategyName = StrategyName;
            // Sets IsEnableReName to match the group of the new entry, which decides the filter
            // used by the next GetTradeTemplate(true).
            if (newItem.content == "system")
            {
                IsEnableReName = true;
            }
            else
            {
                IsEnableReName = false;
            }
            // Passing false sends no request and only recomputes the button state from the current
            // list.
            this.GetTradeTemplate(false);
            string[] args = new string[] { StrategyID };
            // Only the two wizard-factor plugins get the new id. The market, black-list and block
            // plugins keep the arguments they got from UpdateParam.
            StrategyBeforeWizardFactorPlugin.UpdateParam(args);
            StrategyHandleWizardFactorPlugin.UpdateParam(args);
        }

        private void NextCommandExecute()
        {
            this.IsPreviousEnable = false;
            this.IsNextEnable = false;

            ZALBELIXCommonStrategyInfo newItem;
            lock (strategyListLock)
            {
                // A missing id gives -1, and -1 + 1 lands on index 0 with no special case.
                int currentItemIndex = zalbelixCommonStrategyInfoList.FindIndex(item => item.id == StrategyID);
                int newItemIndex = currentItemIndex + 1;
                // Wraps from the last entry to the first: with Count 4, index 3 gives 0.
                if (currentItemIndex == zalbelixCommonStrategyInfoList.Count - 1)
                {
                    newItemIndex = 0;
                }
                newItem = zalbelixCommonStrategyInfoList[newItemIndex];
            }
            StrategyID = newItem.id;
            StrategyName = newItem.name;
            previousStrategyName = StrategyName;
            if (newItem.content == "system")
            {
                IsEnableReName = true;
            }
            else
            {
                IsEnableReName = false;
            }
            this.GetTradeTemplate(false);
            string[] args = new string[] { StrategyID };
            StrategyBeforeWizardFactorPlugin.UpdateParam(args);
            StrategyHandleWizardFactorPlugin.UpdateParam(args);
        }

        private void RefreshCommandExecute()
        {
            if (this.TitleName == "进行股票回测")
            {
            }
        }

        private void OKCommandSimpleThread()
        {
            // IsIdle guards against a second OK while a save is running. It is set back to true at
            // the end of the worker, or here if the task cannot be started or fails.
            if (!this.IsIdle)
                return;
            this.IsIdle = false;
            try
            {
                // The continuation runs only when the worker faults. It shows the innermost
                // exception message and reopens IsIdle; after a normal run, the worker resets
                // IsIdle itself.
                Task.Run(new Action(this.OKCommandExecuteThread)).ContinueWith(t => { MessageBox.Error(t.Exception.GetBaseException().Message, "错误"); this.IsIdle = true; }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "错误");
                this.IsIdle = true;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It either adds a new entry or, when editing, renames the
        /// entry only if the name changed; then it refreshes the list after success.
        /// </summary>
        private void OKCommandExecuteThread()
        {
            if (IsAdd)
            {
                IList<KeyValuePair<string, string>> ps = new List<KeyValuePair<string, string>>();
                ps.Add(new KeyValuePair<string, string>("action", "add_zalbelix_common_strategy"));
                // The strategyName and content values are fixed constants here, whatever entry is
                // being saved.
                ps.Add(new KeyValuePair<string, string>("strategyName", "880112买入(300/20%)"));
                ps.Add(new KeyValuePair<string, string>("id", StrategyID));
                ps.Add(new KeyValuePair<string, string>("name", StrategyName));
                ps.Add(new KeyValuePair<string, string>("content", "system"));
                var res = QuantizationStatic.GetApi().TradeTemplateParamsAdd("cgi-bin/zalbelix_common_strategy.py", "zalbelix_common_strategy", ps);
                if (res.ErrorNo != 0)
                {
                    MessageBox.Error(res.ErrorInfo, "错误");
                }
                else
                {
                    MessageBox.Info("添加成功", "提示");
                    // IsAdd must be cleared before GetTradeTemplate(true), because that method
                    // returns at once while IsAdd is true, and the list would not load.
                    IsAdd = false;
                    this.GetTradeTemplate(true);
                }
            }
            else
            {
                // If the name is unchanged, no request is sent; the worker only reopens IsIdle.
                if (this.previousStrategyName != StrategyName)
                {
                    IList<KeyValuePair<string, string>> ps = new List<KeyValuePair<string, string>>();
                    ps.Add(new KeyValuePair<string, string>("action", "add_zalbelix_common_strategy"));
                    ps.Add(new KeyValuePair<string, string>("strategyName", "880112买入(300/20%)"));
                    ps.Add(new KeyValuePair<string, string>("id", StrategyID));
                    // Only the rename path adds this task parameter; otherwise the parameters
                    // match the add request.
                    ps.Add(new KeyValuePair<string, string>("task", "query_zalbelix_common_strategy"));
                    ps.Add(new KeyValuePair<string, string>("name", StrategyName));
                    ps.Add(new KeyValuePair<string, string>("content", "system"));
                    var res = QuantizationStatic.GetApi().TradeTemplateParamsAdd("cgi-bin/zalbelix_common_strategy.py", "zalbelix_common_strategy", ps);
                    if (res.ErrorNo != 0)
                    {
                        MessageBox.Error(res.ErrorInfo, "错误");
                        // Puts the edited name back to the last saved name when the server refuses
                        // the rename.
                        StrategyName = previousStrategyName;
                    }
                    else
                    {
                        MessageBox.Info("重命名成功", "提示");
                        IsNameChanged = true;
                        // Moves the baseline forward so pressing OK again does not resend the same
                        // rename.
                        previousStrategyName = StrategyName;
                        this.GetTradeTemplate(true);
                    }
                }
            }
            // Reached only when nothing above threw; a thrown exception is handled by the
            // continuation in OKCommandSimpleThread.
            this.IsIdle = true;
        }
        /// <summary>
        /// With true, rebuilds the navigation list from the server; with false, keeps the current
        /// list. In both cases it then enables the two buttons only when more than one entry
        /// exists. It does nothing while adding.
        /// </summary>
        private void GetTradeTemplate(bool isRequestData = true)
        {
            if (IsAdd)
            {
                return;
            }
            if (isRequestData)
            {

                var result = QuantizationStatic.GetApi().TradeTemplateParamsQuery("cgi-bin/zalbelix_common_strategy.py", "zalbelix_common_strategy", "query_zalbelix_common_strategy", null, null);
                if (result.ErrorNo == 0)
                {
                    lock (strategyListLock)
                    {
                        // A fresh list replaces the old one inside the lock, so an index lookup
                        // never sees a half-filled list.
                        zalbelixCommonStrategyInfoList = new List<ZALBELIXCommonStrategyInfo>();
                        foreach (var item in result.Result.zalbelix_common_strategy_list)
                        {
                            // Keeps only entries whose kind matches IsEnableReName: "system"
                            // entries when it is true, and all other entries when it is false. On
                            // a failed query the old list stays.
                            if (item.content == "system" && IsEnableReName == true)
                            {
                                zalbelixCommonStrategyInfoList.Add(item);
                            }
                            else if (item.content != "system" && IsEnableReName == false)
                            {
                                zalbelixCommonStrategyInfoList.Add(item);
                            }
                        }
                    }
                }
            }
            // A list of 0 or 1 entries gives nothing to step to, so both buttons stay off.
            if (zalbelixCommonStrategyInfoList != null && zalbelixCommonStrategyInfoList.Count > 1)
            {
                this.IsPreviousEnable = true;
                this.IsNextEnable = true;
            }
            else
            {
                this.IsPreviousEnable = false;
                this.IsNextEnable = false;
            }
        }

        /// <summary>
        /// Expects a string array of exactly six items and ignores any other length. Item 5 holds a
        /// comma-separated id list, and items 0 to 4 are forwarded to the child plugins.
        /// </summary>
        public override void UpdateParam(object param)
        {
            string[] tradeTemplateData = param as string[];
            if (tradeTemplateData.Length == 6)
            {
                // A non-empty item 5 seeds the list locally. An empty item 5 makes
                // GetTradeTemplate(true) fetch the list from the server instead, unless IsAdd is
                // set.
                if (tradeTemplateData[5] != "")
                {
                    // Splitting a non-empty string always gives at least one part, so the length
                    // check always passes. For example, "a,b,c" gives three entries.
                    string[] tradeTemplateDataArray = tradeTemplateData[5].Split(',');
                    if (tradeTemplateDataArray.Length > 0)
                    {
                        zalbelixCommonStrategyInfoList = new List<ZALBELIXCommonStrategyInfo>();
                        foreach (var item in tradeTemplateDataArray)
                        {
                            // Seeded entries carry only an id, with an empty name and content.
                            // Stepping onto one therefore sets StrategyName to "" and
                            // IsEnableReName to false.
                            this.zalbelixCommonStrategyInfoList.Add(new ZALBELIXCommonStrategyInfo { id = item, name = "", content = "" });
                        }
                    }
                    // No request is made here; this only enables the buttons when more than one id
                    // was seeded.
                    this.GetTradeTemplate(false);
                }
                else
                {
                    this.GetTradeTemplate(true);
                }
                // Builds 18 arguments for each wizard-factor plugin. The before and handle arrays
                // differ only at positions 3, 7 and 16; positions 5, 6, 9, 10, 11 and 17 carry
                // input items 0, 1, 2, 3, 4 and 2.
                string[] args1 = new string[] { "cgi-bin/zalbelix_common_strategy.py", "zalbelix_common_strategy", "query_zalbelix_strategy_params", "zalbelix_before_strategy_params", "cgi-bin/zalbelix_common_strategy.py", tradeTemplateData[0], tradeTemplateData[1], "query_zalbelix_beforeWizardParams_source", "", tradeTemplateData[2], tradeTemplateData[3], tradeTemplateData[4], "cgi-bin/zalbelix_common_strategy.py", "zalbelix_common_strategy", "query_zalbelix_beforeWizardParams_source_label_path", "", "ksaibox_before_strategy_frame", tradeTemplateData[2] };
                string[] args2 = new string[] { "cgi-bin/zalbelix_common_strategy.py", "zalbelix_common_strategy", "query_zalbelix_strategy_params", "zalbelix_handle_strategy_params", "cgi-bin/zalbelix_common_strategy.py", tradeTemplateData[0], tradeTemplateData[1], "query_zalbelix_handleWizardParams_source", "", tradeTemplateData[2], tradeTemplateData[3], tradeTemplateData[4], "cgi-bin/zalbelix_common_strategy.py", "zalbelix_common_strategy", "query_zalbelix_beforeWizardParams_source_label_path", "", "ksaibox_handle_strategy_frame", tradeTemplateData[2] };
                StrategyBeforeWizardFactorPlugin.UpdateParam(args1);
                StrategyHandleWizardFactorPlugin.UpdateParam(args2);

                // The market and black-list plugins share one four-item array built from input
                // items 0, 3 and 4.
                string[] args3 = new string[] { tradeTemplateData[0], "zalbelix_market", tradeTemplateData[3], tradeTemplateData[4] };
                ZALBELIXMarketPlugin.UpdateParam(args3);
                ZALBELIXBlackPlugin.UpdateParam(args3);
                // The block plugin gets only input item 0, as a plain string rather than an array.
                ZALBELIXBlockPlugin.UpdateParam(tradeTemplateData[0]);
            }
        }
    }
}
