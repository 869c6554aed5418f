/*
 * Backs a dialog that creates or renames a strategy. LoadStrategy puts it in rename mode by
 * remembering the strategy and copying its name. Otherwise OK, once Validate accepts the name,
 * builds a new strategy with a fresh GUID, fixed submit and resubmit times and two new order
 * settings. It then attaches the strategy to the strategy-setting container, adds it to the list
 * and selects it. A rename changes only the name.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SELLAFEN;
using SELLAFEN.CrossFutureArbitrage;
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QuoteSnapshot = QUABERIX.Common.Models.QuoteSnapshot;

namespace StrategyDialogs
{
    class StrategyDialog : Setting, IDialogResult
    {
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        public ICommand OKCommand => new RelayCommand(OK);

        private void OK()
        {
            if (Validate())
            {
                // A null Strategy means LoadStrategy was never called, so a new strategy is
                // created.
                if (Strategy == null)
                {
                    Strategy a = new Strategy
                    {
                        Name = Name,
                        StrategyID = Guid.NewGuid().ToString(),
                        SubmitIntervalTime = 5000,
                        BuildSetting =  new CF_OrderSetting(),
                        CloseSetting = new CF_OrderSetting(),
                        ResubmitTime = 10000
                    };
                    // SetContainer runs before the strategy joins the list, so it is already
                    // attached when the list and selection see it.
                    a.SetContainer((CF_StrategySetting)Container);
                    ((CF_StrategySetting)Container).Strategies.Add(a);
                    ((CF_StrategySetting)Container).SelectedStrategy = a;
                }
                else
                {
                    Strategy.Name = Name;
                }

                DialogResult = true;
            }
        }

        public override bool Validate()
        {
            // The null-conditional makes a null name fail the check instead of throwing, and
            // whitespace-only names fail as well.
            if (string.IsNullOrWhiteSpace(Name?.Trim(' ')))
            {
                // A failed cast or message display is swallowed, and the method still returns
                // false.
                try
                {
                    ((CrossFutureArbitrage)((CrossFutureSetting)((CF_StrategySetting)Container).Container).Container)
                        .MessageBox.Show("策略名称不合法");
                }
                catch
                {
                }
                return false;
            }

            return true;
        }

        public override void SetContainer(IContainer a)
        {
            base.SetContainer(a);
        }

        private Strategy Strategy { get; set; }

        public void LoadStrategy(Strategy a)
        {
            Strategy = a;
            Name = a.Name;
        }
    }
}
