namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 核心插件的导出名：主插件容器以 "main" 导出
    /// </summary>
    internal static class CorePlugins
    {
        public const string PLUGINCONTAINER = "main";
    }
}
