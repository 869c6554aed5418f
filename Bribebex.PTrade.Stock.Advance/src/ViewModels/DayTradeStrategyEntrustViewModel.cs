using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using DelegateCommand = Bribebex.WPF.Core.DelegateCommand;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Confirms and sends the day-trade strategy's scheme order for the selected scheme codes
    /// (opened by DayTradeStrategyViewModel.EntrustCommand).
    /// </summary>
    public class DayTradeStrategyEntrustViewModel : Plugin
    {
        private readonly List<string> schemeCodes;

        private readonly int toolMenuId;

        private readonly int strategyNo;

        public string MessageInfo
        {
            get { return GetValue<string>(() => MessageInfo); }
            set { SetValue(() => MessageInfo, value); }
        }

        public DayTradeStrategyEntrustViewModel(List<string> schemeCodes, string messageInfo, int toolMenuId, int strategyNo)
        {
            this.schemeCodes = schemeCodes;
            MessageInfo = messageInfo;
            this.toolMenuId = toolMenuId;
            this.strategyNo = strategyNo;
        }

        public ICommand OKCommand
        {
            get { return new AsyncCommand(ExecuteEntrust); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(() => { TryClose(false); }); }
        }

        private async Task ExecuteEntrust()
        {
            var request = new StrategySchemeEntrustRequest(SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(toolMenuId, SecuUser),
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(toolMenuId, SecuUser),
                StrategyNo = strategyNo,
                InitDate = SecuUser.InitDate,
                SchemeCodeInfos = schemeCodes.Select(code => new DayTradeStrategySchemeCodeInfo { SchemeCode = code }).ToList()
            };
            var reply = await SecuUser.Api.StrategySchemeEntrust(request);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "Error");
                return;
            }
            TryClose(true);
            MessageBox.Success("OK", "Success");
        }
    }
}
