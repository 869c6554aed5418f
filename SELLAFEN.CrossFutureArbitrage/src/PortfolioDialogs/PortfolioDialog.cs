/*
 * Backs a dialog that creates or edits a portfolio's name and basis divider. LoadPortfolio
 * switches it into edit mode by remembering the portfolio and copying its values into the bound
 * properties. Without that call, OK builds a new portfolio with a fresh GUID, adds it to the
 * container's portfolio list and selects it. OK runs Validate first and sets DialogResult to true
 * only when validation passes, and its casts need the container to be a portfolio setting.
 */
using System;
using System.Windows.Input;
using SELLAFEN;
using SELLAFEN.CrossFutureArbitrage;
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;

namespace PortfolioDialogs
{
    class PortfolioDialog : Setting, IDialogResult
    {
        public Portfolio ModifyPortfolio
        {
            get { return GetValue(() => ModifyPortfolio); }
            set { SetValue(() => ModifyPortfolio, value); }
        }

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

        public int BasisDivider
        {
            get { return GetValue(() => BasisDivider); }
            set { SetValue(() => BasisDivider, value); }
        }

        public PortfolioDialog()
        {
            // Starts at 1 so a new portfolio passes the greater-than-zero check in Validate
            // without the user changing it.
            BasisDivider = 1;
        }

        public ICommand OKCommand => new RelayCommand(OK);

        void OK()
        {
            if (Validate())
            {
                // A null ModifyPortfolio means LoadPortfolio was never called, so this is a create
                // rather than an edit.
                if (ModifyPortfolio == null)
                {
                    Portfolio newPortfolio = new Portfolio
                    {
                        Name = Name,
                        BasisDivider = BasisDivider,
                        PortfolioID = Guid.NewGuid().ToString()
                    };
                    ((CF_PortfolioSetting)Container).Portfolios.Add(newPortfolio);
                    ((CF_PortfolioSetting)Container).SelectedPortfolio = newPortfolio;
                }
                else
                {
                    ModifyPortfolio.Name = Name;
                    ModifyPortfolio.BasisDivider = BasisDivider;
                }

                DialogResult = true;
            }
        }

        public void LoadPortfolio(Portfolio b)
        {
            ModifyPortfolio = b;

            Name = b.Name;

            BasisDivider = Convert.ToInt32(b.BasisDivider);
        }

        public override bool Validate()
        {
            bool v = false;
            // Rejects a null, empty or whitespace-only name: the message is shown and false
            // returned.
            if (string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(Name.Trim(' ')))
            {
                // Any exception from the cast chain or from showing the message is swallowed, so
                // validation still returns false.
                try
                {

                    ((CrossFutureArbitrage)((CrossFutureSetting)((CF_PortfolioSetting)Container).Container).Container)
                        .MessageBox.Show("组合名称不合法");
                }
                catch
                {
                }
                return v;
            }

            // Zero and negative values fail, so the divider must be at least 1.
            if (BasisDivider <= 0)
            {
                try
                {
                    ((CrossFutureArbitrage)((CrossFutureSetting)((CF_PortfolioSetting)Container).Container).Container)
                        .MessageBox.Show("算法基点应该大于0");
                }
                catch
                {
                }
                return v;
            }

            v = true;
            return v;
        }

        public override void SetContainer(IContainer a)
        {
            base.SetContainer(a);
        }
    }
}
