using System.Collections.ObjectModel;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 算法规则设置: the day's opening settings of the securities account, as the counter's algo open-set query
    /// returns them (opened from the scheme tab's OpenSetCommand).
    /// </summary>
    public class AlgoOpenSetViewModel : Plugin
    {
        public ObservableCollection<QueryAlgoOpenSetResponse> OpenSets
        {
            get { return GetValue(() => OpenSets); }
            set { SetValue(() => OpenSets, value); }
        }

        public override async void OnOpened()
        {
            base.OnOpened();
            IsIdle = false;
            var reply = await ((PTradeApi)SecuUser.Api).QueryAlgoOpenSetAsync(new QueryAlgoOpenSetRequest(SecuUser));
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, Strings.CM_PROMPT);
            }
            else
            {
                OpenSets = new ObservableCollection<QueryAlgoOpenSetResponse>(reply.Result);
            }
            IsIdle = true;
        }
    }
}
