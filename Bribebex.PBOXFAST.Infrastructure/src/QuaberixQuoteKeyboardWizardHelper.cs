/*
 * Attached properties that set up a QuaberixQuoteKeyboardWizard's market filtering from XAML. Each
 * property has a change callback that acts only when the target is a QuaberixQuoteKeyboardWizard,
 * and then fills its FilterMarketTypeCodes and OutsideMarketTypeCodes from
 * MarketExchangeTypeHelper. EnableFilter applies a fixed default set. CodeFilterType splits its
 * string into a code part and a market part and looks each up separately. Whichever property
 * changed last decides both lists.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Component.Quote;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// QuaberixQuoteKeyboardWizard辅助类
    /// </summary>
    public static class QuaberixQuoteKeyboardWizardHelper
    {
        /// <summary>
        /// When set to true, this loads the keyboard picker's market filters. Only
        /// QuaberixQuoteKeyboardWizard targets are affected.
        /// </summary>
        public static readonly DependencyProperty EnableFilterProperty =
            DependencyProperty.RegisterAttached("EnableFilter", typeof(bool), typeof(QuaberixQuoteKeyboardWizardHelper),
                new FrameworkPropertyMetadata(false, OnEnableFilterChanged));

        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public static bool GetEnableFilter(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableFilterProperty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public static void SetEnableFilter(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableFilterProperty, value);
        }

        private static void OnEnableFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is QuaberixQuoteKeyboardWizard quaberixQuoteKeyboardWizard)
            {
                // Only a change to true assigns the lists. Switching back to false leaves whatever
                // lists the wizard already holds.
                if ((bool)e.NewValue)
                {
                    var codes = MarketExchangeTypeHelper.GetKeyboardMarketCodes(null);
                    quaberixQuoteKeyboardWizard.FilterMarketTypeCodes = codes;
                    quaberixQuoteKeyboardWizard.OutsideMarketTypeCodes= MarketExchangeTypeHelper.GetKeyboardMarketOutsideCodes("");
                }
            }
        }


        /// <summary>
        /// Holds a string of the form "code" or "code|market", which OnCodeFilterChanged parses.
        /// Defaults to null.
        /// </summary>
        public static readonly DependencyProperty CodeFilterProperty =
            DependencyProperty.RegisterAttached("CodeFilterType", typeof(string), typeof(QuaberixQuoteKeyboardWizardHelper),
                new FrameworkPropertyMetadata(null, OnCodeFilterChanged));

        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public static string GetCodeFilterType(DependencyObject obj)
        {
            return (string)obj.GetValue(CodeFilterProperty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public static void SetCodeFilterType(DependencyObject obj, string value)
        {
            obj.SetValue(CodeFilterProperty, value);
        }

        private static void OnCodeFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is QuaberixQuoteKeyboardWizard quaberixQuoteKeyboardWizard)
            {
                // A null value becomes an empty string, so both parts end up empty. Otherwise the
                // text before the first '|' is the code filter and the text after it, up to any
                // second '|', is the market filter. For example, "X|Y" gives code "X" and market
                // "Y", "X|Y|Z" drops "Z", and "X" with no '|' gives code "X" and an empty market.
                string stockSetFilterType = e.NewValue?.ToString() ?? string.Empty;
                string codeSetFilterType = string.Empty;
                string marketSetFilterType = string.Empty;
                if (!stockSetFilterType.Contains("|"))
                {
                    codeSetFilterType = stockSetFilterType;
                }
                else
                {
                    codeSetFilterType = stockSetFilterType.Split('|')[0];
                    marketSetFilterType = stockSetFilterType.Split('|')[1];

                }
                var stockCodes = MarketExchangeTypeHelper.BasketGetKeyboardMarketCodes(codeSetFilterType);
                quaberixQuoteKeyboardWizard.FilterMarketTypeCodes = stockCodes;
                quaberixQuoteKeyboardWizard.OutsideMarketTypeCodes = MarketExchangeTypeHelper.GetKeyboardMarketOutsideCodes(marketSetFilterType);
            }
        }
    }
}
