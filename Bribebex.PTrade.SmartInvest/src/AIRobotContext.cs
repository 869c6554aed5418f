/*
 * Holds the shared static state of the smart-invest module: a symbol-keyed publish/subscribe hub,
 * single instances of several auxiliary windows, a capped list of back-test detail pop-ups, and
 * one strategy parameter model. The static constructor reads three settings before any member is
 * used: the pop-up limit, the model visibility and the per-user switch. Handlers registered with
 * AddObserver wait in a pending table. They are attached to the matching subjects lazily, on the
 * next Publish after a registration or a new subject has raised the dirty flag. GetUserConfig
 * chooses between the per-user node and the shared node, and both ReadUserConfig and ReadVMData
 * write into the same StrategyDetailInfo instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Windows;
using QUABERIX.Core;
using Newtonsoft.Json;
using Bribebex.Core;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.SmartInvest
{
    public class AIRobotContext
    {
        /// <summary>
        /// 行情模型可见性：舍弃时显示模型参数而非功能按钮；默认值(隐藏)时不能打开参数
        /// </summary>
        public enum VisibleType
        {
            /// <summary>
            /// Zero value, so it is what IsVisibleStrategyModel holds until the static constructor
            /// finds a configured value.
            /// </summary>
            隐藏 = 0,
            舍弃 = 1
        }

        /// <summary>
        /// Data holder with three string properties and no behaviour of its own.
        /// </summary>
        public class AIRobotRouteMessage
        {
            public string Menu { get; set; }
            public string Path { get; set; }
            public string Param { get; set; }
        }       

        /// <summary>
        /// Maps each symbol to its OperationAggregate. Key lookup uses the symbol's own Equals and
        /// GetHashCode. Entries are added by RegisterPublish and GetOrAddSubject and never removed
        /// in this class.
        /// </summary>
        static Dictionary<object, OperationAggregate<object>> _subjects = new Dictionary<object, OperationAggregate<object>>();

        /// <summary>
        /// Pending handler lists per symbol. The dictionary is created by the first AddObserver, so
        /// null means nobody has subscribed yet, and UpdateObserver then returns at once.
        /// </summary>
        static Dictionary<object, List<NotifyEventHandler>> _observers = null;

        /// <summary>
        /// Dirty flag, true whenever handlers or subjects have changed since the last binding pass.
        /// It starts true so the first eligible Publish performs a binding.
        /// </summary>
        static bool _updateObserversFlag = true;

        /// <summary>
        /// Guards _subjects, _observers and _updateObserversFlag inside GetOrAddSubject,
        /// RegisterPublish, AddObserver and UpdateObserver.
        /// </summary>
        static object _subjectsLocker = new object();

        /// <summary>
        /// Open back-test detail pop-ups. IsCanAddPopWindow counts them against _popWindow, and
        /// ClearPopWindow closes them all together.
        /// </summary>
        static List<PopStrategyBackTestDetail> _listPop = new List<PopStrategyBackTestDetail>();
        /// <summary>
        /// 回测窗口
        /// </summary>
        static StrategyBackTestListWindow _hisWindow = null;
        /// <summary>
        /// 策略交易与行情图窗口
        /// </summary>
        static PopStrategyTradeGraph _GraphWindow = null;
        /// <summary>
        /// 使用手册窗口
        /// </summary>
        static UserManualWindow _userManualWindow = null;
        /// <summary>
        ///看盘窗口
        /// </summary>
        static StockQuoteKChart _stockQuoteKChart = null;

        /// <summary>
        /// 最多弹出窗口数
        /// </summary>
        static int _popWindow = 0;
        /// <summary>
        /// The integer literal 0 converts implicitly to the enum, giving 隐藏 until configuration
        /// overrides it.
        /// </summary>
        public static VisibleType IsVisibleStrategyModel = 0;//行情模型可见性

        /// <summary>
        /// 是否开启按用户配置
        /// </summary>
        static bool _isbyuser = false;
        /// <summary>
        /// 策略察看集合
        /// </summary>
        public static ObservableCollection<StrategyFundAllotVm> StrategyFundAllotCollection { get; set; }
        /// <summary>
        /// These view-model collections are assigned from outside the class. ReadVMData skips any
        /// of them that is null or empty, so unset collections leave StrategyDetailInfo untouched.
        /// </summary>
        public static ObservableCollection<RemoveRiskElementVm> RemoveRiskElementCollection { get; set; }
        public static ObservableCollection<StrategyViewModel> StrategyViewModeltCollection { get; set; }
        public static ObservableCollection<StrategyElementVm> StrategyElementCollection { get; set; }
        public static ObservableCollection<StockResultViewModel> StockChooseCollection { get; set; }
        /// <summary>
        /// 传参详细模型
        /// </summary>
        public static StrategyFactorDetailInfo StrategyDetailInfo = new StrategyFactorDetailInfo();

        public static bool IsSmartInvestPopModelParam;
        public static bool IsSmartInvestShowModelId;
        public static bool IsQueryServer;  //是否从服务器查询聚合和回测数据

        /// <summary>
        /// Builds a fresh aggregate for the symbol without looking for an existing one. Callers
        /// check _subjects under the lock before using it.
        /// </summary>
        static OperationAggregate<object> GetSubject(object symbol)
        {
            return new OperationAggregate<object>(symbol);
        }

        /// <summary>
        /// Returns the stored subject for the symbol, creating it on first use. A new subject
        /// raises the dirty flag so the following UpdateObserver attaches any handlers already
        /// waiting for that symbol. The check, add and read all run under one lock, so two threads
        /// publishing the same new symbol share a single subject.
        /// </summary>
        static OperationAggregate<object> GetOrAddSubject<T>(T symbol)
        {
            lock (_subjectsLocker)
            {
                if (!_subjects.ContainsKey(symbol))
                {
                    _subjects.Add(symbol, GetSubject(symbol));
                    _updateObserversFlag = true;
                }
                return _subjects[symbol];
            }
        }

        /// <summary>
        /// Runs once, before the first access to any static member. When a configuration item is
        /// missing, the defaults stay: no pop-up limit, the 隐藏 visibility, and the shared rather
        /// than per-user configuration.
        /// </summary>
        static AIRobotContext()
        {
            _updateObserversFlag = true;
            _hisWindow = null;
            _GraphWindow = null;
            _userManualWindow = null;
            _stockQuoteKChart = null;
            _popWindow = 0;
            _isbyuser = false;
            ConfigItem item = AIRobotStatic.Config.AIRobotConfig.GetItem(AIRobotConfigHelper.C_POP_WINDOW_COUNT);
            if (item != null)
            {
                // A configured 0 keeps the limit switched off, because IsCanAddPopWindow treats 0
                // as unlimited.
                _popWindow = Convert.ToInt32(item.Value);                
            }
            item = AIRobotStatic.Config.AIRobotConfig.GetItem(AIRobotConfigHelper.C_VISIBLE_STRATEGY_MODEL);
            if (item != null)
            {
                // The parsed integer is cast without a range check, so a value such as 3 yields a
                // VisibleType with no named member.
                IsVisibleStrategyModel = (VisibleType)int.Parse(item.Value);
            }
            item = AIRobotStatic.Config.AIRobotConfig.GetItem(AIRobotConfigHelper.C_USEDBYUSER);
            if (item != null)
            {
                // Per-user mode turns on only for an exact match with the open-by-user constant;
                // any other value leaves it off.
                if (item.Value == AIRobotConfigHelper.C_CONFIGVALUE_OPENBYUSER)
                    _isbyuser = true;
            }
        }

        /// <summary>
        /// Looks up a setting with a fallback between two places. In per-user mode the current
        /// user's node is preferred and the shared node is the fallback; in shared mode the order
        /// is reversed. With bRead false there is no fallback, and the preferred place is indexed
        /// directly. For example, in per-user mode with the key present only in the shared node, a
        /// read returns the shared item, while bRead false returns the user node's indexer result
        /// instead.
        /// </summary>
        public static ConfigItem GetUserConfig(string strItem,bool bRead=true)
        {
            if (_isbyuser)            
            {
                // Node for the current user, taken from inside the shared user configuration.
                ConfigItem item = AIRobotStatic.Config.AIRobotUserConfig[AIRobotStatic.USER_ID];
                if(bRead)
                    if(!item.HasItem(strItem))
                       if(AIRobotStatic.Config.AIRobotUserConfig.HasItem(strItem))
                         return AIRobotStatic.Config.AIRobotUserConfig[strItem];
                

                // Reached when fallback is off, when the user node already has the key, or when
                // neither node has it.
                return item[strItem];                   
            }
            else
            {
                // The shared-mode mirror: a key missing from the shared node is taken from the
                // current user's node, but only when that node exists.
                if (bRead)
                    if (!AIRobotStatic.Config.AIRobotUserConfig.HasItem(strItem))
                        if (AIRobotStatic.Config.AIRobotUserConfig.HasItem(AIRobotStatic.USER_ID))
                            return AIRobotStatic.Config.AIRobotUserConfig[AIRobotStatic.USER_ID][strItem];
                  
                // Without fallback, or when the key is present, the shared node's item is
                // returned.
                return AIRobotStatic.Config.AIRobotUserConfig[strItem];                
            }
        }

        /// <summary>
        /// 读取前台数据
        /// </summary>
        public static void ReadVMData()
        {
            //策略因子
            if (StrategyElementCollection != null && StrategyElementCollection.Count > 0)
            {
                // Each element's key selects one field of StrategyDetailInfo.strategy. Keys that
                // match no case are ignored, and if a key appears twice the later element wins.
                foreach (StrategyElementVm item in StrategyElementCollection)
                {
                    switch (item.ElementKey)
                    {
                        case AIRobotConfigHelper.C_PB_TIMES_LOW:
                            // An unchecked element resets its field to the shared default decimal
                            // rather than keeping the old value. Every case below follows the same
                            // rule.
                            StrategyDetailInfo.strategy.pb_times_low = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_PB_TIMES_HIGH:
                            StrategyDetailInfo.strategy.pb_times_high = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_PE_TIMES_LOW:
                            StrategyDetailInfo.strategy.pe_times_low = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_PE_TIMES_HIGH:
                            StrategyDetailInfo.strategy.pe_times_high = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_TOTAL_VALUE_LOW:
                            StrategyDetailInfo.strategy.total_value_low = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_TOTAL_VALUE_HIGH:
                            StrategyDetailInfo.strategy.total_value_high = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_DIVIDENT_RATIO:
                            StrategyDetailInfo.strategy.dividend_ratio = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_TRANSFER_RATIO:
                            StrategyDetailInfo.strategy.transfer_ratio = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_GROWING_FORECAST:
                            StrategyDetailInfo.strategy.growing_forecast = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_FLOAT_VALUE:
                            StrategyDetailInfo.strategy.float_value = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_NAPS:
                            StrategyDetailInfo.strategy.naps = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_ROE:
                            StrategyDetailInfo.strategy.roe = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_CIRCULATION:
                            StrategyDetailInfo.strategy.circulation = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_CIRCULATION_LOW:
                            StrategyDetailInfo.strategy.circulation_low = item.IsChecked ? Convert.ToDecimal(item.ElementValue) : AIRobotStatic.default_value_decimal;
                            break;
                    }
                }
            }

            //风险过滤指标
            if (RemoveRiskElementCollection != null && RemoveRiskElementCollection.Count > 0)
            {
                // Risk filters are stored as integer switches: 1 when checked, 0 when unchecked.
                foreach (RemoveRiskElementVm item in RemoveRiskElementCollection)
                {
                    switch (item.ElementKey)
                    {
                        case AIRobotConfigHelper.C_INDUS_MA5_UP:
                            StrategyDetailInfo.risk.indus_ma5_up = item.IsChecked ? 1 : 0;
                            break;
                        case AIRobotConfigHelper.C_INDUS_MA10_UP:
                            StrategyDetailInfo.risk.indus_ma10_up = item.IsChecked ? 1 : 0;
                            break;
                        case AIRobotConfigHelper.C_INDUS_MA20_UP:
                            StrategyDetailInfo.risk.indus_ma20_up = item.IsChecked ? 1 : 0;
                            break;
                        case AIRobotConfigHelper.C_INDUS_MA30_UP:
                            StrategyDetailInfo.risk.indus_ma30_up = item.IsChecked ? 1 : 0;
                            break;
                        case AIRobotConfigHelper.C_INDUS_MA60_UP:
                            StrategyDetailInfo.risk.indus_ma60_up = item.IsChecked ? 1 : 0;
                            break;
                        case AIRobotConfigHelper.C_INDUS_MA120_UP:
                            StrategyDetailInfo.risk.indus_ma120_up = item.IsChecked ? 1 : 0;
                            break;
                        // Keys that are not listed leave the risk model unchanged.
                        default:
                            break;
                    }
                }
            }

            //策略配比
            if (StrategyFundAllotCollection != null && StrategyFundAllotCollection.Count > 0)
            {
                // Allocation entries use AllotKey and AllotValue and are written into
                // StrategyDetailInfo.entrust, with the same default-on-unchecked rule as the
                // strategy factors.
                foreach (StrategyFundAllotVm item in StrategyFundAllotCollection)
                {
                    switch (item.AllotKey)
                    {
                        case AIRobotConfigHelper.C_BUY_REFER_RATIO_KEY:
                            // For example, an unchecked buy-reference entry stores the default
                            // decimal, whatever its AllotValue is.
                            StrategyDetailInfo.entrust.buy_refer_ratio = item.IsChecked ? Convert.ToDecimal(item.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_CAPITAL_USE_RATIO_KEY:
                            StrategyDetailInfo.entrust.capital_use_ratio = item.IsChecked ? Convert.ToDecimal(item.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_PROFIT_REFER_RATIO_KEY:
                            StrategyDetailInfo.entrust.profit_refer_ratio = item.IsChecked ? Convert.ToDecimal(item.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_LOSS_REFER_RATIO_KEY:
                            StrategyDetailInfo.entrust.loss_refer_ratio = item.IsChecked ? Convert.ToDecimal(item.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_CAPITAL_OF_PER_SHARE:
                            StrategyDetailInfo.entrust.capital_of_per_share = item.IsChecked ? Convert.ToDecimal(item.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_MAX_POSITION:
                            StrategyDetailInfo.entrust.max_position = item.IsChecked ? Convert.ToDecimal(item.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_CAPITAL_OF_TRANSACTION:
                            StrategyDetailInfo.entrust.capital_of_transaction = item.IsChecked ? Convert.ToDecimal(item.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        case AIRobotConfigHelper.C_HOLD_DAYS:
                            StrategyDetailInfo.entrust.hold_days = item.IsChecked ? Convert.ToDecimal(item.AllotValue) : AIRobotStatic.default_value_decimal;
                            break;
                        default:
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// 读取用户配置
        /// </summary>
        public static void ReadUserConfig()
        {
            // Unlike ReadVMData, this reads through GetUserConfig with fallback enabled, and it
            // only sets fields whose items are checked. Unchecked or absent items leave the
            // current values in StrategyDetailInfo as they were.
            ConfigItem tempItem = GetUserConfig(AIRobotConfigHelper.C_LAST_SELECT_MODEL, true);
            if (tempItem.Value != null)
            {
                // The stored last-selected model id must be an integer string. Its range picks
                // which of three model groups it belongs to.
                int id= Convert.ToInt32(tempItem.Value);
                // The id is kept only when its group is visible. For example, 75 falls in 61–120
                // and is added only if IsSecondStrategyVisible is true; 200 matches no group and
                // is dropped. Each call appends to model_id_list, so reading twice adds the same
                // id twice.
                if((id<=60&&AIRobotStatic.IsFirstStrategyVisible)||
                   (id>60&&id<=120 && AIRobotStatic.IsSecondStrategyVisible)||
                   (id > 120&&id<=180 && AIRobotStatic.IsThirdStrategyVisible))
                    StrategyDetailInfo.model_id_list.Add(tempItem.Value);
            }
            else
            {
                // The custom model is consulted only when no last-selected model value exists. A
                // non-null id that is hidden or out of range does not fall through to it.
                tempItem = GetUserConfig(AIRobotConfigHelper.C_CUSTOM_MODEL_ID, true);
                if (tempItem.Value != null)
                {
                    StrategyDetailInfo.custom_strategy_id = tempItem.Value;
                    // The custom model's display name comes from the config item's Name, not its
                    // Value.
                    StrategyDetailInfo.custom_strategy_name = tempItem.Name;
                }
            }
            //策略因子
            tempItem = GetUserConfig(AIRobotConfigHelper.C_STRATEGY_GROUP, true);
            // Each group is a parent item whose children carry the checked attribute, the key and
            // the value.
            if (tempItem.Items.Count > 0)
            {
                foreach (ConfigItem item in tempItem.Items)
                {
                    // Items whose checked attribute does not convert to true are skipped entirely.
                    if (Convert.ToBoolean(item.GetAttribute(AIRobotConfigHelper.C_IS_CHECKED)))
                    {
                        switch (item.Key)
                        {
                            case AIRobotConfigHelper.C_PB_TIMES_LOW:
                                // This group covers only the PB and PE bounds. Other strategy
                                // fields such as transfer_ratio, growing_forecast, float_value and
                                // naps are not read from user configuration.
                                StrategyDetailInfo.strategy.pb_times_low = Convert.ToDecimal(item.Value);
                                break;
                            case AIRobotConfigHelper.C_PB_TIMES_HIGH:
                                StrategyDetailInfo.strategy.pb_times_high = Convert.ToDecimal(item.Value);
                                break;
                            case AIRobotConfigHelper.C_PE_TIMES_LOW:
                                StrategyDetailInfo.strategy.pe_times_low = Convert.ToDecimal(item.Value);
                                break;
                            case AIRobotConfigHelper.C_PE_TIMES_HIGH:
                                StrategyDetailInfo.strategy.pe_times_high = Convert.ToDecimal(item.Value);
                                break;

                        }
                    }
                }
                
            }
            // The first argument group holds the total-value bounds and the two circulation
            // settings.
            tempItem = GetUserConfig(AIRobotConfigHelper.C_STRATEGY_GROUP_ARGS1, true);
            if (tempItem.Items.Count > 0)
            {
                foreach (ConfigItem item in tempItem.Items)
                {
                    if (Convert.ToBoolean(item.GetAttribute(AIRobotConfigHelper.C_IS_CHECKED)))
                    {
                        switch (item.Key)
                        {
                            case AIRobotConfigHelper.C_TOTAL_VALUE_LOW:
                                StrategyDetailInfo.strategy.total_value_low = Convert.ToDecimal(item.Value);
                                break;
                            case AIRobotConfigHelper.C_TOTAL_VALUE_HIGH:
                                StrategyDetailInfo.strategy.total_value_high = Convert.ToDecimal(item.Value);
                                break;
                            case AIRobotConfigHelper.C_CIRCULATION:
                                StrategyDetailInfo.strategy.circulation = Convert.ToDecimal(item.Value);
                                break;
                            case AIRobotConfigHelper.C_CIRCULATION_LOW:
                                StrategyDetailInfo.strategy.circulation_low = Convert.ToDecimal(item.Value);
                                break;
                        }
                    }
                }

            }
            // The second argument group holds only dividend ratio and ROE.
            tempItem = GetUserConfig(AIRobotConfigHelper.C_STRATEGY_GROUP_ARGS2, true);
            if (tempItem.Items.Count > 0)
            {
                foreach (ConfigItem item in tempItem.Items)
                {
                    if (Convert.ToBoolean(item.GetAttribute(AIRobotConfigHelper.C_IS_CHECKED)))
                    {
                        switch (item.Key)
                        {
                            case AIRobotConfigHelper.C_DIVIDENT_RATIO:
                               StrategyDetailInfo.strategy.dividend_ratio = Convert.ToDecimal(item.Value);
                                break;
                            case AIRobotConfigHelper.C_ROE:
                                StrategyDetailInfo.strategy.roe = Convert.ToDecimal(item.Value);
                                break;

                        }
                    }
                }

            }
            //风险过滤指标
            tempItem = GetUserConfig(AIRobotConfigHelper.C_FILTER_RISK, true);
            // A checked risk item sets its switch to 1. Nothing here sets a switch back to 0, so a
            // 1 set earlier stays.
            if (tempItem.Items.Count > 0)
            {
                foreach (ConfigItem item in tempItem.Items)
                {
                    if (Convert.ToBoolean(item.GetAttribute(AIRobotConfigHelper.C_IS_CHECKED)))
                    {
                        switch (item.Key)
                        {
                            case AIRobotConfigHelper.C_INDUS_MA5_UP:
                                StrategyDetailInfo.risk.indus_ma5_up = 1;
                                break;
                            case AIRobotConfigHelper.C_INDUS_MA10_UP:
                                StrategyDetailInfo.risk.indus_ma10_up = 1;
                                break;
                            case AIRobotConfigHelper.C_INDUS_MA20_UP:
                                StrategyDetailInfo.risk.indus_ma20_up = 1;
                                break;
                            case AIRobotConfigHelper.C_INDUS_MA30_UP:
                                StrategyDetailInfo.risk.indus_ma30_up = 1;
                                break;
                            case AIRobotConfigHelper.C_INDUS_MA60_UP:
                                StrategyDetailInfo.risk.indus_ma60_up = 1;
                                break;
                            case AIRobotConfigHelper.C_INDUS_MA120_UP:
                                StrategyDetailInfo.risk.indus_ma120_up = 1;
                                break;
                            default:
                                break;
                        }
                    }
                }

            }

            //策略配比
            tempItem = GetUserConfig(AIRobotConfigHelper.C_STRATEGY_TOGETHER, true);
            // The allocation group maps onto the same entrust fields that ReadVMData fills from
            // StrategyFundAllotCollection.
            if (tempItem.Items.Count > 0)
            {
                foreach (ConfigItem item in tempItem.Items)
                {
                    if (Convert.ToBoolean(item.GetAttribute(AIRobotConfigHelper.C_IS_CHECKED)))
                    {
                        switch (item.Key)
                        {
                            case AIRobotConfigHelper.C_BUY_REFER_RATIO_KEY:
                                // Values are converted with Convert.ToDecimal, so each stored
                                // value must be a decimal-parsable string.
                                StrategyDetailInfo.entrust.buy_refer_ratio =Convert.ToDecimal(item.Value);
                                break;
                            case AIRobotConfigHelper.C_CAPITAL_USE_RATIO_KEY:
                                StrategyDetailInfo.entrust.capital_use_ratio = Convert.ToDecimal(item.Value) ;
                                break;
                            case AIRobotConfigHelper.C_PROFIT_REFER_RATIO_KEY:
                                StrategyDetailInfo.entrust.profit_refer_ratio = Convert.ToDecimal(item.Value) ;
                                break;
                            case AIRobotConfigHelper.C_LOSS_REFER_RATIO_KEY:
                                StrategyDetailInfo.entrust.loss_refer_ratio = Convert.ToDecimal(item.Value);
                                break;
                            case AIRobotConfigHelper.C_CAPITAL_OF_PER_SHARE:
                                StrategyDetailInfo.entrust.capital_of_per_share= Convert.ToDecimal(item.Value);
                                break;
                            case AIRobotConfigHelper.C_MAX_POSITION:
                                StrategyDetailInfo.entrust.max_position = Convert.ToDecimal(item.Value);
                                break;
                            case AIRobotConfigHelper.C_CAPITAL_OF_TRANSACTION:
                                StrategyDetailInfo.entrust.capital_of_transaction = Convert.ToDecimal(item.Value);
                                break;
                            case AIRobotConfigHelper.C_HOLD_DAYS:
                                StrategyDetailInfo.entrust.hold_days = Convert.ToDecimal(item.Value);
                                break;
                            default:
                                break;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 注册发布
        /// </summary>
        /// <param name="symbol"></param>
        public static void RegisterPublish(object symbol)
        {
            // The dirty flag is raised even when the symbol is already registered, so the next
            // Publish rebinds all pending handlers.
            lock (_subjectsLocker)
            {
                _updateObserversFlag = true;

                if (!_subjects.ContainsKey(symbol))
                {
                    _subjects.Add(symbol, GetSubject(symbol));
                }

            }
        }

        /// <summary>
        /// 发布消息
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="operation"></param>
        /// <param name="message"></param>
        public static void Publish(object symbol,AIRobotOperation operation, object message)
        {
            // A null symbol publishes nothing and creates no subject.
            if (symbol == null)
            {
                return;
            }


            // Binding runs after the subject lookup, so a subject created here receives its
            // pending observers before the message is sent.
            OperationAggregate<object> subject = GetOrAddSubject<object>(symbol);
            // Attaches pending handlers before delivery, so a handler added just before this call
            // still receives this message.
            UpdateObserver();

            subject.Publish(operation, message);
        }

        /// <summary>
        /// 发布消息
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="message"></param>
        public static void Publish(object symbol,object message)
        {
            if (symbol == null)
            {
                return;
            }


            // Same path as the three-argument overload: find or create the subject, then bind
            // pending handlers.
            OperationAggregate<object> subject = GetOrAddSubject<object>(symbol);
            UpdateObserver();

            // Messages sent without an operation are tagged AIRobotOperation.None.
            subject.Publish(AIRobotOperation.None, message);

        }

        /// <summary>
        /// 添加Observer
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="ob"></param>
        public static void AddObserver(object symbol, NotifyEventHandler ob)
        {
            // The same handler added twice is stored twice in the list.
            lock (_subjectsLocker)
            {
                // Registration only records the handler and marks the table dirty. The handler
                // receives nothing until a later Publish runs UpdateObserver.
                _updateObserversFlag = true;

                if (_observers == null)
                {
                    _observers = new Dictionary<object, List<NotifyEventHandler>>();
                }
                // A symbol seen for the first time gets an empty handler list, so handlers for it
                // can be recorded before any subject exists.
                if (!_observers.ContainsKey(symbol))
                {
                    _observers.Add(symbol, new List<NotifyEventHandler>());
                }

                _observers[symbol].Add(ob);
            }

      
        }

        /// <summary>
        /// 更新Observer
        /// </summary>
        static void UpdateObserver()
        {
            lock (_subjectsLocker)
            {
                // No handlers have ever been registered, so there is nothing to bind.
                if (_observers == null)
                {
                    return;
                }
                // Nothing has changed since the last binding pass, so the loops are skipped.
                if (!_updateObserversFlag)
                {
                    return;
                }

                // Returns before the flag is cleared, so handlers registered while no subject
                // exists are still bound once a subject appears.
                if (_subjects == null || _subjects.Count <= 0)
                {
                    return;
                }

                // Cleared before binding, so later publishes skip this work until AddObserver,
                // RegisterPublish or a new subject sets the flag again.
                _updateObserversFlag = false;

                // Every pending symbol is compared with every subject key using Equals, so the
                // cost grows with both counts.
                foreach (object symbol in _observers.Keys)
                {
                    foreach (object item in _subjects.Keys)
                    {
                        if (item.Equals(symbol))
                        {
                            // Each recorded handler is removed and then added again, so repeated
                            // binding passes leave one attachment per stored entry instead of
                            // piling up more. A handler recorded twice is still added once per
                            // entry.
                            _observers[symbol].ForEach(a =>
                            {
                                _subjects[item].RemoveObserver(a);
                                _subjects[item].AddObserver(a);
                            });
                        }
                    }
                }
            }
          

        }

        /// <summary>
        /// 移除Observer
        /// </summary>
        /// <param name="ob"></param>
        public static void RemoveObserver( NotifyEventHandler ob)
        {
            // With no subjects, there is nothing to detach from.
            if (_subjects == null || _subjects.Count <= 0)
            {
                return;
            }

            // Detaches the handler from every subject, whatever symbol it was registered for. The
            // pending table in _observers is not changed here.
            foreach (object symbol in _subjects.Keys)
            {
                _subjects[symbol].RemoveObserver(ob);
            }
        }

        /// <summary>
        /// 清除预测窗口
        /// </summary>
        /// <param name="bForce"></param>
        public static void CloseGraphWindow(bool bForce=false)
        {
            // Forced mode closes the window itself before dropping the reference.
            if (bForce)
            {
                if (_GraphWindow != null)
                {
                    _GraphWindow.Close();
                    _GraphWindow = null;
                }
            }
            else
            {
                // Non-forced mode only forgets the reference and leaves the window object alone,
                // so the next OpenGraphWindow creates a new window.
                _GraphWindow = null;
            }

        }

        /// <summary>
        /// 显示预测窗口
        /// </summary>
        /// <param name="tradeId"></param>
        public static void OpenGraphWindow(string tradeId)
        {
            
            // Only one graph window is kept. The tradeId is used only when the window is created,
            // and a call while a window already exists ignores the new tradeId.
            if (_GraphWindow == null)
            {
                // The window is owned by the application's main window and centred on the screen.
                _GraphWindow = new PopStrategyTradeGraph( tradeId) { Owner = QuaberixContext.MainWidow };
                _GraphWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _GraphWindow.Show();
            }
            else
            {
                // An existing window is restored from minimised, shown again and brought to the
                // front.
                if (_GraphWindow.WindowState == WindowState.Minimized)
                {
                    _GraphWindow.WindowState = WindowState.Normal;
                }
               
                _GraphWindow.Show();
                _GraphWindow.Activate();
            }

        }

        /// <summary>
        /// 打开看盘窗口
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="dict"></param>
        /// <param name="centerDate"></param>
        public static void OpenStockQuoteKChart(string stockCode,Dictionary<string,EntrustDirection> dict = null,string centerDate = null)
        {

            // Single chart window: the first call creates it with the given stock, later calls
            // reuse it.
            if (_stockQuoteKChart == null)
            {
                _stockQuoteKChart = new StockQuoteKChart(stockCode,dict,centerDate) { Owner = QuaberixContext.MainWidow };
                _stockQuoteKChart.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _stockQuoteKChart.Show();
            }
            else
            {
                // A reused chart is reinitialised with the new stock code, direction map and
                // centre date before it is shown. This matters because ClearPopWindow without a
                // flag only hides the window and keeps it.
                _stockQuoteKChart.InitStockQuoteKChart(stockCode, dict, centerDate);
                if (_stockQuoteKChart.WindowState == WindowState.Minimized)
                {
                    _stockQuoteKChart.WindowState = WindowState.Normal;
                }
                _stockQuoteKChart.Show();
                _stockQuoteKChart.Activate();
            }

        }

        /// <summary>
        /// 关闭使用手册窗口
        /// </summary>
        public static void CloseUserManualWindow()
        {
            // Forgets the reference only, without closing the window, so the next
            // OpenUserManualWindow builds a new one.
            _userManualWindow = null;
            
        }

        /// <summary>
        /// 打开使用手册窗口
        /// </summary>
        public static void OpenUserManualWindow()
        {
            // Same single-instance pattern as the other windows: create on first open, otherwise
            // restore and activate.
            if (_userManualWindow == null)
            {
                _userManualWindow = new UserManualWindow() { Owner = QuaberixContext.MainWidow };
                _userManualWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _userManualWindow.Show();
            }
            else
            {

                if (_userManualWindow.WindowState == WindowState.Minimized)
                {
                    _userManualWindow.WindowState = WindowState.Normal;
                }
                
                _userManualWindow.Show();
                _userManualWindow.Activate();
            }
        }

        /// <summary>
        /// 关闭回测窗口
        /// </summary>
        public static void CloseHisWindow()
        {
            // Forgets the reference only, without closing the window, so the next OpenHisWindow
            // builds a new one.
            _hisWindow = null;

        }

        /// <summary>
        /// 打开回测窗口
        /// </summary>
        public static void OpenHisWindow( )
        {
            // Creates the back-test list window once; later calls restore it from minimised and
            // activate it.
            if (_hisWindow == null)
            {
                _hisWindow = new StrategyBackTestListWindow() { Owner = QuaberixContext.MainWidow };
                _hisWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _hisWindow.Show();
            }
            else
            {
                if (_hisWindow.WindowState == WindowState.Minimized)
                {
                    _hisWindow.WindowState = WindowState.Normal;
                }
               
                _hisWindow.Show();
                _hisWindow.Activate();
            }
        }

        /// <summary>
        /// 清空弹出窗口
        /// </summary>
        /// <param name="flag"></param>
        public static void ClearPopWindow(bool flag=false)
        {
            //弹出窗
            for (int i = _listPop.Count - 1; i >= 0; i--)
            {
                // Walking from the end keeps each index valid even if closing a pop-up removes it
                // from _listPop.
                _listPop[i].Close();
            }
            // Empties the list after all pop-ups are closed, so IsCanAddPopWindow counts from zero
            // again.
            _listPop.Clear();


            //其他弹出窗口
            if (_hisWindow != null)
            {
                // Each single-instance window is closed and its reference nulled, so the next open
                // call creates a fresh one.
                _hisWindow.Close();
                _hisWindow = null;
            }
            if (_GraphWindow != null)
            {
                _GraphWindow.Close();
                _GraphWindow = null;
            }
            if (_userManualWindow != null)
            {
                _userManualWindow.Close();
                _userManualWindow = null;
            }
            if (_stockQuoteKChart != null)
            {
                // Only with flag true is the chart really closed and forgotten. Otherwise it is
                // hidden and kept for reuse by OpenStockQuoteKChart.
                if (flag)
                {
                    // bClose is set on the chart before Close is called.
                    _stockQuoteKChart.bClose = true;
                    _stockQuoteKChart.Close();
                    _stockQuoteKChart = null;
                }
                else
                {
                    // A hidden chart keeps its reference, so the next OpenStockQuoteKChart
                    // reinitialises and shows the same instance.
                    _stockQuoteKChart.Hide();
                }
            }
            

        }

        /// <summary>
        /// 增加弹出窗口
        /// </summary>
        /// <param name="pop"></param>
        public static void AddPopWindow(PopStrategyBackTestDetail pop)
        {
            // No limit is checked here; IsCanAddPopWindow reports whether the configured count is
            // already reached.
            _listPop.Add(pop);
        }

        /// <summary>
        /// 是否可以增加窗口
        /// </summary>
        /// <returns></returns>
        public static bool IsCanAddPopWindow()
        {
            // A limit of 0, the value used when nothing is configured, means unlimited.
            if (_popWindow == 0)
            {
                return true;
            }

            // For example, with a limit of 3 and three pop-ups open, no more can be added; after
            // DelPopWindow removes one, the answer is true again.
            if (_listPop.Count >= _popWindow)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 删除弹出窗口
        /// </summary>
        /// <param name="pop"></param>
        public static void DelPopWindow(PopStrategyBackTestDetail pop)
        {
            // Reference equality finds the pop-up. A pop-up that is not in the list is ignored.
            foreach (PopStrategyBackTestDetail item in _listPop)
            {
                if (item == pop)
                {
                    // The loop breaks right after Remove, because continuing to enumerate a
                    // modified List would throw.
                    _listPop.Remove(pop);
                    break;
                }
            }
        }

        /// <summary>
        /// 获取模型名称
        /// </summary>
        /// <param name="model_id"></param>
        /// <returns></returns>
        public static string GetModelName(string model_id)
        {
            // The id must be an integer string. Ranges of 60 ids map onto three model families,
            // and every block of three ids within a family shares one number.
            int id = Convert.ToInt32(model_id);
            if (id <= 60)
            {
                // For example, id 7 gives 7/3 = 2 and then 2 + 1 = 3, so the name is the first
                // prefix followed by 3. Ids 0, 1 and 2 all give 1.
                return "量化模型" + ((id / 3) + 1).ToString();
            }
            else if (id > 60 && id <= 120)
            {
                // The family's start is subtracted first; for example, id 65 gives (65-60)/3 + 1 =
                // 2.
                return "学院模型" + ((id - 60) / 3 + 1).ToString();
            }
            else if (id > 120 && id <= 180)
            {
                // Id 180 gives (180-120)/3 + 1 = 21.
                return "VIP模型" + ((id - 120) / 3 + 1).ToString();
            }
            // Ids above 180 fall through to an empty name.
            return "";
        }
    }
}
