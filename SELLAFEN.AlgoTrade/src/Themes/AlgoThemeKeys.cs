/*
 * Supplies WPF ComponentResourceKey values that name control templates for the algo-trading
 * screens and their algorithm parameter panels. Each static property builds a new key on every
 * access from this type and a fixed string ID. WPF compares these keys by type and ID, so fresh
 * instances still find the same resource. XAML resource dictionaries must define each template
 * under a ComponentResourceKey with the same TypeInTargetAssembly and ResourceId. Changing an ID
 * string on either side breaks the lookup.
 */
using System.Windows;
using System.Windows.Controls;
using SELLAFEN.Themes;

namespace SELLAFEN.AlgoTrade.Themes
{
    public class AlgoThemeKeys : ThemeKeys
    {
        public static ComponentResourceKey AlgoNewTradeTemplateKey
        {
            get
            {
                // A XAML lookup with this key finds the resource declared with ResourceId
                // "AlgoNewTrade_Template" and TypeInTargetAssembly AlgoThemeKeys.
                return new ComponentResourceKey(typeof(AlgoThemeKeys), "AlgoNewTrade_Template");
            }
        }
        public static ComponentResourceKey AlgoTradeMonitorTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlgoThemeKeys), "AlgoTradeMonitor_Template");
            }
        }
        public static ComponentResourceKey AlgoEntrustMonitorTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlgoThemeKeys), "AlgoEntrustMonitor_Template");
            }
        }
        public static ComponentResourceKey AlgoSecuritiesEditorTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlgoThemeKeys), "AlgoSecuritiesEditor_Template");
            }
        }
        public static ComponentResourceKey AlgoGlobalSettingTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlgoThemeKeys), "AlgoGlobalSetting_Template");
            }
        }
        public static ComponentResourceKey AlgoTwapParamTemplateKey
        {
            get
            {
                // The parameter-panel keys follow one naming pattern: the algorithm name plus
                // "Param_Template", for example "AlgoTwapParam_Template" here.
                return new ComponentResourceKey(typeof(AlgoThemeKeys), "AlgoTwapParam_Template");
            }
        }
        public static ComponentResourceKey AlgoVwapParamTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlgoThemeKeys), "AlgoVwapParam_Template");
            }
        }
        public static ComponentResourceKey AlgoPovParamTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlgoThemeKeys), "AlgoPovParam_Template");
            }
        }
        public static ComponentResourceKey AlgoIsParamTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlgoThemeKeys), "AlgoIsParam_Template");
            }
        }
        public static ComponentResourceKey AlgoIceParamTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlgoThemeKeys), "AlgoIceParam_Template");
            }
        }
        public static ComponentResourceKey AlgoTwapPlusParamTemplateKey
        {
            get
            {
                // The "Plus" variants have their own IDs, so they resolve to templates separate
                // from the plain TWAP and VWAP ones.
                return new ComponentResourceKey(typeof(AlgoThemeKeys), "AlgoTwapPlusParam_Template");
            }
        }
        public static ComponentResourceKey AlgoVwapPlusParamTemplateKey
        {
            get
            {
                return new ComponentResourceKey(typeof(AlgoThemeKeys), "AlgoVwapPlusParam_Template");
            }
        }
        public static ComponentResourceKey AlgoParaCommTemplateKey
        {
            get
            {
                // The ID "AlgoParaComm_Template" does not follow the "Param_Template" suffix used
                // by the algorithm keys above, so its XAML resource must use this exact spelling.
                return new ComponentResourceKey(typeof(AlgoThemeKeys), "AlgoParaComm_Template");
            }
        }
    }
}
