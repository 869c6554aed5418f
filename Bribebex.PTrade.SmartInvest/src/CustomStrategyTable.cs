/*
 * Shows the trading account's position-adjustment custom strategies as a checkable list and keeps
 * the single checked strategy in step with the other panels through AIRobotContext's
 * publish/observe channel. When the template is applied, the control subscribes to four panels,
 * loads the list and wires the commands. Loading runs the API query on a worker thread, then fills
 * DataSource on the UI thread. The selection lives in selectedItem and in each row's IsChecked.
 * When the main panel closes, the selection is written to the user config.
 */
namespace Bribebex.PTrade.SmartInvest
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Bribebex.Core;
    using Bribebex.WPF.Core;
    using TORREBEX.WPF.Core;

    /// <summary>
    /// 模型
    /// </summary>
    public class CustomStrategyTable : QUABERIX.Core.ComponentBase
    {
        #region PrivateFields

        /// <summary>
        /// The row last picked through the check command; it is null after every reload and after
        /// any clear handler runs.
        /// </summary>
        private CustomStrategyVm selectedItem;
        /// <summary>
        /// Counts list loads so that a finished query can tell whether a newer load has started
        /// since it began.
        /// </summary>
        private int queryVersion;
        /// <summary>
        /// The default value is one collection created at registration; each instance sets its
        /// own collection in its constructor, so panels do not share it.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(ObservableCollection<CustomStrategyVm>), typeof(CustomStrategyTable), new PropertyMetadata(new ObservableCollection<CustomStrategyVm>()));
        public static readonly DependencyProperty CheckCommandProperty = DependencyProperty.Register("CheckCommand", typeof(ICommand), typeof(CustomStrategyTable));
        public static readonly DependencyProperty ClickCommandProperty = DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(CustomStrategyTable));
        public static readonly DependencyProperty AddCommandProperty = DependencyProperty.Register("AddCommand", typeof(ICommand), typeof(CustomStrategyTable));
        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(CustomStrategyTable));
        public static readonly DependencyProperty RefreshCommandProperty = DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(CustomStrategyTable));
        #endregion PrivateFields

        /// <summary>
        /// Points the default style key at this type so that a theme style targeting
        /// CustomStrategyTable supplies the template.
        /// </summary>
        static CustomStrategyTable()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomStrategyTable), new FrameworkPropertyMetadata(typeof(CustomStrategyTable)));
        }

        public CustomStrategyTable()
        {
            this.DataSource = new ObservableCollection<CustomStrategyVm>();
        }

        #region Property

        [Description("DataSource"), Browsable(true)]
        public ObservableCollection<CustomStrategyVm> DataSource
        {
            get { return (ObservableCollection<CustomStrategyVm>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        [Description("CheckCommand"), Browsable(true)]
        public ICommand CheckCommand
        {
            get { return (ICommand)GetValue(CheckCommandProperty); }
            set { SetValue(CheckCommandProperty, value); }
        }

        [Description("ClickCommand"), Browsable(true)]
        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        [Description("AddCommand"), Browsable(true)]
        public ICommand AddCommand
        {
            get { return (ICommand)GetValue(AddCommandProperty); }
            set { SetValue(AddCommandProperty, value); }
        }

        [Description("DeleteCommand"), Browsable(true)]
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }

        [Description("RefreshCommand"), Browsable(true)]
        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        #endregion Property

        #region PrivateMethods

        /// <summary>
        /// 保存选中的模型信息
        /// </summary>
        public void SaveCheckedCustomStrategy()
        {
            // The config entry is fetched with false here and with true when loading; this method
            // only changes the entry's Value and Name fields.
            ConfigItem configItem = AIRobotContext.GetUserConfig(Constant.调仓_CUSTOMSTRATEGY, false);

            // Both conditions are needed because a row can be unchecked in the view while it is
            // still held in selectedItem; in that case the saved selection is cleared.
            if (this.selectedItem !=null && this.selectedItem.IsChecked)
            {
                configItem.Value = this.selectedItem.Id;
                configItem.Name = this.selectedItem.CustomStrategyName;
            }
            else
            {
                configItem.Value = null;
                configItem.Name = null;
            }
        }

        /// <summary>
        /// 加载组合信息
        /// </summary>
        private void CustomStrategyInfoInfoQry(bool isRefresh = false)
        {
            // Clearing the list and incrementing the version before the thread starts means rows
            // from an earlier query are never mixed into the new list.
            this.DataSource.Clear();
            int version = ++this.queryVersion;
            // Only the check command sets selectedItem again; a row that is pre-checked from
            // config stays unassigned here.
            this.selectedItem = null;
            string customStrategyId = null;
            // Only the initial load restores the saved strategy id; Refresh and Delete reload with
            // nothing checked.
            if (isRefresh)
            {
                ConfigItem configItem = AIRobotContext.GetUserConfig(Constant.调仓_CUSTOMSTRATEGY, true);
                if (configItem.Value != null)
                {
                    customStrategyId = configItem.Value;
                }
            }
            else
            {
                // selectedItem was just set to null, so this publishes a Change with a null
                // payload, which tells observers that the selection is gone.
                AIRobotContext.Publish(AIRobotPanel.CustomStrategy, AIRobotOperation.Change, this.selectedItem);
            }

            // The API call runs off the UI thread so that it cannot freeze the view; DataSource is
            // only touched inside the Dispatcher callback.
            var t = new Thread(() =>
            {
                AIRobotApiResult<CustomStrategyInfoList> ret = AIRobotStatic.Api.CustomStrategyInfoInfoQry();

                // BeginInvoke queues the update on the control's dispatcher because the bound
                // ObservableCollection must be changed on the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Stale result check: if Refresh is clicked twice, the first callback captured
                    // version 1 but queryVersion is now 2, so it is dropped.
                    if (version != this.queryVersion)
                        return;
                    // A non-zero error code or a null strategy list leaves the list empty without
                    // any message.
                    if (ret.ErrorNo != 0)
                        return;
                    List<CustomStrategyInfo> smartInvestGridModels = ret.Result.custom_strategy_list;
                    if (smartInvestGridModels == null)
                        return;
                    CustomStrategyVm vm = null;
                    foreach (CustomStrategyInfo item in smartInvestGridModels)
                    {
                        // Only ADJPOS entries are listed; every other business type is skipped.
                        if (item.business_type == "ADJPOS")
                        {
                            vm = new CustomStrategyVm();
                            vm.Id = item.id;
                            vm.CustomStrategyName = item.name;
                            // Only CUSTOM-mode strategies can be edited, and ModifyCustomStrategy
                            // checks this flag before it opens the editor.
                            vm.IsCanChange = item.business_mode == "CUSTOM" ? true : false;
                            // A null customStrategyId (not a refresh, or no saved value) matches
                            // no row unless an item id is itself null.
                            if (customStrategyId == item.id)
                            {
                                vm.IsChecked = true;
                            }
                            else
                            {
                                vm.IsChecked = false;
                            }
                            this.DataSource.Add(vm);
                        }
                    }
                }));
            });
            t.Start();
        }

        /// <summary>
        /// 清除选中的策略
        /// </summary>
        /// <param name="vm">通知参数</param>
        private void ClearCceFlowControl(AIRobotOperation operation, object vm)
        {
            // Reacts only to StrategyQuery from the strategy grid panel; other operations from
            // that panel are ignored.
            if (operation == AIRobotOperation.StrategyQuery)
            {
                foreach (CustomStrategyVm svm in this.DataSource)
                {
                    if (svm.IsChecked)//如果之前有选中模型，取消选中
                    {
                        svm.IsChecked = false;
                        AIRobotContext.Publish(AIRobotPanel.CustomStrategy, AIRobotOperation.Change, svm);//发布取消选中事件
                        this.selectedItem = null;
                        // Returns after the first checked row, so this relies on at most one row
                        // being checked.
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 清除选中的策略
        /// </summary>
        /// <param name="vm">通知参数</param>
        private void ClearModelFlowControl(AIRobotOperation operation, object vm)
        {
            // Only a Change from the model panel whose payload is a string clears the selection
            // here; other payload types are ignored.
            if (operation == AIRobotOperation.Change && vm is String)
            {
                foreach (CustomStrategyVm svm in this.DataSource)
                {
                    if (svm.IsChecked)//如果之前有选中模型，取消选中
                    {
                        svm.IsChecked = false;
                        AIRobotContext.Publish(AIRobotPanel.CustomStrategy, AIRobotOperation.Change, svm);//发布取消选中事件
                        this.selectedItem = null;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 清除选中的策略
        /// </summary>
        /// <param name="vm">通知参数</param>
        private void ClearStrategyFlowControl(AIRobotOperation operation, object vm)
        {
            // Unlike the other two clear handlers, this one unchecks every checked row and
            // publishes a Change for each one.
            if (operation == AIRobotOperation.CustomReduce)
            {
                foreach (CustomStrategyVm item in this.DataSource)
                {
                    if (item.IsChecked)//如果之前有选中模型，取消选中
                    {
                        item.IsChecked = false;
                        AIRobotContext.Publish(AIRobotPanel.CustomStrategy, AIRobotOperation.Change, item);//发布取消选中事件
                    }
                }
                // The selection is reset even when no row was checked.
                this.selectedItem = null;
            }
        }
        /// <summary>
        /// When the main panel closes, the current selection is written to the user config.
        /// </summary>
        private void AIRobotMainFlowControl(AIRobotOperation operation, object vm)
        {
            if (operation == AIRobotOperation.Close)
            {
                this.SaveCheckedCustomStrategy();
            }
        }

        #endregion PrivateMethods

        #region ComponentBase

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Registers the CustomStrategy channel before anything publishes on it, including the
            // Change sent by the load that follows.
            AIRobotContext.RegisterPublish(AIRobotPanel.CustomStrategy);

            // Each of these panels can clear this list's selection, so only one strategy source
            // stays chosen across panels.
            AIRobotContext.AddObserver(AIRobotPanel.Combin, ClearStrategyFlowControl);
            AIRobotContext.AddObserver(AIRobotPanel.Model, ClearModelFlowControl);
            AIRobotContext.AddObserver(AIRobotPanel.StrategyGrid, ClearCceFlowControl);
            AIRobotContext.AddObserver(AIRobotPanel.AIRobotMain, AIRobotMainFlowControl);

            //加载模型信息
            this.CustomStrategyInfoInfoQry(true);

            // The commands are created after the load has started, so anything bound to them
            // before this point sees null.
            this.CheckCommand = new RelayCommand<CustomStrategyVm>(SelectedCustomStrategy); //模型选择命令

            this.ClickCommand = new RelayCommand<CustomStrategyVm>(ModifyCustomStrategy);

            this.AddCommand = new RelayCommand(AddCustomStrategy);

            this.DeleteCommand = new RelayCommand(DeleteCustomStrategy);

            this.RefreshCommand = new RelayCommand(RefreshCustomStrategy);//刷新模型信息
        }

        #endregion ComponentBase

        #region Commands

        /// <summary>
        /// 模型选择命令
        /// </summary>
        /// <param name="vm">模型信息</param>
        private void SelectedCustomStrategy(CustomStrategyVm vm)
        {
            // Example: with A selected, checking B unchecks A, stores B and publishes B;
            // re-invoking on A itself only republishes A.
            if (this.selectedItem == null)
            {
                this.selectedItem = vm;
            }
            else if (this.selectedItem != vm)//切换模型
            {
                this.selectedItem.IsChecked = false;
                this.selectedItem = vm;
            }
            // The published row's IsChecked tells observers whether it is now selected or was just
            // unchecked.
            AIRobotContext.Publish(AIRobotPanel.CustomStrategy, AIRobotOperation.Change, this.selectedItem);
        }

        /// <summary>
        /// 修改自定义策略
        /// </summary>
        /// <param name="vm">模型信息</param>
        private void ModifyCustomStrategy(CustomStrategyVm vm)
        {
            // Entries from non-CUSTOM business modes are read-only, and no navigation is published
            // for them.
            if (!vm.IsCanChange)
            {
                Bribebex.WPF.Core.MessageBox.Info("该自定义策略不允许修改！", "提示");
                return;
            }
            AIRobotContext.AIRobotRouteMessage message = new AIRobotContext.AIRobotRouteMessage();
            message.Menu = "CUSTOM_STRATEGY_MENU";
            message.Path = "CUSTOM_STRATEGY_PATH";
            // The strategy id is passed as the route parameter so that the editor page opens this
            // strategy.
            message.Param = vm.Id;
            AIRobotContext.Publish(AIRobotPanel.CustomStrategy, AIRobotOperation.PageChange, message);
        }

        /// <summary>
        /// 新增自定义策略
        /// </summary>
        private void AddCustomStrategy()
        {
            AIRobotContext.AIRobotRouteMessage message = new AIRobotContext.AIRobotRouteMessage();
            message.Menu = "CUSTOM_STRATEGY_MENU";
            message.Path = "CUSTOM_STRATEGY_PATH";
            // A fixed marker replaces the id so that the same route opens a blank strategy
            // instead.
            message.Param = "CUSTOM_STRATEGY_NEW";
            AIRobotContext.Publish(AIRobotPanel.CustomStrategy, AIRobotOperation.PageChange, message);
        }

        /// <summary>
        /// 删除选择的模型
        /// </summary>
        private void DeleteCustomStrategy()
        {
            // Needs a row that was both picked through the check command and is still checked.
            if (this.selectedItem == null || !this.selectedItem.IsChecked)
            {
                Bribebex.WPF.Core.MessageBox.Info("请选择要删除的自定义策略！", "提示");
                return;
            }
            Bribebex.WPF.Core.MessageBoxResult result = Bribebex.WPF.Core.MessageBox.Info("删除这个自定义策略吗?", "提示");
            if (result != Bribebex.WPF.Core.MessageBoxResult.Yes)
                return;
            // The API result is not inspected; the reload that follows shows whatever the server
            // now returns.
            AIRobotStatic.Api.DelCustomStrategyInfo(this.selectedItem.Id);

            // Reloads without restoring the saved selection and publishes a null Change, so
            // observers drop the deleted strategy.
            this.CustomStrategyInfoInfoQry();
        }

        /// <summary>
        /// 刷新模型信息
        /// </summary>
        private void RefreshCustomStrategy()
        {
            // Same as the delete reload: the rows are fetched again, nothing stays checked, and a
            // null selection is published.
            this.CustomStrategyInfoInfoQry();
        }

        #endregion Commands
    }
}
