/*
 * Edits a portfolio definition: its name, an index picked from a list, a weight type, an amount, a
 * ratio, a rounding type and a base date, each stored through the base class's GetValue/SetValue.
 * When a container is attached, SetContainer loads the index list from a JSON file, falls back to
 * three built-in entries when that read yields null, and selects the first entry. Validate reads
 * the same Container, casts it to QCControl, and uses its message box to report the first missing
 * field. So the container must be set before validation runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Core;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;

namespace SELLAFEN.AlphaTrade
{
    public class ATPortfolioEditor : Editor
    {
        /// <summary>
        /// Starts with the current local time as the base date and 1 for both amount and ratio, so
        /// a new editor only needs a name to pass Validate once an index has been loaded.
        /// </summary>
        public ATPortfolioEditor()
        {
            this.BaseDate = DateTime.Now;
            this.Amount = 1;
            this.Ratio = 1;
            this.RoundType = RoundType.跟随基期;
        }

        #region Properties

        public string Name
        {
            get { return GetValue(() => this.Name); }
            set { SetValue(() => this.Name, value); }
        }

        public List<Index> Indexes
        {
            get { return GetValue(() => this.Indexes); }
            set { SetValue(() => this.Indexes, value); }
        }

        public Index Index
        {
            get { return GetValue(() => this.Index); }
            set { SetValue(() => this.Index, value); }
        }

        public WeightType WeightType
        {
            get { return GetValue(() => this.WeightType); }
            set { SetValue(() => this.WeightType, value); }
        }

        public int Amount
        {
            get { return GetValue(() => this.Amount); }
            set { SetValue(() => this.Amount, value); }
        }

        public double Ratio
        {
            get { return GetValue(() => this.Ratio); }
            set { SetValue(() => this.Ratio, value); }
        }

        public RoundType RoundType
        {
            get { return GetValue(() => this.RoundType); }
            set { SetValue(() => this.RoundType, value); }
        }

        public DateTime BaseDate
        {
            get { return GetValue(() => this.BaseDate); }
            set { SetValue(() => this.BaseDate, value); }
        }

        #endregion

        /// <summary>
        /// Every attach reloads the list and resets Index to the first entry, so any earlier
        /// selection is replaced.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            this.LoadIndex();
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, so one call shows at most one
        /// message. For example, a Name of "" reports the name even when Index is also null. A
        /// Container that is not a QCControl makes the cast throw. A null Container only throws
        /// when a check fails and the message box is used.
        /// </summary>
        public override bool Validate()
        {
            var control = (QCControl)this.Container;

            // IsNullOrEmpty lets a whitespace-only name such as "  " pass.
            if (String.IsNullOrEmpty(this.Name))
            {
                control.MessageBox.Show(Constants.msg_CenterPortfolioNameRequired, Constants.hint_Title,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return false;
            }

            if (this.Index == null)
            {
                control.MessageBox.Show(Constants.msg_CenterPortfolioIndexRequired, Constants.hint_Title,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds Indexes and the default selection that Validate later requires to be non-null.
        /// </summary>
        private void LoadIndex()
        {
            var path = System.IO.Path.Combine(Constants.AppSetting_Path_K, Constants.J_PortfolioIndex);
            Indexes = JsonHelper.Read<List<Index>>(path);
            // The fallback runs only when the read yields null. If it yields an empty list, that
            // list is kept and Index stays null.
            if (Indexes == null)
            {
                // The built-in list is kept only in memory; nothing here writes it back to the
                // file.
                Indexes = new List<Index>();

                var index300 = new Index();
                index300.ContractType = Constants.J_Index300;
                index300.IndexCode = Constants.J_Index300;
                index300.IndexName = Constants.J_Index300;
                index300.MarketCode = Constants.J_Index300;
                index300.ContractMarket = Constants.SH_Financial;
                index300.Multiplier = 300;
                index300.PriceTick = 0.2;
                Indexes.Add(index300);

                var index500 = new Index();
                index500.ContractType = Constants.J_Index500;
                index500.IndexCode = Constants.J_Index500;
                index500.IndexName = Constants.J_Index500;
                // The 500 and 50 entries take their MarketCode from their own constant.
                index500.MarketCode = Constants.J_Index500;
                index500.ContractMarket = Constants.SH_Financial;
                index500.Multiplier = 300;
                index500.PriceTick = 0.2;
                Indexes.Add(index500);

                var index50 = new Index();
                index50.ContractType = Constants.J_Index50;
                index50.IndexCode = Constants.J_Index50;
                index50.IndexName = Constants.J_Index50;
                index50.MarketCode = Constants.J_Index50;
                index50.ContractMarket = Constants.SH_Financial;
                index50.Multiplier = 200;
                index50.PriceTick = 0.2;
                Indexes.Add(index50);
            }

            // FirstOrDefault returns null for an empty list, which Validate then reports as a
            // missing index.
            this.Index = this.Indexes.FirstOrDefault();
        }
    }
}
