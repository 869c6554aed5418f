using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// What the multi-strategy screen's save (OnSaveAsync) writes: the template list or the
    /// template settings.
    /// </summary>
    public enum SaveType
    {
        Template,
        Setting
    }

    /// <summary>
    /// Members of the multi-strategy screen that its pieces call and no piece holds, and its
    /// commands over the condition-sheet and order operations of .2, .5 and .6 (the first commit's
    /// commands are another program's, moved to the Left-out .OtherVersion.cs).
    /// </summary>
    public partial class MultiStrategyTradeViewModel
    {
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value, () => OnSelectAll(value)); }
        }

        public ICommand ParamTemplateSetCommand => new DelegateCommand(OnTemplateSetting);

        public ICommand ConditionSheetCreateCommand => new DelegateCommand(SetStrategy);

        public ICommand ConditionSheetModCommand => new DelegateCommand<MultiStrategyTradeInfo>(EditStrategy);

        public ICommand ShowStrategyCommand => new DelegateCommand<MultiStrategyTradeInfo>(ExpandStrategyInfo);

        public ICommand StartCommand => new DelegateCommand(StartStrategy);

        public ICommand StopCommand => new DelegateCommand(StopStrategy);

        public ICommand DeleteCommand => new DelegateCommand(DeleteStrategy);

        public ICommand WithdrawCheckedCommand => new AsyncCommand<MultiStrategyTradeEntrustInfo>(ExecEntrustInfoWithdraw);

        public ICommand WithdrawAllCommand => new AsyncCommand(ExecBatchEntrustInfoWithdraw);

        public ICommand RefreshCommand => new AsyncCommand(QueryEntrustInfo);

        /// <summary>Pauses an AP-sign strategy of a running sheet for two minutes.</summary>
        public ICommand StrategyPauseCommand => new DelegateCommand<IStrategy>(ViewAPSign);

        public ICommand ExportAPDataCommand => new DelegateCommand(ExportCSVFile);

        /// <summary>
        /// Subscribes the quotes of the sheets' stocks.
        /// </summary>
        private Task RequestSubscriptionsAsync()
        {
            foreach (var tInfo in TradeInfos)
            {
                QuoteSubscribe(tInfo.StockCode, tInfo.ExchangeType);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The trigger of a quote: each strategy of a running sheet of the stock that has not
        /// triggered yet and whose Verify passes orders once (TryTriggerStrategy); a refused order
        /// lets it trigger again.
        /// </summary>
        private void ThreadCalculateStrategyConditions(QuoteSnapshot snapshot)
        {
            foreach (var info in tradeInfoMap.Values.Where(x => x.StockCode == snapshot.ProdCode && x.ConditionSheetStatus == ConditionSheetStatus.Running).ToList())
            {
                foreach (var strategy in info.StrategyList)
                {
                    if (strategy.StrategyStatus != StrategyStatus.NotTriggerd
                        || !info.StrategyTriggerDic.TryGetValue(strategy.StrategyKey, out var triggered) || triggered
                        || !strategy.Verify(snapshot))
                    {
                        continue;
                    }
                    info.StrategyTriggerDic[strategy.StrategyKey] = true;
                    strategy.StrategyStatus = StrategyStatus.Triggerd;
                    if (!TryTriggerStrategy(info, strategy, snapshot).Result)
                    {
                        info.StrategyTriggerDic[strategy.StrategyKey] = false;
                        strategy.StrategyStatus = StrategyStatus.NotTriggerd;
                    }
                }
            }
        }

        /// <summary>The AP chart starts empty.</summary>
        private void InitAPChart()
        {
            SignList.Clear();
            APList.Clear();
        }

        /// <summary>A chosen sheet shows its strategies.</summary>
        private void OnTradeInfoChanged()
        {
            if (TradeInfo != null)
            {
                ExpandStrategyInfo(TradeInfo);
            }
        }

        private void RefreshList()
        {
            CollectionViewSource.GetDefaultView(TradeInfos).Refresh();
        }

        private void TriggerFilter()
        {
            CollectionViewSource.GetDefaultView(EntrustInfos).Refresh();
        }

        /// <summary>The loaded templates re-bind the template command.</summary>
        private void OnBindCommand()
        {
            OnPropertyChanged(nameof(ParamTemplateSetCommand));
        }
    }
}
