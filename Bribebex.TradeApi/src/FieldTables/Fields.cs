namespace Bribebex.TradeApi
{
    /// <summary>
    /// T2 field names that PTradeApi.AlgoStrategyInfo.cs names through Fields, spelled from the constant names.
    /// </summary>
    internal static class Fields
    {
        public const string AlgoParamCheckMode = "algo_param_check_mode";
        public const string AlgoSceneCode = "algo_scene_code";
        public const string AlgoTcaStrategyClass = "algo_tca_strategy_class";
        public const string AssetProp = "asset_prop";
        public const string ControlDefine = "control_define";
        public const string DefaultValue = "default_value";
        public const string Description = "description";
        public const string DisplayName = "display_name";
        public const string DisplayOrder = "display_order";
        public const string EditorFlag = "editor_flag";
        public const string ExchangeType = "exchange_type";
        public const string ExtendInfo = "extend_info";
        public const string FieldScale = "field_scale";
        public const string FundAccount = "fund_account";
        public const string LowValue = "low_value";
        public const string LowValueDirection = "low_value_direction";
        public const string MandatoryFlag = "mandatory_flag";
        public const string OpStation = "op_station";
        public const string ParamLogicList = "param_logic_list";
        public const string ParamName = "param_name";
        public const string ParamSelectList = "param_select_list";
        public const string Password = "password";
        public const string RightDisplayText = "right_display_text";
        public const string StrategyId = "strategy_id";
        public const string StrategyList = "strategy_list";
        public const string StrategyListByAlgoScene = "strategy_list_by_algo_scene";
        public const string StrategyName = "strategy_name";
        public const string StrategyParamList = "strategy_param_list";
        public const string StrategyProviderId = "strategy_provider_id";
        public const string StrategyProviderName = "strategy_provider_name";
        public const string TopValue = "top_value";
        public const string TopValueDirection = "top_value_direction";
        public const string VisibleFlag = "visible_flag";
    }
}
