namespace QUABERIX.Common.ThemesManager.Common
{
    /// <summary>
    /// 当前皮肤：主界面切换主题时写入，组件按它选择页面与颜色。
    /// </summary>
    public class ThemeManager
    {
        private static readonly ThemeManager _instance = new ThemeManager();

        public static ThemeManager Instance
        {
            get { return _instance; }
        }

        public string CurrentSkin { get; set; }
    }
}
