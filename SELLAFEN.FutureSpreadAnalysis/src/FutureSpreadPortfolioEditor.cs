/*
 * Holds the inputs for a new future spread portfolio as change-notifying properties, and before
 * saving checks that its name is non-empty and unused in Portfolios, showing a warning through the
 * owning container if not.
 */
using System.Windows;
using System.Linq;
using System;
using System.Collections.Generic;

namespace SELLAFEN.FutureSpreadAnalysis
{
    public class FutureSpreadPortfolioEditor : Editor
    {
        public FutureSpreadPortfolioEditor()
        {
            // Defaults are the current date and time as base date, an amount and ratio of 1, and
            // closest rounding; Name, Index and Indexes start unset.
            BaseDate = DateTime.Now;
            Amount = 1; Ratio = 1;
            RoundType = RoundType.Closest;
        }

        public string Name { get { return GetValue<string>(() => Name); } set { SetValue(() => Name, value); } }
        public List<Index> Indexes { get { return GetValue<List<Index>>(() => Indexes); } set { SetValue(() => Indexes, value); } }
        public Index Index { get { return GetValue<Index>(() => Index); } set { SetValue(() => Index, value); } }
        public int Amount { get { return GetValue<int>(() => Amount); } set { SetValue(() => Amount, value); } }
        public double Ratio { get { return GetValue<double>(() => Ratio); } set { SetValue(() => Ratio, value); } }
        public RoundType RoundType { get { return GetValue<RoundType>(() => RoundType); } set { SetValue(() => RoundType, value); } }
        public DateTime BaseDate { get { return GetValue<DateTime>(()=>BaseDate); } set { SetValue(()=>BaseDate,value); } }
        /// <summary>
        /// This is a plain field that bypasses GetValue/SetValue, and it must be assigned before
        /// Validate runs because Validate enumerates it.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<FutureSpreadPortfolio> Portfolios;

        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
        }

        public override bool Validate()
        {
            // Container must be a QCControl, whose MessageBox shows the warnings; otherwise the
            // cast throws.
            var msgBox = (QCControl)Container;
            if (string.IsNullOrEmpty(Name))
            {
                msgBox.MessageBox.Show("组合的名称不能为空！", "保存", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            // Names are compared with case-sensitive ordinal equality, so "A1" and "a1" count as
            // different names.
            if (Portfolios.Any(b => b.Name == Name))
            {
                msgBox.MessageBox.Show("已经存在同名组合！", "保存", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }
    }
}
