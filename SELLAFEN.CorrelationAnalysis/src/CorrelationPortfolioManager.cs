/*
 * Keeps a list of correlation portfolios and a selected one, and lets the user add, rename and
 * remove them through bound commands. Add and Modify open a modal CorrelationPortfolioEditor
 * through WindowHelper.ShowDialog, hand it this manager's Portfolios, and change the list or a
 * name only when the dialog returns true. Portfolios created or selected through the Portfolio
 * setter are given this manager's Container through SetContainer. Portfolios is what
 * Newtonsoft.Json serializes; the selection and the commands are marked to be skipped.
 */
using SELLAFEN.CorrelationAnalysis.Themes;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.CorrelationAnalysis
{
    public class CorrelationPortfolioManager: Editor,ICloneable
    {
        /// <summary>
        /// Stored in Editor's GetValue/SetValue store, keyed by the property expression. The
        /// constructor assigns an empty collection, so it starts non-null.
        /// </summary>
        public ObservableCollection<CorrelationPortfolio> Portfolios
        {
            get { return GetValue<ObservableCollection<CorrelationPortfolio>>(() => Portfolios); }
            set { SetValue<ObservableCollection<CorrelationPortfolio>>(() => Portfolios, value); }
        }

        /// <summary>
        /// After storing the value, the setter reads it back and, if it is not null, passes the
        /// Container cast to QCControl into it. Assigning null only clears the selection.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public CorrelationPortfolio Portfolio
        {
            get { return GetValue<CorrelationPortfolio>(() => Portfolio); }
            set 
            { 
                SetValue<CorrelationPortfolio>(() => Portfolio, value);
                if (Portfolio != null)
                {
                    Portfolio.SetContainer((QCControl)this.Container);
                }   
            }
        }

        public CorrelationPortfolioManager()
        {
            this.Portfolios = new ObservableCollection<CorrelationPortfolio>();
        }

        #region Commands
        /// <summary>
        /// Each read builds a new RelayCommand; Add takes no parameter.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ICommand AddCommand
        {
            get
            {
                return new RelayCommand(Add);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public ICommand ModifyCommand
        {
            get
            {
                // Enabled only when the command parameter is a portfolio. The lambda's Portfolio
                // is that argument, not this class's property.
                return new RelayCommand<CorrelationPortfolio>(Modify, (Portfolio) => { return Portfolio != null; });
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand<CorrelationPortfolio>(Delete, (Portfolio) => { return Portfolio != null; });
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Exceptions are logged through SELLAFENUserContext.Logger and not rethrown.
        /// </summary>
        private void Add()
        {
            try
            {
                QCControl owner = this.Container as QCControl;
                CorrelationPortfolioEditor editor = new CorrelationPortfolioEditor();
                editor.Portfolios = this.Portfolios;
                editor.SetContainer(this.Container);

                // Modify uses the same editor template but passes ModifyCorrelationPortfolio here;
                // this value is what tells the two dialogs apart.
                ExpandoObject featureParam = CorrelationHelper.CreateExpandoObject(CorrelationConstants.NewCorrelationPortfolio);
                var dialogResult = WindowHelper.ShowDialog(owner.WindowType, editor, CorrelationThemeKeys.CorrelationPortfolioEditorTemplateKey, featureParam, this);
                // A false result returns before anything is created.
                if (!dialogResult.Value) return;

                CorrelationPortfolio portfolio = new CorrelationPortfolio();
                // Each new portfolio gets a fresh Guid as its Id. Its name is read from the editor
                // after the dialog closes.
                portfolio.Id = Guid.NewGuid();
                portfolio.Name = editor.Name;
                portfolio.SetContainer(this.Container);
                this.Portfolios.Add(portfolio);

                // The new portfolio becomes the selection, and the setter also gives it the
                // Container.
                this.Portfolio = portfolio;
                this.Portfolio.SetContainer(this.Container as QCControl);
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        private void Modify(CorrelationPortfolio Portfolio)
        {
            try
            {
                if (null == Portfolio) return;

                QCControl owner = this.Container as QCControl;
                CorrelationPortfolioEditor editor = new CorrelationPortfolioEditor();
                editor.Portfolios = this.Portfolios;
                // The editor starts with the current name. Only the name is copied back, and only
                // on a true result.
                editor.Name = Portfolio.Name;
                editor.SetContainer(this.Container);

                ExpandoObject featureParam = CorrelationHelper.CreateExpandoObject(CorrelationConstants.ModifyCorrelationPortfolio);
                var dialogResult = WindowHelper.ShowDialog(owner.WindowType, editor, CorrelationThemeKeys.CorrelationPortfolioEditorTemplateKey, featureParam, this);
                if (!dialogResult.Value) return;

                Portfolio.Name = editor.Name;
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        private void Delete(CorrelationPortfolio Portfolio)
        {
            if (null == Portfolio) return;

            // The null-conditional makes this a no-op when Portfolios is null, and removing a
            // portfolio that is not in the list changes nothing. The selected Portfolio is left as
            // it was, and no try/catch wraps this call.
            this.Portfolios?.Remove(Portfolio);
        }

        public object Clone()
        {
            // Returns whatever CorrelationHelper.Clone produces from the Portfolios collection,
            // not a CorrelationPortfolioManager.
            return CorrelationHelper.Clone<CorrelationPortfolio>(this.Portfolios);
        }
        #endregion
    }
}
