/*
 * Supplies the WPF resource keys under which this module's control templates are looked up. Each
 * static property returns a new ComponentResourceKey built from the CrossFutureThemeKeys type and
 * a string equal to the property's own name. ComponentResourceKey compares keys by that type and
 * that string, so the separate instances returned by repeated reads all find the same resource.
 * XAML can therefore refer to a key through x:Static or through a ComponentResourceKey markup
 * extension with the same type and string.
 */
using System.Windows;

using System.Windows.Controls;
using SELLAFEN.Themes;
namespace SELLAFEN.CrossFutureArbitrage.Themes
{
    /// <summary>
    /// Extends ThemeKeys, so the base class's static keys and these module keys can be reached
    /// through this one type name. The type given to each key also tells WPF which assembly holds
    /// the resource.
    /// </summary>
    public class CrossFutureThemeKeys : ThemeKeys
    {

        public static ComponentResourceKey CrossFutureSettingTemplateKey
        {
            get
            {
                // A new key object is created on every read and nothing is cached. Lookups work
                // through key equality, not reference identity.
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "CrossFutureSettingTemplateKey");
            }
        }
        public static ComponentResourceKey CFAMonitorRegionTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "CFAMonitorRegionTemplateKey");
            }
        }

        public static ComponentResourceKey CF_PortfolioSettingTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "CF_PortfolioSettingTemplateKey");
            }
        }
        /// <summary>
        /// Lookups match the ResourceId strings here and in the next key character for character,
        /// so the resource dictionary entries must use exactly these strings, spelling included.
        /// </summary>
        public static ComponentResourceKey CF_PorfolioAddTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "CF_PorfolioAddTemplateKey");
            }
        }

        public static ComponentResourceKey CF_PorfolioElementAddTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "CF_PorfolioElementAddTemplateKey");
            }
        }
        public static ComponentResourceKey CF_StrategySettingTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "CF_StrategySettingTemplateKey");
            }
        }
        public static ComponentResourceKey CF_StrategyAddTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "CF_StrategyAddTemplateKey");
            }
        }
        public static ComponentResourceKey SchemesRegionTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "SchemesRegionTemplateKey");
            }
        }
        public static ComponentResourceKey AutoTradeRegionTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "AutoTradeRegionTemplateKey");
            }
        }
        public static ComponentResourceKey ManualTradeRegionTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "ManualTradeRegionTemplateKey");
            }
        }
        public static ComponentResourceKey CF_TradeMonitorRegionTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "CF_TradeMonitorRegionTemplateKey");
            }
        }

        public static ComponentResourceKey CF_ArbitrageInfoMonitorRegionTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "CF_ArbitrageInfoMonitorRegionTemplateKey");
            }
        }

        public static ComponentResourceKey CF_ArbitrageInfoRegionTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "CF_ArbitrageInfoRegionTemplateKey");
            }
        }

        public static ComponentResourceKey PortfolioDetailRegionTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "PortfolioDetailRegionTemplateKey");
            }
        }
        /// <summary>
        /// Adding a template follows the same pattern: add another property whose ResourceId equals
        /// the key used for that template in the resource dictionary.
        /// </summary>
        public static ComponentResourceKey AggregationTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(CrossFutureThemeKeys), "AggregationTemplateKey");
            }
        }
    }
}
