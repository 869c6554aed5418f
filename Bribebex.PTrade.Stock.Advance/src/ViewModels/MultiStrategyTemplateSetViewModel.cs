/*
 * Lets a dialog edit the saved template of each strategy type the user holds rights to. OnOpened
 * fills StrategyList with clones of the service's templates, so edits stay local until OKCommand
 * validates every entry and writes each back. CancelCommand discards the edits by closing with
 * DialogResult false. OKCommand relies on OnOpened having built the list first.
 */
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class MultiStrategyTemplateSetViewModel : ScaleWindow
    {
        /// <summary>
        /// Null until a command sets it: true after a successful save, false after cancel.
        /// </summary>
        public bool? DialogResult { get; set; }

        public List<IStrategy> StrategyList
        {
            get { return GetValue(() => StrategyList); }
            set { SetValue(() => StrategyList, value); }
        }

        public IStrategy SelectedStrategy
        {
            get { return GetValue(() => SelectedStrategy); }
            set { SetValue(() => SelectedStrategy, value); }
        }

        public override void OnOpened()
        {
            StrategyList = new List<IStrategy>();
            // Walks every StrategyType value, leaving out types missing from HasRightStrategyList
            // and types whose template comes back null.
            foreach (StrategyType type in Enum.GetValues(typeof(StrategyType)))
            {
                if (MultiStrategyTradeService.HasRightStrategyList.Contains((int)type))
                {
                    IStrategy straegy = MultiStrategyTradeService.GetTemplateStrategy(type);
                    if (straegy != null)
                        StrategyList.Add((IStrategy)straegy.Clone());
                }
            }
            // Null when no type qualified.
            SelectedStrategy = StrategyList.FirstOrDefault();
            base.OnOpened();
        }

        public ICommand OKCommand
        {
            get
            { return new DelegateCommand(() =>
            {
                #region 校验
                // Stops at the first strategy whose CheckParams fails, leaving the dialog open and
                // saving none, so a partly valid set is never written.
                foreach (var strategy in StrategyList)
                {
                    if (!strategy.CheckParams())
                        return;
                }
                #endregion
                foreach (var strategy in StrategyList)
                {
                    MultiStrategyTradeService.SetTemplateStrategy(strategy.StrategyType, strategy);
                }
                DialogResult = true;
                TryClose();
            }); }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    DialogResult = false;
                    TryClose();
                });
            }
        }
    }
}
