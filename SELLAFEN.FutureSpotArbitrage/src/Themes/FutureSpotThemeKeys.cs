using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;
using SELLAFEN.Themes;
namespace SELLAFEN.FutureSpotArbitrage.Themes
{
    /// <summary>
    /// Static keys that XAML uses to find this module's control templates. Each getter builds a new
    /// ComponentResourceKey, so the string passed must match the key used where the template is
    /// defined.
    /// </summary>
    public class FutureSpotThemeKeys : ThemeKeys
    {
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="BasisMonitorRegion"/>..
        /// </summary>
        public static ComponentResourceKey BasisMonitorRegionTemplateKey
        {
            // A new instance is returned on every get. ComponentResourceKey compares by type and
            // id, so lookups still match the same resource.
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "BasisMonitorRegionTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="BasisChartRegion"/>..
        /// </summary>
        public static ComponentResourceKey BasisChartRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "BasisChartRegionTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="AutoSolutionsRegion"/>..
        /// </summary>
        public static ComponentResourceKey AutoSolutionsRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "AutoSolutionsRegionTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="ManualSolutionsRegion"/>..
        /// </summary>
        public static ComponentResourceKey ManualSolutionsRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "ManualSolutionsRegionTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="SolutionsRegion"/>..
        /// </summary>
        public static ComponentResourceKey SolutionsRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "SolutionsRegionTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="FutureSpotSetting"/>..
        /// </summary>
        public static ComponentResourceKey FutureSpotSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "FutureSpotSettingTemplateKey"); }
        }
 
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="OtherSetting"/>..
        /// </summary>
        public static ComponentResourceKey OtherSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "OtherSettingTemplateKey"); }
        }
      
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="PortfolioSetting"/>..
        /// </summary>
        public static ComponentResourceKey PortfolioSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "PortfolioSettingTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="PorfolioAddModify"/>..
        /// </summary>
        public static ComponentResourceKey PorfolioAddModifyTemplateKey
        {
            // The id keeps the spelling "Porfolio", so any resource declared under this key must
            // use the same spelling.
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "PorfolioAddModifyTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="StockAddModify"/>..
        /// </summary>
        public static ComponentResourceKey StockAddModifyTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "StockAddModifyTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="TemplateAddModify"/>..
        /// </summary>
        public static ComponentResourceKey TemplateAddModifyTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "TemplateAddModifyTemplateKey"); }
        }
        
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="TemplateSetting"/>..
        /// </summary>
        public static ComponentResourceKey TemplateSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "TemplateSettingTemplateKey"); }
        }

        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="BuildCloseSetting"/>..
        /// </summary>
        public static ComponentResourceKey BuildCloseSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "BuildCloseSettingTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="DetailStockAddModify"/>..
        /// </summary>
        public static ComponentResourceKey DetailStockAddModifyTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "DetailStockAddModifyTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="DetailLimitSet"/>..
        /// </summary>
        public static ComponentResourceKey DetailLimitSetTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "DetailLimitSetTemplateKey"); }
        } 
        
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="DetailHitSet"/>..
        /// </summary>
        public static ComponentResourceKey DetailHitSetTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "DetailHitSetTemplateKey"); }
        }

        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="TemplateParaSet"/>..
        /// </summary>
        public static ComponentResourceKey TemplateParaSetTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "TemplateParaSetTemplateKey"); }
        }

        /// <summary>
        /// The ETF, import and hold-info keys have no summary, but they are built the same way,
        /// with the property name as the id.
        /// </summary>
        public static ComponentResourceKey ETFSetTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "ETFSetTemplateKey"); }
        }
        public static ComponentResourceKey ETFCodeAddModifyTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "ETFCodeAddModifyTemplateKey"); }
        }
        public static ComponentResourceKey ETFImportTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "ETFImportTemplateKey"); }
        }
        public static ComponentResourceKey HoldInfoImportTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "HoldInfoImportTemplateKey"); }
        }
        /// <summary>
        /// This key differs from HoldInfoImportTemplateKey and must not be merged with it, because
        /// each id names its own resource.
        /// </summary>
        public static ComponentResourceKey ImportTemplateHoldInfoTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "ImportTemplateHoldInfoTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="TradeMonitorRegion"/>..
        /// </summary>
        public static ComponentResourceKey TradeMonitorRegionTemplateKey
        {
            // This is the template for the TradeMonitor region that holds the stock, futures,
            // portfolio and suspension monitors.
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "TradeMonitorRegionTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="AccountRegion"/>..
        /// </summary>
        public static ComponentResourceKey AccountRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "AccountRegionTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="SuspensionManagerRegion"/>..
        /// </summary>
        public static ComponentResourceKey SuspensionManagerRegionTemplateKey
        {
            // This uses the same name as the SuspensionManagerRegion property on TradeMonitor, but
            // here it is only a resource id.
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "SuspensionManagerRegionTemplateKey"); }
        }
        /// <summary>
        /// Gets the <see cref="ComponentResourceKey"/> that identifies the
        /// <see cref="ControlTemplate"/> that is applied to the <see cref="PortfolioMonitorRegion"/>..
        /// </summary>
        public static ComponentResourceKey PortfolioMonitorRegionTemplateKey
        {
            // Like the suspension key, this matches a TradeMonitor property name, while the key
            // itself is resolved by its string id alone.
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "PortfolioMonitorRegionTemplateKey"); }
        }
        /// <summary>
        /// The arbitrage keys follow the same pattern. If an id string is renamed, every XAML
        /// reference to it must change too.
        /// </summary>
        public static ComponentResourceKey ArbitrageInfoRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "ArbitrageInfoRegionTemplateKey"); }
        }
        public static ComponentResourceKey ArbitrageMonitorRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "ArbitrageMonitorRegionTemplateKey"); }
        }
        
        /// <summary>
        /// The id here has no "Region" suffix, so XAML must refer to it by this exact text.
        /// </summary>
        public static ComponentResourceKey AggregationTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "AggregationTemplateKey"); }
        }
		  /// <summary>
		  /// The id is the property name unchanged; keep them in step if either is renamed.
		  /// </summary>
		  public static ComponentResourceKey ManualETFApplyRedeemTemplateKey
        {
            get { return new ComponentResourceKey(typeof(FutureSpotThemeKeys), "ManualETFApplyRedeemTemplateKey"); }
        }
    }
}
