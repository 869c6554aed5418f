/*
 * Holds the user's list of AlphaTrade portfolios, the currently selected one and a miscellaneous
 * settings object, and exposes add, modify and delete commands that open a portfolio editor dialog
 * and copy its values back. Portfolios and MiscellaneousSetting are serialized, while the selected
 * Portfolio and the commands are excluded from JSON. Every portfolio added, cloned or
 * re-containered gets its Owner set to the manager that holds it. Save validates all portfolios,
 * persists the whole manager keyed by the trade and setting-window account IDs, then empties the
 * ComponentBackup folder. LoadCsv rebuilds portfolios from the files in that same folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using SELLAFEN.AlphaTrade.Properties;
using SELLAFEN.AlphaTrade.Themes;
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;

namespace SELLAFEN.AlphaTrade
{    
    /// <summary>
    /// Editor subclass whose properties go through the base GetValue and SetValue helpers;
    /// ICloneable gives a copy with its own portfolio objects and settings.
    /// </summary>
    public class ATPortfolioManager : Editor, ICloneable
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ATPortfolioManager()
        {
            // Both collections are created up front so Clone, SetContainer, Validate and LoadCsv
            // can iterate or add without null checks.
            Portfolios = new ObservableCollection<ATPortfolio>();
            MiscellaneousSetting = new ATMiscellaneousSetting();
        }

        public ObservableCollection<ATPortfolio> Portfolios
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Portfolios); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Portfolios, value); }
        }

        /// <summary>
        /// The selection is not serialized; after Clone it is restored by matching Id instead.
        /// </summary>
        [JsonIgnore]
        public ATPortfolio Portfolio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => Portfolio); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => Portfolio, value); }
        }

        public ATMiscellaneousSetting MiscellaneousSetting
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => MiscellaneousSetting); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => MiscellaneousSetting, value); }
        }

        /// <summary>
        /// Each read of the property builds a new RelayCommand, so the command holds no state
        /// between uses.
        /// </summary>
        [JsonIgnore]
        public ICommand AddCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new RelayCommand(() =>
                {
                    // Window options are gathered on an ExpandoObject and handed to
                    // WindowHelper.CreateWindow together with the editor and its template key.
                    dynamic window = new ExpandoObject();
                    window.ResizeMode = ResizeMode.NoResize;
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.MinHeight = "600";

                    QCControl control = (QCControl)Container;
                    var editor = new ATPortfolioEditor();
                    editor.SetContainer(this.Container);
                    var result = WindowHelper.CreateWindow(typeof(WindowHelper), control.WindowType, editor, AlphaTradeThemeKeys.ATPortfolioEditorTemplateKey, window, this);
                    // The result is compared with true, so a false or null dialog result adds
                    // nothing.
                    if (result == true)
                    {
                        var portfolio = new ATPortfolio();
                        portfolio.Name = editor.Name;
                        portfolio.Index = editor.Index;
                        portfolio.WeightType = editor.WeightType;

                        portfolio.Ratio = editor.Ratio;

                        portfolio.Amount = editor.Amount;
                        portfolio.RoundType = editor.RoundType;
                        portfolio.BaseDate = editor.BaseDate;

                        portfolio.NeedUpdateWhenSave = false;

                        // Both buy and sell trigger sets start on the same index as the portfolio
                        // itself.
                        portfolio.TriggerSetting.BuyTriggerSet.Index = editor.Index;
                        portfolio.TriggerSetting.SellTriggerSet.Index = editor.Index;

                        // The index base price is computed from the just-assigned Index and
                        // BaseDate before the portfolio joins the list and becomes the selection.
                        portfolio.UpdateIndexBasePrice();
                        portfolio.SetContainer(this.Container);
                        portfolio.Owner = this;
                        Portfolios.Add(portfolio);
                        Portfolio = portfolio;
                    }
                });
            }
        }

        [JsonIgnore]
        public ICommand ModifyCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Operates on the portfolio passed as the command parameter; the can-execute check
                // below blocks null and portfolios that are being monitored.
                return new RelayCommand<ATPortfolio>(portfolio =>
                {
                    dynamic window = new ExpandoObject();
                    window.ResizeMode = ResizeMode.NoResize;
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.MinHeight = "600";

                    QCControl control = (QCControl)Container;
                    var editor = new ATPortfolioEditor();
                    editor.SetContainer(this.Container);
                    editor.IsModify = true;

                    editor.Name = portfolio.Name;
                    // Picks the matching entry from the editor's own Indexes list by IndexCode so
                    // the editor shows one of its own items; when no code matches, Index becomes
                    // null.
                    editor.Index = editor.Indexes.FirstOrDefault(i => i.IndexCode == portfolio.Index.IndexCode);

                    editor.WeightType = portfolio.WeightType;

                    editor.Amount = (portfolio.Amount);
                    editor.Ratio = (portfolio.Ratio);

                    editor.RoundType = (portfolio.RoundType);
                    editor.BaseDate = portfolio.BaseDate;

                    var result = WindowHelper.CreateWindow(typeof(WindowHelper), control.WindowType, editor, AlphaTradeThemeKeys.ATPortfolioEditorTemplateKey, window, this);
                    if (result == true)
                    {
                        portfolio.Name = editor.Name;
                        // Captured before any branch assigns RoundType, so the per-detail pass and
                        // the ratio check further down still see the change even after the
                        // base-date block has already overwritten portfolio.RoundType.
                        var roundTypeChanged = portfolio.RoundType != editor.RoundType;

                        // For a value-weighted portfolio a new base date refreshes only the index
                        // base price and the detail prices.
                        if (portfolio.WeightType == WeightType.Value)
                        {
                            if (portfolio.BaseDate != editor.BaseDate)
                            {
                                portfolio.BaseDate = editor.BaseDate;
                                portfolio.UpdateIndexBasePrice();
                                portfolio.UpdateDetailPrice();
                            }
                        }

                        // A new base date on any other weight type takes amount, ratio and
                        // rounding along with the date and recomputes prices, market values and
                        // weights in that order, since each step uses the result of the one
                        // before.
                        if (portfolio.BaseDate != editor.BaseDate)
                        {
                            portfolio.BaseDate = editor.BaseDate;

                            portfolio.Amount = editor.Amount;
                            portfolio.Ratio = editor.Ratio;

                            portfolio.RoundType = editor.RoundType;
                            portfolio.UpdateIndexBasePrice();
                            portfolio.UpdateDetailPrice();
                            portfolio.UpdateDetailMarketValue();
                            portfolio.UpdateDetailWeight();
                        }

                        // The new rounding is pushed down to every detail so details and portfolio
                        // agree.
                        if (roundTypeChanged)
                        {
                            portfolio.RoundType = editor.RoundType;
                            foreach (var p in portfolio.Details)
                            {
                                p.RoundType = editor.RoundType;
                            }
                        }

                        if (portfolio.BaseDate != editor.BaseDate)
                        {
                            portfolio.BaseDate = editor.BaseDate;
                            portfolio.UpdateIndexBasePrice();
                            portfolio.UpdateDetailPrice();
                            portfolio.UpdateDetailMarketValue();
                            portfolio.UpdateDetailWeight();
                        }
                        else if (portfolio.WeightType == WeightType.Ratio)
                        {                            
                            // With the base date unchanged, a ratio-weighted portfolio recomputes
                            // market values and weights only when ratio, amount or rounding
                            // differ; for example changing the ratio from 100 to 50 with the same
                            // date copies the values and reruns both updates, while a name-only
                            // edit skips them.
                            if (portfolio.Ratio != editor.Ratio
                                   || portfolio.Amount != editor.Amount
                                   || roundTypeChanged
                                   )
                            {
                                portfolio.Ratio = editor.Ratio;
                                portfolio.Amount = editor.Amount;
                                portfolio.UpdateDetailMarketValue();
                                portfolio.UpdateDetailWeight();
                            }
                        }
                    }
                }, portfolio => portfolio != null && !portfolio.IsMonitoring);
            }
        }

        [JsonIgnore]
        public ICommand DeleteCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Asks for confirmation through the control's message box; only a Yes answer
                // removes the portfolio.
                return new RelayCommand<ATPortfolio>(portfolio =>
                {
                    var result = ((QCControl)Container).MessageBox.Show(Resources.Promotion_DeletePortfolio, Resources.Operation_Delete, MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        var index = Portfolios.IndexOf(portfolio);
                        Portfolios.RemoveAt(index);

                        // The selection moves to the item that slid into the removed slot, or to
                        // the new last item; for example removing position 2 of three leaves a
                        // count of 2, so Portfolios[1] is selected. When the list becomes empty,
                        // Portfolio is not reassigned.
                        var count = Portfolios.Count;
                        if (index < count)
                        {
                            Portfolio = Portfolios[index];
                        }
                        else if (count > 0)
                        {
                            Portfolio = Portfolios[count - 1];
                        }
                    }
                }, portfolio => portfolio != null && !portfolio.IsMonitoring);
            }
        }

        /// <summary>
        /// Each portfolio is cloned and re-owned by the new manager, so edits to the copy do not
        /// reach this manager's portfolio objects; the container itself is shared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            var manager = new ATPortfolioManager();
            foreach (var portfolio in Portfolios)
            {
                var cloned = (ATPortfolio)portfolio.Clone();
                cloned.SetContainer(this.Container);
                cloned.Owner = manager;
                manager.Portfolios.Add(cloned);
            }
            // With no selection the copy selects its first portfolio, or null when there are none;
            // otherwise it selects the clone whose Id matches the current selection.
            if (Portfolio == null)
            {
                manager.Portfolio = manager.Portfolios.FirstOrDefault();
            }
            else
            {
                manager.Portfolio = manager.Portfolios.FirstOrDefault(a => a.Id == Portfolio.Id);
            }
            manager.MiscellaneousSetting = (ATMiscellaneousSetting)MiscellaneousSetting.Clone();

            manager.Container = this.Container;

            return manager;
        }

        /// <summary>
        /// After the base class stores the container, every portfolio's Owner is pointed back at
        /// this manager.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            foreach (var portfolio in Portfolios)
            {
                portfolio.Owner = this;
            }
        }

        /// <summary>
        /// Stops at the first portfolio that fails, switches the view to the portfolio-setting
        /// template and selects that portfolio so the user lands on it; returns true only when all
        /// pass, including when the list is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Validate()
        {
            foreach (var portfolio in Portfolios)
            {
                if (portfolio.Validate() == false)
                {
                    SelectedKey = AlphaTradeThemeKeys.ATPortfolioSettingTemplateKey;
                    Portfolio = portfolio;
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Save()
        {
            if (this.Validate())
            {

                // The storage key joins the trade account ID and the setting-window account ID
                // with an underscore.
                var account = ((QCControl)Container).GetAccount(OptionGroupAccountType.Trade);
                var option = ((QCControl)Container).GetAccount(OptionGroupAccountType.SettingWindow);

                SELLAFENContext.EntrustData.Save(account.AccountID + "_" + option.AccountID, "settingwindow", "componentSave", this);
                QCControl control = (QCControl)this.Container;

                // After saving, every file and subdirectory in ComponentBackup is deleted,
                // recursively for directories, so LoadCsv will not import those files again.
                string csvPath = Path.Combine(SELLAFENContext.Config.InitialPath, "ComponentBackup");
                try
                {
                    DirectoryInfo dir = new DirectoryInfo(csvPath);
                    FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();
                    foreach (FileSystemInfo file in fileinfo)
                    {
                        if (file is DirectoryInfo)
                        {
                            DirectoryInfo subdir = new DirectoryInfo(file.FullName);
                            subdir.Delete(true);
                        }
                        else
                        {
                            File.Delete(file.FullName);
                        }
                    }
                }
                catch (Exception)
                {
                }

                control.LogRegion.AddLog(Resources.Promotion_ComponentUpdateSucceeded, TORREBEX.Log.HSLogLevel.Information);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdatePortfolioStatus()
        {            
        }
        /// <summary>
        /// Reads the index list from Indexes.json and uses its first entry as the default index for
        /// every imported portfolio and its trigger sets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadCsv()
        {
            var   path = Path.Combine(SELLAFENContext.Config.InitialPath, "Indexes.json");
            var   indexes = JsonHelper.Read <List<Index>>(path);
            Index firstIndex = indexes.FirstOrDefault();
            string csvPath = Path.Combine(SELLAFENContext.Config.InitialPath, "ComponentBackup");
            string tmpath = csvPath;
            // Returns early when the backup folder is missing or holds no files, leaving
            // Portfolios unchanged.
            if (!Directory.Exists(tmpath)) return;

            string[] arrFile = Directory.GetFiles(tmpath);
            if (arrFile.Length == 0) return;
            for (int i = 0; i < arrFile.Length; i++)
            {
                // Each file becomes one ratio-weighted portfolio named after the file, with ratio
                // 100, amount 1, standard rounding and yesterday's date as the base date.
                string file = Path.GetFileName(arrFile[i]);
                ATPortfolio portfolio = new ATPortfolio();
                portfolio.Name = file;
                portfolio.Index = firstIndex;
                portfolio.WeightType = WeightType.Ratio;
                portfolio.Ratio = 100;
                portfolio.Amount = 1;
                portfolio.RoundType = RoundType.Round;
                portfolio.BaseDate = DateTime.Now.Date.AddDays(-1);
                portfolio.NeedUpdateWhenSave = false;

                portfolio.TriggerSetting.BuyTriggerSet.Index = firstIndex;
                portfolio.TriggerSetting.SellTriggerSet.Index = firstIndex;

                portfolio.UpdateIndexBasePrice();
                portfolio.SetContainer(this.Container);
                portfolio.Owner = this;
                // The portfolio is added to the list and owned before the file's contents are
                // imported into it.
                Portfolios.Add(portfolio);
                portfolio.ImportFileToShowData(arrFile[i], false);
            }
               
        }
    }
}
