/*
 * Loads, edits and persists the finance screening strategies kept in
 * QuantizationStatic.UserConfig. InitStrategy fills StrategyInfos from the config list and forces
 * the ZNCL entry to the front. UpdateStrategyDetails picks one of those entries by key, records it
 * as current and expands its stored conditions into ScreenConditionDataInfos. SaveStrategy writes
 * those rows back under the same config item, so it relies on CurStrategyInfo having been set
 * first. Each change to UserConfig is followed by QuantizationStatic.UserConfigSave. The file also
 * holds a number-to-numeral helper, a table of adjustment and period labels, and StopTrade, which
 * ends the monitored live trade.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Behaviors;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Input;
using System.Windows;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 财务策略ViewModel
    /// </summary>
    public partial class QuantizationFinanceAnalysisStrategyViewModel : Plugin
    {
        /// <summary>
        /// 切换策略Key获取策略详情
        /// </summary>
        /// <param name="strategyKey"></param>
        private void UpdateStrategyDetails(string strategyKey)
        {
            //非法情况处理
            if (string.IsNullOrWhiteSpace(strategyKey)) return;
            //获取策略内容
            var item = QuantizationStatic.UserConfig?.GetItem(Constant.FinanceStrategyPre + strategyKey);
            // Nothing changes when the strategy has no config entry or no child items, so the
            // previous selection and condition rows stay on screen. The lookup below expects
            // StrategyInfos (filled by InitStrategy) to already hold an entry with this key,
            // because CurStrategyInfo.StrategyKey is read right after it.
            if (item != null && item.Items != null)
            {
                //更新当前策略
                CurStrategyInfo = StrategyInfos.FirstOrDefault(p => p.StrategyKey == strategyKey);
                //更新默认状态
                if (CurStrategyInfo.StrategyKey == "ZNCL")
                {
                    // Only the ZNCL strategy counts as the default; it is the entry InitStrategy
                    // inserts at position 0.
                    IsDefault = true;
                }
                else
                {
                    // Every other key clears the flag, so switching away from ZNCL always resets
                    // IsDefault.
                    IsDefault = false;
                }
                //把当前选中的策略key更新到userConfig中
                QuantizationStatic.UserConfig?.SetItem(Constant.CurFinanceStrategyKey, strategyKey);
                // The selection is saved before the condition rows are rebuilt, so it is already
                // stored even if a row fails to convert below.
                QuantizationStatic.UserConfigSave();
                //更新策略配置
                ScreenConditionDataInfos.Clear();
                // Each child config entry becomes one condition row, in stored order. The list is
                // cleared first so rows from the previously selected strategy never mix in.
                foreach (var dataItem in item.Items)
                {
                    var data = new ScreenConditionData
                    {
                        IsChecked = false,
                        ScreenCondition = dataItem.Key,
                        ScreenFieldValue = dataItem.Value,
                        ScreenFieldKey = dataItem.GetAttribute("screenFieldKey"),
                        ScreenType = dataItem.GetAttribute("screenType"),
                        ScreenValue = Convert.ToDouble(dataItem.GetAttribute("screenValue"))
                    };
                    // The attribute names read here match the ones SaveStrategy writes, so a save
                    // followed by a reload restores the same field key, type and value.
                    ScreenConditionDataInfos.Add(data);
                }
            }
        }

        //数字到中文
        private string NumberToChinese(double number)
        {
            // Values below 10 are returned as plain digits, including negatives and fractions: 5
            // gives "5" and 2.5 gives "2.5".
            if (number < 10)
            {
                return number.ToString();
            }
            // A switch on a double matches exact values only, so only whole numbers from 10 to 20
            // get Chinese numerals. For example, 15 maps to its numeral while 10.5 falls through
            // to default.
            switch (number)
            {
                case 10: return "十";
                case 11: return "十一";
                case 12: return "十二";
                case 13: return "十三";
                case 14: return "十四";
                case 15: return "十五";
                case 16: return "十六";
                case 17: return "十七";
                case 18: return "十八";
                case 19: return "十九";
                case 20: return "二十";
                // Values above 20, or fractional values between 10 and 20, come back as digits: 21
                // gives "21".
                default: return number.ToString();
            }
        }

        /// <summary>
        /// 保存当前策略设置
        /// </summary>
        private void SaveStrategy()
        {
            // Without a selected strategy there is no config key to write under, so nothing is
            // saved.
            if (this.CurStrategyInfo == null) return;
            //获取策略内容
            var item = QuantizationStatic.UserConfig?.GetItem(Constant.FinanceStrategyPre + CurStrategyInfo.StrategyKey);
            // No new config entry is created here; a strategy without an existing entry is left
            // unsaved.
            if (item == null) return;
            // The stored children are removed first and rebuilt from the current rows, so rows
            // deleted in the UI also disappear from the config.
            item.Items.Clear();
            //填充数据
            foreach (var data in ScreenConditionDataInfos)
            {
                // Each row is written through the item indexer keyed by its ScreenCondition text,
                // using the same four fields that UpdateStrategyDetails reads back.
                item[data.ScreenCondition].Value = data.ScreenFieldValue;
                item[data.ScreenCondition].SetAttribute("screenFieldKey", data.ScreenFieldKey);
                item[data.ScreenCondition].SetAttribute("screenType", data.ScreenType);
                item[data.ScreenCondition].SetAttribute("screenValue", data.ScreenValue.ToString());
            }
            //保存配置
            QuantizationStatic.UserConfigSave();
        }

        /// <summary>
        /// 初始化财务策略
        /// </summary>
        private void InitStrategy()
        {
            // Cleared up front so that repeated calls never duplicate entries; if the config list
            // is missing or empty, StrategyInfos stays empty.
            StrategyInfos.Clear();
            var item = QuantizationStatic.UserConfig?.GetItem(Constant.CurFinanceStrategyKey);
            if (item != null && item.Items != null && item.Items.Count > 0)
            {
                //针对默认策略做处理，保证默认策略排在第一位
                if ((item.Items[0].Key) != "ZNCL")
                {
                    // A fresh ZNCL entry is built only when the first stored key differs, so the
                    // default strategy always sits at index 0 of the list.
                    ConfigItem config = new ConfigItem();
                    config.Key = "ZNCL";
                    config.Name = "智能策略";
                    config.Value = "默认策略，切换视图，支持多频共振策略";
                    item.Items.Insert(0, config);
                    // The change is saved at once, so the inserted default is found already in
                    // first place on the next start and is not inserted again.
                    QuantizationStatic.UserConfigSave();
                }
                // StrategyInfos follows the config order exactly; the key, name and value become
                // the key, name and mark of each entry.
                foreach (var o in item.Items)
                {
                    var model = new FinanceStrategyInfo
                    {
                        StrategyKey = o.Key,
                        StrategyName = o.Name,
                        StrategyMark = o.Value
                    };
                    StrategyInfos.Add(model);
                }
            }
        }

        /// <summary>
        /// Maps source labels to category labels for adjustment modes and bar periods. For example,
        /// "5MIN", "1m" and "120分钟" all map to "分钟线", while "weekly" and "1WK" map to "周线".
        /// </summary>
        private List<ComboxKeyValue> BackAdjustWaysInfo
        {
            get
            {
                // The getter builds a new list on each access, so changes a caller makes to the
                // returned list are never kept.
                return new List<ComboxKeyValue>()
                {
                    new ComboxKeyValue()
                    {
                        Key = "不复权",Value = "不复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "通达信-向前复权", Value = "向前复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "同花顺-向前复权", Value = "向前复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "新浪财经-向前复权", Value = "新浪财经-向前复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "向后复权", Value = "后复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "大智慧-向前复权", Value = "向前复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "向前复权", Value = "向前复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "东方财富-向前复权", Value = "向前复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "恒生-向前复权", Value = "向前复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "大智慧-向后复权", Value = "向后复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "东方财富-向后复权", Value = "向后复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "不复权", Value = "不复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "新浪财经-向后复权", Value = "新浪财经-向后复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "同花顺-向后复权", Value = "向后复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "通达信-向后复权", Value = "向后复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "恒生-向后复权", Value = "向后复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "后复权", Value = "后复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "新浪财经-不复权", Value = "新浪财经-不复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "前复权", Value = "前复权"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "1分钟", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "5分钟", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "1MIN", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "月线", Value = "月线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "分时", Value = "分时线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "60分钟", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "日线", Value = "日线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "30分钟", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "120分钟", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "60MIN", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "15分钟", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "weekly", Value = "周线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "15MIN", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "5MIN", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "monthly", Value = "月线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "周线", Value = "周线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "minute", Value = "分时线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "年线", Value = "年线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "daily", Value = "日线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "120MIN", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "1MINUTE", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "30MIN", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "1m", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "小时线", Value = "小时线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "1s", Value = "秒线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "1MON", Value = "月线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "hourly", Value = "小时线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "1S", Value = "秒线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "1WEEK", Value = "周线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "15S", Value = "秒线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "30S", Value = "秒线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "5m", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "10S", Value = "秒线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "1WK", Value = "周线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "1K", Value = "日线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "秒线", Value = "秒线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "1D", Value = "日线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "120m", Value = "分钟线"
                    },
                    new ComboxKeyValue()
                    {
                        Key = "日K", Value = "日线"
                    }
                };
            }
        }

        /// <summary>
        /// 停止交易
        /// </summary>
        private void StopTrade()
        {
            //停止实时交易
            var apiResult = QuantizationStatic.GetApi().StopTrade(monitorTradeId);
            // Only a status equal to the stop constant counts as success; any other status leaves
            // monitorTradeId and MonitorPrompt unchanged.
            if (apiResult.Status == Constant.QuantizationWtStatusStop)
            {
                // DeleteTrade still needs the handle, so it is called before monitorTradeId is set to
                // null.
                QuantizationStatic.GetApi().DeleteTrade(monitorTradeId);
                // The handle is cleared only after a confirmed stop and delete, so after a failed
                // stop the same handle is still available for another try.
                monitorTradeId = null;
                MonitorPrompt = "";
            }
            else
            {
                // The API message is appended to the error text, so the user sees why the stop
                // failed.
                Bribebex.WPF.Core.MessageBox.Error("停止交易异常！" + apiResult.Message, "提示");
            }
            // This runs on both the success and the error path, so the strategy timer is always
            // reset to 0 when a stop is attempted.
            StrategyTimer(0);
        }
    }
}
