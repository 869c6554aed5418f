/*
 * Loads two Config objects from fixed file names, one for "AIRobotConfig.config" and one for
 * "AIRobotUserData.config", and exposes them through read-write properties. It also defines the
 * string keys used to look up settings in them. Loading happens once, in the constructor, and each
 * file's failure is handled on its own. Everything after construction goes through the two
 * properties and their backing fields.
 */
using Bribebex.Core;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// Missing or unreadable config files fall back to an empty Config, so both properties are
    /// always non-null after construction.
    /// </summary>
    public class AIRobotConfigHelper
    {
        // 配置键；因子与分配的键与策略(strategy)、委托(entrust)参数的字段同名
        public const string C_BUY_REFER_RATIO_KEY = "buy_refer_ratio";
        public const string C_CAPITAL_OF_PER_SHARE = "capital_of_per_share";
        public const string C_CAPITAL_OF_TRANSACTION = "capital_of_transaction";
        public const string C_CAPITAL_USE_RATIO_KEY = "capital_use_ratio";
        public const string C_CIRCULATION = "circulation";
        public const string C_CIRCULATION_LOW = "circulation_low";
        /// <summary>UsedByUser 取此值时按用户分开</summary>
        public const string C_CONFIGVALUE_OPENBYUSER = "1";
        /// <summary>自定义策略</summary>
        public const string C_CUSTOM_MODEL_ID = "CustomModelId";
        public const string C_DIVIDENT_RATIO = "dividend_ratio";
        /// <summary>风险过滤</summary>
        public const string C_FILTER_RISK = "FilterRisk";
        public const string C_FLOAT_VALUE = "float_value";
        public const string C_GROWING_FORECAST = "growing_forecast";
        public const string C_HOLD_DAYS = "hold_days";
        public const string C_INDUS_MA10_UP = "indus_ma10_up";
        public const string C_INDUS_MA120_UP = "indus_ma120_up";
        public const string C_INDUS_MA20_UP = "indus_ma20_up";
        public const string C_INDUS_MA30_UP = "indus_ma30_up";
        public const string C_INDUS_MA5_UP = "indus_ma5_up";
        public const string C_INDUS_MA60_UP = "indus_ma60_up";
        /// <summary>选中属性</summary>
        public const string C_IS_CHECKED = "IsChecked";
        /// <summary>上次所选模型</summary>
        public const string C_LAST_SELECT_MODEL = "LastSelectModel";
        public const string C_LOSS_REFER_RATIO_KEY = "loss_refer_ratio";
        public const string C_MAX_POSITION = "max_position";
        public const string C_NAPS = "naps";
        /// <summary>
        /// High and low keys such as pb_times_high and pb_times_low are separate entries. Nothing
        /// in this class links the two bounds or checks their order.
        /// </summary>
        public const string C_PB_TIMES_HIGH = "pb_times_high";
        public const string C_PB_TIMES_LOW = "pb_times_low";
        public const string C_PE_TIMES_HIGH = "pe_times_high";
        public const string C_PE_TIMES_LOW = "pe_times_low";
        /// <summary>回测明细弹窗的最多个数，0 为不限</summary>
        public const string C_POP_WINDOW_COUNT = "PopWindowCount";
        public const string C_PROFIT_REFER_RATIO_KEY = "profit_refer_ratio";
        public const string C_ROE = "roe";
        /// <summary>策略因子组</summary>
        public const string C_STRATEGY_GROUP = "StrategyGroup";
        /// <summary>策略因子组1</summary>
        public const string C_STRATEGY_GROUP_ARGS1 = "StrategyGroupArgs1";
        /// <summary>策略因子组2</summary>
        public const string C_STRATEGY_GROUP_ARGS2 = "StrategyGroupArgs2";
        /// <summary>策略配比</summary>
        public const string C_STRATEGY_TOGETHER = "StrategyTogether";
        public const string C_TOTAL_VALUE_HIGH = "total_value_high";
        public const string C_TOTAL_VALUE_LOW = "total_value_low";
        public const string C_TRANSFER_RATIO = "transfer_ratio";
        /// <summary>配置是否按用户分开</summary>
        public const string C_USEDBYUSER = "UsedByUser";
        /// <summary>可见的策略模型</summary>
        public const string C_VISIBLE_STRATEGY_MODEL = "VisibleStrategyModel";

        /// <summary>
        /// Backing fields for the two properties. The constructor's try/catch blocks assign both
        /// before it returns.
        /// </summary>
        Config _AIRobotConfig;
        Config _AIRobotUserConfig;
        /// <summary>
        /// Each construction calls Config.Open for both file names. Creating a helper therefore
        /// means reading from disk.
        /// </summary>
        public AIRobotConfigHelper()
        {
            try
            {
                // The system config and the user data file load independently. A failure in one
                // does not reset the other.
                this.AIRobotConfig = Config.Open("AIRobotConfig.config");
            }
            catch
            {
                // Any exception from Open is caught without inspection and replaced by a blank
                // Config. As a result, callers cannot tell a missing file from a failed read.
                this.AIRobotConfig = new Config();
            }
            try
            {
                AIRobotUserConfig = Config.Open("AIRobotUserData.config");
            }
            catch
            {
                AIRobotUserConfig = new Config();
            }
        }


        /// <summary>
        /// The public setter lets callers swap in a different Config. Nothing here saves the
        /// replacement or checks it for null.
        /// </summary>
        public Config AIRobotConfig
        {
            get { return _AIRobotConfig; }
            set { _AIRobotConfig = value; }
        }

        /// <summary>
        /// Kept apart from AIRobotConfig. Which keys are read from which object is left to the code
        /// that uses the helper.
        /// </summary>
        public Config AIRobotUserConfig
        {
            get { return _AIRobotUserConfig; }
            set { _AIRobotUserConfig = value; }
        }
    }
}
