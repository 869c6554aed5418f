/*
 * Backs a financial-analysis stock-screening view as a plugin exported under the IPlugin contract,
 * with a non-shared creation policy, so each import gets its own instance and its own timer.
 * Private lists hold raw fact and disclosure records. Bindable properties keep their values in the
 * base class through GetValue and SetValue, and three setters also pass a change callback.
 * OnOpened must run before the view is usable: it fills every selection from the first entry of
 * its option list, calls InitStrategy, restores the saved strategy or falls back to the first one,
 * and on the first open only creates the query timer and calls StrategyTimer(0).
 */
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics.Eventing.Reader;
using System.Runtime.CompilerServices;
using System.Windows;
using DevExpress.Xpf.Grid;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using System.Timers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QUABERIX.Engine.QFormula;
using QuantizationStatic = Bribebex.PTrade.Quantization.QuantizationStatic;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QuantizationFinanceAnalysisStrategyViewModel", typeof(IPlugin))]
    public partial class QuantizationFinanceAnalysisStrategyViewModel : Bribebex.PTrade.Core.Plugin
    {
        private string LastQueryTime;
        private string LastMonitorTime;
        private string LastDisclosureTime;

        /// <summary>
        /// Working lists of fact records. The constructor creates all of them except ResultData,
        /// which stays null until some code assigns it.
        /// </summary>
        private List<FinanceAnalysisFactInfo> AllData;
        private List<FinanceAnalysisFactInfo> PersonalData;
        
        private List<FinanceAnalysisFactInfo> IndustryData;
        private List<FinanceAnalysisFactInfo> ValueData;
        private List<FinanceAnalysisFactInfo> ResultData;

        /// <summary>
        /// Private raw disclosure lists, kept apart from the bound ObservableCollection properties
        /// below. Changing them raises no notification, because they are plain List instances.
        /// </summary>
        private List<DisclosureStockData> DisclosureStockDataList;
        private List<DisclosureBasicData> DisclosureBasicDataList;

        /// <summary>
        /// NoInlining stops the JIT from inlining this constructor. The same attribute sits on
        /// every accessor in the class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationFinanceAnalysisStrategyViewModel()
        {
            // The private lists are created here so later code can add to them without a null
            // check.
            AllData = new List<FinanceAnalysisFactInfo>();
            PersonalData = new List<FinanceAnalysisFactInfo>();


            IndustryData = new List<FinanceAnalysisFactInfo>();
            ValueData = new List<FinanceAnalysisFactInfo>();
            DisclosureStockDataList = new List<DisclosureStockData>();
            DisclosureBasicDataList = new List<DisclosureBasicData>();

            // These go through the property setters, so the bound collections exist before
            // OnOpened runs. DisclosureBasicDataInfos and DisclosureStockDataInfos are not
            // assigned here.
            DisclosureDataInfos = new ObservableCollection<DisclosureData>();
            DisclosureQuarterInfos = new ObservableCollection<DisclosureQuarterInfo>();
            QueryQuarterInfos = new ObservableCollection<ComboxKeyValue>();
            ScreenConditionDataInfos = new ObservableCollection<ScreenConditionData>();
            StrategyInfos = new ObservableCollection<FinanceStrategyInfo>();
        }



        /// <summary>
        /// 加载数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            // Each selection takes entry [0] of its option list, so every list must be non-empty
            // or indexing throws. For example, ComboxPercentGearsType yields Value "档位1", which is
            // stored. The CurPercentGearsType setter passes CombineCondition to SetValue, and this
            // is the first assignment in OnOpened, so CombineCondition is handed over before
            // InitStrategy or any saved plan.
            CurPercentGearsType = ComboxPercentGearsType[0].Value;
            CurRankType = ComboxRankType[0].Value;
            // Setting this key runs LoadScreenFieldData, so the change handler
            // already runs during opening, before the plan is restored.
            CurCollectScreenFieldKey = ComboxCollectScreenField[0].Key;
            // Stores the whole ComboxKeyValue entry rather than its Key or Value. It is assigned
            // after CurCollectScreenFieldKey, so ComboxScreenField is read after
            // LoadScreenFieldData has been handed to SetValue.
            CurScreenField = ComboxScreenField[0];
            // These selections store the Value text of the first entry, unlike
            // CurCollectScreenFieldKey, which stores the Key.
            CurScreenType = ComboxScreenType[0].Value;
            CurGearsType = ComboxGearsType[0].Value;
            CurSortField = ComboxSortField[0].Value;
            CurExportType = ComboxExportType[0].Value;
            CurSortType = ComboxSortType[0].Value;
            // Both status texts start as 未开始, meaning not started.
            MonitorState = "未开始";
            DisclosureState = "未开始";
            // Manual editing of the conditions is off when the view opens.
            IsCanModify = false;

            // Runs after the defaults above and before a plan is restored, so whatever it sets up
            // is in place when UpdateStrategyDetails runs.
            InitStrategy();
            
            // UserConfig is read with ?., so a null config, a missing item, or a blank or
            // whitespace value all lead to the fallback branch.
            var configCurFormulaItem = QuantizationStatic.UserConfig?.GetItem(Constant.CurFinanceStrategyKey);
            if (configCurFormulaItem != null && !string.IsNullOrWhiteSpace(configCurFormulaItem.Value))
            {
                // The stored string is passed through unchanged. This path leaves IsDefault
                // untouched, so only the fallback sets it to true.
                UpdateStrategyDetails(configCurFormulaItem.Value);
            }
            else if (StrategyInfos.Count > 0)
            {
                // With no saved plan, the first strategy becomes current and is marked as the
                // default. If StrategyInfos is also empty, neither CurStrategyInfo nor IsDefault
                // is set.
                CurStrategyInfo = StrategyInfos[0];
                IsDefault = true;
            }

            // Opening the same instance again skips this block, so a second timer is never created
            // and StrategyTimer is not called again.
            if (QuarterQueryTimer == null)
            {
                // The timer is built with both due time and period set to Infinite, so it stays
                // idle until StrategyTimer arms it.
                QuarterQueryTimer = new System.Threading.Timer(LoadData, null, Timeout.Infinite, Timeout.Infinite);
                // This must follow the construction above, because QuarterQueryTimer is null until
                // then.
                StrategyTimer(0);
            }
            
        }
        
        /// <summary>
        /// 公告数据列表
        /// </summary>
        public ObservableCollection<DisclosureBasicData> DisclosureBasicDataInfos
        {
            // Values live in the base class. GetValue and SetValue receive the property as a
            // lambda expression rather than as a string name.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<ObservableCollection<DisclosureBasicData>>(() => DisclosureBasicDataInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => DisclosureBasicDataInfos, value); }
        }
        
        /// <summary>
        /// 公告数据列表
        /// </summary>
        public ObservableCollection<DisclosureData> DisclosureDataInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<ObservableCollection<DisclosureData>>(() => DisclosureDataInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => DisclosureDataInfos, value); }
        }


        /// <summary>
        /// 公告数据列表
        /// </summary>
        public ObservableCollection<DisclosureStockData> DisclosureStockDataInfos
        {
            // Same element type as the private DisclosureStockDataList. Replacing the whole
            // collection goes through SetValue, while adding items to it does not call the setter.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<ObservableCollection<DisclosureStockData>>(() => DisclosureStockDataInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => DisclosureStockDataInfos, value); }
        }

        /// <summary>
        /// 筛选条件数据
        /// </summary>
        public ObservableCollection<ScreenConditionData> ScreenConditionDataInfos
        {
            // The constructor creates this collection empty, so bindings have a list to show
            // before any conditions exist.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<ObservableCollection<ScreenConditionData>>(() => ScreenConditionDataInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ScreenConditionDataInfos, value); }
        }
        
        
        /// <summary>
        /// 最近报告期
        /// </summary>
        public ObservableCollection<DisclosureQuarterInfo> DisclosureQuarterInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<ObservableCollection<DisclosureQuarterInfo>>(() => DisclosureQuarterInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => DisclosureQuarterInfos, value); }
        }


        

        /// <summary>
        /// 最近报告期
        /// </summary>
        public ObservableCollection<ComboxKeyValue> QueryQuarterInfos
        {
            // Holds ComboxKeyValue entries, while the matching selection CurQueryQuarterInfo is a
            // plain string.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<ObservableCollection<ComboxKeyValue>>(() => QueryQuarterInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => QueryQuarterInfos, value); }
        }

        /// <summary>
        /// 当前最近报告期
        /// </summary>
        public DisclosureQuarterInfo CurDisclosureQuarterInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<DisclosureQuarterInfo>(() => CurDisclosureQuarterInfo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Passes CurDisclosureQuarterInfo_Changed to SetValue as a change callback. Of the
                // properties in this class, only this one, CurCollectScreenFieldKey and
                // CurPercentGearsType pass a callback.
                SetValue(() => CurDisclosureQuarterInfo, value, CurDisclosureQuarterInfo_Changed);
                
            }
        }
        
        
        /// <summary>
        /// 选股方案
        /// </summary>
        public ObservableCollection<FinanceStrategyInfo> StrategyInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<ObservableCollection<FinanceStrategyInfo>>(() => StrategyInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => StrategyInfos, value); }
        }
        
        /// <summary>
        /// 当前选股方案
        /// </summary>
        public FinanceStrategyInfo CurStrategyInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<FinanceStrategyInfo>(() => CurStrategyInfo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // No callback is passed, so assigning a strategy here does not load its details by
                // itself. OnOpened calls UpdateStrategyDetails separately when a saved plan
                // exists.
                SetValue(() => CurStrategyInfo, value);
            }
        }
        
        /// <summary>
        /// 是否系统默认系统
        /// </summary>
        public bool IsDefault
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<bool>(() => IsDefault); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Set to true in OnOpened only when no saved plan is found and the first strategy
                // is taken.
                SetValue(() => IsDefault, value);
                
            }
        }

        /// <summary>
        /// 当前报告期
        /// </summary>
        public string CurQueryQuarterInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurQueryQuarterInfo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A string, not a ComboxKeyValue entry of QueryQuarterInfos.
                SetValue(() => CurQueryQuarterInfo, value);
                
            }
        }

        /// <summary>
        /// 当前收益率TOP
        /// </summary>
        public string CurReturnQY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurReturnQY); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The TOP and count figures below are stored as text, so any number must be turned
                // into a string before it is assigned.
                SetValue(() => CurReturnQY, value);
                
            }
        }
        /// <summary>
        /// 当前披露率TOP
        /// </summary>
        public string CurReturnPublRate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurReturnPublRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => CurReturnPublRate, value);
                
            }
        }
        
        
        /// <summary>
        /// 当前可选股票数量
        /// </summary>
        public string CurStockNumResult
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurStockNumResult); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Plain setter with no callback, so changing this text triggers no recalculation.
                SetValue(() => CurStockNumResult, value);
                
            }
        }


        /// <summary>
        /// 当前收集条件key
        /// </summary>
        public string CurCollectScreenFieldKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurCollectScreenFieldKey); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Passes LoadScreenFieldData as the change callback. OnOpened fills this from the
                // Key of the first ComboxCollectScreenField entry, unlike most selections here,
                // which store a Value.
                SetValue(() => CurCollectScreenFieldKey, value, LoadScreenFieldData);
                
            }
        }


        /// <summary>
        /// 当前选定条件
        /// </summary>
        public ComboxKeyValue CurScreenField
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<ComboxKeyValue>(() => CurScreenField); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // No callback is passed, so choosing a condition here does not reload or combine
                // anything.
                SetValue(() => CurScreenField, value);
                
            }
        }



        /// <summary>
        /// 监控状态
        /// </summary>
        public string MonitorState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => MonitorState); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Free-form status text, set to 未开始 in OnOpened.
                SetValue(() => MonitorState, value);
                
            }
        }


        /// <summary>
        /// 披露状态
        /// </summary>
        public string DisclosureState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => DisclosureState); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Like MonitorState, a display string with no callback. It starts as 未开始 when the
                // view opens.
                SetValue(() => DisclosureState, value);
                
            }
        }

        /// <summary>
        /// 当前监控时间
        /// </summary>
        public string MonitorPrompt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => MonitorPrompt); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The prompt texts below are plain strings with no callback.
                SetValue(() => MonitorPrompt, value);
                
            }
        }
        
        /// <summary>
        /// 当前披露提示
        /// </summary>
        public string DisclosurePrompt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => DisclosurePrompt); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => DisclosurePrompt, value);
                
            }
        }

        /// <summary>
        /// 当前查询时间
        /// </summary>
        public string QueryPrompt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => QueryPrompt); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => QueryPrompt, value);
                
            }
        }
        
        /// <summary>
        /// Threading timer callbacks run on a pool thread, so what LoadData runs marshals to
        /// the UI thread before touching bound collections.
        /// </summary>
        private System.Threading.Timer QuarterQueryTimer;

        /// <summary>
        /// 是否允许手动修改条件
        /// </summary>
        public bool IsCanModify
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<bool>(() => IsCanModify); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Set to false in OnOpened, so conditions start out read-only.
                SetValue(() => IsCanModify, value);
            }
        }
        
        
        /// <summary>
        /// 均值类型
        /// </summary>
        public string CurRankType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurRankType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Holds the Value text of a ComboxRankType entry, for example "低范围" after opening,
                // not its Key "0".
                SetValue(() => CurRankType, value);
                
            }
        }
        
        /// <summary>
        /// 档位类型
        /// </summary>
        public string CurGearsType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurGearsType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Holds the Value of a ComboxGearsType entry, for example "档位1" after opening.
                SetValue(() => CurGearsType, value);
                
            }
        }

        /// <summary>
        /// 档位列表
        /// </summary>
        public List<ComboxKeyValue> ComboxGearsType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A new list is built on every read, so two reads give different entry objects
                // with the same Key and Value. A saved entry will not be reference-equal to one
                // read later. There is no setter and no change notification.
                return new List<ComboxKeyValue>()
                {
                    new ComboxKeyValue() { Key ="0", Value = "档位1"},
                    new ComboxKeyValue(){ Key = "1",Value = "档位2"}
                };
                
            }
        }

        /// <summary>
        /// 当前分位数类型
        /// </summary>
        public string CurPercentGearsType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurPercentGearsType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Passes CombineCondition as the change callback. Of the gear and rank selections,
                // only this one does, so changing CurGearsType or CurRankType does not run it.
                SetValue(() => CurPercentGearsType, value, CombineCondition);
                
            }
        }
        
        
        /// <summary>
        /// 分位数类型
        /// </summary>
        public List<ComboxKeyValue> ComboxPercentGearsType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Built fresh on each read, like ComboxGearsType, and with the same two pairs: Key
                // "0" with "档位1", and Key "1" with "档位2".
                return new List<ComboxKeyValue>()
                {
                    new ComboxKeyValue() { Key ="0", Value = "档位1"},
                    new ComboxKeyValue(){ Key = "1",Value = "档位2"}
                };
                
            }
        }

        /// <summary>
        /// 排序字段
        /// </summary>
        public string CurSortField
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurSortField); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Sort, sort-type and export selections are plain strings filled from the first
                // Value of their option lists in OnOpened, with no callback.
                SetValue(() => CurSortField, value);
                
            }
        }
        
        /// <summary>
        /// 排序类型
        /// </summary>
        public string CurSortType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurSortType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => CurSortType, value);
                
            }
        }

        /// <summary>
        /// 导出类型
        /// </summary>
        public string CurExportType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurExportType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => CurExportType, value);
                
            }
        }


        /// <summary>
        /// 当前股票代码
        /// </summary>
        public string CurStockCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurStockCode); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Kept separate from CurChooseStockCode. Neither has a change callback, and
                // OnOpened sets neither.
                SetValue(() => CurStockCode, value);
                
            }
        }

        /// <summary>
        /// 当前选中股票代码
        /// </summary>
        public string CurChooseStockCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurChooseStockCode); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => CurChooseStockCode, value);
                
            }
        }
        
        /// <summary>
        /// 当前披露比例
        /// </summary>
        public string CurPublRate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurPublRate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Disclosure ratio and counts are kept as text for display, with no callback.
                SetValue(() => CurPublRate, value);
                
            }
        }
        /// <summary>
        /// 已披露报表家数
        /// </summary>
        public string CurPublNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurPublNumber); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Like CurPublRate, a string set through SetValue alone. OnOpened leaves it unset.
                SetValue(() => CurPublNumber, value);
                
            }
        }

        
        /// <summary>
        /// 未披露家数
        /// </summary>
        public string CurUnPublNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => CurUnPublNumber); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => CurUnPublNumber, value);
                
            }
        }

        /// <summary>
        /// 排序列表
        /// </summary>
        public List<ComboxKeyValue> ComboxRankType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Built fresh on each read. Key "0" means 低范围 (low range) and Key "1" means 高范围
                // (high range). OnOpened stores the first Value, "低范围", in CurRankType.
                return new List<ComboxKeyValue>()
                {
                    new ComboxKeyValue() { Key ="0", Value = "低范围"},
                    new ComboxKeyValue(){ Key = "1",Value = "高范围"}
                };
            }
        }

    }
}
