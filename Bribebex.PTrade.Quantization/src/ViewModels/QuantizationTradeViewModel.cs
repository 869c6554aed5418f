/*
 * Hosts a main page plugin and a detail page plugin, both resolved by export name from IoC, and
 * switches which one is visible. The main page starts visible. Each QuantizationTradeMessage then
 * shows either the detail page or the main page, and the two flags are always set as opposites.
 */
using System;
using System.Windows;
using System.ComponentModel.Composition;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Quantization.ViewModels {
  [PartCreationPolicy(CreationPolicy.NonShared)]
  [Export("QuantizationTradeViewModel", typeof(IPlugin))]
  public class QuantizationTradeViewModel : Plugin {
    public QuantizationTradeViewModel() {
      try {
        MainIsVisible = true;
        DetailIsVisible = false;

        QuantizationTradeDetailPlugin = IoC.Get<IPlugin>("QuantizationTradeDetailViewModel");
        QuantizationTradeMainPlugin = IoC.Get<IPlugin>("QuantizationTradeMainViewModel");
      } catch (Exception ex) {
        // A resolution failure is only logged, leaving the plugin properties unset. The message
        // subscription after this block still runs, so page switching keeps working.
        LogHelper.LogException(ex);
      }

      IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<QuantizationTradeMessage>>().Subscribe(OnQuantizationTradeMessage);
    }

    #region 属性
    /// <summary>
    /// 主页对象
    /// </summary>
    public IPlugin QuantizationTradeMainPlugin {
      get { return GetValue(() => QuantizationTradeMainPlugin); }
      set { SetValue(() => QuantizationTradeMainPlugin, value); }
    }

    /// <summary>
    /// 详细页对象
    /// </summary>
    public IPlugin QuantizationTradeDetailPlugin {
      get { return GetValue(() => QuantizationTradeDetailPlugin); }
      set { SetValue(() => QuantizationTradeDetailPlugin, value); }
    }

    /// <summary>
    /// 主页可见性
    /// </summary>
    public bool MainIsVisible {
      get { return GetValue(() => MainIsVisible); }
      set { SetValue(() => MainIsVisible, value); }
    }

    /// <summary>
    /// 详细页可见性
    /// </summary>
    public bool DetailIsVisible {
      get { return GetValue(() => DetailIsVisible); }
      set { SetValue(() => DetailIsVisible, value); }
    }
    #endregion

    void OnQuantizationTradeMessage(QuantizationTradeMessage msg) {
      // Any value other than true, not just false, returns to the main page.
      if (msg.IsOpenDetail == true) {
        MainIsVisible = false;
        DetailIsVisible = true;
      } else {
        MainIsVisible = true;
        DetailIsVisible = false;
      }
    }
  }
}
