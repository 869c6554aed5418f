/*
 * Drives the screening and strategy panel of the finance-analysis view model. It turns the loaded
 * ranking results into per-stock display rows and keeps a list of screening conditions, with add,
 * delete, move-to-top, edit-by-dialog and check-all state kept in step with the per-item checks.
 * It edits, reorders, clears, deletes and exports saved strategies held in
 * QuantizationStatic.UserConfig, rebuilding the strategy list through InitStrategy afterwards. It
 * also starts the quarter queries with a one-shot timer, builds the published/unpublished stock
 * list for the chosen quarter and picks which screen fields the combo box offers.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    public partial class QuantizationFinanceAnalysisStrategyViewModel : Plugin
    {
        /// <summary>
        /// Rebuilds DisclosureDataInfos from ResultData, keeping each item whose stock_code
        /// contains CurChooseStockCode as a substring, so a partial code matches every code that
        /// contains it. With no code chosen it hands off to AsyncQueryDisclosureReports and leaves
        /// the current rows untouched; with no results it does nothing at all.
        /// </summary>
        void CalculateStockRank()
        {
            if (ResultData == null) return;
            if (string.IsNullOrWhiteSpace(CurChooseStockCode)) { AsyncQueryDisclosureReports(); return; }
            DisclosureDataInfos.Clear();
            string rankType;
            // rankType only labels the end of each Summary; any CurRankType other than the first
            // literal, null included, takes the second label.
            if (CurRankType == "升序") rankType = "上升";
            else rankType = "下降"; 
            // The share computed below divides by this full result count, not by the number of
            // matches.
            var quantity = ResultData.Count;  
            foreach (var item in ResultData)
            {
                if (item.stock_code.Contains(CurChooseStockCode))
                {
                    var DisclosureData = new DisclosureData();
                    // Current-period fields join value, current rank and rank difference with the
                    // same separator; the matching "Pre" fields carry only the value and the
                    // previous rank.
                    DisclosureData.CashFlow = item.cash_flow_current + " 分为 " + item.cash_flow_real_current_rank + " 分为 " + item.cash_flow_real_rank_dif;
                    DisclosureData.PreCashFlow = item.cash_flow_pre.ToString() + " 分为 " + item.cash_flow_real_pre_rank;
                    DisclosureData.CurrentNaps = item.naps_current + " 分为 " + item.naps_real_current_rank + " 分为 " + item.naps_real_rank_dif;
                    DisclosureData.PreNaps = item.naps_pre + " 分为 " + item.naps_real_pre_rank;
                    DisclosureData.CurrentNapsGrow = item.naps_grow_current.ToString("0.00") + " 分为 " + item.naps_grow_real_current_rank + " 分为 " + item.naps_grow_real_rank_dif;
                    DisclosureData.PreNapsGrow = item.naps_grow_pre.ToString("0.00") + " 分为 " + item.naps_grow_real_pre_rank;
                    // Profit is divided by 100000000.0 in double and shown with four decimals,
                    // e.g. 123456789 becomes "1.2346"; revenue below uses two decimals, so
                    // 250000000 becomes "2.50".
                    DisclosureData.NetProfit = (item.net_profit_current / (100000000.0)).ToString("0.0000") + " 分为 " + item.net_profit_real_current_rank + " 分为 " + item.net_profit_real_rank_dif;
                    DisclosureData.PreNetProfit = (item.net_profit_pre / (100000000.0)).ToString("0.0000") +  " 分为 " + item.net_profit_real_pre_rank;
                    DisclosureData.NetProfitGrow = item.net_profit_grow_current.ToString("0.00") + " 分为 " + item.net_profit_grow_real_current_rank + " 分为 " + item.net_profit_grow_real_rank_dif;
                    DisclosureData.PreNetProfitGrow = item.net_profit_grow_pre.ToString("0.00") + " 分为 " + item.net_profit_grow_real_pre_rank;
                    DisclosureData.NetProfitGrowLast = item.net_profit_grow_last.ToString();
                    DisclosureData.OperatingRevenue = (item.operating_revenue_current / (100000000.0)).ToString("0.00") + " 分为 " + item.operating_revenue_real_current_rank + " 分为 " + item.operating_revenue_real_rank_dif;
                    DisclosureData.PreOperatingRevenue = (item.operating_revenue_pre / (100000000.0)).ToString("0.00") + " 分为 " + item.operating_revenue_real_pre_rank;
                    DisclosureData.OperatingRevenueGrow = item.operating_revenue_grow_current.ToString("0.00") + " 分为 " + item.operating_revenue_grow_real_current_rank + " 分为 " + item.operating_revenue_grow_real_rank_dif;
                    DisclosureData.PreOperatingRevenueGrow = item.operating_revenue_grow_pre.ToString("0.00") + " 分为 " + item.operating_revenue_grow_real_pre_rank;
                    DisclosureData.OperatingRevenueGrowLast = item.operating_revenue_grow_last.ToString();
                    DisclosureData.ROE = item.roe_current.ToString("0.00") + " 分为 " + item.roe_real_current_rank + " 分为 " + item.roe_real_rank_dif;
                    DisclosureData.PreROE = item.roe_pre.ToString("0.00") + " 分为 " + item.roe_real_pre_rank;
                    DisclosureData.StockCode = item.stock_code;
                    DisclosureData.StockName = item.stock_name;
                    
                    // Summary starts with naps_current, then six rank levels joined with no
                    // separator in fixed order (revenue, revenue growth, profit, profit growth,
                    // ROE, cash flow), read from the non-"real" rank fields unlike the rows above,
                    // and ends with the current return, gears and rank labels.
                    DisclosureData.Summary =
                        item.naps_current.ToString() + " " +
                        GetRankLevel(item.operating_revenue_current_rank) +
                        GetRankLevel(item.operating_revenue_grow_current_rank) +
                        GetRankLevel(item.net_profit_current_rank) +
                        GetRankLevel(item.net_profit_grow_current_rank) +
                        GetRankLevel(item.roe_current_rank) +
                        GetRankLevel(item.cash_flow_current_rank) +
                        " " + item.operating_revenue_grow_last +
                        " 分为 " + item.net_profit_grow_last + " " +
                        CurReturnQY + " " + CurGearsType + " " + rankType;
                    DisclosureDataInfos.Add(DisclosureData);
                }                
            }
            // When no item matches, Count is 0 and the share shows as 0.00%; when ResultData is
            // empty, quantity is 0 and the division yields NaN rather than throwing, because it is
            // done in double. Example: 12 matches out of 4800 items gives 0.0025, shown as
            // "0.25%".
            var result = ((1.0 * DisclosureDataInfos.Count / quantity)).ToString("0.00%");
            CurStockNumResult = "找到股票数量=" + DisclosureDataInfos.Count + " 占有率=" + result;
            
        }
        
        /// <summary>
        /// Adds one screening condition to the current strategy's list; the concatenated condition
        /// string is its identity, so an identical field, type and value is ignored without a
        /// message. A null value or field also returns silently, while a missing strategy shows an
        /// error first.
        /// </summary>
        void ScreenStrategyAdd()
        {
            if (CurStrategyInfo == null)
            {
                MessageBox.Error("请先点击造成策略按钮生成对应的策略.", "提示");
                return;
            }
            if (CurScreenValue == null) return;
            if (CurScreenField == null) return;
            // Parts are joined with no separator, e.g. key "m1", type ">" and value 5 give "m1>5".
            var condition = CurScreenField.Key + CurScreenType + CurScreenValue;
            foreach (var item in ScreenConditionDataInfos)
            {
                if (item.ScreenCondition == condition)
                {
                    return;
                }                
            }
            var info = new ScreenConditionData();            
            info.IsChecked = false;
            info.ScreenFieldKey = CurScreenField.Key;
            info.ScreenFieldValue = CurScreenField.Value;
            info.ScreenType = CurScreenType;
            info.ScreenValue = CurScreenValue.Value;
            info.ScreenCondition = condition;
            ScreenConditionDataInfos.Add(info);
            // A new item starts unchecked, so the check-all flag can no longer be true and is
            // cleared.
            if (IsSelectedAll)
            {
                IsSelectedAll = false;
            }                
        }

        /// <summary>
        /// Deletes conditions of the current strategy: with the check-all flag set it clears the
        /// whole list regardless of item flags and resets the flag, otherwise it removes only
        /// checked items.
        /// </summary>
        void ScreenStrategyDel()
        {
            if (CurStrategyInfo == null)
            {
                MessageBox.Error("请先点击造成策略按钮生成对应的策略.", "提示");
                return;
            }
            if (ScreenConditionDataInfos.Count <= 0) return;            
            if (IsSelectedAll)
            {
                ScreenConditionDataInfos.Clear();
                IsSelectedAll = false;
                return;
            }

            // Walking backwards means RemoveAt never shifts an index that has not yet been
            // visited.
            for (int i = ScreenConditionDataInfos.Count - 1; i >= 0; i--)
            {
                if (ScreenConditionDataInfos[i].IsChecked)
                {
                    ScreenConditionDataInfos.RemoveAt(i);
                }
            }
            
        }
        
        /// <summary>
        /// Persists through SaveStrategy and only then reports success; without a current strategy
        /// nothing is saved.
        /// </summary>
        void OnCreateStrategy()
        {
            if (CurStrategyInfo == null)
            {
                MessageBox.Error("请先点击造成策略按钮生成对应的策略.", "提示");
                return;
            }

            SaveStrategy();
            
            MessageBox.Success("新增选股条件成功.", "提示");
        }
        
        /// <summary>
        /// Moves a condition to the top by removing it and inserting it at index 0; if it was not
        /// in the list, Remove returns false and it is still inserted.
        /// </summary>
        void OnScreenStrategyHig(ScreenConditionData info)
        {
            ScreenConditionDataInfos.Remove(info);
            ScreenConditionDataInfos.Insert(0, info);
        }
        /// <summary>
        /// Edits a condition through a modal dialog resolved from IoC, seeded with the key, type
        /// and value. Only when the dialog returns true are the values copied back, including the
        /// field's display value read from the dialog, and ScreenCondition is rebuilt in the same
        /// key+type+value form used when adding.
        /// </summary>
        void OnScreenStrategyEdt(ScreenConditionData info)
        {
            var updata = IoC.Get<UpdataStrategyScreenViewModel>("UpdataStrategyScreenViewModel");
            updata.CurScreenFieldKey = info.ScreenFieldKey;
            updata.CurScreenType = info.ScreenType;
            updata.CurScreenValue = info.ScreenValue;
            
            var result = WindowManager.ShowDialog(updata);
            if (result == true)
            {
                info.ScreenFieldKey = updata.CurScreenFieldKey;
                info.ScreenFieldValue = updata.CurScreenFieldValue;
                info.ScreenType = updata.CurScreenType;
                info.ScreenValue = updata.CurScreenValue.Value;
                info.ScreenCondition = info.ScreenFieldKey + info.ScreenType + info.ScreenValue;  
            }
        }
        
        /// <summary>
        /// Applies the check-all state to every condition in the list.
        /// </summary>
        void SelectedScreenAll(bool v)
        {
            foreach (var item in ScreenConditionDataInfos)
            {
                item.IsChecked = v;
            }
        }
        /// <summary>
        /// Keeps the check-all flag consistent with item checks: unchecking any item clears it, and
        /// checking an item sets it only when every item is now checked, returning at the first
        /// unchecked one.
        /// </summary>
        void SelectedScreenItem(bool v)
        {
            if (v == false)
            {
                if (IsSelectedAll != v)
                {
                    IsSelectedAll = v;
                }
                
            }
            if (v == true)
            {
                if (IsSelectedAll != v)
                {
                    foreach (var item in ScreenConditionDataInfos)
                    {
                        if (item.IsChecked != v)
                        {
                            return;
                        }
                    }
                    IsSelectedAll = v;
                } 
                
            }
            
        }
        
        /// <summary>
        /// Replaces DisclosureBasicDataInfos with a new collection built from
        /// DisclosureBasicDataList. For the one percent-gears literal only items with Percent == 0
        /// are kept; an empty source sets the property to null rather than to an empty collection.
        /// </summary>
        void CombineCondition()
        {
            if (DisclosureBasicDataList.Count > 0)
            {
                if (CurPercentGearsType == "百分10分")
                {
                    var list = DisclosureBasicDataList.ToList();
                    list = list.FindAll(t => t.Percent == 0);
                    DisclosureBasicDataInfos = new ObservableCollection<DisclosureBasicData>(list);
                    return;
                }
                DisclosureBasicDataInfos = new ObservableCollection<DisclosureBasicData>(DisclosureBasicDataList);
                return;

            }
            DisclosureBasicDataInfos = null;
        }        
        
        /// <summary>
        /// Switches the current strategy and reloads its details only when none is selected or the
        /// key differs; re-selecting the current strategy does nothing.
        /// </summary>
        void Edit(FinanceStrategyInfo info)
        {
            if (CurStrategyInfo == null)
            {
                CurStrategyInfo = info;
                UpdateStrategyDetails(CurStrategyInfo.StrategyKey);
                return;
            }
            if (CurStrategyInfo.StrategyKey != info.StrategyKey)
            {
                CurStrategyInfo = info;
                UpdateStrategyDetails(CurStrategyInfo.StrategyKey);
                return;
            }
        }
        
        /// <summary>
        /// Moves the strategy's config item to index 1 of the StrategyCount item list, then
        /// rebuilds the strategy list; InitStrategy runs even when either lookup fails.
        /// </summary>
        void Sort(FinanceStrategyInfo info)
        {
            var item = QuantizationStatic.UserConfig?.GetItem(StrategyPreKey + info.StrategyKey);
            var count = QuantizationStatic.UserConfig?.GetItem(StrategyCount);
            if (count != null && item != null)
            {
                count.Items.Remove(item);
                count.Items.Insert(1, item);
            }
            InitStrategy();            
        }
        /// <summary>
        /// For the locked strategy key it clears that strategy's conditions but keeps the strategy
        /// itself; any other strategy is removed from the StrategyCount list after confirmation.
        /// </summary>
        void DeletLock(FinanceStrategyInfo info)
        {
            if (info.StrategyKey == StrategyLocked)
            {
                var result = MessageBox.Confirm("确定是否清空策略 " + info.StrategyName + " 的所有条件", "提示");
                if (result == MessageBoxResult.Yes)
                {
                    var item = QuantizationStatic.UserConfig?.GetItem(StrategyPreKey + info.StrategyKey);
                    if (item != null)
                    {
                        item.Items.Clear();
                        // Details are refreshed for the current strategy, which need not be the
                        // one just cleared.
                        UpdateStrategyDetails(CurStrategyInfo?.StrategyKey);
                    }
                }                
            }
            else
            {
                var result = MessageBox.Confirm("确定是否删除策略 " + info.StrategyName + " ", "提示");
                if (result == MessageBoxResult.Yes)
                {
                    var count = QuantizationStatic.UserConfig?.GetItem(StrategyCount);
                    var item = QuantizationStatic.UserConfig?.GetItem(StrategyPreKey + info.StrategyKey);
                    if (count != null && item != null)
                    {
                        count.Items.Remove(item);
                        // The config is saved before the list is rebuilt, so InitStrategy reads
                        // the list without the removed item.
                        QuantizationStatic.UserConfigSave();
                        InitStrategy();
                        // If the deleted strategy was current, selection falls back to the first
                        // entry of the rebuilt list.
                        if (CurStrategyInfo?.StrategyKey == info.StrategyKey)
                        {
                            CurStrategyInfo = StrategyInfos[0];
                            UpdateStrategyDetails(CurStrategyInfo.StrategyKey);
                        }                     
                        
                    }                    
                } 
            }
        }
        
        /// <summary>
        /// Exports a strategy to a text file: the first line is StrategyMark, then each config item
        /// key on its own line. A non-null but empty item list still writes a file holding only the
        /// mark; the error is shown only when the item or its list is null.
        /// </summary>
        void Email(FinanceStrategyInfo info)
        {
            var item = QuantizationStatic.UserConfig?.GetItem(StrategyPreKey + info.StrategyKey);
            if (item != null && item.Items != null)
            {
                SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                saveFileDialog1.Title = "保存策略";
                saveFileDialog1.Filter = "文件|*.txt";
                saveFileDialog1.FileName = info.StrategyName;
                saveFileDialog1.RestoreDirectory = true;
                if (saveFileDialog1.ShowDialog() == true)
                {
                    // FileMode.Create overwrites an existing file of the same name, and the text
                    // is written in the GB2312 encoding.
                    StreamWriter fs = new StreamWriter(new System.IO.FileStream(saveFileDialog1.FileName, System.IO.FileMode.Create), System.Text.Encoding.GetEncoding("gb2312"));
                    fs.WriteLine(info.StrategyMark);
                    foreach (var t in item.Items)
                    {
                        fs.WriteLine(t.Key);
                    }
                    fs.Close();
                    MessageBox.Info("策略导出成功", "提示");
                } 
            }
            else
            {
                MessageBox.Error("当前的策略选项为空.", "提示");
            }
                        
        }
        
        /// <summary>
        /// Starts the quarter, finance-analysis and report-quality queries, then arms the quarter
        /// timer for 30000 ms.
        /// </summary>
        void LoadData(object obj)
        {
            RefreshDisclosureQuarterInfos(true);
            QueryFinanceAnalysisQuarterInfo();
            QueryReportQualityFactor();
            
            StrategyTimer(30000);
        }

        /// <summary>
        /// A period of -1 makes the timer fire once after val milliseconds instead of repeating;
        /// when no timer exists the null-conditional call does nothing.
        /// </summary>
        void StrategyTimer(int val = 30000)
        {
            QuarterQueryTimer?.Change(val, -1);
        }
        
        /// <summary>
        /// Rebuilds DisclosureStockDataList for CurDisclosureQuarterInfo, which must be set:
        /// published stocks come first, then unpublished ones tagged with the marker text. Each
        /// count label is set to an empty string when its list is null or empty, and the result is
        /// passed through FilterStock.
        /// </summary>
        void QueryIntelligentStockPickingList()
        {
            CurPublRate = CurDisclosureQuarterInfo.PublRate;
            var stocks = CurDisclosureQuarterInfo.Stocks;
            var unpublStocks = CurDisclosureQuarterInfo.UnpublStocks;
            DisclosureStockDataList.Clear();
            if (stocks != null && stocks.Count > 0)
            {
                CurPublNumber = "已发布数量=" + stocks.Count;
                foreach (var item in stocks)
                {
                    var com = new DisclosureStockData(item.code, item.name, "");
                    DisclosureStockDataList.Add(com);
                }                
            }
            else
            {
                CurPublNumber = "";
            }
            if (unpublStocks != null && unpublStocks.Count > 0)
            {
                CurUnPublNumber = "未发布数量=" + unpublStocks.Count;
                foreach (var item in unpublStocks)
                {
                    var com = new DisclosureStockData(item.code, item.name, "[未发布]");
                    DisclosureStockDataList.Add(com);
                }                
            }
            else
            {
                CurUnPublNumber = "";
            }
            
            FilterStock();
        }
        
        /// <summary>
        /// Chooses the screen-field options by collection key: the first literal offers the full
        /// list, the second drops key "m53", and any other key goes through the FilterScreenField
        /// predicate.
        /// </summary>
        void LoadScreenFieldData()
        {
            if (CurCollectScreenFieldKey == "净资产")
            {
                ComboxScreenField = GetComboboxCollectScreenField();
                return;
            }
            if (CurCollectScreenFieldKey == "净利润")
            {
                ComboxScreenField = GetComboboxCollectScreenField().FindAll(t => t.Key != "m53");
                return;
            }
            ComboxScreenField = GetComboboxCollectScreenField().FindAll(FilterScreenField);
        }
    }
}
