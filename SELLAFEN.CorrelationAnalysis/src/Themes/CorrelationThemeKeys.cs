using System.Windows;
using SELLAFEN.Themes;

namespace SELLAFEN.CorrelationAnalysis.Themes
{
    /// <summary>
    /// 相关性分析各对话框模板的资源键，名称与主题字典中的 x:Key 一致
    /// </summary>
    public class CorrelationThemeKeys : ThemeKeys
    {
        public static ComponentResourceKey CorrelationDetailEditorTemplateKey
        {
            get { return new ComponentResourceKey(typeof(CorrelationThemeKeys), "CorrelationDetailEditorTemplateKey"); }
        }

        public static ComponentResourceKey CorrelationMonitorGroupManagerTemplateKey
        {
            get { return new ComponentResourceKey(typeof(CorrelationThemeKeys), "CorrelationMonitorGroupManagerTemplateKey"); }
        }

        public static ComponentResourceKey CorrelationParamSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(CorrelationThemeKeys), "CorrelationParamSettingTemplateKey"); }
        }

        public static ComponentResourceKey CorrelationPortfolioEditorTemplateKey
        {
            get { return new ComponentResourceKey(typeof(CorrelationThemeKeys), "CorrelationPortfolioEditorTemplateKey"); }
        }

        public static ComponentResourceKey CorrelationPortfolioManagerKey
        {
            get { return new ComponentResourceKey(typeof(CorrelationThemeKeys), "CorrelationPortfolioManagerKey"); }
        }
    }
}
