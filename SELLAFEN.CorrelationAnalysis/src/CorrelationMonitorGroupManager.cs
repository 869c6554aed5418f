/*
 * Keeps three lists of CorrelationPortfolio for a correlation view: Portfolios holds the defined
 * groups, PreMonitors holds candidates, and Monitors holds the groups being tracked. Dialog
 * commands edit Portfolios and copy new names into PreMonitors, and AddCommand and RemoveCommand
 * move one portfolio between PreMonitors and Monitors. Two instrument pickers, Snapshot and
 * Snapshot2, each build a one-leg portfolio: the first puts it into PreMonitors and the second
 * puts it straight into Monitors. Portfolio Name is the only key used to match entries across the
 * lists. Setting FirstSelected from false to true merges Portfolios into the other two lists.
 */
using SELLAFEN.CorrelationAnalysis.Themes;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.CorrelationAnalysis
{
    /// <summary>
    /// Every command getter builds a new RelayCommand on each read. Most command bodies catch
    /// exceptions and send them to SELLAFENUserContext.Logger rather than letting them reach the
    /// UI.
    /// </summary>
    public class CorrelationMonitorGroupManager : Editor, ICloneable
    {
        #region Props


        /// <summary>監控</summary>
        public ObservableCollection<CorrelationPortfolio> Monitors
        {
            get
            {
                return this.GetValue(() => Monitors);
            }

            set
            {
                this.SetValue(() => Monitors, value);
            }
        }
     
        /// <summary>目前資料</summary>
        public CorrelationPortfolio Monitor
        {
            get
            {
                return this.GetValue(() => Monitor);
            }

            set
            {
                this.SetValue(() => Monitor, value);

                // A null value skips the call. Any other value is handed this manager's Container,
                // and the cast throws InvalidCastException when Container is not a QCControl.
                if(Monitor != null)
                    this.Monitor.SetContainer((QCControl)Container);
            }
        }


        /// <summary>監控</summary>
        public ObservableCollection<CorrelationPortfolio> Portfolios
        {
            get
            {
                return this.GetValue(() => Portfolios);
            }

            set
            {
                this.SetValue(() => Portfolios, value);
            }
        }

        /// <summary>監控</summary>
        public ObservableCollection<CorrelationPortfolio> PreMonitors
        {
            get
            {
                return this.GetValue(() => PreMonitors);
            }

            set
            {
                this.SetValue(() => PreMonitors, value);
            }
        }

        /// <summary>目前資料</summary>
        public CorrelationPortfolio PreMonitor
        {
            get
            {
                return this.GetValue(() => PreMonitor);
            }

            set
            {
                this.SetValue(() => PreMonitor, value);
            }
        }

        /// <summary>目前資料群組</summary>
        public CorrelationPortfolio Portfolio
        {
            get
            {
                return this.GetValue(() => Portfolio);
            }

            set
            {
                this.SetValue(() => Portfolio, value);

                // Same rule as Monitor: a non-null value receives the container cast to QCControl.
                if(Portfolio != null)
                    this.Portfolio.SetContainer((QCControl)Container);
            }
        }

        /// <summary>選擇檔</summary>
        public QuoteSnapshot Snapshot
        {
            get
            {
                return this.GetValue(() => Snapshot);
            }

            set
            {
                this.SetValue(() => Snapshot, value);

                // Runs after every assignment, including null. So when SelectionChanged sets
                // Snapshot to null, StockName is also blanked, while MarketCode keeps its last
                // value.
                SnapshotChanged();
            }
        }

        /// <summary>市場代碼</summary>
        public List<string> MarketTypeCodes
        {
            get
            {
                return this.GetValue(() => MarketTypeCodes);
            }

            set
            {
                this.SetValue(() => MarketTypeCodes, value);
            }
        }

        public string StockCode
        {
            get
            {
                return this.GetValue(() => StockCode);
            }

            set
            {
                // SetValue is skipped when the new value equals the current one.
                if (StockCode != value)
                {
                    this.SetValue(() => StockCode, value);
                }
            }
        }

        /// <summary>代碼名稱</summary>
        public string StockName
        {
            get
            {
                return this.GetValue(() => StockName);
            }

            set
            {
                this.SetValue(() => StockName, value);
            }
        }


        /// <summary>市場代碼</summary>
        public string MarketCode
        {
            get
            {
                return this.GetValue(() => MarketCode);
            }

            set
            {
                this.SetValue(() => MarketCode, value);
            }
        }

        public string StockCode2
        {
            get
            {
                return this.GetValue(() => StockCode2);
            }

            set
            {
                if (StockCode2 != value)
                {
                    this.SetValue(() => StockCode2, value);
                }
            }
        }

        /// <summary>代碼名稱</summary>
        public string StockName2
        {
            get
            {
                return this.GetValue(() => StockName2);
            }

            set
            {
                this.SetValue(() => StockName2, value);
            }
        }


        /// <summary>市場代碼</summary>
        public string MarketCode2
        {
            get
            {
                return this.GetValue(() => MarketCode2);
            }

            set
            {
                this.SetValue(() => MarketCode2, value);
            }
        }

        /// <summary>選擇檔</summary>
        public QuoteSnapshot Snapshot2
        {
            get
            {
                return this.GetValue(() => Snapshot2);
            }

            set
            {
                this.SetValue(() => Snapshot2, value);

                SnapshotChanged2();
            }
        }

        public bool FirstSelected
        {
            get
            {
                return this.GetValue(() => FirstSelected);
            }

            set
            {
                // FirstSelectedChanged runs before the new value is stored, and only on a
                // false-to-true change. Setting true when it is already true does nothing extra.
                if (this.FirstSelected == false && value == true) FirstSelectedChanged();

                this.SetValue(() => FirstSelected, value);
            }
        }
        #endregion

        #region Default Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CorrelationMonitorGroupManager()
        {
            // The collections are created before FirstSelected is set below. If the getter reports
            // false at that point, FirstSelectedChanged runs but returns at once because
            // Portfolios is empty.
            this.Monitors = new ObservableCollection<CorrelationPortfolio>();
            this.Portfolios = new ObservableCollection<CorrelationPortfolio>();
            this.PreMonitors = new ObservableCollection<CorrelationPortfolio>();

            this.MarketTypeCodes = new List<string>(7)
            { "S1", // 現貨
              "F2F", // 前2檔台指期
              "OPT", // 選擇權
              "TWF", // 中台
              "UDF", // 電子
              "MXF", // 小台
              "TXF" // 大台
             };
            this.FirstSelected = true;
        }
       
        #endregion

        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PreparePreMonitors()
        {
            // Fills PreMonitors only once. It does nothing when PreMonitors already has entries or
            // when Portfolios is null or empty.
            if (this.PreMonitors.Count != 0 || Portfolios == null || this.Portfolios.Count == 0)
                return;

            ObservableCollection<CorrelationPortfolio> tmpPre = CorrelationHelper.Clone(Portfolios);
            // A portfolio is skipped when its name is already in Monitors, and every other one is
            // appended to PreMonitors. For example, Portfolios {A,B,C} with Monitors {B} gives
            // PreMonitors {A,C}.
            foreach (CorrelationPortfolio port in tmpPre)
                     if (this.Monitors.Where(x => x.Name.Equals(port.Name)).Count() > 0) continue;
                else this.PreMonitors.Add(port);
           
        }
        #endregion

        #region Commands

        /// <summary>變更設定</summary>
        public ICommand GroupSetCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new RelayCommand(() =>
                    {
                        try
                        {
                            System.Dynamic.ExpandoObject settings = CorrelationHelper.CreateExpandoObject("視窗選項");

                            CorrelationAnalysis ctl = (CorrelationAnalysis)this.Container;

                            // The dialog's view model gets the result of CorrelationHelper.Clone,
                            // not this.Portfolios. this.Portfolios is replaced only when the
                            // dialog returns true.
                            CorrelationPortfolioManager vm = new CorrelationPortfolioManager
                            {
                                Portfolios = CorrelationHelper.Clone(this.Portfolios),
                            };
                            vm.SetContainer(ctl);

                            var result = WindowHelper.ShowDialog
                                                        (ctl.WindowType,
                                                         vm,
                                                         CorrelationThemeKeys.CorrelationPortfolioManagerKey,
                                                         settings,
                                                         this);
                            // Comparing with true treats both false and a null result as a cancel.
                            if (result == true)
                            {
                                // The as cast gives null if vm.Clone() returns some other type.
                                // The foreach below would then throw, and the catch would log it.
                                this.Portfolios = vm.Clone() as ObservableCollection<CorrelationPortfolio>;

                                // Only names found in neither Monitors nor PreMonitors are added,
                                // as clones. Names removed in the dialog stay in PreMonitors. For
                                // example, edited Portfolios {A,D} with Monitors {A} and
                                // PreMonitors {B} gives PreMonitors {B,D}.
                                foreach (CorrelationPortfolio port in Portfolios)
                                    if (Monitors.Where(x => x.Name.Equals(port.Name)).Count() > 0) continue;
                                    else if (PreMonitors.Where(x => x.Name.Equals(port.Name)).Count() > 0) continue;
                                    else PreMonitors.Add(port.Clone() as CorrelationPortfolio);

                            }
                        }
                        catch (Exception ex)
                        {
                            SELLAFENUserContext.Logger.LogException(ex);
                        }
                    }
                );
            }
        }

        /// <summary>建立市場追蹤</summary>
        public ICommand AddCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new RelayCommand<CorrelationPortfolio>(param =>
                    {
                        // A null command parameter is ignored before any cast or lookup.
                        if (param == null) return;

                        try
                        {
                            QCControl ctl = (QCControl)Container;

                            var addMonitor = param;

                            // A name already in Monitors blocks the move and shows a warning.
                            // Because the cast to QCControl on the line above is not conditional,
                            // the ?. only guards a null Container.
                            if (this.Monitors.Where(x => x.Name == addMonitor.Name).Count() > 0)
                                   { ctl?.MessageBox.Show("群組名稱重複，請重新設定群組名稱!!", "系統訊息", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                                   
                            // Remove returns false when param is not in PreMonitors, and the add
                            // below still goes ahead in that case.
                            this.PreMonitors.Remove(param);

                            // PreMonitor moves to the last remaining candidate, or to null when
                            // PreMonitors is now empty.
                            this.PreMonitor = this.PreMonitors.LastOrDefault();

                            this.Monitors?.Add(addMonitor);

                            // Going through the Monitor setter also gives the added portfolio the
                            // container.
                            this.Monitor = addMonitor;
                        }
                        catch (Exception ex)
                        {
                            SELLAFENUserContext.Logger.LogException(ex);
                        }
                    }
                );
            }
        }

        /// <summary>移出市場追蹤</summary>
        public ICommand RemoveCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new RelayCommand<CorrelationPortfolio>(param =>
                    {
                        if (param == null) return;

                        try
                        {
                            // No name check is made in this direction. The portfolio is appended
                            // to PreMonitors even if PreMonitors already holds a portfolio with
                            // the same name.
                            this.Monitors?.Remove(param);

                            // Monitor becomes the last remaining monitor, or null when none are
                            // left, in which case the setter skips SetContainer.
                            this.Monitor = this.Monitors.LastOrDefault();

                            this.PreMonitors.Add(param);

                            this.PreMonitor = this.PreMonitors.LastOrDefault();
                        }
                        catch (Exception ex)
                        {
                            SELLAFENUserContext.Logger.LogException(ex);
                        }
                    }
                );
            }
        }

        /// <summary>選商品</summary>
        public ICommand SelectionChangedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Runs the first picker's logic. The result goes to PreMonitors.
                return new RelayCommand(() => SelectionChanged());
            }
        }

        /// <summary>選商品</summary>
        public ICommand SelectionChangedCommand2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Runs the second picker's logic. The result goes directly to Monitors.
                return new RelayCommand(() => SelectionChanged2());
            }
        }

        /// <summary>新增群組</summary>
        public ICommand AddPortfolioCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new RelayCommand(() =>
                {
                    try
                    {
                        System.Dynamic.ExpandoObject settings = CorrelationHelper.CreateExpandoObject("視窗選項");

                        var ctl = (QCControl)Container;

                        // The editor is given this.Portfolios itself, whereas GroupSetCommand
                        // passes a CorrelationHelper.Clone result.
                        CorrelationPortfolioEditor vm = new CorrelationPortfolioEditor
                        {
                            Portfolios = this.Portfolios,
                        };

                        vm.SetContainer(Container);

                        var result = WindowHelper.ShowDialog
                                                    (ctl.WindowType,
                                                     vm,
                                                     CorrelationThemeKeys.CorrelationPortfolioEditorTemplateKey,
                                                     settings,
                                                     this);
                        if (result == true)
                        {
                            // On confirm, a portfolio with a fresh Guid and the dialog's name is
                            // created. No Details are set here.
                            CorrelationPortfolio port = new CorrelationPortfolio();
                            port.Id = Guid.NewGuid();
                            port.Name = vm.Name;
                            port.SetContainer(Container);

                            // The new portfolio is appended to Portfolios and made the current
                            // Portfolio. It is not added to PreMonitors or Monitors.
                            this.Portfolios.Add(port);
                            this.Portfolio = port;
                            this.Portfolio.SetContainer((QCControl)Container);
                        }
                    }
                    catch (Exception ex)
                    {
                        SELLAFENUserContext.Logger.LogException(ex);
                    }
                }
                );
            }
        }

        /// <summary>修改群組</summary>
        public ICommand ModifyCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // CanExecute is false for a null parameter, so a bound control is disabled until a
                // portfolio is chosen. ModifyPortfolio repeats the null check for direct calls.
                return new RelayCommand<CorrelationPortfolio>(param => ModifyPortfolio(param), param => (param != null));
            }
        }

        /// <summary>刪除群組</summary>
        public ICommand DeleteCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Same null rule as ModifyCommand.
                return new RelayCommand<CorrelationPortfolio>(param => DeletePortfolio(param), param => (param != null));
            }
        }

        #endregion

        #region Helper

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectionChanged()
        {
            // An instrument is accepted only when the snapshot has a Name, a MarketCode and a
            // ProdCode. Otherwise all three mirrored fields are blanked.
            if (this.Snapshot == null || 
                string.IsNullOrEmpty(this.Snapshot.Name) ||
                string.IsNullOrEmpty(this.Snapshot.MarketCode) ||
                string.IsNullOrEmpty(this.Snapshot.ProdCode))
            {
                this.StockName  = string.Empty;
                this.MarketCode = string.Empty;
                this.StockCode  = string.Empty;

                return;
            }

            this.StockName  = this.Snapshot.Name;
            this.MarketCode = this.Snapshot.MarketCode;
            this.StockCode  = this.Snapshot.ProdCode;

            // Only PreMonitors is checked for a name clash, not Monitors. The new portfolio's name
            // is the instrument name, so picking the same instrument twice hits this warning. The
            // fields and Snapshot then keep their values.
            if (this.PreMonitors.Where(x => x.Name.Equals(this.StockName)).Count() > 0)
            {
                QCControl ctl = (QCControl)Container;
                ctl?.MessageBox.Show("群組名稱重複，請重新設定群組名稱!!", "系統訊息", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {                              
                // Builds a one-leg portfolio: a single detail with Amount 1 carrying the picked
                // code, name and market. For example, picking an instrument with Name N,
                // MarketCode M and ProdCode P yields a portfolio named N with one detail {P, N, 1,
                // M}.
                this.PreMonitors.Add(new CorrelationPortfolio
                {
                    Id   = Guid.NewGuid(),
                    Name = this.StockName,

                    Details = new ObservableCollection<CorrelationPortfolioDetail>
                    {
                        new CorrelationPortfolioDetail
                        {
                            StockCode  = this.StockCode,
                            StockName  = this.StockName,
                            Amount     = 1,
                            MarketCode = this.MarketCode
                        }
                    }
                });

                // Clears the picker for the next choice. Setting Snapshot to null also runs
                // SnapshotChanged, which blanks StockName.
                this.StockCode = string.Empty;
                this.Snapshot  = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectionChanged2()
        {
            // Same acceptance rule as SelectionChanged, applied to the second set of fields.
            if (this.Snapshot2 == null ||
                string.IsNullOrEmpty(this.Snapshot2.Name) ||
                string.IsNullOrEmpty(this.Snapshot2.MarketCode) ||
                string.IsNullOrEmpty(this.Snapshot2.ProdCode))
            {
                this.StockName2 = string.Empty;
                this.MarketCode2 = string.Empty;
                this.StockCode2 = string.Empty;

                return;
            }

            this.StockName2 = this.Snapshot2.Name;
            this.MarketCode2 = this.Snapshot2.MarketCode;
            this.StockCode2 = this.Snapshot2.ProdCode;

            // The clash check runs against Monitors here, because the new portfolio is added
            // directly to Monitors. Monitor is not moved to the new entry.
            if (this.Monitors.Where(x => x.Name.Equals(this.StockName2)).Count() > 0)
            {
                QCControl ctl = (QCControl)Container;
                ctl?.MessageBox.Show("群組名稱重複，請重新設定群組名稱!!", "系統訊息", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                this.Monitors.Add(new CorrelationPortfolio
                {
                    Id = Guid.NewGuid(),
                    Name = this.StockName2,

                    Details = new ObservableCollection<CorrelationPortfolioDetail>
                    {
                        new CorrelationPortfolioDetail
                        {
                            StockCode  = this.StockCode2,
                            StockName  = this.StockName2,
                            Amount     = 1,
                            MarketCode = this.MarketCode2
                        }
                    }
                });

                // Clearing Snapshot2 runs SnapshotChanged2, which blanks StockName2. MarketCode2
                // keeps its value.
                this.StockCode2 = string.Empty;
                this.Snapshot2 = null;
            }
        }

        /// <summary>修改群組名稱</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ModifyPortfolio(CorrelationPortfolio param)
        {
            try
            {
                if (param == null) return;

                System.Dynamic.ExpandoObject settings = CorrelationHelper.CreateExpandoObject("視窗選項");

                QCControl ctl = (QCControl)Container;

                // The editor is seeded with the current name and the full Portfolios list. Only
                // Name is written back, and only when the dialog returns true.
                CorrelationPortfolioEditor vm = new CorrelationPortfolioEditor
                {
                    Portfolios = this.Portfolios,
                    Name       = param.Name,
                };

                vm.SetContainer(Container);

                var result = WindowHelper.ShowDialog
                                            (ctl.WindowType,
                                             vm,
                                             CorrelationThemeKeys.CorrelationPortfolioEditorTemplateKey,
                                             settings,
                                             this);
                // Matching across the lists is by name, so entries in Monitors or PreMonitors that
                // still carry the old name no longer pair with this portfolio.
                if (result == true)
                    param.Name = vm.Name;
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        /// <summary>刪除群組</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeletePortfolio(CorrelationPortfolio param)
        {
            if (param == null) return;

            // Only Portfolios is changed. Entries with the same name in Monitors or PreMonitors
            // are left in place.
            this.Portfolios?.Remove(param);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SnapshotChanged()
        {
            try
            {
                // A weaker check than SelectionChanged: ProdCode is not required, StockCode is
                // never touched, and a failed check clears only StockName.
                if (this.Snapshot == null ||
                    string.IsNullOrEmpty(this.Snapshot.Name) ||
                    string.IsNullOrEmpty(this.Snapshot.MarketCode))
                        { this.StockName = string.Empty; return; }

                this.StockName  = this.Snapshot.Name;
                this.MarketCode = this.Snapshot.MarketCode;
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SnapshotChanged2()
        {
            try
            {
                // Mirrors SnapshotChanged for the second picker, with the same partial clearing on
                // failure.
                if (this.Snapshot2 == null ||
                    string.IsNullOrEmpty(this.Snapshot2.Name) ||
                    string.IsNullOrEmpty(this.Snapshot2.MarketCode))
                { this.StockName2 = string.Empty; return; }

                this.StockName2 = this.Snapshot2.Name;
                this.MarketCode2 = this.Snapshot2.MarketCode;
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FirstSelectedChanged()
        {
            // With no portfolios there is nothing to merge, so Monitors and PreMonitors stay as
            // they are.
            if (Portfolios == null || this.Portfolios.Count == 0)
                return;

            // Monitors is checked first. A name found there has its Details replaced by the
            // portfolio's Details, and any PreMonitors entry with that name is not updated.
            // Otherwise a PreMonitors match gets the Details, and unmatched portfolios are
            // appended as the portfolio object itself, not a clone. For example, Portfolios
            // {A,B,C}, Monitors {A} and PreMonitors {B} refresh A and B and append C.
            foreach (CorrelationPortfolio port in Portfolios)
                     if (this.Monitors.Where(x => x.Name.Equals(port.Name)).Count() > 0)
                           { Monitors.FirstOrDefault(x => x.Name.Equals(port.Name)).Details = port.Details; }
                else if (this.PreMonitors.Where(x => x.Name.Equals(port.Name)).Count() > 0)
                           { PreMonitors.FirstOrDefault(x => x.Name.Equals(port.Name)).Details = port.Details; }
                else this.PreMonitors.Add(port);
      }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
           // ICloneable here yields the cloned Monitors collection, not a
           // CorrelationMonitorGroupManager. Callers must cast the object to
           // ObservableCollection<CorrelationPortfolio>.
           return CorrelationHelper.Clone(this.Monitors);
        }
        #endregion
    }
}
