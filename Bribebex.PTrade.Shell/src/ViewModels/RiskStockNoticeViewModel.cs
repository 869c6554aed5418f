/*
 * Shows a risk-stock prompt for a query response received through UpdateParam. Confirming closes
 * the dialog with true. If the do-not-show-again box is ticked, it first records the stock's risk
 * type under a per-client key in the user configuration.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using DevExpress.Mvvm;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Shell.ViewModels;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// Exported to MEF under a string contract as an IPlugin, with NonShared giving each import its
    /// own instance.
    /// </summary>
    [Export("RiskStockNoticeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RiskStockNoticeViewModel : Plugin
    {
        public string RiskNoticeInfo
        {
            get { return GetValue<string>(() => RiskNoticeInfo); }
            set
            {
                SetValue(() => RiskNoticeInfo, value);
            }
        }

        public bool IsNotForceNotice
        {
            get { return GetValue<bool>(() => IsNotForceNotice); }
            set { SetValue(() => IsNotForceNotice, value); }
        }

        public bool IsCheckNotAgainNotice
        {
            get { return GetValue<bool>(() => IsCheckNotAgainNotice); }
            set { SetValue(() => IsCheckNotAgainNotice, value); }
        }

        public RiskStockPromptInfoQryResponse RiskInfo
        {
            get { return GetValue<RiskStockPromptInfoQryResponse>(() => RiskInfo); }
            set { SetValue(() => RiskInfo, value); }
        }
      
        public override void UpdateParam(object param)
        {
            base.UpdateParam(param);
            // Only a RiskStockPromptInfoQryResponse replaces RiskInfo; any other parameter leaves
            // the previous response in place.
            if (param is RiskStockPromptInfoQryResponse response)
            {
                RiskInfo = response;
            }
        }

        public ICommand OKCommand
        {
            get { return new DevExpress.Mvvm.DelegateCommand(OKCommandExecute); }
        }

        private void OKCommandExecute()
        {
            // Muting is stored per client and risk-stock type, e.g. item "C1/RiskStockNotice/X" for
            // client C1 and type X, with the type as its value; the order panels skip the types listed there.
            if(IsCheckNotAgainNotice)
            {
               // RiskInfo must already be set by UpdateParam here, since both the client id and
               // the risk type are read from it.
               var key= string.Format("{0}/{1}/{2}", RiskInfo.ClientId, Constant.RISK_STOCK_NOTICE, RiskInfo.RiskStockType.ToString());
                Global.UserConfig.SetItem(key, RiskInfo.RiskStockType.ToString());
            }
            // The dialog closes with true whether or not the setting was saved.
            TryClose(true);
        }

        public RiskStockNoticeViewModel()
        {
           
        }

     
    }
}
