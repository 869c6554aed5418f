/*
 * Extends the quote keyboard wizard so that a six-digit stock code can be entered and resolved to
 * a market, using a stock list that is loaded when the template is applied. A change to StockCode
 * either mirrors the code into Text in IsQuaberixQuoteKeyboardWizard mode, or fills QuoteCodeList
 * and opens the template's combo box when the code is listed under several markets. Setting
 * QuoteCode then drives SelectedItem. Losing focus, or pressing Enter in the combo box, commits
 * the code: it builds the selected quote, sets Text, and raises the text-changed and selection
 * events. Changing the mode flag resets all of this state.
 */
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.WPF.Controls.Models;

namespace Bribebex.WPF.Controls
{
    public class CQuoteKeyboardWizard : QuaberixQuoteKeyboardWizard
    {
        public static readonly DependencyProperty CIsFocusedProperty;
        public static readonly DependencyProperty CodeFilterTypeProperty;
        public static readonly DependencyProperty StockInfosProperty;
        public static readonly DependencyProperty IsQuaberixQuoteKeyboardWizardProperty;
        public static readonly DependencyProperty StockCodeProperty;
        public static readonly DependencyProperty QuoteCodeProperty;
        public static readonly DependencyProperty QuoteCodeListProperty;

        static CQuoteKeyboardWizard()
        {
            // Two-way by default, so a bound source learns when a mode change sets this flag back
            // to false.
            CIsFocusedProperty = DependencyProperty.Register("CIsFocused", typeof(bool), typeof(CQuoteKeyboardWizard), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            CodeFilterTypeProperty = DependencyProperty.Register("CodeFilterType", typeof(string), typeof(CQuoteKeyboardWizard), new PropertyMetadata());
            StockInfosProperty = DependencyProperty.Register("StockInfos", typeof(List<StockInfo>), typeof(CQuoteKeyboardWizard), new PropertyMetadata());
            // Any change of the mode flag runs OnRefreshProperty, which wipes the entered code,
            // the dropdown list and the selection.
            IsQuaberixQuoteKeyboardWizardProperty = DependencyProperty.Register("IsQuaberixQuoteKeyboardWizard", typeof(bool), typeof(CQuoteKeyboardWizard), new FrameworkPropertyMetadata(false, OnRefreshProperty));
            StockCodeProperty = DependencyProperty.Register("StockCode", typeof(string), typeof(CQuoteKeyboardWizard), new FrameworkPropertyMetadata(default(string), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnStockCodeChanged));
            // The default value is null, and each change copies the new quote into SelectedItem
            // through OnQuoteCodeChanged.
            QuoteCodeProperty = DependencyProperty.Register("QuoteCode", typeof(QuoteSnapshot), typeof(CQuoteKeyboardWizard), new FrameworkPropertyMetadata(default(string), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnQuoteCodeChanged));
            QuoteCodeListProperty = DependencyProperty.Register("QuoteCodeList", typeof(ObservableCollection<QuoteSnapshot>), typeof(CQuoteKeyboardWizard), new PropertyMetadata());

            // Makes the control look up a default style keyed by this type rather than by the base
            // type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CQuoteKeyboardWizard), new FrameworkPropertyMetadata(typeof(CQuoteKeyboardWizard)));
        }

        public List<StockInfo> StockInfos
        {
            get { return (List<StockInfo>)GetValue(StockInfosProperty); }
            set { SetValue(StockInfosProperty, value); }
        }

        /// <summary>
        /// Set by OnApplyTemplate. It stays null when the template has no ComboBox named
        /// PART_ComboBox, and then the key and focus handlers are never attached.
        /// </summary>
        private ComboBox PART_ComboBox;

        private static void OnQuoteCodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CQuoteKeyboardWizard d2 = d as CQuoteKeyboardWizard;
            if (d2 != null)
            {
                // Keeps the base selection in step with QuoteCode, and also clears the selection
                // when QuoteCode becomes null.
                d2.SelectedItem = d2.QuoteCode;
            }
        }

        /// <summary>
        /// Outside IsQuaberixQuoteKeyboardWizard mode, any code not exactly six characters long clears
        /// QuoteCode and QuoteCodeList. A six-character code gathers every StockInfo with that
        /// exact code. Any exception is logged by message only.
        /// </summary>
        private static void OnStockCodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                CQuoteKeyboardWizard d2 = d as CQuoteKeyboardWizard;
                if (d2 != null)
                {
                    string stockCode = d2.StockCode;
                    if (d2.IsQuaberixQuoteKeyboardWizard)
                    {
                        // In this mode StockCode is only echoed as the displayed text, and no
                        // market lookup happens.
                        d2.SetValue(QuaberixQuoteKeyboardWizard.TextProperty, stockCode);
                    }
                    else if (stockCode == null || stockCode == "" || stockCode.Length != 6)
                    {
                        if (d2.QuoteCode != null)
                        {
                            d2.QuoteCode = null;
                        }
                        // A new empty collection is assigned only when the list holds entries, so
                        // a list that is already empty keeps its instance.
                        if (d2.QuoteCodeList != null && d2.QuoteCodeList.Count > 0)
                        {
                            d2.QuoteCodeList = new ObservableCollection<QuoteSnapshot>();
                        }
                    }
                    else if (!d2.IsQuaberixQuoteKeyboardWizard && stockCode.Length == 6)
                    {
                        List<StockInfo> list = new List<StockInfo>();
                        // StockInfos, QuoteCodeList and PART_ComboBox are set in OnApplyTemplate,
                        // so a six-character code that arrives before then hits a null reference
                        // and ends in the catch below. Matching uses exact, case-sensitive string
                        // equality.
                        foreach (StockInfo stockInfo in d2.StockInfos)
                        {
                            if (stockCode.Equals(stockInfo.StockCode))
                            {
                                list.Add(stockInfo);
                            }
                        }
                        // Only a code listed under more than one market fills the dropdown. With
                        // one match or none, nothing changes here and OnLostFocus resolves the
                        // market later. Example: "000001" listed twice yields two entries and an
                        // open dropdown.
                        if (list.Count > 1)
                        {
                            d2.QuoteCodeList.Clear();
                            foreach (StockInfo stockInfo2 in list)
                            {
                                // Entries are added to the emptied list, one per market, all
                                // with the same ProdCode.
                                d2.QuoteCodeList.Add(new QuoteSnapshot
                                {
                                    ProdCode = stockCode,
                                    MarketCode = stockInfo2.MarketCode,
                                    MarketName = stockInfo2.MarketName
                                });
                            }
                            d2.PART_ComboBox.IsDropDownOpen = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogDebug(ex.Message, null);
            }
        }
        public string StockCode
        {
            get
            {
                return (string)GetValue(StockCodeProperty);
            }
            set
            {
                SetValue(StockCodeProperty, value);
            }
        }
        public bool IsQuaberixQuoteKeyboardWizard
        {
            get
            {
                return (bool)GetValue(IsQuaberixQuoteKeyboardWizardProperty);
            }
            set
            {
                SetValue(IsQuaberixQuoteKeyboardWizardProperty, value);
            }
        }
        private static void OnRefreshProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CQuoteKeyboardWizard d2 = d as CQuoteKeyboardWizard;
            if (d2 != null)
            {
                // The resets run in this order: a fresh list; StockCode set to null, whose
                // callback fires only if it held a value; text, quote and selection cleared; a
                // TextChanged event so listeners see the empty text; and last the two-way focus
                // flag.
                d2.QuoteCodeList = new ObservableCollection<QuoteSnapshot>();
                d2.StockCode = null;
                d2.SetValue(QuaberixQuoteKeyboardWizard.TextProperty, null);
                d2.QuoteCode = null;
                d2.SelectedItem = null;
                TextChangedEventArgs e2 = new TextChangedEventArgs(QuaberixQuoteKeyboardWizard.TextChangedEvent, UndoAction.Redo);
                d2.RaiseEvent(e2);
                d2.CIsFocused = false;
            }
        }

        public QuoteSnapshot QuoteCode
        {
            get
            {
                return (QuoteSnapshot)GetValue(QuoteCodeProperty);
            }
            set
            {
                SetValue(QuoteCodeProperty, value);
            }
        }

        public ObservableCollection<QuoteSnapshot> QuoteCodeList
        {
            get
            {
                return (ObservableCollection<QuoteSnapshot>)GetValue(QuoteCodeListProperty);
            }
            set
            {
                SetValue(QuoteCodeListProperty, value);
            }
        }

        public string CodeFilterType
        {
            get
            {
                return (string)GetValue(CodeFilterTypeProperty);
            }
            set
            {
                SetValue(CodeFilterTypeProperty, value);
            }
        }

        public bool CIsFocused
        {
            get
            {
                return (bool)GetValue(CIsFocusedProperty);
            }
            set
            {
                SetValue(CIsFocusedProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            // Each template application creates a fresh list and reloads StockInfos from the
            // helper, discarding any earlier dropdown entries.
            QuoteCodeList = new ObservableCollection<QuoteSnapshot>();
            StockInfos = CQuoteKeyboardWizardHelper.GetStockInfos();
            PART_ComboBox = GetTemplateChild("PART_ComboBox") as ComboBox;
            if (PART_ComboBox != null)
            {
                // Enter and loss of focus both commit the typed code through OnLostFocus.
                PART_ComboBox.LostFocus += OnLostFocus;
                PART_ComboBox.PreviewKeyDown += OnPreviewKeyDown;
            }
        }

        void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Raising LostFocus on the combo box runs OnLostFocus without moving focus.
                // Marking the key handled keeps the combo box from also acting on Enter.
                PART_ComboBox.RaiseEvent(new RoutedEventArgs(LostFocusEvent));
                e.Handled = true;
            }
        }

        void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // IsKeyboardFocused is true only when this control itself holds focus, not a child
            // such as the combo box, so Enter pressed in the combo box still gets past this check.
            // IsQuaberixQuoteKeyboardWizard mode or a null StockCode also ends the commit with no
            // change.
            if (IsKeyboardFocused) return;
            if (IsQuaberixQuoteKeyboardWizard) return;
            if (StockCode == null) return;
            // Only the first six characters are used. "600519X" becomes "600519", while "60051"
            // stays five characters long and is rejected below.
            string text = StockCode.Length >= 6 ? StockCode.Substring(0, 6) : StockCode;
            if (text.Length != 6 || !int.TryParse(text, out int code))
            {
                // A rejected code clears the text and selection and announces the empty text, but
                // StockCode itself is left as typed.
                SetValue(QuaberixQuoteKeyboardWizard.TextProperty, null);
                SelectedItem = null;
                TextChangedEventArgs e2 = new TextChangedEventArgs(QuaberixQuoteKeyboardWizard.TextChangedEvent, UndoAction.Redo);
                RaiseEvent(e2);
                return;
            }

            QuoteCode item = new QuoteCode();
            // A quote already picked from the dropdown for this code keeps its market. Otherwise
            // the market comes from the first StockInfo whose code starts the text, and stays empty
            // when none does.
            if (QuoteCode != null && text.Equals(QuoteCode.ProdCode))
            {
                item = QuoteCode;
            }
            else
            {
                string marketCode = "";
                // The first StockInfo in list order wins. Example: the text "600519" takes the
                // market of the first entry whose StockCode is "600519" or a prefix of it.
                foreach (StockInfo stockInfo in StockInfos)
                {
                    if (text.StartsWith(stockInfo.StockCode))
                    {
                        marketCode = stockInfo.MarketCode;
                        break;
                    }
                }
                item.ProdCode = text;
                item.MarketCode = marketCode;
            }
            // Selection and text are set before the events fire, so handlers of TextChanged and of
            // the selected event read the committed values.
            SelectedItem = item;
            SetValue(QuaberixQuoteKeyboardWizard.TextProperty, text);
            TextChangedEventArgs e3 = new TextChangedEventArgs(QuaberixQuoteKeyboardWizard.TextChangedEvent, UndoAction.Redo);
            RaiseEvent(e3);
            // The selected event carries the same item that just became SelectedItem.
            QuaberixQuoteEventArgs e4 = new QuaberixQuoteEventArgs(item, QuaberixQuoteKeyboardWizard.QuaberixQuoteKeyboardWizardSelectedEvent);
            OnQuaberixQuoteKeyboardWizardSelected(e4);
        }
    }
}
