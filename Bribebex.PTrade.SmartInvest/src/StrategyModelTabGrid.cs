/*
 * A WPF templated control that lists saved strategy models in three groups and keeps at most one
 * entry checked, tracking that entry by its key in oldSwitchKey. OnApplyTemplate subscribes to
 * AIRobotContext panels, looks up template parts, starts the first load and wires the commands.
 * InitStrategyModelIdList queries the model ids on a worker thread and fills the groups on the
 * dispatcher. The check command, the delete command and messages from the combination,
 * strategy-grid and custom-strategy panels move the checked entry and oldSwitchKey together. The
 * check command, delete and the custom-strategy message also publish the resulting key, or null,
 * on the Model panel. When the main panel closes, the key is written to user config, and a later
 * load checks the entry with that id again.
 */
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using Bribebex.Core;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using TORREBEX.WPF.Core;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// FirstStrategy, SecondStrategy, ThirdStrategy and AllStrategy are the names that
    /// OnApplyTemplate looks up with GetTemplateChild.
    /// </summary>
    [TemplatePart(Name = "FirstStrategy", Type = typeof(TabItem))]
    [TemplatePart(Name = "AllStrategy", Type = typeof(HsTabControl))]
    [TemplatePart(Name = "SecondStrategy", Type = typeof(TabItem))]
    [TemplatePart(Name = "ThirdStrategy", Type = typeof(TabItem))]
    public class StrategyModelTabGrid : ComponentBase
    {
        /// <summary>
        /// The string-typed visibility properties below use these strings as defaults, while the
        /// rest of the code assigns the same literals directly.
        /// </summary>
        public const string VisibilityVisible = "Visible";
        public const string VisibilityCollapsed = "Collapsed";

        /// <summary>
        /// Number of model ids in the last successful response. OnAddCommand refuses to add once it
        /// reaches 180. A failed load, or one with a null list, leaves the previous value in place.
        /// </summary>
        private int count = 0;
        /// <summary>
        /// Id that the add dialog receives. It is one above the last id of the last non-empty
        /// response, so it stays "1" until a load returns ids.
        /// </summary>
        private string nextStrategyModelId = "1";
        /// <summary>
        /// Incremented on every load. A response whose captured version no longer matches this
        /// field is dropped, so only the newest of several overlapping loads fills the groups.
        /// </summary>
        private int loadVersion = 0;
        /// <summary>
        /// These four template parts are looked up in OnApplyTemplate. Each is null when the
        /// template has no element of that name and type.
        /// </summary>
        Expander eSecondStrategy;
        Expander eFirstStrategy;
        Expander eThirdStrategy;
        Grid eAllStrategy;
        /// <summary>
        /// Key of the single checked model across all three groups, or null when none is checked.
        /// SaveCheckedStrategyModel stores it, OnDeleteCommand requires it, and a reload checks its
        /// entry again.
        /// </summary>
        private string oldSwitchKey;


        /// <summary>
        /// Points the default style key at this type, so the themed template for
        /// StrategyModelTabGrid is applied.
        /// </summary>
        static StrategyModelTabGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(StrategyModelTabGrid),
                new FrameworkPropertyMetadata(typeof(StrategyModelTabGrid)));

        }

        /// <summary>
        /// Gives each instance its own collections. The registered metadata defaults are single
        /// instances shared by every control of this type, so without these calls, items added by
        /// one control would appear in all of them.
        /// </summary>
        public StrategyModelTabGrid()
        {
            SetCurrentValue(AIModelCollectionProperty, new ObservableCollection<StrategyModel>());
            SetCurrentValue(AIModelCollection2Property, new ObservableCollection<StrategyModel>());
            SetCurrentValue(AIModelCollection3Property, new ObservableCollection<StrategyModel>());
        }
        /// <summary>
        /// 切换模型模型参数是否可见
        /// </summary>
        [Description("模型参数是否可见")]
        [Browsable(true)]
        public string VisibilityModel
        {
            get { return (string)GetValue(VisibilityModelProperty); }
            set { SetValue(VisibilityModelProperty, value); }
        }
        /// <summary>
        /// Collapsed by default. OnApplyTemplate sets it to Visible only when
        /// IsVisibleStrategyModel is 舍弃, and always opposite to VisibilityFunction.
        /// </summary>
        public static readonly DependencyProperty VisibilityModelProperty =
            DependencyProperty.Register("VisibilityModel", typeof(string), typeof(StrategyModelTabGrid)
                , new PropertyMetadata(VisibilityCollapsed));

        /// <summary>
        /// OnApplyTemplate copies this value from AIRobotContext.IsSmartInvestPopModelParam.
        /// </summary>
        public bool VisibilityPopModelParam
        {
            get { return (bool)GetValue(VisibilityPopModelParamProperty); }
            set { SetValue(VisibilityPopModelParamProperty, value); }
        }
        public static readonly DependencyProperty VisibilityPopModelParamProperty =
            DependencyProperty.Register("VisibilityPopModelParam", typeof(bool), typeof(StrategyModelTabGrid));

        /// <summary>
        /// 切换模型注释是否可见
        /// </summary>
        [Browsable(true)]
        [Description("注释是否可见")]
        public string VisibilityNotes
        {
            get { return (string)GetValue(VisibilityNotesProperty); }
            set { SetValue(VisibilityNotesProperty, value); }
        }
        /// <summary>
        /// Visible by default. A load that returns an error collapses it and shows the refresh
        /// button instead, and a successful load restores it.
        /// </summary>
        public static readonly DependencyProperty VisibilityNotesProperty =
            DependencyProperty.Register("VisibilityNotes", typeof(string), typeof(StrategyModelTabGrid)
                , new PropertyMetadata("Visible"));

        /// <summary>
        /// 切换模型刷新按钮是否可见
        /// </summary>
        [Description("刷新按钮是否可见")]
        [Browsable(true)]
        public string VisibilityRefresh
        {
            get { return (string)GetValue(VisibilityRefreshProperty); }
            set { SetValue(VisibilityRefreshProperty, value); }
        }
        /// <summary>
        /// Collapsed by default. It becomes visible only after a failed load, so the user can retry
        /// through RefreshCommand.
        /// </summary>
        public static readonly DependencyProperty VisibilityRefreshProperty =
            DependencyProperty.Register("VisibilityRefresh", typeof(string), typeof(StrategyModelTabGrid)
                , new PropertyMetadata(VisibilityCollapsed));


        [Description("功能按钮是否可见")]
        [Browsable(true)]
        public string VisibilityFunction
        {
            get { return (string)GetValue(VisibilityFunctionProperty); }
            set { SetValue(VisibilityFunctionProperty, value); }
        }
        /// <summary>
        /// Visible by default. OnApplyTemplate always sets it opposite to VisibilityModel.
        /// </summary>
        public static readonly DependencyProperty VisibilityFunctionProperty =
            DependencyProperty.Register("VisibilityFunction", typeof(string), typeof(StrategyModelTabGrid)
                , new PropertyMetadata("Visible"));
        /// <summary>
        /// 历史回测界面
        /// </summary>
        [Description("OpenHistoryCommand")]
        [Browsable(true)]
        public ICommand OpenHistoryCommand
        {
            get { return (ICommand)GetValue(OpenHistoryCommandProperty); }
            set { SetValue(OpenHistoryCommandProperty, value); }
        }
        /// <summary>
        /// OnApplyTemplate assigns a command that opens the history window through AIRobotContext.
        /// </summary>
        public static readonly DependencyProperty OpenHistoryCommandProperty =
            DependencyProperty.Register("OpenHistoryCommand", typeof(ICommand), typeof(StrategyModelTabGrid));

        /// <summary>
        /// 模型说明界面
        /// </summary>
        [Description("OpenInstructionsCommand")]
        [Browsable(true)]
        public ICommand OpenInstructionsCommand
        {
            get { return (ICommand)GetValue(OpenInstructionsCommandProperty); }
            set { SetValue(OpenInstructionsCommandProperty, value); }
        }
        /// <summary>
        /// OnApplyTemplate assigns a command that opens the user manual window through
        /// AIRobotContext.
        /// </summary>
        public static readonly DependencyProperty OpenInstructionsCommandProperty =
            DependencyProperty.Register("OpenInstructionsCommand", typeof(ICommand), typeof(StrategyModelTabGrid));

        /// <summary>
        /// 智能投资模型集合
        /// </summary>
        [Browsable(true)]
        [Description("模型集合1")]
        public ObservableCollection<StrategyModel> AIModelCollection1
        {
            get { return (ObservableCollection<StrategyModel>)GetValue(AIModelCollectionProperty); }
            set { SetValue(AIModelCollectionProperty, value); }
        }
        /// <summary>
        /// The registered default is one collection shared by all instances, and the constructor
        /// replaces it per instance. This first group receives the ids at positions 0, 3, … up to
        /// 57.
        /// </summary>
        public static readonly DependencyProperty AIModelCollectionProperty =
            DependencyProperty.Register("AIModelCollection1", typeof(ObservableCollection<StrategyModel>), typeof(StrategyModelTabGrid)
                , new PropertyMetadata(new ObservableCollection<StrategyModel>()));

        [Browsable(true)]
        [Description("模型集合2")]
        public ObservableCollection<StrategyModel> AIModelCollection2
        {
            get { return (ObservableCollection<StrategyModel>)GetValue(AIModelCollection2Property); }
            set { SetValue(AIModelCollection2Property, value); }
        }
        /// <summary>
        /// Second group: ids at positions 60, 63, … up to 117. It is filled only when the response
        /// holds more than 60 ids.
        /// </summary>
        public static readonly DependencyProperty AIModelCollection2Property =
            DependencyProperty.Register("AIModelCollection2", typeof(ObservableCollection<StrategyModel>), typeof(StrategyModelTabGrid)
                , new PropertyMetadata(new ObservableCollection<StrategyModel>()));

        [Description("模型集合3")]
        [Browsable(true)]
        public ObservableCollection<StrategyModel> AIModelCollection3
        {
            get { return (ObservableCollection<StrategyModel>)GetValue(AIModelCollection3Property); }
            set { SetValue(AIModelCollection3Property, value); }
        }
        /// <summary>
        /// Third group: ids at positions 120, 123, … up to 177. It is filled only when the response
        /// holds more than 120 ids.
        /// </summary>
        public static readonly DependencyProperty AIModelCollection3Property =
            DependencyProperty.Register("AIModelCollection3", typeof(ObservableCollection<StrategyModel>), typeof(StrategyModelTabGrid)
                , new PropertyMetadata(new ObservableCollection<StrategyModel>()));



        /// <summary>
        /// 刷新命令
        /// </summary>
        [Browsable(true)]
        [Description("刷新命令")]

        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }

        }
        /// <summary>
        /// OnApplyTemplate assigns OnRefreshCommand, which hides both the notes and the refresh
        /// button and then reloads.
        /// </summary>
        public static readonly DependencyProperty RefreshCommandProperty =
            DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(StrategyModelTabGrid));

        /// <summary>
        /// 增加命令
        /// </summary>
        [Browsable(true)]
        [Description("增加命令")]
        public ICommand AddCommand
        {
            get { return (ICommand)GetValue(AddCommandProperty); }
            set { SetValue(AddCommandProperty, value); }
        }
        /// <summary>
        /// OnApplyTemplate assigns OnAddCommand. It caps the list at 180 ids and reloads only after
        /// the dialog is accepted.
        /// </summary>
        public static readonly DependencyProperty AddCommandProperty =
            DependencyProperty.Register("AddCommand", typeof(ICommand), typeof(StrategyModelTabGrid));

        /// <summary>
        /// 删除命令
        /// </summary>
        [Description("删除命令")]
        [Browsable(true)]
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }
        /// <summary>
        /// OnApplyTemplate assigns OnDeleteCommand, which deletes the checked model after
        /// confirmation.
        /// </summary>
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(StrategyModelTabGrid));

        /// <summary>
        /// 选择模型命令
        /// </summary>
        [Description("CheckCommand")]
        [Browsable(true)]
        public ICommand CheckCommand
        {
            get { return (ICommand)GetValue(CheckCommandProperty); }
            set { SetValue(CheckCommandProperty, value); }
        }
        /// <summary>
        /// Receives the StrategyModel whose check state changed and passes its IsChecked and Key to
        /// ChangedModel.
        /// </summary>
        public static readonly DependencyProperty CheckCommandProperty =
            DependencyProperty.Register("CheckCommand", typeof(ICommand), typeof(StrategyModelTabGrid));

        /// <summary>
        /// 双击模型项命令
        /// </summary>
        [Description("OpenCommand")]
        [Browsable(true)]
        public ICommand OpenCommand
        {
            get { return (ICommand)GetValue(OpenCommandProperty); }
            set { SetValue(OpenCommandProperty, value); }
        }
        /// <summary>
        /// Receives a model key and opens the parameter dialog in edit mode for it. It does nothing
        /// while IsVisibleStrategyModel holds its default value.
        /// </summary>
        public static readonly DependencyProperty OpenCommandProperty =
            DependencyProperty.Register("OpenCommand", typeof(ICommand), typeof(StrategyModelTabGrid));




        /// <summary>
        /// 保存策略到缓存
        /// </summary>
        public void SaveCheckedStrategyModel()
        {
            // Writes the current key, including null, into the user config item.
            // InitStrategyModelIdList reads that item as the fallback preselection whenever
            // oldSwitchKey is null.
            ConfigItem configItem = AIRobotContext.GetUserConfig(AIRobotStatic.ConfigKeyStrategyModelId, false);
            configItem.Value = oldSwitchKey;

        }
        /// <summary>
        /// Observer for the main panel. It handles only Close, saving the checked key before the
        /// panel goes away.
        /// </summary>
        void RegisterPublish_Model(AIRobotOperation operation, object e)
        {
            if (operation == AIRobotOperation.Close)
            {
                SaveCheckedStrategyModel();
            }

        }
        /// <summary>
        /// Observer for the custom-strategy panel. When a custom strategy becomes checked, the
        /// model selection is dropped and null is published on the Model panel, so listeners see no
        /// model selected.
        /// </summary>
        void RegisterPublish_CustomStrategy(AIRobotOperation operation, object e)
        {
            if (AIRobotOperation.Change == operation)
            {
                if (e is CustomStrategyVm vm && vm.IsChecked)
                {
                    CancelCheckedStrategyModel();
                    // Set to null even when CancelCheckedStrategyModel found no matching entry and
                    // left the key unchanged.
                    oldSwitchKey = null;
                    AIRobotContext.Publish(AIRobotPanel.Model, AIRobotOperation.Change, oldSwitchKey);

                }
            }
        }

        /// <summary>
        /// Observer for the strategy grid. On StrategyQuery it clears the current check, then
        /// checks and records the entry for the queried strategy's model id. Nothing is published
        /// here. The argument is expected to be a StrategyFactorDetailInfo.
        /// </summary>
        void RegisterPublish_StrategyGrid(AIRobotOperation operation, object e)
        {
            if (operation == AIRobotOperation.StrategyQuery)
            {
                CancelCheckedStrategyModel();

                List<string> list = (e as StrategyFactorDetailInfo).model_id_list;
                // Only a list of exactly one id selects an entry, so zero or several ids leave
                // nothing checked. For example, ["5"] checks the first entry keyed "5", searching
                // the groups in order.
                if (list.Count == 1)
                {
                    string id = list[0];
                    foreach (StrategyModel mm in AIModelCollection1)
                    {
                        if (mm.Key == id)
                        {
                            oldSwitchKey = id;
                            mm.IsChecked = true;
                            return;
                        }
                    }
                    foreach (StrategyModel mm in AIModelCollection2)
                    {
                        if (mm.Key == id)
                        {
                            oldSwitchKey = id;
                            mm.IsChecked = true;
                            return;
                        }
                    }
                    foreach (StrategyModel mm in AIModelCollection3)
                    {
                        if (mm.Key == id)
                        {
                            oldSwitchKey = id;
                            mm.IsChecked = true;
                            return;
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Observer for the combination panel. On ModelReduce the argument is a model key: the
        /// first entry with that key is unchecked and oldSwitchKey is cleared. If no entry has that
        /// key, oldSwitchKey keeps its value, whatever it is.
        /// </summary>
        void RegisterPublish_Combin(AIRobotOperation operation, object e)
        {
            if (operation == AIRobotOperation.ModelReduce)
            {
                string key = e as string;

                // 取消想投资模型的选中
                foreach (StrategyModel mm in AIModelCollection1)
                {
                    if (mm.Key == key)
                    {
                        oldSwitchKey = null;
                        mm.IsChecked = false;
                        return;
                    }
                }
                foreach (StrategyModel mm in AIModelCollection2)
                {
                    if (mm.Key == key)
                    {
                        oldSwitchKey = null;
                        mm.IsChecked = false;
                        return;
                    }
                }
                foreach (StrategyModel mm in AIModelCollection3)
                {
                    if (mm.Key == key)
                    {
                        oldSwitchKey = null;
                        mm.IsChecked = false;
                        return;
                    }
                }

            }
        }

        /// <summary>
        /// Applies a check change from the UI and publishes the resulting key on the Model panel.
        /// Checking first unchecks the previously recorded entry, so only one entry stays checked,
        /// while unchecking just forgets the key. For example, with "3" checked, checking "9"
        /// unchecks "3", records "9" and publishes "9".
        /// </summary>
        private void ChangedModel(bool v, string id)
        {
            if (v)
            {
                // 设置新的模型ID为选中
                CancelCheckedStrategyModel();
                oldSwitchKey = id;
            }
            else
            {
                oldSwitchKey = null;
            }
            AIRobotContext.Publish(AIRobotPanel.Model, AIRobotOperation.Change, oldSwitchKey);

        }

        /// <summary>
        /// Unchecks the entry whose key equals oldSwitchKey and clears the key. The groups are
        /// searched in order, and the search stops at the first match. When the key is null, or no
        /// entry carries it, nothing changes and oldSwitchKey keeps its value.
        /// </summary>
        private void CancelCheckedStrategyModel()
        {
            if (oldSwitchKey != null)
            {
                // 取消想投资模型的选中
                foreach (StrategyModel mm in AIModelCollection1)
                {
                    if (mm.Key == oldSwitchKey)
                    {
                        oldSwitchKey = null;
                        mm.IsChecked = false;
                        return;
                    }
                }
                foreach (StrategyModel mm in AIModelCollection2)
                {
                    if (mm.Key == oldSwitchKey)
                    {
                        oldSwitchKey = null;
                        mm.IsChecked = false;
                        return;
                    }
                }
                foreach (StrategyModel mm in AIModelCollection3)
                {
                    if (mm.Key == oldSwitchKey)
                    {
                        oldSwitchKey = null;
                        mm.IsChecked = false;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 初始化智能投资模型列表
        /// </summary>
        void InitStrategyModelIdList()
        {
            // Clearing happens at once, so the groups stay empty until the dispatcher callback
            // runs, and stay empty if the query fails.
            AIModelCollection1.Clear();
            AIModelCollection2.Clear();
            AIModelCollection3.Clear();
            // The captured version lets the callback tell whether a newer load has started since
            // this one.
            int version = ++loadVersion;
            ConfigItem configItem = AIRobotContext.GetUserConfig(AIRobotStatic.ConfigKeyStrategyModelId, true);

            // This is the current selection, or else the id saved by SaveCheckedStrategyModel. The
            // entry whose id matches it is created already checked and becomes oldSwitchKey again.
            string StrategyModelId = null;
            if (oldSwitchKey != null)
            {
                StrategyModelId = oldSwitchKey;
            }
            else if (configItem.Value != null)
            {
                StrategyModelId = configItem.Value;
            }


            // The query runs on a new thread so the UI does not block. Its result goes back
            // through Dispatcher.BeginInvoke, because the collections and dependency properties
            // belong to the UI thread.
            Thread thread = new Thread(() =>
            {
                AIRobotApiResult<StrategyModelInfo> ret = AIRobotStatic.Api.QueryStrategyCollect();

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A newer InitStrategyModelIdList has started in the meantime, and its own
                    // callback will fill the groups, so this stale result is ignored.
                    if (version != loadVersion)
                        return;
                    // Any nonzero ErrorNo swaps the notes for the refresh button and leaves the
                    // groups empty. count and nextStrategyModelId keep their earlier values.
                    if (ret.ErrorNo != 0)
                    {
                        VisibilityNotes = "Collapsed";
                        VisibilityRefresh = "Visible";
                        return;
                    }
                    else
                    {
                        VisibilityNotes = "Visible";
                        VisibilityRefresh = "Collapsed";
                    }

                    string[] models = ret.Result.model_id_list;
                    // A null list, or an empty one below, leaves the groups empty after the
                    // visibility update.
                    if (models == null)
                        return;

                    count = models.Length;
                    if (count == 0)
                        return;
                    // The last id must parse as an integer, and the add dialog's next id is one
                    // above it. For example, a list ending in "42" gives "43".
                    nextStrategyModelId = (Int32.Parse(models[count - 1]) + 1).ToString();

                    // Only every third id is shown, because j steps by 3, so each group holds at
                    // most 20 entries. For example, 7 ids take this branch and add positions 0, 3
                    // and 6, labelled 模型1, 模型2 and 模型3.
                    if (count <= 60)
                    {
                        int i = 1;
                        for (int j = 0; j < count; j = j + 3)
                        {
                            // nameof yields the identifier text 模型, so this label matches the "模型"
                            // + i form used in the other loops. Numbering restarts at 1 in each
                            // group.
                            String c = nameof(ResourceStrings.模型) + i.ToString();
                            // The entry that matches the preselected id is created checked, and
                            // its id becomes oldSwitchKey again, which keeps the selection across
                            // reloads.
                            if (StrategyModelId == models[j])
                            {
                                oldSwitchKey = models[j];
                                AIModelCollection1.Add(new StrategyModel(models[j], true, c));
                            }
                            else
                            {
                                AIModelCollection1.Add(new StrategyModel(models[j], false, c));
                            }
                            i++;
                        }
                    }
                    // With 61 to 120 ids, positions 0 to 57 go to the first group and positions
                    // from 60 go to the second. For example, 65 ids put 20 entries in the first
                    // group, and positions 60 and 63 in the second as 模型1 and 模型2.
                    if (count > 60 && count <= 120)
                    {
                        int i = 1;
                        for (int j = 0; j < 60; j = j + 3)
                        {
                            String c = nameof(ResourceStrings.模型) + i.ToString();
                            if (StrategyModelId == models[j])
                            {
                                oldSwitchKey = models[j];
                                AIModelCollection1.Add(new StrategyModel(models[j], true, c));
                            }
                            else
                            {
                                AIModelCollection1.Add(new StrategyModel(models[j], false, c));
                            }
                            i++;
                        }
                        i = 1;
                        for (int j = 60; j < count; j = j + 3)
                        {
                            String c = "模型" + i;
                            if (StrategyModelId == models[j])
                            {
                                oldSwitchKey = models[j];
                                AIModelCollection2.Add(new StrategyModel(models[j], true, c));
                            }
                            else
                            {
                                AIModelCollection2.Add(new StrategyModel(models[j], false, c));
                            }
                            i++;
                        }

                    }
                    // With 121 to 180 ids, the third group takes the positions from 120 to the
                    // end.
                    if (count > 120 && count <= 180)
                    {
                        int i = 1;
                        for (int j = 0; j < 60; j = j + 3)
                        {
                            String c = nameof(ResourceStrings.模型) + i.ToString();
                            if (StrategyModelId == models[j])
                            {
                                oldSwitchKey = models[j];
                                AIModelCollection1.Add(new StrategyModel(models[j], true, c));
                            }
                            else
                            {
                                AIModelCollection1.Add(new StrategyModel(models[j], false, c));
                            }
                            i++;
                        }

                        i = 1;
                        for (int j = 60; j < 120; j = j + 3)
                        {
                            String c = "模型" + i;
                            if (StrategyModelId == models[j])
                            {
                                oldSwitchKey = models[j];
                                AIModelCollection2.Add(new StrategyModel(models[j], true, c));
                            }
                            else
                            {
                                AIModelCollection2.Add(new StrategyModel(models[j], false, c));
                            }
                            i++;
                        }

                        i = 1;
                        for (int j = 120; j < count; j = j + 3)
                        {
                            String c = "模型" + i;
                            if (StrategyModelId == models[j])
                            {
                                oldSwitchKey = models[j];
                                AIModelCollection3.Add(new StrategyModel(models[j], true, c));
                            }
                            else
                            {
                                AIModelCollection3.Add(new StrategyModel(models[j], false, c));
                            }
                            i++;
                        }

                    }
                    // Above 180 ids, only positions 0 to 177 are considered and later ids are not
                    // listed, while count still holds the full length.
                    if (count > 180)
                    {
                        int i = 1;
                        for (int j = 0; j < 60; j = j + 3)
                        {
                            String c = "模型" + i;
                            if (StrategyModelId == models[j])
                            {
                                oldSwitchKey = models[j];
                                AIModelCollection1.Add(new StrategyModel(models[j], true, c));
                            }
                            else
                            {
                                AIModelCollection1.Add(new StrategyModel(models[j], false, c));
                            }
                            i++;
                        }
                        i = 1;
                        for (int j = 60; j < 120; j = j + 3)
                        {
                            String c = "模型" + i;
                            if (StrategyModelId == models[j])
                            {
                                oldSwitchKey = models[j];
                                AIModelCollection2.Add(new StrategyModel(models[j], true, c));
                            }
                            else
                            {
                                AIModelCollection2.Add(new StrategyModel(models[j], false, c));
                            }
                            i++;
                        }

                        i = 1;
                        for (int j = 120; j < 180; j = j + 3)
                        {
                            String c = "模型" + i;
                            if (StrategyModelId == models[j])
                            {
                                oldSwitchKey = models[j];
                                AIModelCollection3.Add(new StrategyModel(models[j], true, c));
                            }
                            else
                            {
                                AIModelCollection3.Add(new StrategyModel(models[j], false, c));
                            }
                            i++;
                        }

                    }

                })
                    );

            });

            // Returns at once, and the groups are filled later on the UI thread.
            thread.Start();

        }

        public override void OnApplyTemplate()
        {
            // Runs whenever a template is applied. It registers this control as publisher of the
            // Model panel and adds the observers that keep the selection in step with the other
            // panels.
            base.OnApplyTemplate();
            VisibilityPopModelParam = AIRobotContext.IsSmartInvestPopModelParam;

            AIRobotContext.RegisterPublish(AIRobotPanel.Model);
            AIRobotContext.AddObserver(AIRobotPanel.Combin, RegisterPublish_Combin);
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, RegisterPublish_StrategyGrid);
            AIRobotContext.AddObserver(AIRobotPanel.CustomStrategy, RegisterPublish_CustomStrategy);
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotMain, RegisterPublish_Model);
            // The as-casts yield null when a part is missing or of another type. The hiding steps
            // below test each part for null before collapsing it.
            eFirstStrategy = GetTemplateChild("FirstStrategy") as Expander;
            eSecondStrategy = GetTemplateChild("SecondStrategy") as Expander;
            eThirdStrategy = GetTemplateChild("ThirdStrategy") as Expander;
            eAllStrategy = GetTemplateChild("AllStrategy") as Grid;

            // The back-test button is hidden when back testing is not allowed, and a template
            // without this button is tolerated.
            HsButton backButton = GetTemplateChild("Back") as HsButton;
            if (!AIRobotStatic.IsCanBackTest)
            {
                if (backButton != null)
                {
                    backButton.Visibility = Visibility.Collapsed;
                }
            }

            // The first load starts here and completes asynchronously.
            InitStrategyModelIdList();



            // 舍弃 shows the model parameters and hides the function buttons, and every other value
            // does the reverse.
            if (AIRobotContext.IsVisibleStrategyModel == AIRobotContext.VisibleType.舍弃)
            {
                VisibilityModel = "Visible";
                VisibilityFunction = "Collapsed";
            }
            else
            {
                VisibilityModel = "Collapsed";
                VisibilityFunction = "Visible";
            }
            if (!AIRobotStatic.IsSecondStrategyVisible)
            {
                if (eSecondStrategy != null)
                {
                    eSecondStrategy.Visibility = Visibility.Collapsed;
                }
            }
            if (!AIRobotStatic.IsFirstStrategyVisible)
            {
                if (eFirstStrategy != null)
                {
                    eFirstStrategy.Visibility = Visibility.Collapsed;
                }
            }

            if (!AIRobotStatic.IsThirdStrategyVisible)
            {
                if (eThirdStrategy != null)
                {
                    eThirdStrategy.Visibility = Visibility.Collapsed;
                }
            }
            // 当三个策略面板都不可见的时候，将策略列表隐藏。
            if (eFirstStrategy.Visibility == Visibility.Collapsed &&
                eSecondStrategy.Visibility == Visibility.Collapsed &&
                eThirdStrategy.Visibility == Visibility.Collapsed)
            {
                eAllStrategy.Visibility = Visibility.Collapsed;
            }

            // The commands are created only here, so they stay null until the template has been
            // applied.
            AddCommand = new RelayCommand(OnAddCommand);
            RefreshCommand = new RelayCommand(OnRefreshCommand);
            DeleteCommand = new RelayCommand(OnDeleteCommand);
            CheckCommand = new RelayCommand<StrategyModel>((x) => OnCheckCommand(x));
            OpenCommand = new RelayCommand<string>((key) =>
            {
                // While IsVisibleStrategyModel holds its default value, a double-click opens
                // nothing.
                if (AIRobotContext.IsVisibleStrategyModel == default(AIRobotContext.VisibleType))
                {
                    return;
                }

                bool f;
                // The dialog reports through f whether it can be shown for this key. If it cannot,
                // the created window is closed without being displayed. No reload follows an edit.
                var w = new PopStrategyModelParamSetting(key, null, AIRobotOperation.Edit, out f)
                {
                    Owner = QuaberixContext.MainWidow,
                };
                if (f)
                {
                    w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    w.ShowDialog();
                }
                else
                {
                    w.Close();
                }

            });

            OpenHistoryCommand = new RelayCommand(() =>
            {
                AIRobotContext.OpenHisWindow();

            });
            OpenInstructionsCommand = new RelayCommand(() =>
            {
                AIRobotContext.OpenUserManualWindow();

            });

        }


        void OnAddCommand()
        {
            // count holds the length of the last loaded id list, so the cap of 180 applies to that
            // length, not to the shown entries, which are at most 60.
            if (count >= 180)   //暂时定的180个模型  
            {
                Bribebex.WPF.Core.MessageBox.Info(nameof(ResourceStrings.策略最多只能有180个), nameof(ResourceStrings.温馨提示));
                return;
            }

            bool f;
            // The new model receives nextStrategyModelId, which is one above the last loaded id.
            var w = new PopStrategyModelParamSetting(nextStrategyModelId, null, AIRobotOperation.Add, out f)
            {
                Owner = QuaberixContext.MainWidow,

            };
            w.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // The list reloads only when the dialog returns true. Cancelling or closing it any
            // other way leaves the list as it is.
            if (w.ShowDialog() != true)
            {
                return;
            }
            InitStrategyModelIdList();

        }

        void OnRefreshCommand()
        {
            // The notes and the refresh button stay hidden during the reload, and the callback
            // shows one of them again once the query returns.
            VisibilityNotes = "Collapsed";
            VisibilityRefresh = "Collapsed";
            InitStrategyModelIdList();
        }
        void OnDeleteCommand()
        {
            // Deletion needs a recorded selection. The loops below then delete the first checked
            // entry they find, searching the groups in order.
            if (oldSwitchKey == null)
            {
                Bribebex.WPF.Core.MessageBox.Info(nameof(ResourceStrings.请选择要删除的策略), nameof(ResourceStrings.温馨提示));
                return;

            }

            if (Bribebex.WPF.Core.MessageBox.Confirm(nameof(ResourceStrings.确定要删除策略吗), nameof(ResourceStrings.确认)) == Bribebex.WPF.Core.MessageBoxResult.Yes)
            {
                foreach (StrategyModel mm in AIModelCollection1)
                {
                    if (mm.IsChecked)
                    {
                        AIRobotStatic.Api.DelStrategyModel(mm.Key);
                        // InitStrategyModelIdList captures oldSwitchKey as its preselection before
                        // the next line clears it. The new list arrives later, after null has
                        // already been published.
                        InitStrategyModelIdList();
                        oldSwitchKey = null;
                        AIRobotContext.Publish(AIRobotPanel.Model, AIRobotOperation.Change, oldSwitchKey);
                        return;
                    }
                }
                foreach (StrategyModel mm in AIModelCollection2)
                {
                    if (mm.IsChecked)
                    {
                        AIRobotStatic.Api.DelStrategyModel(mm.Key);
                        InitStrategyModelIdList();
                        oldSwitchKey = null;
                        AIRobotContext.Publish(AIRobotPanel.Model, AIRobotOperation.Change, oldSwitchKey);
                        return;
                    }
                }
                foreach (StrategyModel mm in AIModelCollection3)
                {
                    if (mm.IsChecked)
                    {
                        AIRobotStatic.Api.DelStrategyModel(mm.Key);
                        InitStrategyModelIdList();
                        oldSwitchKey = null;
                        AIRobotContext.Publish(AIRobotPanel.Model, AIRobotOperation.Change, oldSwitchKey);
                        return;
                    }

                }
            }
        }
        /// <summary>
        /// Forwards the entry's IsChecked value, as it stands when the command runs, together with
        /// its key to ChangedModel.
        /// </summary>
        void OnCheckCommand(StrategyModel vm)
        {
            ChangedModel(vm.IsChecked, vm.Key);
        }
    }


}
