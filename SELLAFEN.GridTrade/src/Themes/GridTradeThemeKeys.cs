using System.Windows;
using SELLAFEN.Themes;

namespace SELLAFEN.GridTrade.Themes
{
    /// <summary>Resource keys of the grid-trade dialogs' templates.</summary>
    public class GridTradeThemeKeys : ThemeKeys
    {
        public static ComponentResourceKey GTTradePrepareSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(GridTradeThemeKeys), "GTTradePrepareSettingTemplateKey"); }
        }

        public static ComponentResourceKey GTDealImportSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(GridTradeThemeKeys), "GTDealImportSettingTemplateKey"); }
        }

        public static ComponentResourceKey GTHandicapAddModifyRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(GridTradeThemeKeys), "GTHandicapAddModifyRegionTemplateKey"); }
        }
    }
}
