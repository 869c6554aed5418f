/*
 * Holds a stock's code, name and state as bindable properties. The constructor fills all three,
 * and every read and write goes through BindableBase's GetValue/SetValue keyed by the property.
 */
using System.Windows;

using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models {
  public class DisclosureStockData: BindableBase {
    public DisclosureStockData(string stockcode, string stockname, string state) {
      StockCode = stockcode;
      StockName = stockname;
      State = state;
    }

    public string StockCode {
      get { return GetValue(() => StockCode); }
      set { SetValue(() => StockCode, value); }
    }
    public string StockName {
      get { return GetValue(() => StockName); }
      set { SetValue(() => StockName, value); }
    }
    public string State {
      get { return GetValue(() => State); }
      set { SetValue(() => State, value); }
    }
  }
}
