/*
 * Keeps the position list for the currently selected trade. Opening creates an idle one-shot timer
 * and subscribes to trade-selection messages. Choosing a different real, paper or emulated-real
 * trade stores its id and type, marks the list for clearing and fires the timer at once. Each
 * callback queries the API, publishes cash and total value, rebuilds the list on the UI thread and
 * re-arms the timer for another minute.
 */
using Microsoft.Win32;
using System;
using System.Web;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Threading;

using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;

using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.HttpRequest;
using System.ComponentModel.Composition;
using TORREBEX.Log;
using System.Windows.Threading;

namespace Bribebex.PTrade.Quantization.ViewModels {
  [PartCreationPolicy(CreationPolicy.NonShared)]
  [Export("QuantizationTradePositionViewModel", typeof(IPlugin))]
  public class QuantizationTradePositionViewModel : Plugin {
    String TradeID;
    Timer QueryTradePositionTimer;
    string MyBusinessType;
    bool IsReNew = false;

    public QuantizationTradePositionViewModel() {
      QuantizationTradePositions = new ObservableCollection<QuantizationTradePositionData>();
    }

    public override void OnOpened() {
      if (QueryTradePositionTimer == null) {
        // Both due time and period are Infinite, so nothing runs until Change schedules it. The
        // timer is created once and reused when the view is opened again.
        QueryTradePositionTimer = new Timer(QueryTradePositionTimer_CallBack, null, Timeout.Infinite, Timeout.Infinite);
      }
      IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeSelectedMessage>>().Subscribe(OnSelected);
    }

    public ObservableCollection<QuantizationTradePositionData> QuantizationTradePositions {
      get { return GetValue(() => QuantizationTradePositions); }
      set { SetValue(() => QuantizationTradePositions, value); }
    }


    public ICommand DoubleClickCommand {
      get {
        return new DelegateCommand<QuantizationTradePositionData>((obj) => {
        });
      }
    }

    public ICommand RefreshCommand {
      get {
        return new DelegateCommand(() => {
          // With no trade selected, refresh does nothing. Otherwise the query runs immediately
          // (due time 0) instead of waiting for the next minute.
          if (TradeID == null || TradeID == "") {
            return;
          }
          QueryTradePositionNow(0);
        });
      }
    }

    /// <summary>
    /// The timer never repeats on its own. Each call schedules exactly one callback, and the
    /// default of 60000 ms is one minute.
    /// </summary>
    void QueryTradePositionNow(int time = 60000) {
      QueryTradePositionTimer?.Change(time, Timeout.Infinite);
    }

    void QueryTradePositionTimer_CallBack(object o) {
      // Returns without re-arming, so polling stops until a new selection or refresh when no trade
      // is selected or its type is not one of the three polled types.
      if (TradeID == null || ( MyBusinessType != BusinessType.RealTrade && MyBusinessType !=BusinessType.PaperTrade && MyBusinessType != BusinessType.EmulatReal)) {
        return;
      }
      // IsIdle keeps runs from overlapping. A callback that finds one still running retries after
      // 100 ms instead.
      if (!IsIdle) {
        QueryTradePositionNow(100);
        return;
      }
      IsIdle = false;
      if (IsReNew) {
        // Rows from the previous trade are cleared once per new selection, before the query, so
        // they disappear even if the query fails.
        Execute.OnUIThread(() => QuantizationTradePositions.Clear());//删除旧记录
        IsReNew = false;
      }
      try {
        var apiResult = QuantizationStatic.GetApi().QueryTradePosition(TradeID, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        // The list is replaced only when ErrorNo is 0 and a position list came back. Otherwise the
        // existing rows stay.
        if (apiResult.ErrorNo == 0 && apiResult.Result.position != null) {
          IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradePositionFundMessage>>().Publish(new QuantizationTradePositionFundMessage( (double?)apiResult.Result.cash , (double?)apiResult.Result.totalValue) );
          Execute.OnUIThread(() => {
          QuantizationTradePositions.Clear();
          foreach (QuantizationTradePositionInfo item in apiResult.Result.position) {
            QuantizationTradePositionData data = new QuantizationTradePositionData();

            data.CostPrice = item.cost_price;
            data.EnableAmount = item.enable_amount;
            data.HoldAmount = item.hold_amount;
            data.SellEnableAmount = item.sellableAmount;
            data.Stock = item.stock;
            data.StockPrice = item.price;
            data.StockValue = item.value;
            // A missing unrealized value is shown as 0.
            data.Unrealized = item.unrealized == null ? 0 : (decimal)item.unrealized;


            QuantizationTradePositions.Add(data);
          }
          });
        }
        // Success and exception paths both re-arm for 60 s and reset IsIdle. A failed query
        // therefore neither stops polling nor leaves later runs stuck on the 100 ms retry.
        QueryTradePositionNow(60000);
        IsIdle = true;
      }
      catch {
        QueryTradePositionNow(60000);
        IsIdle = true;
      }
    }


    void OnSelected(QuantizationTradeSelectedMessage obj) {
      // Re-selecting the current trade is ignored, so it neither clears the list nor triggers a
      // query.
      if (obj.TradeId != TradeID) {
        TradeID = obj.TradeId;
        MyBusinessType = obj.BusinessType;
        IsReNew = true;
        if (MyBusinessType == BusinessType.RealTrade || MyBusinessType == BusinessType.PaperTrade || MyBusinessType == BusinessType.EmulatReal) {
          QueryTradePositionNow(0);//立即刷新
        }
      }
    }
  }
}
