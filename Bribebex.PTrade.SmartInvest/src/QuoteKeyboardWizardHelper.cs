/*
 * Adds an attached string property that, when set on a QuaberixQuoteKeyboardWizard, is parsed into
 * two lists of market type codes. The first list goes to FilterMarketTypeCodes and the second to
 * OutsideMarketTypeCodes. The parsing happens in the change callback, so it reruns on every new
 * value.
 */
using QUABERIX.Component.Quote;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Bribebex.PTrade.SmartInvest
{
    public static class QuoteKeyboardWizardHelper
    {
        public static readonly DependencyProperty CodeFilterProperty;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static QuoteKeyboardWizardHelper()
        {
            // Defaults to null; only a change of value runs the callback, so setting the same
            // string again does not reparse.
            CodeFilterProperty = DependencyProperty.RegisterAttached(wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10242), typeof(string), typeof(QuoteKeyboardWizardHelper), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(QuoteKeyboardWizardHelper.OnCodeFilterChanged)));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetCodeFilterType(DependencyObject obj)
        {
            return (string)obj.GetValue(QuoteKeyboardWizardHelper.CodeFilterProperty);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetCodeFilterType(DependencyObject obj, string value)
        {
            obj.SetValue(QuoteKeyboardWizardHelper.CodeFilterProperty, value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnCodeFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On any other element the value is stored but has no effect.
            QuaberixQuoteKeyboardWizard quaberixQuoteKeyboardWizard = d as QuaberixQuoteKeyboardWizard;
            if (quaberixQuoteKeyboardWizard != null)
            {
                // Clearing the property to null on a wizard is read as an empty value.
                string text = e.NewValue?.ToString() ?? string.Empty;
                string filter = string.Empty;
                // The text is split on '|': piece 0 becomes the main codes and piece 1 the outside
                // filter. For "x|y|z" these are "x" and "y", so anything after a second '|' is
                // dropped.
                if (text.Contains(wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10230)))
                {
                    filter = text.Split(new char[]
                    {
                        '|'
                    })[1];
                    text = text.Split(new char[]
                    {
                        '|'
                    })[0];
                }
                List<string> list = new List<string>();
                List<string> outsideMarketTypeCodes;
                // Without the separator string, the whole text becomes a single code. Otherwise
                // every piece of a ';' split is added in order, including empty pieces, so "a;b;"
                // gives "a", "b" and "".
                if (!text.Contains(wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10236)))
                {
                    list.Add(text);
                }
                else
                {
                    for (int i = 0; i < text.Split(new char[]
                    {
                        ';'
                    }).Count<string>(); i++)
                    {
                        list.Add(text.Split(new char[]
                        {
                            ';'
                        })[i].ToString());
                    }
                }
                outsideMarketTypeCodes = new List<string>();
                // With no filter part, OutsideMarketTypeCodes still receives an empty list, not
                // null.
                if (!string.IsNullOrEmpty(filter))
                {
                    if (!filter.Contains(wJRq0JtSfVTNKi8hN2.Gc9Hr8DdtZpZt1rrDf.yvroLHigPC(10236)))
                    {
                        outsideMarketTypeCodes.Add(filter);
                    }
                    else
                    {
                        for (int j = 0; j < filter.Split(new char[]
                        {
                            ';'
                        }).Count<string>(); j++)
                        {
                            outsideMarketTypeCodes.Add(filter.Split(new char[]
                            {
                                ';'
                            })[j].ToString());
                        }
                    }
                }
                // New lists are assigned on each change, so the codes from earlier values are
                // replaced, not merged.
                quaberixQuoteKeyboardWizard.FilterMarketTypeCodes = list;
                quaberixQuoteKeyboardWizard.OutsideMarketTypeCodes = outsideMarketTypeCodes;
            }
        }
    }
}
