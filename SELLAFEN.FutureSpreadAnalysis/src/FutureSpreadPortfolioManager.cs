/*
 * Keeps a list of spread portfolios and one selected portfolio, and gives the UI add, rename and
 * delete commands. Add and rename open a modal editor dialog and apply the entered name only when
 * the dialog returns true. Delete removes a portfolio straight away. Whenever a portfolio is
 * selected, it receives the manager's container. Clone deep-copies every portfolio and points the
 * copy's selection at the clone in the same position. Exceptions in the dialog paths are logged
 * and not rethrown.
 */
namespace SELLAFEN.FutureSpreadAnalysis
{
    using SELLAFEN.FutureSpreadAnalysis.Themes;
    using TORREBEX.WPF.Core;
    using QUABERIX.Common.Models;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;


    public class FutureSpreadPortfolioManager : Editor, ICloneable
    {
        #region Properties

        /// <summary>
        /// Only the list is saved to JSON; the selection is marked JsonIgnore, so a loaded manager
        /// starts with nothing selected.
        /// </summary>
        public ObservableCollection<FutureSpreadPortfolio> Portfolios
        {
            get { return GetValue(() => Portfolios); }
            set { SetValue(() => Portfolios, value); }
        }

        [JsonIgnore]
        public FutureSpreadPortfolio Portfolio
        {
            get { return GetValue(() => Portfolio); }
            set
            {
                SetValue(() => Portfolio, value);
                // Runs after SetValue, so the newly selected portfolio gets the container; a null
                // selection skips this, and a null container is passed on as null.
                this.Portfolio?.SetContainer((QCControl)base.Container);

            }
        }

        #endregion

        #region Commands

        [JsonIgnore]
        public ICommand AddCommand { get => new RelayCommand(AddCommandExecute); }
        [JsonIgnore]
        public ICommand ModifyCommand { get => new RelayCommand<FutureSpreadPortfolio>(ModifyCommandExecute, Portfolio => Portfolio != null); }
        [JsonIgnore]
        public ICommand DeleteCommand { get => new RelayCommand<FutureSpreadPortfolio>(DeleteCommandExecute, Portfolio => Portfolio != null); }

        #endregion

        #region Commands Executed Methods
        private void AddCommandExecute()
        {
            try
            {
                // Create the interaction config
                dynamic config = new System.Dynamic.ExpandoObject();
                config.ResizeMode = System.Windows.ResizeMode.NoResize;
                config.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                config.Title = "新增组合";

                // The container must be a QCControl, because its WindowType picks the window class
                // for the dialog.
                var parent = (QCControl)this.Container;

                var model = new FutureSpreadPortfolioEditor();

                model.Portfolios = Portfolios;
                #region Init Model
                model.SetContainer(this.Container);
                #endregion

                var res = WindowHelper.ShowDialog(parent.WindowType, model, FutureSpreadThemeKeys.FutureSpreadPortfolioEditorTemplateKey, config, this);
                // Only an explicit true result adds a portfolio; any other result leaves the list
                // unchanged.
                if (res == true)
                {
                    var Portfolio = new FutureSpreadPortfolio();
                    // Each added portfolio gets a new Guid, even if its name matches an existing
                    // one.
                    Portfolio.Id = Guid.NewGuid();
                    Portfolio.Name = model.Name;
                    Portfolio.SetContainer(this.Container);


                    this.Portfolios.Add(Portfolio);
                    // The selection setter already calls SetContainer, so the next line repeats
                    // that step.
                    this.Portfolio = Portfolio;
                    this.Portfolio.SetContainer((QCControl)this.Container);
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        private void ModifyCommandExecute(FutureSpreadPortfolio Portfolio)
        {
            try
            {
                if (Portfolio == null)
                    return;
                // Create the interaction config
                dynamic config = new System.Dynamic.ExpandoObject();
                config.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                config.ResizeMode = System.Windows.ResizeMode.NoResize;
                config.Title = "编辑组合";

                var parent = (QCControl)this.Container;

                var model = new FutureSpreadPortfolioEditor();
                model.Portfolios = Portfolios;
                #region Init Model
                // Fills the dialog with the current name so the user edits it rather than typing
                // it again.
                model.Name = Portfolio.Name;
                model.SetContainer(this.Container);
                #endregion

                var res = WindowHelper.ShowDialog(parent.WindowType, model, FutureSpreadThemeKeys.FutureSpreadPortfolioEditorTemplateKey, config, this);
                if (res == true)
                {
                    // Renames the same object in place, so both its list entry and the selection
                    // stay valid.
                    Portfolio.Name = model.Name;
                }
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }

        }

        private void DeleteCommandExecute(FutureSpreadPortfolio Portfolio)
        {
            if (Portfolio == null)
                return;
            // Removing the selected portfolio leaves the Portfolio property still pointing at it.
            this.Portfolios?.Remove(Portfolio);
        }

        #endregion

        #region ICloneable
        public object Clone()
        {
            var newPortfolio = new FutureSpreadPortfolioManager();
            // Throws if Portfolios has been set to null.
            foreach (var p in this.Portfolios)
            {
                var np = (FutureSpreadPortfolio)p.Clone();
                if (this.Container != null)
                    np.SetContainer(this.Container);
                newPortfolio.Portfolios.Add(np);
            }

            if (this.Portfolio == null)
            {
                // With no selection, the copy selects its first clone, or null when the list is
                // empty.
                newPortfolio.Portfolio = newPortfolio.Portfolios.FirstOrDefault();
            }
            else
            {
                // The copy selects the clone at the same position in newPortfolio.Portfolios; a
                // selection outside the list is cloned on its own.
                var index = this.Portfolios.IndexOf(this.Portfolio);
                // For example, if the selection sits at index 2, the copy selects
                // newPortfolio.Portfolios[2].
                newPortfolio.Portfolio = index >= 0
                    ? newPortfolio.Portfolios[index]
                    : (FutureSpreadPortfolio)this.Portfolio.Clone();
            }

            // The selection above was set before this line, so the setter passed on the copy's
            // container as it was at that time; the cloned portfolios already received
            // this.Container in the loop.
            if (this.Container != null)
                newPortfolio.Container = this.Container;
            return newPortfolio;
        }

        #endregion



        #region Constructors
        public FutureSpreadPortfolioManager()
        {
            // Starts with an empty collection so that Add and Clone can use it right away.
            Portfolios = new ObservableCollection<FutureSpreadPortfolio>();


        }
        #endregion

    }
}
