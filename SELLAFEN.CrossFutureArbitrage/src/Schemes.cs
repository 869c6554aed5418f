/*
 * Holds the scheme lists of the cross-future arbitrage view: several automatic scheme items, each
 * pairing a selected strategy with build and close trade parameters, plus one manual item.
 * SetContainer must run first, because it loads the saved schemes for the futures account (or
 * builds defaults) and then passes the container to every item. UpdateSetting later re-binds each
 * item to the current strategy list and registers monitor items on the UI thread. The commands
 * react to list selection and tab switches by resetting or clearing the chart and the portfolio
 * detail region of the containing CrossFutureArbitrage, which they reach by casting Container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Core;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows;
using TORREBEX.WPF.Core;
using System.Windows.Controls;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using SELLAFEN.DataCenter;
namespace SELLAFEN.CrossFutureArbitrage
{
    public class Schemes : Region, IContainer
    {

        #region Inner Delegate
        public delegate void SelectedChangedHandler(SchemeItem item);
        public event SelectedChangedHandler SelectedChanged;
        #endregion
        #region Public Properties
        public Visibility ManualVis
        {
            get { return base.GetValue(() => ManualVis); }
            set { base.SetValue(() => ManualVis, value); }
        }
        public ObservableCollection<SchemeItem> SchemeItems
        {
            get { return base.GetValue(() => SchemeItems); }
            set { base.SetValue(() => SchemeItems, value); }
        }
        public ObservableCollection<ManualItem> ManualItems
        {
            get { return base.GetValue(() => ManualItems); }
            set { base.SetValue(() => ManualItems, value); }
        }
        #endregion

        #region Detail Property
        public delegate void DetailShowChanged(bool isBuildDetail);

        /// <summary>
        /// Every assignment raises DetialShowChanged with the stored value, even when it equals the
        /// previous one, so handlers must tolerate repeated calls.
        /// </summary>
        public bool IsBuildDetail
        {
            get { return base.GetValue(() => IsBuildDetail); }
            set
            {
                base.SetValue(() => IsBuildDetail, value);
                if (DetialShowChanged != null)
                {
                    DetialShowChanged(IsBuildDetail);
                }
            }
        }
        public event DetailShowChanged DetialShowChanged;
        #endregion

        #region Commands
        /// <summary> 方案列表选择项切换
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ICommand ListBoxIetmsSelectionCommand
        {
            // Each read of the property builds a fresh RelayCommand. With no selected scheme the
            // action does nothing. With a selected strategy it redraws the chart and the detail
            // for that strategy. With a scheme but no strategy it clears both port details and the
            // chart.
            get
            {
                return new RelayCommand(() =>
                {
                    if (SchemeSelectItem != null)
                    {
                        if (SchemeSelectItem.SelectedStrategy != null)
                        {
                            ((CrossFutureArbitrage)Container).CFAMonitorRegion.ResetChart(SchemeSelectItem.SelectedStrategy);
                            ((CrossFutureArbitrage)Container).CF_TradeMonitorRegion.PortfolioDetailRegion.ResetDetail(SchemeSelectItem.SelectedStrategy.StrategyID);
                        }
                        else
                        {
                            ((CrossFutureArbitrage)Container).CF_TradeMonitorRegion.PortfolioDetailRegion.APortDetail = null;
                            ((CrossFutureArbitrage)Container).CF_TradeMonitorRegion.PortfolioDetailRegion.BPortDetail = null;
                            ((CrossFutureArbitrage)Container).ClearChart();
                        }
                    }

                });
            }
        }
        /// <summary>
        /// 清空图表数据
        /// </summary>
        public ICommand ChartClearCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The key comes from the detail region's CurrentStrategyID, not from the
                    // scheme selection.
                    string key = ((CrossFutureArbitrage)Container).CF_TradeMonitorRegion.PortfolioDetailRegion.CurrentStrategyID;//当前的策略ID

                    try
                    {
                        // The lookup runs before the prompt. When the ID is null or not in
                        // MonitorItemsDict, the indexer throws and the empty catch swallows it, so
                        // no dialog appears and nothing changes.
                        CFAMonitorItem item = ((CrossFutureArbitrage)Container).CFAMonitorRegion.MonitorItemsDict[key];//获取当前的监控项
                        MessageBoxResult result = ((QCControl)Container).MessageBox.Show("确定要清空当前策略的图表吗?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                        if (result == MessageBoxResult.Yes)
                        {
                            // Assigning a new empty list, instead of clearing the old one, leaves
                            // untouched any other reference that still holds the previous chart
                            // data.
                            item.ChartData = new List<List<SpreadsInfo>>();
                            item.Save();
                            item.InitChart();
                        }
                    }
                    catch
                    {
                    }
                });
            }
        }

        #region 选项卡方案设置切换
        /// <summary> 自动选项卡
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ICommand AutoLoadedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Re-enables the detail region that ManualLoadedCommand disables, then reruns
                    // the selection command so the chart and detail follow the current automatic
                    // scheme selection.
                    if (Container != null)
                    {
                        ((CrossFutureArbitrage)Container).CF_TradeMonitorRegion.PortfolioDetailRegion.IsEnabled = true;
                        ManualVis = Visibility.Visible;
                        ListBoxIetmsSelectionCommand.Execute(null);

                    }
                });
            }
        }
        ///<summary>手动选项卡
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ICommand ManualLoadedCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (Container == null)
                    {
                        return;
                    }

                    // Calls StopTradeCommand on every scheme whose IsStopEnable is true, before
                    // the detail region is disabled for manual use.
                    foreach (SchemeItem s in SchemeItems)
                    {
                        if (s.IsStopEnable)
                        {
                            s.StopTradeCommand.Execute(null);
                        }
                    }
                    ((CrossFutureArbitrage)Container).CF_TradeMonitorRegion.PortfolioDetailRegion.IsEnabled = false;
                    ManualVis = Visibility.Visible;
                    // ManualItems[0] exists once the lists are built, because both
                    // CreateSchemesList and the loaded branch of SetContainer add exactly one
                    // manual item.
                    if (ManualSelectItem == null)
                    {
                        ManualSelectItem = ManualItems[0];
                    }
                    // The chart and detail are reset only when the manual strategy and both of its
                    // ports are present; otherwise the current display is left as it is.
                    if (ManualSelectItem.SelectedStrategy != null && ManualSelectItem.SelectedStrategy.PortA != null && ManualSelectItem.SelectedStrategy.PortB != null)
                    {
                        ((CrossFutureArbitrage)Container).CFAMonitorRegion.ResetChart(ManualSelectItem.SelectedStrategy);
                        ((CrossFutureArbitrage)Container).CF_TradeMonitorRegion.PortfolioDetailRegion.ResetDetail(ManualSelectItem.SelectedStrategy.StrategyID);
                    }
                });
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// 手动方案选择项
        /// </summary>
        public ManualItem ManualSelectItem
        {
            get { return base.GetValue(() => ManualSelectItem); }
            set { base.SetValue(() => ManualSelectItem, value); }
        }
        /// <summary>
        /// 方案列表选择项
        /// </summary>
        public SchemeItem SchemeSelectItem
        {
            get { return base.GetValue(() => SchemeSelectItem); }
            set { base.SetValue(() => SchemeSelectItem, value); }
        }

        #region Init Method
        /// <summary>
        /// The lists stay unset until SetContainer or CreateSchemesList fills them.
        /// </summary>
        public Schemes()
        {
            this.ManualVis = Visibility.Visible;

        }
        /// <summary>
        /// 创建锁仓方案项
        /// </summary>
        public void CreateSchemesList()
        {
            // Builds the default lists. There are six scheme items with IDs "0" to "5", each with
            // two AutoTradeParams, 建仓 first and 平仓 second, both with Multiplier 1. There is also
            // one manual item named "手动方案0". Both collections are replaced rather than cleared.
            this.SchemeItems = new ObservableCollection<SchemeItem>();
            this.ManualItems = new ObservableCollection<ManualItem>();
            for (int i = 0; i < 6; i++)
            {
                SchemeItem item = new SchemeItem();
                item.SchemeItemID = i.ToString();
                #region Base Param
                ObservableCollection<AutoTradeParam> autoTradeParams = new ObservableCollection<AutoTradeParam>();
                AutoTradeParam one = new AutoTradeParam() { BuildOrClose = "建仓", Multiplier = 1 };
                AutoTradeParam two = new AutoTradeParam() { BuildOrClose = "平仓", Multiplier = 1 };

                autoTradeParams.Add(one);
                autoTradeParams.Add(two);
                item.AutoTradeParams = autoTradeParams;
                #endregion
                this.SchemeItems.Add(item);
            }

            for (int i = 0; i < 1; i++)
            {
                ManualItem item = new ManualItem("手动方案" + i.ToString());
                ManualItems.Add(item);
            }
        }


        #endregion
        /// <summary>
        /// The container has to be set before the account lookup, because the saved data is keyed
        /// by the futures account ID with the module mark and file name CrossFutureArbitrage.Save uses.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);

            // The saved list is keyed by the futures account ID, the module mark and the scheme
            // file name. A null result means nothing was found, and the defaults are built
            // instead.
            ObservableCollection<SchemeItem> schemeItems = SELLAFENContext.EntrustData.Load<ObservableCollection<SchemeItem>>(((CrossFutureArbitrage)this.Container).GetAccount(OptionGroupAccountType.Futures).AccountID, CrossFutureArbitrage.MODULE_MARK, CrossFutureArbitrage.FILE_NAME_Schemes);

            if (schemeItems == null)
            {
                this.CreateSchemesList();
            }
            else
            {
                // Rebuilds SchemeItems in ID order: position i receives the saved item whose
                // SchemeItemID equals i as a string. For example, a saved list holding IDs "2",
                // "0", "1" is added in the order 0, 1, 2.
                this.SchemeItems = new ObservableCollection<SchemeItem>();
                this.ManualItems = new ObservableCollection<ManualItem>();

                for (int i = 0; i < schemeItems.Count; i++)
                {
                    ObservableCollection<AutoTradeParam> autoTradeParams = new ObservableCollection<AutoTradeParam>();
                    this.SchemeItems.Add(schemeItems.Where(s => s.SchemeItemID == i.ToString()).FirstOrDefault());
                    autoTradeParams = this.SchemeItems.Last().AutoTradeParams;
                }
                {
                    // This branch always adds a fresh manual item, because only scheme items are
                    // loaded. Its name has no index suffix, unlike the default "手动方案0".
                    ManualItem item = new ManualItem("手动方案");
                    ManualItems.Add(item);
                }
            }

            // Every scheme and manual item receives the same container, whichever branch built the
            // lists.
            foreach (SchemeItem item in this.SchemeItems)
            {
                item.SetContainer(container);
            }
            foreach (ManualItem item in this.ManualItems)
            {
                item.SetContainer(container);
            }
        }

        #region Other Method
        /// <summary>
        /// 设置锁仓方案
        /// </summary>
        public void UpdateSetting()
        {
            // Each scheme's trade parameters are copied field by field into new AutoTradeParam
            // objects before anything else runs, and the copy is assigned back at the end. The
            // item therefore leaves this method with the parameter values it had on entry,
            // whatever setting Strategies and calling Update do in between.
            foreach (SchemeItem item in this.SchemeItems)
            {
                ObservableCollection<AutoTradeParam> autoTradeParams = new ObservableCollection<AutoTradeParam>();
                foreach (AutoTradeParam autotrade in item.AutoTradeParams)
                {
                    AutoTradeParam p = new AutoTradeParam()
                    {
                        BuildOrClose = autotrade.BuildOrClose,
                        Basis = autotrade.Basis,
                        TargetNum = autotrade.TargetNum,
                        EntrustedNum = autotrade.EntrustedNum,
                        Multiplier = autotrade.Multiplier,
                        ToDoNum = autotrade.ToDoNum
                    };
                    autoTradeParams.Add(p);
                }
                // The selected ID is read before Strategies is replaced and written back
                // afterwards, so the item keeps the same strategy ID against the new list.
                string stragetyID = item.SelectedStrategyID;
                item.Strategies = ((CrossFutureArbitrage)this.Container).CrossFutureSetting.StrategySetting.Strategies;
                item.SelectedStrategyID = stragetyID;
                item.Update();
                // A selection is kept only when its strategy still resolves and both ports report
                // IsOk. A strategy whose ports fail that check is deselected and the user is
                // warned to restart it. A strategy that no longer resolves just has its ID
                // cleared.
                if (item.SelectedStrategy != null)
                {
                    if (!item.SelectedStrategy.PortA.IsOk || !item.SelectedStrategy.PortB.IsOk)
                    {
                        item.SelectedStrategyID = null;
                        item.SelectedStrategy = null;
                        ((QCControl)Container).MessageBox.Show("当前策略中的投资组合交易要素发生变化,如果该策略正在运行，请重新启动", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                else
                {
                    item.SelectedStrategyID = null;
                }

                item.AutoTradeParams = autoTradeParams;
                // Only schemes left with a non-empty strategy ID get a monitor item.
                // Dispatcher.Invoke runs the call on the UI thread and waits for it to finish.
                if (item.SelectedStrategyID != null && item.SelectedStrategyID != "")
                {

                    Application.Current.Dispatcher.Invoke(() =>
                        {
                            ((CrossFutureArbitrage)Container).CFAMonitorRegion.AddCFAMonitorItem(item.SelectedStrategy, item);
                        });
                   
                }
            }
            // Manual items receive the same strategy list and an Update, but no port check and no
            // monitor item.
            foreach (var m in this.ManualItems)
            {
                m.Strategies = ((CrossFutureArbitrage)this.Container).CrossFutureSetting.StrategySetting.Strategies;
                m.Update();

            }
           



            // Once all items are updated, the first scheme is selected on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
                {
                    this.SchemeSelectItem = this.SchemeItems[0];
                });
          

        }
       

        #endregion
    }
}
