/*
 * Keeps the set of strategies shown in the monitor and routes trade, chart and save calls to their
 * CFAMonitorItem. MonitorItemsDict caches one item per strategy ID and outlives display,
 * MonitorItems is the displayed subset, and IDMatcherDict maps each scheme or manual item ID to
 * the strategy it last selected. The AddCFAMonitorItem overloads first detach a binding from its
 * old strategy, hiding that item when nothing else points to it, then show or reuse the item for
 * the new strategy. The constructor sets up the three collections that the other methods use.
 */
using QUABERIX.Common.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class CFAMonitor : Region, IContainer
    {
        public ObservableCollection<CFAMonitorItem> MonitorItems { get=>GetValue(()=>MonitorItems); set=>SetValue(()=>MonitorItems, value); }

        /// <summary>
        /// Keys are SchemeItemID and ManualItemID values sharing one dictionary; a value may be
        /// null, and several keys may hold the same strategy ID.
        /// </summary>
        public Dictionary<string, string> IDMatcherDict { get => GetValue(() => IDMatcherDict); set => SetValue(() => IDMatcherDict, value); }

        /// <summary>
        /// Entries stay here after their item leaves MonitorItems, so a reselected strategy gets
        /// its old item back rather than a new one.
        /// </summary>
        public Dictionary<string, CFAMonitorItem> MonitorItemsDict { get => GetValue(() => MonitorItemsDict); set => SetValue(() => MonitorItemsDict, value); }

        /// <summary>
        /// 当前走势图所对应的监控策略ID
        /// </summary>
        public string CurrentChartID { get => GetValue(() => CurrentChartID); set => SetValue(() => CurrentChartID, value); }
        #region Publics
        /// <summary>
        /// Forwards the manual order to the cached item whether or not it is displayed; an unknown
        /// strategy ID is ignored.
        /// </summary>
        public void ManualItemEntrust(string strategyID,string buildorclose, ArbitrageDirections Direction, int orderNum, FutureHandicap handicapA, int offsetA, FutureHandicap handicapB, int offsetB)
        {
            if (MonitorItemsDict.ContainsKey(strategyID))
            {
                MonitorItemsDict[strategyID].ManualEntrust(buildorclose, Direction, orderNum, handicapA, offsetA, handicapB, offsetB);
            }
        }

        public void AddCFAMonitorItem(Strategy strategy,SchemeItem scheme)
        {
            string schemeID = scheme.SchemeItemID;
            // First binding of this scheme only records its strategy, so there is nothing to
            // detach.
            if (!IDMatcherDict.ContainsKey(schemeID))
            {
                IDMatcherDict.Add(schemeID, scheme.SelectedStrategyID);
            }
            else
            {
                if (IDMatcherDict[schemeID] != null)
                {
                    // Looks for any other scheme or manual ID still bound to the old strategy; if
                    // one exists, the old item must stay visible.
                    bool isStillHas = false;
                    foreach (var item in IDMatcherDict)
                    {
                        if (item.Key != schemeID)
                        {
                            if (item.Value == IDMatcherDict[schemeID])
                            {
                                isStillHas = true;
                                break;
                            }
                        }
                    }
                    // Example: if the scheme alone was bound to S1 and is re-added with S1, the S1
                    // item is hidden here, then found again in MonitorItemsDict below, re-added
                    // and initialized again.
                    CFAMonitorItem remove = MonitorItems.FirstOrDefault(a => a.MonitorStrategy.StrategyID == IDMatcherDict[schemeID]);
                    // If the old strategy is not on display, there is nothing to detach from it.
                    if (remove != null) 
                    {
                        remove.RemoveSchemeItem(scheme);
                        // Only when no binding is left is the old item torn down: task cancelled,
                        // state saved, chart reset and item hidden, while it stays in
                        // MonitorItemsDict.
                        if (!isStillHas)
                        {
                            remove.CancellationTask();
                            remove.Save();
                            remove.ChartData.Clear();
                            remove.InitChart();
                            MonitorItems.Remove(remove);
                            
                        }
                    }
                }
                // The mapping is updated even if the strategy is null or its ports fail below, so
                // the next call compares against this value.
                IDMatcherDict[schemeID] = scheme.SelectedStrategyID;
            }
            if (strategy != null)
            {
                // Both legs must report IsOk; otherwise a warning is shown and nothing is added,
                // though the binding is already recorded.
                if (!strategy.PortA.IsOk || !strategy.PortB.IsOk)
                {
                    ((QCControl)Container).MessageBox.Show(AppResources.Query("AddMonitorError"), AppResources.Query("Tip"), System.Windows.MessageBoxButton.OK ,System.Windows.MessageBoxImage.Exclamation);
                }
                else
                {
                    CFAMonitorItem item = MonitorItems.FirstOrDefault(a => a.MonitorStrategy.StrategyID == strategy.StrategyID);
                    if (item == null)
                    {
                        CFAMonitorItem newItem;
                        // A cached item is reused if the strategy was shown before; a new one gets
                        // the container before it is cached.
                        if (!MonitorItemsDict.ContainsKey(strategy.StrategyID))
                        {
                            newItem = new CFAMonitorItem(strategy);
                            newItem.SetContainer(this.Container);
                            MonitorItemsDict.Add(strategy.StrategyID, newItem); 
                        }
                        else
                        {
                            newItem = MonitorItemsDict[strategy.StrategyID];
                        }
                        // Shown first, then bound to the scheme, loaded with the last snapshot,
                        // spread and button state, and finally initialized.
                        MonitorItems.Add(newItem);
                        newItem.AddSchemeItem(scheme);
                        newItem.GetLastSnap();
                        newItem.SetSpreadOnShow();
                        newItem.SetButtonValue();
                        newItem.Init();
                        
                    }
                    else
                    {
                        // Already displayed, so only the scheme is attached.
                        item.AddSchemeItem(scheme);
                    }

                }

            }
        }

        /// <summary>
        /// Same rebinding flow as the SchemeItem overload, but an item holds a single
        /// BindedManulItem, and the old item is cancelled and hidden without being saved or having
        /// its chart reset.
        /// </summary>
        public void AddCFAMonitorItem(Strategy strategy, ManualItem manual)
        {
            string schemeID = manual.ManualItemID;
            if (!IDMatcherDict.ContainsKey(schemeID))
            {
                IDMatcherDict.Add(schemeID, manual.SelectedStrategyID);
            }
            else
            {
                if (IDMatcherDict[schemeID] != null)
                {
                    bool isStillHas = false;
                    foreach (var item in IDMatcherDict)
                    {
                        if (item.Key != schemeID)
                        {
                            if (item.Value == IDMatcherDict[schemeID])
                            {
                                isStillHas = true;
                                break;
                            }
                        }
                    }
                    CFAMonitorItem remove = MonitorItems.FirstOrDefault(a => a.MonitorStrategy.StrategyID == IDMatcherDict[schemeID]);
                    if (remove != null)
                    {
                        // The manual binding is cleared even when another binding keeps the old
                        // item shown.
                        remove.BindedManulItem = null;
                        if (!isStillHas)
                        {
                            remove.CancellationTask();
                            MonitorItems.Remove(remove);
                        }
                    }
                }
                IDMatcherDict[schemeID] = manual.SelectedStrategyID;
            }
            if (strategy != null)
            {
                if (!strategy.PortA.IsOk || !strategy.PortB.IsOk)
                {
                    ((QCControl)Container).MessageBox.Show(AppResources.Query("AddMonitorError"), AppResources.Query("Tip"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                } 
                else
                {
                    CFAMonitorItem item = MonitorItems.FirstOrDefault(a => a.MonitorStrategy.StrategyID == strategy.StrategyID);
                    if (item == null)
                    {
                        CFAMonitorItem newItem;
                        if (!MonitorItemsDict.ContainsKey(strategy.StrategyID))
                        {
                            newItem = new CFAMonitorItem(strategy);
                            newItem.SetContainer(this.Container);
                            MonitorItemsDict.Add(strategy.StrategyID, newItem); 
                        }
                        else
                        {
                            newItem = MonitorItemsDict[strategy.StrategyID];
                        }
                        MonitorItems.Add(newItem);
                        // The new item gets the manual binding and Init, but not the snapshot,
                        // spread and button setup used for schemes.
                        newItem.BindedManulItem = manual;
                        newItem.Init();
                    }
                    else
                    {
                        // Replaces whatever manual item this displayed strategy was bound to.
                        item.BindedManulItem = manual;
                    }

                }

            }
        }

        /// <summary>
        /// The previous item is deselected first; a null strategy clears the chart, and a strategy
        /// with no cached item leaves CurrentChartID as it was.
        /// </summary>
        public void ResetChart(Strategy strategy)
        {
            if (CurrentChartID != null && MonitorItemsDict.ContainsKey(CurrentChartID)) 
            {
                MonitorItemsDict[CurrentChartID].isSelected = false; 
            }
            if (strategy == null)
            {
                this.CurrentChartID = null;
                ((CrossFutureArbitrage)Container).ClearChart();
            }
            else
            {
                if (MonitorItemsDict.ContainsKey(strategy.StrategyID))
                {
                    CFAMonitorItem item = MonitorItemsDict[strategy.StrategyID];
                    this.CurrentChartID = strategy.StrategyID;
                    item.InitChart();
                    item.isSelected = true;
                }
            }
        }

        /// <summary>
        /// Saves every cached item, including ones no longer displayed.
        /// </summary>
        public void Save()
        {
            foreach (var item in MonitorItemsDict.Values)
            {
                item.Save();
            }
        }

        /// <summary>
        /// Stops each scheme bound to the strategy whose stop is currently enabled; the manual
        /// binding is not touched.
        /// </summary>
        public void ErrorStopStrategy(string strategyID)
        {
            if (MonitorItemsDict.ContainsKey(strategyID)) 
            {
                CFAMonitorItem a = MonitorItemsDict[strategyID];
                foreach (var item in a.BindedSchemeItems)
                {
                    if (item.IsStopEnable)
                    {
                        item.StopTradeCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the held amount and average deal spread into the cached item; unknown IDs are
        /// ignored.
        /// </summary>
        public void SetDealInfo(string strategyID, int orderNum, double avgDealSpread)
        {
            if (MonitorItemsDict.ContainsKey(strategyID))
            {
                CFAMonitorItem a = MonitorItemsDict[strategyID];
                a.ArbitrageHoldAmonut = orderNum;
                a.HoldCost = avgDealSpread;
            }
        }

        public void RefreshOnTradeStrategy(SchemeItem scheme)
        {
            // Only displayed items are searched, matched on the scheme's currently selected
            // strategy.
            CFAMonitorItem a = MonitorItems.FirstOrDefault(b => b.MonitorStrategy.StrategyID == scheme.SelectedStrategyID);
            if (a != null)
            {
                a.ResetTradeTrigger();
            }

        }

        /// <summary>
        /// Saves before cancelling so each item's state is written first, then replaces all
        /// collections with empty ones and drops the chart selection without clearing the chart.
        /// </summary>
        public void ClearAll()
        {
            Save();
            if (MonitorItems != null)
            {
                foreach (var item in MonitorItems)
                {
                    item.CancellationTask();
                }
            }
            MonitorItems = new ObservableCollection<CFAMonitorItem>();
            MonitorItemsDict = new Dictionary<string, CFAMonitorItem>();
            IDMatcherDict = new Dictionary<string, string>();
            CurrentChartID = null;
        }

        #endregion

        /// <summary>
        /// Creates the collections the other methods read from.
        /// </summary>
        public CFAMonitor():base()
        {
            MonitorItems = new ObservableCollection<CFAMonitorItem>();
            MonitorItemsDict = new Dictionary<string, CFAMonitorItem>();
            IDMatcherDict = new Dictionary<string, string>();
        }

        public void ChangedClear() 
        {
            // Copies the values to a list so dictionary entries can be removed inside the loop.
            var removeList = MonitorItemsDict.Values.ToList(); 
            foreach (var item in removeList) 
            {
                var findItem = MonitorItems.FirstOrDefault(e => e == item); 
                // Hidden items are dropped from the cache and displayed ones stay, but the task of
                // every item is cancelled.
                if (findItem == null) 
                { 
                    MonitorItemsDict.Remove(item.MonitorStrategy.StrategyID); 
                } 
                item.CancellationTask(); 
            }
        }

    }
}
