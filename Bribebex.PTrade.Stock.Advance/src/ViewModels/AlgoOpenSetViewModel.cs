using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// The day-trade algo's rule settings before the open (opened from the algo scheme list): the
    /// account's opening records of the day, and the rule text of the checked ones sent back on OK.
    /// No file held it; the counter calls it serves (PTradeApi's open-set query and update) are
    /// those nothing else calls.
    /// </summary>
    public class AlgoOpenSetViewModel : Plugin
    {
        public ObservableCollection<QueryAlgoOpenSetResponse> OpenSets
        {
            get => GetValue(() => OpenSets);
            set => SetValue(() => OpenSets, value);
        }

        public AlgoOpenSetViewModel()
        {
            OpenSets = new ObservableCollection<QueryAlgoOpenSetResponse>();
        }

        public override async void OnOpened()
        {
            base.OnOpened();
            var reply = await ((PTradeApi)SecuUser.Api).QueryAlgoOpenSetAsync(new QueryAlgoOpenSetRequest(SecuUser));
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, Strings.CM_PROMPT);
                return;
            }
            OpenSets = new ObservableCollection<QueryAlgoOpenSetResponse>(reply.Result);
        }

        public ICommand OKCommand => new DelegateCommand(OnOK);

        public ICommand CancelCommand => new DelegateCommand(() => TryClose(false));

        /// <summary>
        /// Each checked record's rule text goes to the counter under its strategy; a refusal keeps the
        /// window open with the counter's reason.
        /// </summary>
        private async void OnOK()
        {
            foreach (var openSet in OpenSets.Where(o => o.IsChecked).ToList())
            {
                var reply = await ((PTradeApi)SecuUser.Api).AlgoUpdateOpenSet(new AlgoUpdateOpenSetRequest(SecuUser)
                {
                    StockAccount = SecuUser.TradeData.StockAccountInfos?.FirstOrDefault(a => a.ExchangeType == openSet.MarketNo)?.StockAccount,
                    StrategyId = openSet.StrategyId.CastTo(0),
                    SetsText = openSet.SetsText
                });
                if (reply.HasError)
                {
                    MessageBox.Error(reply.ErrorInfo, Strings.CM_PROMPT);
                    return;
                }
            }
            TryClose(true);
        }
    }
}
