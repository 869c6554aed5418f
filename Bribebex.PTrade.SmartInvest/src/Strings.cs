namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// Texts and names of the paged back-test list: property and template part names, prompts and
    /// message box texts.
    /// </summary>
    internal static class Strings
    {
        public const string data = "DataSource";
        public const string refresh_command = "RefreshCommand";
        public const string delete_command = "DeleteCommand";
        public const string click_command = "ClickCommand";
        public const string open_command = "OpenCommand";
        public const string query_prompt = "QueryPrompt";
        public const string Part_DataGrid = "Part_DataGrid";
        public const string PART_Pagination = "PART_Pagination";

        public const string title_info = "提示";
        public const string title_warn = "警告";
        public const string del_strategy_tip = "请选择要删除的回测。";
        public const string confirm_del_strategy = "确定要删除选中的回测吗？";
        public const string strategy_busy = "回测正在运行，请稍后再试。";
        public const string strategy_list_refreshing = "正在刷新回测列表...";
        public const string strategy_list_refresh_err = "刷新回测列表失败：";
        public const string prop_no_data = "没有数据";
        public const string day = "日";
        public const string minute = "分钟";
        public const string get_factor_err = "获取因子信息失败：";
    }

    /// <summary>
    /// Names of the strategy model tab's texts; the callers show each member's own name (nameof).
    /// </summary>
    internal static class ResourceStrings
    {
        public const string 模型 = nameof(模型);
        public const string 温馨提示 = nameof(温馨提示);
        public const string 策略最多只能有180个 = nameof(策略最多只能有180个);
        public const string 请选择要删除的策略 = nameof(请选择要删除的策略);
        public const string 确定要删除策略吗 = nameof(确定要删除策略吗);
        public const string 确认 = nameof(确认);
    }
}
