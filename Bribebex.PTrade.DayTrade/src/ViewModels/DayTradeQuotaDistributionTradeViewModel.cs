/*
 * Trade-entry plugin for quota distribution trading, driven by a stock code and a buy/sell
 * direction. Setting StockCode clears or completes the code. UpdateParam loads a code and
 * direction passed in from outside. F1 and F2 choose buy or sell, and the switch keys publish an
 * event to move to another plugin in the same group. When the direction or the default amount
 * changes, the amount is set so that it closes the held position, rounded down to the trading lot.
 * A ratio command fills in a share of today's buyable or sellable amount.
 */
using DevExpress.Xpf.Grid;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Windows;
using System.Runtime.CompilerServices;
using Bribebex.PBOXFAST.Infrastructure;
using TORREBEX.WPF.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.DayTrade.Models;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    [Export("DayTradeQuotaDistributionTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeQuotaDistributionTradeViewModel : DayTradeQuotaDistributionEntrustPlugin
    {
        public string StockCode { get => GetValue(() => StockCode);
            set => SetValue(() => StockCode, value, _OnCodeChanged);
        }

        public string SwitchShortcut
        {
            get => GetValue(() => SwitchShortcut);
            set => SetValue(() => SwitchShortcut, value);
        }

        public override void UpdateParam(object param)
        {
            // The work runs on a thread pool thread, so the caller does not wait. The direction is
            // only applied if the code is still valid after the update.
            Task.Run(() =>
            {
                var items = param as DayTradeQuotaDistributionTradeData;
                if (items != null)
                {
                    UpdateQuoteCode(items.QuoteCode);
                    if (IsValidCode())
                        EntrustBS = items.EntrustBS;
                }
            });
        }

        protected override void InitialValues()
        {
            base.InitialValues();

            // PluginId is turned into a character so that the hint names the Ctrl shortcut key for
            // this plugin.
            SwitchShortcut = string.Format("交易内容切换键(Ctrl键+{0})切换到到{0}商品股数填写", (char)PluginId);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs args)
        {
            if (args.Key == Key.F1)
            {
                EntrustBS = '1';
                args.Handled = true;
                return;
            }
            else if (args.Key == Key.F2)
            {
                EntrustBS = '2';
                args.Handled = true;
                return;
            }

            // A result of the default char means the key is not a switch key, and the event is
            // left unhandled for other handlers.
            var code = DayTradeHelper.GetSwitchKey(args);
            if (code != default(char))
            {
                args.Handled = true;
                var msg = new DayTradePluginActionMessage { Source = this, GroupId = this.GroupId, PluginAction = PluginAction.SwitchToPlugin, PluginId = code };
                EventAggregator.GetEvent<PubSubEvent<DayTradePluginActionMessage>>().Publish(msg);
            }
        } 

        /// <summary>
        /// This closes the existing position. With a long position of 350, an interval of 100 and
        /// sell chosen, the amount becomes 300. A short position of -250 with buy chosen becomes
        /// 200. In any other case the amount is left unchanged.
        /// </summary>
        protected override void OnEntrustBSChanged()
        {
            if (IsValidCode())
            {
                var incomeCount = IncomeInfo.PositionAmount;
                if (incomeCount > 0 && EntrustBS == '2')
                {
                    EntrustAmount = Utility.Round(incomeCount, EntrustAmountInterval, RoundType.Down);
                }
                else if (incomeCount < 0 && EntrustBS == '1')
                {
                    EntrustAmount = Utility.Round(-incomeCount, EntrustAmountInterval, RoundType.Down);
                }
            }

        }

        protected override void SetDefaultEntrustAmount()
        {
            // The base default is applied first and is then replaced when the position can be
            // closed in the chosen direction.
            base.SetDefaultEntrustAmount();

            var incomeCount = IncomeInfo.PositionAmount;
            if (incomeCount > 0 && EntrustBS == '2')
            {
                EntrustAmount = Utility.Round(incomeCount, EntrustAmountInterval, RoundType.Down);
            }
            else if (incomeCount < 0 && EntrustBS == '1')
            {
                EntrustAmount = Utility.Round(-incomeCount, EntrustAmountInterval, RoundType.Down);
            }
        }

        public ICommand SwitchEntrustBSCommand
        {
            get { return new DelegateCommand(_SwitchEntrustBS); }
        }

        void _SwitchEntrustBS()
        {
            // Any value other than '1', including an unset one, becomes '1'.
            EntrustBS = EntrustBS == '1' ? '2' : '1';
        }

        public ICommand AdjustEntrustRatioCommand
        {
            get { return new DelegateCommand<double>(_AdjustEntrustRatioCommand); }
        }

        void _AdjustEntrustRatioCommand(double ratio)
        {
            if (IsValidCode())
            {
                // If buyable is 1250 and the ratio is 0.5, the cast gives 625, and rounding down
                // to a lot of 100 gives 600. The lot here is a fixed 100, not
                // EntrustAmountInterval.
                var count = (int)((EntrustBS == '1' ?
                    IncomeInfo.HodiernalEnableBuyAmount : IncomeInfo.HodiernalEnableSellAmount) * ratio);
                    
                EntrustAmount = Utility.Round(count, 100, RoundType.Down);
            }
        }

        void _OnCodeChanged()
        {
            // A code shorter than 6 characters counts as incomplete and clears the code state. A
            // code of 6 or more characters completes it.
            if (StockCode.Length < 6)
            {
                OnCodeClear();
            }
            else
            {
                OnCodeCompleted();
            }
        }
    }
}
