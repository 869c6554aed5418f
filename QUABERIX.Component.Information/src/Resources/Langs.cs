namespace QUABERIX.Component.Information.Resources
{
    /// <summary>
    /// 资讯组件的界面与日志文字。
    /// </summary>
    internal static class Langs
    {
        public static string Finance_MarketNewsNoMedia
        {
            get { return "--"; }
        }

        public static string Information_LoadInfoFailed
        {
            get { return "加载资讯失败"; }
        }

        public static string Information_SpiNotInit
        {
            get { return "资讯接口未初始化"; }
        }
    }
}
