/*
 * Supplies WPF resource keys for the spread analysis templates, one static property per template.
 * Each getter builds a new ComponentResourceKey from this class's type and a string id.
 * ComponentResourceKey compares by that type and id, so a fresh instance on each call still
 * matches a resource declared in XAML with the same pair. Lookup uses the string, not the property
 * name, so the string must stay identical to the key written in the resource dictionary.
 */
using System.Windows;
using SELLAFEN.Themes;

namespace SELLAFEN.FutureSpreadAnalysis.Themes
{
    /// <summary>
    /// Every key uses typeof(FutureSpreadThemeKeys) rather than the base ThemeKeys, which ties each
    /// key to this assembly's resources.
    /// </summary>
    public class FutureSpreadThemeKeys : ThemeKeys
    { 
        /// <summary>
        /// 组合管理功能区界面;
        /// </summary>
        public static ComponentResourceKey FutureSpreadGroupSettingRegionTemplateKey
        {
            // The id string repeats the property name. Renaming the property alone leaves lookups
            // working, while editing the string without changing the XAML key breaks them.
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadGroupSettingRegionTemplateKey"); }
        }
        /// <summary>
        /// 组合管理监控表格区域模板;
        /// </summary>
        public static ComponentResourceKey FutureSpreadMonitorRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadMonitorRegionTemplateKey"); }
        }
        /// <summary>
        /// 明细表格趋势图区域模板key
        /// </summary>
        public static ComponentResourceKey FutureSpreadDetailTrendChartRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadDetailTrendChartRegionTemplateKey"); }
        }
        /// <summary>
        /// 明细表格主图区模板key
        /// </summary>
        public static ComponentResourceKey FutureSpreadChartRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadChartRegionTemplateKey"); }
        }
        /// <summary>
        /// 监控表格时间区间选择功能区域模板key
        /// </summary>
        public static ComponentResourceKey FutureSpreadTimeChooseRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadTimeChooseRegionTemplateKey"); }
        }

        /// <summary>
        /// 监控表格上面表格区域模板key
        /// </summary>
        public static ComponentResourceKey FutureSpreadTopGridRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadTopGridRegionTemplateKey"); }
        }

        /// <summary>
        /// 组合管理界面;
        /// </summary>
        public static ComponentResourceKey FutureSpreadPortfolioManagerTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadPortfolioManagerTemplateKey"); }
        }
        /// <summary>
        /// 50ETF组合设置界面;
        /// </summary>
        public static ComponentResourceKey FutureSpreadPortfolioSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadPortfolioSettingTemplateKey"); }
        }
        /// <summary>
        /// 50ETF组合设置弹出出来的界面;（对话框）
        /// </summary>
        public static ComponentResourceKey FutureSpreadPortfolioDetailSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadPortfolioDetailSettingTemplateKey"); }
        }
        /// <summary>
        /// 组合编辑器界面
        /// </summary>
        public static ComponentResourceKey FutureSpreadPortfolioEditorTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadPortfolioEditorTemplateKey"); }
        }
        /// <summary>
        /// 组合编辑详情界面
        /// </summary>
        public static  ComponentResourceKey FutureSpreadDetailEditorTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadDetailEditorTemplateKey"); }
        }
 
        /// <summary>
        /// 全局设置界面
        /// </summary>
        /// <remarks>
        /// 对话框
        /// </remarks>
        public static ComponentResourceKey FutureSpreadGlobalSettingTemplateKey
        {
            // Built the same way as the other template keys; nothing in the key itself marks this
            // template as a dialog.
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadGlobalSettingTemplateKey"); }
        }

        /// <summary>
        /// 组合各腿具体取值功能区域模板
        /// </summary>
        public static ComponentResourceKey FutureSpreadItemValuesRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadItemValuesRegionTemplateKey"); }
        }


        /// <summary>
        /// 组合取值直方图功能区域模板
        /// </summary>
        public static ComponentResourceKey FutureSpreadItemHistogramTemplateKey
        {
            // Like every key here, it allocates a new object on each access, so callers comparing
            // keys must use Equals rather than reference equality.
            get { return new ComponentResourceKey(typeof(FutureSpreadThemeKeys), "FutureSpreadItemHistogramTemplateKey"); }
        }
    }
}
