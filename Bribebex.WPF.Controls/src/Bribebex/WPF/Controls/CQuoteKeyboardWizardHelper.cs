/*
 * Turns a filter string on a quote keyboard wizard into two lists of market codes, and offers
 * lookups between stock, exchange type and market code. Two config files are opened once when the
 * type is first used, and all methods share them. Setting the attached CodeFilterType splits the
 * value on "|" into an inside and an outside part. These go through BasketGetKeyboardMarketCodes
 * and GetKeyboardMarketOutsideCodes to fill the wizard's two list properties. A second attached
 * property, IsFocused, keeps an element's focus and a bool in sync in both directions, using a
 * static map of handlers that is cleared on unload and refilled on reload.
 */
using QUABERIX.Component.Quote;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Bribebex.Core;
using Bribebex.WPF.Controls.Models;


namespace Bribebex.WPF.Controls
{
    /// <summary>
    /// ==========================================
    /// Helper类：快捷键精灵按键过滤处理类
    /// </summary>
    public static class CQuoteKeyboardWizardHelper
    {
        #region "... 字 段... "

        /// <summary>
        /// Markets config; its MARKETS section lists inside market codes by key and its OPENMARKETS
        /// section lists outside ones.
        /// </summary>
        private static Config MarketsConfig;
        private static List<ConfigItem> MarketsConfigItems;

        private static List<ConfigItem> MarketsOutsideConfigItems;

        private static Config StockConfig;
        #endregion

        #region "... 依赖属性 ..."

        // 快捷键精灵：设置过滤类型
        public static readonly DependencyProperty CodeFilterProperty = DependencyProperty.RegisterAttached("CodeFilterType", typeof(string), typeof(CQuoteKeyboardWizardHelper), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnCodeFilterPropertyChanged)));
        #endregion

        #region "... 构造函数及析构函数... "

        /// <summary>
        /// Runs before any member is first used, so every method can assume the configs and item
        /// lists are loaded.
        /// </summary>
        static CQuoteKeyboardWizardHelper()
        {
            CQuoteKeyboardWizardHelper.MarketsConfig = Config.Open("ProductConfigs/Kernel/Markets.config");
            MarketsConfigItems = CQuoteKeyboardWizardHelper.MarketsConfig["MARKETS"].Items;
            MarketsOutsideConfigItems = CQuoteKeyboardWizardHelper.MarketsConfig["OPENMARKETS"].Items;
            CQuoteKeyboardWizardHelper.StockConfig = Config.Open("ProductConfigs/Kernel/Stocks.config");
        }
        #endregion

        #region "... 静态方法... "
        #region "... Set & Get Include... "

        public static string GetCodeFilterType(DependencyObject obj)
        {
            return (string)obj.GetValue(CQuoteKeyboardWizardHelper.CodeFilterProperty);
        }

        public static void SetCodeFilterType(DependencyObject obj, string value)
        {
            obj.SetValue(CQuoteKeyboardWizardHelper.CodeFilterProperty, value);
        }
        #endregion

        #region "... Event Handlers..."

        private static void OnCodeFilterPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the wizard control reacts; on any other element the value is stored but has no
            // effect.
            if (sender is QuaberixQuoteKeyboardWizard quoteKeyboardWizard)
            {
                // NewValue is null when the property is cleared; that is read as an empty value.
                var filterType = e.NewValue?.ToString() ?? string.Empty;
                string InMarketFilterType = string.Empty;
                string OutMarketFilterType = string.Empty;
                // "A;B|C" gives inside part "A;B" and outside part "C"; without "|" the outside
                // part stays empty. Only the first two "|" segments are used.
                if (!filterType.Contains("|"))
                {
                    InMarketFilterType = filterType;
                }
                else
                {
                    InMarketFilterType = filterType.Split('|')[0];
                    OutMarketFilterType = filterType.Split('|')[1];
                }
                List<string> inKeyboardMarketCodes = BasketGetKeyboardMarketCodes(InMarketFilterType);
                quoteKeyboardWizard.FilterMarketTypeCodes = inKeyboardMarketCodes;

                // An empty outside part yields every OPENMARKETS key, since
                // GetKeyboardMarketOutsideCodes excludes nothing in that case.
                List<string> outKeyboardMarketCodes = GetKeyboardMarketOutsideCodes(OutMarketFilterType);
                quoteKeyboardWizard.OutsideMarketTypeCodes = outKeyboardMarketCodes;
            }
        }
        #endregion

        #region "... Public ..."

        /// <summary>
        /// Builds one StockInfo per STOCK item. The market code and name are derived from the
        /// exchange type, and each falls back to the exchange type itself when no market matches.
        /// </summary>
        public static List<StockInfo> GetStockInfos()
        {
            var stockInfos = new List<StockInfo>();
            var stocks = CQuoteKeyboardWizardHelper.StockConfig["STOCK"].Items;
            foreach (var stockItem in stocks)
            {
                var item = new StockInfo();
                item.StockCode = stockItem.GetAttribute("STOCKCODE");
                item.ExchangeType = stockItem.GetAttribute("EXCHANGETYPE");
                item.MarketCode = ExchangeTypeToMarketCode(item.ExchangeType);
                item.MarketName = GetDictionaryItemName(item.ExchangeType);
                stockInfos.Add(item);
            }

            return stockInfos;
        }

        /// <summary>
        /// ==========================================
        /// 获取快捷键精灵指定市场代码
        ///
        /// </summary>
        /// <param name="filterType">
        /// FilterType(GT\TS\ZS\SG)
        /// </param>
        public static List<string> BasketGetKeyboardMarketCodes(string filterType)
        {
            var kbMarketCodes = new List<string>();

            // "A;B" becomes ["A","B"], and a value with no ";" becomes a single-entry list.
            if (!filterType.Contains(";"))
            {
                kbMarketCodes.Add(filterType);
            }
            else
            {
                for (var i = 0; i < filterType.Split(';').Count(); i++)
                {
                    kbMarketCodes.Add(filterType.Split(';')[i].ToString());
                }
            }

            var result = new List<string>();
            // Keeps only codes that exist as MARKETS keys, in config order rather than input
            // order. With config keys B, A, C and filter "A;B;X", the result is [B, A] and X is
            // dropped.
            foreach (var configItem in MarketsConfigItems)
            {
                if (kbMarketCodes.Contains(configItem.Key))
                {
                    result.Add(configItem.Key);
                }
            }
            return result;
        }

        /// <summary>
        /// ==========================================
        /// 获取快捷键精灵以外的指定市场代码
        ///
        /// outFilterType:筛选 市场类型
        /// </summary>
        public static List<string> GetKeyboardMarketOutsideCodes(string outFilterType = "")
        {
            var codes = new List<string>();

            // An empty or null filter leaves codes empty, which the loop below reads as exclude
            // nothing.
            if (!string.IsNullOrEmpty(outFilterType))
            {
                if (!outFilterType.Contains(";"))
                {
                    codes.Add(outFilterType);
                }
                else
                {
                    for (var i = 0; i < outFilterType.Split(';').Count(); i++)
                    {
                        codes.Add(outFilterType.Split(';')[i].ToString());
                    }
                }
            }

            var result = new List<string>();
            // Inverse of the inside filter: it returns the OPENMARKETS keys that are not listed.
            // With keys P, Q, R and filter "Q", the result is [P, R].
            foreach (var configItem in MarketsOutsideConfigItems)
            {
                if (codes.Count == 0)
                {
                    result.Add(configItem.Key);
                }
                else
                {
                    if (!codes.Contains(configItem.Key))
                    {
                        result.Add(configItem.Key);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up the display name among the items of the ITEM entry under MARKETS. An unknown
        /// key is returned unchanged, so callers always get a string back.
        /// </summary>
        public static string GetDictionaryItemName(string dictKey)
        {
            var item = MarketsConfig["MARKETS"]["ITEM"]
                .Items.FirstOrDefault(i => i.Key == dictKey);
            if (item != null)
            {
                return item.Name;
            }
            return dictKey;
        }

        public static List<string> ExchangeTypeToMarketCodes(string exchangeType = null)
        {
            var codes = new List<string>();
            foreach (var configItem in MarketsConfigItems)
            {
                // A null exchangeType matches every item, so calling without an argument returns
                // all MARKETS keys.
                if (configItem.Value == exchangeType || exchangeType == null)
                {
                    codes.Add(configItem.Key);
                }
            }
            return codes;
        }

        public static string ExchangeTypeToMarketCode(string exchangeType = null)
        {
            // Takes the first MARKETS key in config order whose value equals the exchange type. If
            // none matches, the exchange type itself is returned.
            return ExchangeTypeToMarketCodes(exchangeType).FirstOrDefault() ?? exchangeType;
        }


        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }
        #endregion
        #endregion

        #region "... 附加属性IsFocused，AttachableProperties ..."

        /// <summary>
        /// Binds two-way by default, so a bound view-model value both drives focus and is updated
        /// by the GotFocus and LostFocus handlers added in Subscribe.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached(
            "IsFocused", typeof(bool), typeof(CQuoteKeyboardWizardHelper),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(OnFollowingValueChanged)));



        /// <summary>
        /// 用来保存已经绑定了事件的控件集合，避免重复绑定
        /// </summary>
        private static Dictionary<UIElement, RoutedEventHandler> elementHandlerMap = new Dictionary<UIElement, RoutedEventHandler>();

        /// <summary>
        /// The first change on an element subscribes it, whatever the new value is. Focus is then
        /// requested only for true on an element that is not already focused, and any exception
        /// from focusing is ignored.
        /// </summary>
        private static void OnFollowingValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (!elementHandlerMap.TryGetValue(element, out RoutedEventHandler routedEventHandler))
            {
                Subscribe(element);
            }
            if ((bool)e.NewValue && !element.IsFocused)
            {
                // 获取焦点
                try
                {
                    element.Focus();
                    // https://stackoverflow.com/questions/5470029/keyboard-focus-after-alt-tab-or-minimize-and-restore-window
                    Keyboard.Focus(element);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 监听元素的获取失去焦点事件，修改IsFocused 的值
        /// </summary>
        /// <param name="element"></param>
        private static void Subscribe(UIElement element)
        {
            // 处理UIElement的获取失去焦点事件
            RoutedEventHandler handler = (s, e) =>
            {
                // One handler serves both events and tells them apart by RoutedEvent, so a single
                // delegate per element is stored in the map.
                UIElement elment = s as UIElement;
                if (e.RoutedEvent == UIElement.GotFocusEvent)
                {
                    elment.SetValue(IsFocusedProperty, true);
                }
                if (e.RoutedEvent == UIElement.LostFocusEvent)
                {
                    elment.SetValue(IsFocusedProperty, false);
                }
            };
            element.GotFocus += handler;
            element.LostFocus += handler;
            if (element is FrameworkElement frameworkElement)
            {
                frameworkElement.Unloaded -= OnSubscribedElementUnloaded;
                // Remove-then-add keeps a single Unloaded handler on the element.
                frameworkElement.Unloaded += OnSubscribedElementUnloaded;
            }
            // The map keeps subscribed elements alive until they are unloaded. It also
            // prevents subscribing the same element twice.
            elementHandlerMap.Add(element, handler);
        }

        private static void OnSubscribedElementUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaches the focus handlers and drops the map entry, then waits for the next Loaded
            // to subscribe again.
            var element = (FrameworkElement)sender;
            if (elementHandlerMap.TryGetValue(element, out RoutedEventHandler handler))
            {
                element.GotFocus -= handler;
                element.LostFocus -= handler;
                elementHandlerMap.Remove(element);
            }
            element.Loaded -= OnSubscribedElementLoaded;
            // Remove-then-add means repeated unloads still leave one Loaded handler.
            element.Loaded += OnSubscribedElementLoaded;
        }

        private static void OnSubscribedElementLoaded(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            // The map check avoids a second subscription, since Dictionary.Add would throw for an
            // element already present.
            if (!elementHandlerMap.ContainsKey(element))
            {
                Subscribe(element);
            }
        }

        #endregion
    }
}
