namespace Bribebex.PTrade.QuoteMonitor
{
    /// <summary>
    /// 以菜单编号导出的界面模块，元数据带模块标题与参数
    /// </summary>
    public interface IModule
    {
    }

    /// <summary>
    /// 模块导出元数据的名称
    /// </summary>
    public static class ModuleProperties
    {
        public const string ModuleTitleMetadata = "ModuleTitle";

        public const string ModuleParameterMetadata = "ModuleParameter";
    }

    /// <summary>
    /// 模块标题
    /// </summary>
    public static class ConstValues
    {
        public const string QuoteMonitorViewName = "行情监控";
    }

    /// <summary>
    /// 模块导出的菜单编号
    /// </summary>
    public static class MenuIds
    {
        public const string QuoteMonitorByH5 = "QuoteMonitorByH5";
    }
}
