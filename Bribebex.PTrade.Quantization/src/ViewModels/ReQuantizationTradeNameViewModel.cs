/*
 * Dialog model for renaming a trade. OK checks the input locally, then calls ModifyTradeName, and
 * closes with true only when the server reports "success". Cancel closes with false. Every failure
 * reason is shown through ErrorInfo while the dialog stays open.
 */
using Bribebex.PTrade.Core;

using System.ComponentModel.Composition;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

using Bribebex.PTrade.Quantization.Models;
using System.Windows.Input;
using TORREBEX.Log;

namespace Bribebex.PTrade.Quantization.ViewModels {
  [PartCreationPolicy(CreationPolicy.NonShared)]
  [Export("ReQuantizationTradeNameViewModel", typeof(IPlugin))]
  public class ReQuantizationTradeNameViewModel : Plugin {
    public ReQuantizationTradeNameViewModel() {

    }

    #region 属性
    /// <summary>
    /// 交易ID
    /// </summary>
    public string TradeID {
      get { return GetValue(() => TradeID); }
      set { SetValue(() => TradeID, value); }
    }

    /// <summary>
    /// 修改前交易名称
    /// </summary>
    public string OldName {
      get { return GetValue(() => OldName); }
      set { SetValue(() => OldName, value); }
    }

    /// <summary>
    /// 修改后交易名称
    /// </summary>
    public string NewName {
      get { return GetValue(() => NewName); }
      set { SetValue(() => NewName, value); }
    }

    /// <summary>
    /// 错误信息
    /// </summary>
    public string ErrorInfo {
      get { return GetValue(() => ErrorInfo); }
      set { SetValue(() => ErrorInfo, value); }
    }
    #endregion


    #region 命令

    public ICommand OKCommand {
      get {
        return new DelegateCommand(() => {
          if (ValidateNewName()) {
            TryClose(true);
          }
        });
      }
    }

    public ICommand CancelCommand {
      get {
        return new DelegateCommand(() => {
          TryClose(false);
        });
      }
    }
    #endregion

    bool ValidateNewName() {
      // Clears any earlier message, so a retry does not show a stale error.
      ErrorInfo = null;

      // Checks run in order: empty new name, empty trade ID, then unchanged name. The first
      // failure sets ErrorInfo, and the API is called only when all three pass.
      if (NewName==null || NewName=="") {
        ErrorInfo = "交易名称不能为空";
      }
      else if (TradeID == null || TradeID == "") {
        ErrorInfo = "交易ID不能为空";
      }
      else if (OldName == NewName) {
        // Comparison is exact and case-sensitive, so renaming "Alpha" to "alpha" is sent to the
        // server.
        ErrorInfo = "跟原交易名称相同，不用修改";
      }
      else {
        var apiResult = QuantizationStatic.GetApi().ModifyTradeName( TradeID , NewName);
        // Any other status keeps the dialog open and shows the server's Message.
        if (apiResult.Status == "success") {
          return true;
        }
        else {
          ErrorInfo = apiResult.Message;
        }
      }
      return false;
    }
  }
}
