/*
 * Shows inflow, outflow and net turnover for four fund-flow groups of one quoted code, refreshed
 * by polling. A change of StockCodeKey, or the component becoming active, runs ProcStockChange: it
 * blanks the four models, stores the code pair and starts or reschedules a one-shot thread-pool
 * timer. Each tick moves to the UI thread, reads the cached snapshot and calls RefreshView only
 * while the code is trading or in call auction, then re-arms itself. RefreshView fetches in the
 * background and fills the models through ProcFundFlowModel. Deactivation (when
 * EnableActiveAndDeactive is set) and Dispose stop the timer.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Common.ThemesManager;
using QUABERIX.Core;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

namespace QUABERIX.Component.Information
{
  /// <summary>
  /// 资金流向  将不展示逐笔的内容
  /// </summary>
  public class QuaberixFundFlowTable : ComponentBase, IDisposable
  {
    #region public Property
    /// <summary>
    /// 是否开启活跃时间外停止刷新  日间交易时开启  其余时间关闭
    /// </summary>
    public static DependencyProperty EnableActiveAndDeActiveProperty = DependencyProperty.Register("EnableActiveAndDeActive", typeof(bool), typeof(QuaberixFundFlowTable), new PropertyMetadata(false));

    /// <summary>
    /// 是否开启活跃时间外停止刷新  日间交易时开启  其余时间关闭
    /// </summary>
    public bool EnableActiveAndDeactive
    {
      // The CLR wrapper is spelled EnableActiveAndDeactive while the registered property name is
      // "EnableActiveAndDeActive", so bindings and XAML go through the registered name. When
      // false, deactivation leaves the timer running.
      get { return (bool)GetValue(EnableActiveAndDeActiveProperty); }
      set { SetValue(EnableActiveAndDeActiveProperty, value); }
    }


    /// <summary>
    /// 股票信息
    /// </summary>
    [Description("股票信息")]
    public static readonly DependencyProperty StockCodeKeyProperty = DependencyProperty.Register(nameof(StockCodeKey), typeof(QuoteCode), typeof(QuaberixFundFlowTable), new PropertyMetadata(null, OnStockCodeChanged));

    /// <summary>
    /// 股票信息
    /// </summary>
    [Description("股票信息")]
    public QuoteCode StockCodeKey
    {
      get { return (QuoteCode)GetValue(StockCodeKeyProperty); }
      set { SetValue(StockCodeKeyProperty, value); }
    }

    /// <summary>
    /// Changes before content initialization or while inactive are ignored by ProcStockChange;
    /// OnComponentContentInitialized and OnComponentActived pick the code up again later. A null
    /// new value blanks the display without stopping the timer.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void OnStockCodeChanged(DependencyObject e, DependencyPropertyChangedEventArgs o)
    {
      if (e is QuaberixFundFlowTable oTable)
      {
        QuoteCode value = o.NewValue as QuoteCode;
        oTable.ProcStockChange(value);
      }
    }

    /// <summary>
    /// 空值或者默认显示字符串,默认未 -
    /// </summary>
    [Description("空值或者默认显示字符串,默认为 -")]
    public static readonly DependencyProperty NullDisplayStringProperty = DependencyProperty.Register(nameof(NullDisplayString), typeof(string), typeof(QuaberixFundFlowTable), new PropertyMetadata("-"));

    /// <summary>
    /// 空值或者默认显示字符串,默认未 -
    /// </summary>
    [Description("空值或者默认显示字符串,默认为 -")]
    public string NullDisplayString
    {
      // Read only when InitValue runs, so a later change shows up on the next reset, not on cells
      // already filled.
      get { return (string)GetValue(NullDisplayStringProperty); }
      set { SetValue(NullDisplayStringProperty, value); }
    }

    /// <summary>
    /// 展示股票详情属性值的文本颜色 正常颜色
    /// </summary>
    [Description("股票详情属性值正常颜色")]
    public static readonly DependencyProperty ValueNormalBrushProperty = DependencyProperty.Register(nameof(ValueNormalBrush), typeof(SolidColorBrush), typeof(QuaberixFundFlowTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));
    /// <summary>
    /// 展示股票详情属性值的文本颜色 正常颜色 
    /// </summary>
    [Description("股票详情属性值正常颜色")]
    public SolidColorBrush ValueNormalBrush
    {
      get { return (SolidColorBrush)GetValue(ValueNormalBrushProperty); }
      set { SetValue(ValueNormalBrushProperty, value); }
    }

    /// <summary>
    /// 展示股票详情属性值的文本颜色 上涨颜色
    /// </summary>
    [Description("股票详情属性值上涨颜色")]
    public static readonly DependencyProperty ValueUpBrushProperty = DependencyProperty.Register(nameof(ValueUpBrush), typeof(SolidColorBrush), typeof(QuaberixFundFlowTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));
    /// <summary>
    /// 展示股票详情属性值的文本颜色 上涨颜色
    /// </summary>
    [Description("股票详情属性值上涨颜色")]
    public SolidColorBrush ValueUpBrush
    {
      get { return (SolidColorBrush)GetValue(ValueUpBrushProperty); }
      set { SetValue(ValueUpBrushProperty, value); }
    }

    /// <summary>
    /// 展示股票详情属性值的文本颜色 下跌颜色
    /// </summary>
    [Description("股票详情属性值下跌颜色")]
    public static readonly DependencyProperty ValueDownBrushProperty = DependencyProperty.Register(nameof(ValueDownBrush), typeof(SolidColorBrush), typeof(QuaberixFundFlowTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));
    /// <summary>
    /// 展示股票详情属性值的文本颜色 下跌颜色
    /// </summary>
    [Description("股票详情属性值下跌颜色")]
    public SolidColorBrush ValueDownBrush
    {
      get { return (SolidColorBrush)GetValue(ValueDownBrushProperty); }
      set { SetValue(ValueDownBrushProperty, value); }
    }

    /// <summary>
    /// 分割线颜色
    /// </summary>
    [Description("分割线颜色")]
    public static readonly DependencyProperty SpliterBrushProperty = DependencyProperty.Register(nameof(SpliterBrush), typeof(SolidColorBrush), typeof(QuaberixFundFlowTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));
    /// <summary>
    /// 分割线颜色
    /// </summary>
    [Description("分割线颜色")]
    public SolidColorBrush SpliterBrush
    {
      get { return (SolidColorBrush)GetValue(SpliterBrushProperty); }
      set { SetValue(SpliterBrushProperty, value); }
    }


    /// <summary>
    /// 表格背景色
    /// </summary>
    [Description("表格背景色")]
    public static readonly DependencyProperty MainBackgroundProperty = DependencyProperty.Register(nameof(MainBackground), typeof(SolidColorBrush), typeof(QuaberixFundFlowTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));
    /// <summary>
    /// 表格背景色
    /// </summary>
    [Description("表格背景色")]
    public SolidColorBrush MainBackground
    {
      get { return (SolidColorBrush)GetValue(MainBackgroundProperty); }
      set { SetValue(MainBackgroundProperty, value); }
    }


    /// <summary>
    /// 标题栏前景色
    /// </summary>
    [Description("标题栏前景色")]
    public static readonly DependencyProperty TitleForegroundProperty = DependencyProperty.Register(nameof(TitleForeground), typeof(SolidColorBrush), typeof(QuaberixFundFlowTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));

    /// <summary>
    /// 标题栏前景色
    /// </summary>
    [Description("标题栏前景色")]
    public SolidColorBrush TitleForeground
    {
      get { return (SolidColorBrush)GetValue(TitleForegroundProperty); }
      set { SetValue(TitleForegroundProperty, value); }
    }


    /// <summary>
    /// 标签前景色
    /// </summary>
    [Description("标签前景色")]
    public static readonly DependencyProperty LabelForegroundProperty = DependencyProperty.Register(nameof(LabelForeground), typeof(SolidColorBrush), typeof(QuaberixFundFlowTable), new UIPropertyMetadata(new SolidColorBrush(Colors.Gray)));
    /// <summary>
    /// 标签前景色
    /// </summary>
    [Description("标签前景色")]
    public SolidColorBrush LabelForeground
    {
      get { return (SolidColorBrush)GetValue(LabelForegroundProperty); }
      set { SetValue(LabelForegroundProperty, value); }
    }

    /// <summary>
    /// 定时刷新间隔(单位:毫秒)
    /// </summary>
    [Description("定时刷新间隔(单位:毫秒)")]
    public static readonly DependencyProperty RefreshIntervalProperty = DependencyProperty.Register(nameof(RefreshInterval), typeof(int), typeof(QuaberixFundFlowTable), new PropertyMetadata(8000));
    /// <summary>
    /// 定时刷新间隔(单位:毫秒)
    /// </summary>
    [Description("定时刷新间隔(单位:毫秒)")]
    public int RefreshInterval
    {
      // Read each time the timer is re-armed, so a new value takes effect after the pending tick,
      // not at once.
      get { return (int)GetValue(RefreshIntervalProperty); }
      set { SetValue(RefreshIntervalProperty, value); }
    }

    /// <summary>
    /// 超级单对象
    /// </summary>
    public FundFlowModel SuperFundFlow
    {
      get { return GetValue(() => SuperFundFlow); }
      set { SetValue(() => SuperFundFlow, value); }
    }

    /// <summary>
    /// 大单对象
    /// </summary>
    public FundFlowModel LargeFundFlow
    {
      get { return GetValue(() => LargeFundFlow); }
      set { SetValue(() => LargeFundFlow, value); }
    }

    /// <summary>
    /// 中单对象
    /// </summary>
    public FundFlowModel MediumFundFlow
    {
      get { return GetValue(() => MediumFundFlow); }
      set { SetValue(() => MediumFundFlow, value); }
    }

    /// <summary>
    /// 小单对象
    /// </summary>
    public FundFlowModel LittleFundFlow
    {
      get { return GetValue(() => LittleFundFlow); }
      set { SetValue(() => LittleFundFlow, value); }
    }
    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    static QuaberixFundFlowTable()
    {
      // Makes template lookup use this type as the default style key; the Background default is
      // overridden to a dark color for this control only.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixFundFlowTable), new FrameworkPropertyMetadata(typeof(QuaberixFundFlowTable)));
      BackgroundProperty.OverrideMetadata(typeof(QuaberixFundFlowTable), new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(35, 35, 37))));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public QuaberixFundFlowTable()
    {
      // Divisor for every shown amount: a raw 250000 is shown as 25.
      MoneyTurnover = 10000;
      // The models must exist before any StockCodeKey callback or InitValue runs, because both
      // dereference them without null checks.
      SuperFundFlow = new FundFlowModel();
      LargeFundFlow = new FundFlowModel();
      MediumFundFlow = new FundFlowModel();
      LittleFundFlow = new FundFlowModel();
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnComponentContentInitialized(RoutedEventArgs e)
    {
      // ProcStockChange returns early until IsComponentContentInitialized is true, so a code set
      // earlier, for example from XAML, is applied here. InitValue runs first so the cells show
      // NullDisplayString even when no code is set.
      base.OnComponentContentInitialized(e);
      InitValue();
      if (StockCodeKey != null && !string.IsNullOrEmpty(StockCodeKey.ProdCode) && !string.IsNullOrEmpty(StockCodeKey.MarketCode))
      {
        ProcStockChange(StockCodeKey);
      }
    }

    /// <summary>
    /// Timer callback, run on a thread-pool thread; it is one-shot, so each tick must re-arm the
    /// timer itself.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpDateView(object state)
    {
      // Checked on both the pool thread and the UI thread, so a tick queued before Dispose or
      // deactivation does nothing.
      if (timer == null || isDisposed)
        return;
      if (!Dispatcher.CheckAccess())
      {
        // Posts the same call to the UI thread; the second pass gets past this check and touches
        // the dependency properties safely.
        Dispatcher.BeginInvoke(new Action(() => UpDateView(state)));
        return;
      }

      // Returning here skips the re-arm at the end, so an empty code stops polling until
      // ProcStockChange re-arms the timer.
      if (StockCodeKey == null || string.IsNullOrEmpty(StockCodeKey.ProdCode) || string.IsNullOrEmpty(StockCodeKey.MarketCode))
        return;

      //采用轮询的机制作为交易状态变更的依据
      var sp = QuaberixContext.QuoteAdapter.GetSnapshotByCache(StockCodeKey.ProdCode, StockCodeKey.MarketCode);
      if (sp != null)
      {
        // Outside Trading and CallAuction the shown values stay as they are, but polling continues
        // so a later status change is seen.
        if (sp.TradeStatus == TradeStatus.Trading || sp.TradeStatus == TradeStatus.CallAuction)
        {
          RefreshView();
        }
      }
      // Re-armed even when the snapshot is missing, so polling keeps going while the cache is
      // empty.
      timer?.Change(RefreshInterval, -1);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ProcStockChange(QuoteCode value)
    {
      // Both flags are needed; OnComponentActived and OnComponentContentInitialized call this
      // again once they become true.
      if (!IsComponentContentInitialized || !IsActived)
        return;
      // Blanks the old code's figures at once, so they never show under the new code while the
      // fetch runs.
      InitValue();

      if (value == null || string.IsNullOrEmpty(value.ProdCode) || string.IsNullOrEmpty(value.MarketCode))
        return;

      _stockCode = value.ProdCode;
      // The stored market part is Mic, while the checks above and in UpDateView use MarketCode;
      // RefreshView and OnComponentActived compare against Mic.
      _marketCode = value.Mic;
      if (timer == null)
      {
        // Fetches right away so the first figures do not wait for the trading-status check in
        // UpDateView.
        RefreshView();
        timer = new System.Threading.Timer(UpDateView);
        // Due time 0 runs UpDateView almost at once; period -1 makes it one-shot, with each run
        // re-arming itself.
        timer.Change(0, -1);
      }
      else
      {
        RefreshView();
        // Pushes the pending tick back a full interval, since this call has just refreshed.
        timer.Change(RefreshInterval, -1);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void InitValue()
    {
      // Direction Normal and NullDisplayString in every cell is the blank state for all four
      // groups.
      SuperFundFlow.Direction = InOutDirection.Normal;
      SuperFundFlow.TurnoverIn = NullDisplayString;
      SuperFundFlow.TurnoverOut = NullDisplayString;
      SuperFundFlow.TurnoverWorth = NullDisplayString;

      LargeFundFlow.Direction = InOutDirection.Normal;
      LargeFundFlow.TurnoverIn = NullDisplayString;
      LargeFundFlow.TurnoverOut = NullDisplayString;
      LargeFundFlow.TurnoverWorth = NullDisplayString;

      MediumFundFlow.Direction = InOutDirection.Normal;
      MediumFundFlow.TurnoverIn = NullDisplayString;
      MediumFundFlow.TurnoverOut = NullDisplayString;
      MediumFundFlow.TurnoverWorth = NullDisplayString;

      LittleFundFlow.Direction = InOutDirection.Normal;
      LittleFundFlow.TurnoverIn = NullDisplayString;
      LittleFundFlow.TurnoverOut = NullDisplayString;
      LittleFundFlow.TurnoverWorth = NullDisplayString;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private async void RefreshView()
    {
      // The fetch runs off the UI thread; after the await the code resumes on the UI thread, so
      // the models are updated there.
      IFundFlowSnapshot row;
      try
      {
        row = await Task.Run(FetchFundflow);
      }
      catch (Exception)
      {
        // A failed fetch leaves the current values; the next tick tries again.
        return;
      }
      // Fetches for an earlier code can finish after a switch; only a result whose ProdCode equals
      // the stored pair joined by "#" is applied, e.g. codes "A" and "M" need "A#M".
      if (row != null && row.Data != null && row.Data.ProdCode == this._stockCode + "#" + _marketCode && row.Data.FundFlowSnapshotGrps != null)
      {
        // Only the first snapshot group is shown; any further groups are ignored.
        var first = row.Data.FundFlowSnapshotGrps.FirstOrDefault();
        if (first != null)
        {
          // A null group leaves its model unchanged, keeping either the previous figures or the
          // blank state from InitValue.
          ProcFundFlowModel(SuperFundFlow, first.SuperGrp);
          ProcFundFlowModel(LargeFundFlow, first.LargeGrp);
          ProcFundFlowModel(MediumFundFlow, first.MediumGrp);
          ProcFundFlowModel(LittleFundFlow, first.LittleGrp);
        }
      }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ProcFundFlowModel(FundFlowModel target, IFundFlowInOutItem source)
    {
      // Either side null leaves the target as it was.
      if (target == null || source == null)
        return;
      // Outflow is shown with a leading minus sign, so a zero outflow is shown as "-0".
      target.TurnoverIn = (source.TurnoverIn / MoneyTurnover).ToString();
      target.TurnoverOut = $"-{source.TurnoverOut / MoneyTurnover}";
      // Net = in minus out, and the sign picks the direction: in 300000, out 100000 gives 200000,
      // direction In, TurnoverWorth "20"; equal amounts give Normal and "0".
      var tv = source.TurnoverIn - source.TurnoverOut;
      if (tv > 0)
        target.Direction = InOutDirection.In;
      else if (tv < 0)
        target.Direction = InOutDirection.Out;
      else
        target.Direction = InOutDirection.Normal;
      target.TurnoverWorth = (tv / MoneyTurnover).ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnComponentDeactived(RoutedEventArgs e)
    {
      base.OnComponentDeactived(e);
      // With the switch off, the timer keeps running while inactive; OnComponentActived then
      // returns early if the code is unchanged.
      if (!EnableActiveAndDeactive)
        return;
      //取消订阅
      timer?.Change(-1, -1);
      timer?.Dispose();
      timer = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnComponentActived(RoutedEventArgs e)
    {
      // Unless the early return below applies, reactivation resets the cells and refetches through
      // ProcStockChange, even if the code did not change.
      base.OnComponentActived(e);
      // With the switch off, a running timer on the current code needs nothing more.
      if (!EnableActiveAndDeactive && timer != null && StockCodeKey != null && StockCodeKey.ProdCode == _stockCode && StockCodeKey.Mic == _marketCode)
        return;
      //重新订阅
      if (StockCodeKey != null && !string.IsNullOrEmpty(StockCodeKey.ProdCode) && !string.IsNullOrEmpty(StockCodeKey.MarketCode))
      {
        ProcStockChange(StockCodeKey);//主动开启刷新
      }
    }


    /// <summary>
    /// Set once by Dispose; UpDateView checks it so a tick already queued does nothing.
    /// </summary>
    private bool isDisposed = false;
    /// <summary>
    /// One-shot timer driving UpDateView; null means polling is stopped, and ProcStockChange
    /// creates a new one on demand.
    /// </summary>
    private System.Threading.Timer timer = null;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Dispose()
    {
      // The flag makes repeated Dispose calls do nothing.
      if (!isDisposed)
      {
        isDisposed = true;
        // Cancels any pending tick before disposing; a callback already running still meets the
        // timer null check in UpDateView.
        timer?.Change(-1, -1);
        timer?.Dispose();
        timer = null;
      }
    }
    /// <summary>
    /// Code pair captured by ProcStockChange; FetchFundflow and the match check in RefreshView use
    /// these, not StockCodeKey.
    /// </summary>
    private string _stockCode;

    private string _marketCode;
    /// <summary>
    /// Set to 10000 in the constructor and not changed afterwards.
    /// </summary>
    private int MoneyTurnover;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private IFundFlowSnapshot FetchFundflow()
    {
      // Runs on a pool thread through Task.Run, so it reads only the captured fields. Any
      // exception it throws is caught in RefreshView.
      return QuaberixContext.InformationAdapter.GetFundFlow(_stockCode, _marketCode, 1);
    }
  }
}
