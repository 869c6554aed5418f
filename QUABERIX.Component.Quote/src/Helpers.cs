using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ModulusFE;
using ModulusFE.LineStudies;
using Newtonsoft.Json;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote.Common.Model;
using QUABERIX.Core;
using QUABERIX.Engine.QFormula;

namespace QUABERIX.Component.Quote
{
    /// <summary>
    /// 报价表的列布局：各市场类别的当前布局与默认布局。
    /// </summary>
    public class ComponentFieldsConfigOper
    {
        private static readonly ComponentFieldsConfigOper _instance = new ComponentFieldsConfigOper();
        private readonly ConcurrentDictionary<string, QuaberixQuoteBoardLayout> _layouts = new ConcurrentDictionary<string, QuaberixQuoteBoardLayout>();

        public static ComponentFieldsConfigOper Instance { get { return _instance; } }

        /// <summary>默认布局：代码、名称与常用行情字段。</summary>
        public QuaberixQuoteBoardLayout GetDefaultQuoteBoardLayout(MarketCategoryType category)
        {
            var layout = new QuaberixQuoteBoardLayout { Category = category };
            foreach (var pair in new[]
            {
                new[] { "ProdCode", "代码" }, new[] { "Name", "名称" }, new[] { "LastPrice", "最新价" }, new[] { "ChangePct", "涨幅%" },
                new[] { "Change", "涨跌" }, new[] { "TotalAmount", "总量" }, new[] { "TotalBalance", "成交额" }, new[] { "OpenPrice", "开盘" },
                new[] { "HighPrice", "最高" }, new[] { "LowPrice", "最低" }, new[] { "PreClose", "昨收" }
            })
            {
                layout.Fields.Add(new QuaberixQuoteBoardLayoutField { ID = pair[0], Name = pair[1] });
            }
            return layout;
        }

        /// <summary>当前布局，没有设置过时为默认布局。</summary>
        public QuaberixQuoteBoardLayout GetQuoteBoardLayout(MarketCategoryType category)
        {
            QuaberixQuoteBoardLayout layout;
            return _layouts.TryGetValue(Key(category), out layout) ? layout : GetDefaultQuoteBoardLayout(category);
        }

        public void SetQuoteBoardLayout(QuaberixQuoteBoardLayout layout)
        {
            if (layout == null) return;
            _layouts[Key(layout.Category)] = layout;
        }

        /// <summary>代码所属的市场类别：有快照时取其证券类别，否则取市场代码。</summary>
        public Task<MarketCategoryType> GetMarketCategory(string prodCode, string marketCode)
        {
            return Task.Run(() =>
            {
                var adapter = QuaberixContext.QuoteAdapter;
                var snapshot = adapter == null || string.IsNullOrEmpty(prodCode) ? null : adapter.GetSnapshotByCache(prodCode, marketCode);
                var type = snapshot != null && !string.IsNullOrEmpty(snapshot.SecurityType) ? snapshot.SecurityType : marketCode;
                return (MarketCategoryType)(type ?? string.Empty);
            });
        }

        private static string Key(MarketCategoryType category)
        {
            return category == null ? string.Empty : category.Type ?? string.Empty;
        }
    }

    /// <summary>把列布局装到报价表上。</summary>
    public static class QuaberixQuoteBoardHelper
    {
        public static void LoadQuoteBoardLayout(QuaberixQuoteBoard board, QuaberixQuoteBoardLayout layout)
        {
            if (board == null || layout == null) return;
            board.CreateDataGridColumns(layout);
        }

        /// <summary>从 JSON 文件读列布局装到报价表上；文件不在时保持原样。</summary>
        public static void LoadXmlSchemaToQuoteTable(string path, QuaberixQuoteBoard board, bool keepSort)
        {
            if (board == null || string.IsNullOrEmpty(path) || !File.Exists(path)) return;
            var layout = JsonConvert.DeserializeObject<QuaberixQuoteBoardLayout>(File.ReadAllText(path));
            LoadQuoteBoardLayout(board, layout);
        }
    }

    /// <summary>
    /// 图表的附加设置：是否显示指标、标题、成交量面板，Y轴宽度，复权方式与右键菜单组名。
    /// </summary>
    public static class StockChartProperties
    {
        public static bool UseQFormulaEngine { get; set; }

        public static readonly DependencyProperty ShowIndicatorProperty = DependencyProperty.RegisterAttached("ShowIndicator", typeof(bool), typeof(StockChartProperties), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowTitleProperty = DependencyProperty.RegisterAttached("ShowTitle", typeof(bool), typeof(StockChartProperties), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowVolumePanelProperty = DependencyProperty.RegisterAttached("ShowVolumePanel", typeof(bool), typeof(StockChartProperties), new PropertyMetadata(true));
        public static readonly DependencyProperty YAxisWidthProperty = DependencyProperty.RegisterAttached("YAxisWidth", typeof(double), typeof(StockChartProperties), new PropertyMetadata(0d));
        public static readonly DependencyProperty RightRecoveryModeProperty = DependencyProperty.RegisterAttached("RightRecoveryMode", typeof(RightRecoveryMode), typeof(StockChartProperties),
            new PropertyMetadata(RightRecoveryMode.None, (d, e) => (d as QuaberixQuoteChart)?.ReloadChart(true)));
        public static readonly DependencyProperty MenuGroupNameProperty = DependencyProperty.RegisterAttached("MenuGroupName", typeof(string), typeof(StockChartProperties), new PropertyMetadata(string.Empty));

        public static bool GetShowIndicator(DependencyObject d) { return (bool)d.GetValue(ShowIndicatorProperty); }
        public static void SetShowIndicator(DependencyObject d, bool value) { d.SetValue(ShowIndicatorProperty, value); }
        public static bool GetShowTitle(DependencyObject d) { return (bool)d.GetValue(ShowTitleProperty); }
        public static void SetShowTitle(DependencyObject d, bool value) { d.SetValue(ShowTitleProperty, value); }
        public static bool GetShowVolumePanel(DependencyObject d) { return (bool)d.GetValue(ShowVolumePanelProperty); }
        public static void SetShowVolumePanel(DependencyObject d, bool value) { d.SetValue(ShowVolumePanelProperty, value); }
        public static double GetYAxisWidth(DependencyObject d) { return (double)d.GetValue(YAxisWidthProperty); }
        public static void SetYAxisWidth(DependencyObject d, double value) { d.SetValue(YAxisWidthProperty, value); }
        public static RightRecoveryMode GetRightRecoveryMode(DependencyObject d) { return (RightRecoveryMode)d.GetValue(RightRecoveryModeProperty); }
        public static void SetRightRecoveryMode(DependencyObject d, RightRecoveryMode value) { d.SetValue(RightRecoveryModeProperty, value); }
        public static string GetMenuGroupName(DependencyObject d) { return (string)d.GetValue(MenuGroupNameProperty); }
        public static void SetMenuGroupName(DependencyObject d, string value) { d.SetValue(MenuGroupNameProperty, value); }
    }

    /// <summary>
    /// 图表公用的公式引擎：载入公用指标公式，打开公式工具。
    /// </summary>
    public static class StockChartHelper
    {
        private static readonly QFormulaEngine _engine = new QFormulaEngine();

        public static QFormulaEngine QFormulaEngine { get { return _engine; } }

        public static string CommonIndicatorPath { get; private set; }

        /// <summary>记下公用指标公式文件，存在时载入公式引擎。</summary>
        public static void SetCommonIndicatorPath(string path)
        {
            CommonIndicatorPath = path;
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                _engine.LoadFormulas(File.ReadAllText(path));
            }
        }

        /// <summary>打开公式工具：列出公式引擎的函数与已载入的公式。</summary>
        public static void ShowFormulaTool(Window owner)
        {
            var list = new ListBox();
            foreach (var type in _engine.GetFormulaFunctionRoot().FunctionTypes)
            {
                foreach (var function in type.Functions)
                {
                    list.Items.Add(type.Name + " / " + function.Item.Name + " " + function.Item.Description);
                }
            }
            foreach (var name in _engine.FormulaNames)
            {
                list.Items.Add(name);
            }
            var window = new Window { Title = "QFormula", Width = 480, Height = 400, Content = list, Owner = owner, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            window.Show();
        }
    }

    /// <summary>在行情图上画出与清掉交易标记。</summary>
    public static class QuoteChartTradeMarker
    {
        private static readonly ConditionalWeakTable<QuaberixQuoteChart, List<string>> _keys = new ConditionalWeakTable<QuaberixQuoteChart, List<string>>();

        public static void AddTradeMarker(QuaberixQuoteChart chart, TradeMarker marker)
        {
            if (chart == null || chart.Chart == null || marker == null) return;
            int index = chart.Chart.GetTimeStampIndexNear(marker.DateTime);
            if (index < 0) return;
            bool buy = marker.TradeMarkerType.ToString().StartsWith("Buy");
            var symbol = chart.Chart.CreateSymbolObject(buy ? SymbolType.Buy : SymbolType.Sell, marker.Id.ToString(), 0, new Size(10, 10), buy ? Brushes.Red : Brushes.Green);
            symbol.SetXYValues(index, marker.Price, index, marker.Price);
            _keys.GetOrCreateValue(chart).Add(marker.Id.ToString());
            chart.Chart.Update();
        }

        public static void ClearTradeMarker(QuaberixQuoteChart chart)
        {
            if (chart == null) return;
            var keys = _keys.GetOrCreateValue(chart);
            if (chart.Chart != null)
            {
                keys.ForEach(chart.Chart.RemoveObject);
                chart.Chart.Update();
            }
            keys.Clear();
        }
    }

    /// <summary>
    /// 键盘精灵的全局入口：在窗口里敲代码时弹出精灵，选中后通过 QuaberixQuoteKeyboardWizardSelected 通知；
    /// 还可登记快捷码与自定义代码。
    /// </summary>
    public static class KeyboardWizardHandler
    {
        private static readonly Dictionary<string, string> _shortcuts = new Dictionary<string, string>();
        private static readonly List<QuoteSnapshot> _customSnapshots = new List<QuoteSnapshot>();

        public static event QuaberixQuoteEventHandler QuaberixQuoteKeyboardWizardSelected;

        public static bool SupportShortCuts { get; set; }

        public static IDictionary<string, string> Shortcuts { get { return _shortcuts; } }

        public static void RegsiterShortcut(string code, string name)
        {
            if (string.IsNullOrEmpty(code)) return;
            lock (_shortcuts) _shortcuts[code] = name;
        }

        public static void RegisterCustomQuoteSnapshots(IEnumerable<QuoteSnapshot> snapshots)
        {
            lock (_customSnapshots)
            {
                foreach (var snapshot in snapshots ?? Enumerable.Empty<QuoteSnapshot>())
                {
                    if (!_customSnapshots.Any(s => s.ProdCode == snapshot.ProdCode && s.MarketCode == snapshot.MarketCode))
                    {
                        _customSnapshots.Add(snapshot);
                    }
                }
            }
        }

        /// <summary>
        /// 按输入查代码：已登记的快捷码（开启时）、自定义代码，再加行情适配器的代码表。
        /// </summary>
        public static List<QuoteSnapshot> Search(string text, int count, IList<string> marketCodes = null)
        {
            var result = new List<QuoteSnapshot>();
            if (string.IsNullOrEmpty(text)) return result;
            if (SupportShortCuts)
            {
                lock (_shortcuts)
                {
                    result.AddRange(_shortcuts.Where(s => s.Key.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                        .Select(s => new QuoteSnapshot { ProdCode = s.Key, Name = s.Value }));
                }
            }
            lock (_customSnapshots)
            {
                result.AddRange(_customSnapshots.Where(s => (s.ProdCode ?? string.Empty).StartsWith(text, StringComparison.OrdinalIgnoreCase) || (s.Name ?? string.Empty).Contains(text)));
            }
            var adapter = QuaberixContext.QuoteAdapter;
            if (adapter != null)
            {
                result.AddRange(adapter.GetKeyboradWizard(text, count, marketCodes) ?? new List<QuoteSnapshot>());
            }
            return result.Take(count).ToList();
        }

        /// <summary>
        /// 在窗口上敲下数字或字母（或输入文字）时弹出键盘精灵；其他键不处理。
        /// </summary>
        public static void ShowQuaberixQuoteKeyboardWizardWindowHandler(DependencyObject owner, Key key, string text = "", bool isTextInput = false)
        {
            string input = isTextInput ? text : KeyText(key);
            if (string.IsNullOrEmpty(input)) return;
            var wizard = new QuaberixQuoteKeyboardWizard();
            var window = new Window
            {
                Title = "键盘精灵",
                Width = 260,
                Height = 320,
                WindowStyle = WindowStyle.ToolWindow,
                ShowInTaskbar = false,
                Content = wizard,
                Owner = Window.GetWindow(owner),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            wizard.QuaberixQuoteKeyboardWizardSelected += (s, e) =>
            {
                window.Close();
                QuaberixQuoteKeyboardWizardSelected?.Invoke(owner, e);
            };
            window.Loaded += (s, e) =>
            {
                wizard.Text = input;
                wizard.FocusInput();
            };
            window.Show();
        }

        private static string KeyText(Key key)
        {
            if (key >= Key.D0 && key <= Key.D9) return ((char)('0' + (key - Key.D0))).ToString();
            if (key >= Key.NumPad0 && key <= Key.NumPad9) return ((char)('0' + (key - Key.NumPad0))).ToString();
            if (key >= Key.A && key <= Key.Z) return ((char)('A' + (key - Key.A))).ToString();
            return null;
        }
    }
}

namespace QUABERIX.Component.Quote
{
    public static class StockChartExtension
    {
        /// <summary>
        /// The chart's date number of a day: yyyyMMdd.
        /// </summary>
        public static int ToDate(DateTime time)
        {
            return time.Year * 10000 + time.Month * 100 + time.Day;
        }
    }
}
