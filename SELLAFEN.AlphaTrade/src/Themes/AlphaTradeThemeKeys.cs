/*
 * Supplies WPF resource keys for the AlphaTrade screens' templates, such as portfolio settings and
 * editors, capital, buying, selling, transferring, position and hedging monitors, and hold import.
 * Each static property builds a new ComponentResourceKey from this class's type and a fixed string
 * id on every read. WPF compares these keys by value, matching both the type and the id. So a
 * template defined in XAML under the same type and id is found even though each read creates a
 * different object. The properties share no state and can be read in any order.
 */
#region Using Directives

using System.Windows;
using SELLAFEN.Themes;

#endregion

namespace SELLAFEN.AlphaTrade.Themes
{
    /// <summary>
    ///     This is a theme class.
    /// </summary>
    public class AlphaTradeThemeKeys : ThemeKeys
    {
        #region Constructors

        /// <summary>
        /// A new key is allocated on every get, which is harmless because lookup depends only on
        /// key equality. The string id must match the ResourceId written in the XAML dictionary
        /// character for character. A mismatch leaves the resource unresolved rather than failing
        /// at compile time.
        /// </summary>
        public static ComponentResourceKey ATPortfolioManagerRegionTemplateKey
        {
            // The type argument ties the key to this class's assembly, so WPF searches that
            // assembly's theme dictionaries for the matching resource.
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPortfolioManagerRegionTemplateKey"); }
        }

        public static ComponentResourceKey ATPortfolioSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPortfolioSettingTemplateKey"); }
        }

        public static ComponentResourceKey ATPortfolioEditorTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPortfolioEditorTemplateKey"); }
        }

        /// <summary>
        /// The getter is split across lines here but behaves exactly like the one-line getters
        /// above.
        /// </summary>
        public static ComponentResourceKey ATPortfolioDetailSettingTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPortfolioDetailSettingTemplateKey");
            }
        }

        public static ComponentResourceKey ATPortfolioDetailEditorTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPortfolioDetailEditorTemplateKey"); }
        }

        /// <summary>
        /// This id differs from the detail editor key only by the added word "Substitute". The two
        /// keys therefore resolve to separate templates, and neither will fall back to the other.
        /// </summary>
        public static ComponentResourceKey ATPortfolioDetailSubstituteEditorTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlphaTradeThemeKeys),
                    "ATPortfolioDetailSubstituteEditorTemplateKey");
            }
        }

        /// <summary>
        /// This is the portfolio-level execution setting key. The detail-level variant further down
        /// uses a distinct id, so the two templates stay independent.
        /// </summary>
        public static ComponentResourceKey ATPortfolioExecutionSettingTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPortfolioExecutionSettingTemplateKey");
            }
        }

        public static ComponentResourceKey ATPortfolioTriggerSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPortfolioTriggerSettingTemplateKey"); }
        }

        public static ComponentResourceKey ATPortfolioPriceSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPortfolioPriceSettingTemplateKey"); }
        }

        public static ComponentResourceKey ATPortfolioAmountSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPortfolioAmountSettingTemplateKey"); }
        }

        public static ComponentResourceKey ATPortfolioOtherSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPortfolioOtherSettingTemplateKey"); }
        }

        public static ComponentResourceKey ATPortfolioAlgorithmSettingTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPortfolioAlgorithmSettingTemplateKey");
            }
        }

        public static ComponentResourceKey ATPortfolioHedgingSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPortfolioHedgingSettingTemplateKey"); }
        }

        /// <summary>
        /// Unlike the other setting keys, this id lacks the "ATPortfolio" prefix. Any XAML defining
        /// its template must use this exact shorter id.
        /// </summary>
        public static ComponentResourceKey ATMiscellaneousSettingTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATMiscellaneousSettingTemplateKey"); }
        }

        public static ComponentResourceKey ATCapitalMonitorRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATCapitalMonitorRegionTemplateKey"); }
        }

        public static ComponentResourceKey ATPortfolioMonitorRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPortfolioMonitorRegionTemplateKey"); }
        }

        /// <summary>
        /// This key is paired with the execution setting key above. Changing either string affects
        /// only its own template.
        /// </summary>
        public static ComponentResourceKey ATPortfolioDetailExecutionSettingTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlphaTradeThemeKeys),
                    "ATPortfolioDetailExecutionSettingTemplateKey");
            }
        }

        public static ComponentResourceKey ATBuyingMonitorRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATBuyingMonitorRegionTemplateKey"); }
        }

        public static ComponentResourceKey ATSellingMonitorRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATSellingMonitorRegionTemplateKey"); }
        }

        public static ComponentResourceKey ATTransferringMonitorRegionTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATTransferringMonitorRegionTemplateKey");
            }
        }

        public static ComponentResourceKey ATPositionMonitorRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATPositionMonitorRegionTemplateKey"); }
        }

        /// <summary>
        /// Follows the same "Region" suffix pattern as the monitor keys, so it is looked up the
        /// same way.
        /// </summary>
        public static ComponentResourceKey ATHoldImportRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATHoldImportRegionTemplateKey"); }
        }

        public static ComponentResourceKey ATHedgingMonitorRegionTemplateKey
        {
            get { return new ComponentResourceKey(typeof(AlphaTradeThemeKeys), "ATHedgingMonitorRegionTemplateKey"); }
        }


        /// <summary>
        /// The instance carries no state. Every key is static and can be read through the type
        /// alone, without constructing an object.
        /// </summary>
        public AlphaTradeThemeKeys()
        {
        }

        #endregion
    }
}
