/*
 * Stores a serialized list of portfolios and exposes WPF commands that add, edit and delete
 * portfolios and their elements. Selection state is not serialized. The commands read that state,
 * open modal dialogs through WindowHelper, or change the collections directly. Message boxes are
 * reached by casting the Container chain, which must run through a CrossFutureSetting whose own
 * Container is a CrossFutureArbitrage.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Windows;
using System.Windows.Input;
using SELLAFEN;
using SELLAFEN.CrossFutureArbitrage.Themes;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using PortfolioDialogs;
using PortfolioElementDialogs;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class CF_PortfolioSetting : Setting, IContainer
    {
        /// <summary>
        /// This is the only property here without JsonIgnore, so it is the only one saved with the
        /// settings.
        /// </summary>
        public ObservableCollection<Portfolio> Portfolios
        {
            get { return this.GetValue(() => Portfolios); }
            set { this.SetValue(() => Portfolios, value); }
        }
        /// <summary>
        /// This is the portfolio that the modify, delete and element commands act on.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Portfolio SelectedPortfolio
        {
            get { return this.GetValue(() => SelectedPortfolio); }
            set { this.SetValue(() => SelectedPortfolio, value); }
        }
        /// <summary>
        /// Only PortfolioElementDeleteCommand reads this, and it removes the element from
        /// SelectedPortfolio's collection.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public PortfolioElement SelectedPortfolioElement
        {
            get { return this.GetValue(() => SelectedPortfolioElement); }
            set { this.SetValue(() => SelectedPortfolioElement, value); }
        }
        [Newtonsoft.Json.JsonIgnore]
        public ICommand PortfolioAddCommand
        {
            // Each read of a command property builds a new RelayCommand.
            get
            {
                return new RelayCommand(() =>
                {
                    PortfolioDialog win = new PortfolioDialog();
                    // The dialog is given this setting object as its container, and nothing is
                    // passed back through the return value.
                    win.SetContainer(this);
                    dynamic settings = new ExpandoObject();
                    settings.ResizeMode = ResizeMode.NoResize; settings.WindowStartupLocation = WindowStartupLocation.CenterScreen; settings.Width = 250; settings.Height = 250;
                    // The dialog result is not used, because the block after a true result is
                    // empty.
                    if (WindowHelper.ShowDialog(typeof(Window), win, CrossFutureThemeKeys.CF_PorfolioAddTemplateKey, settings) == true)
                    { }
                });
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public ICommand PortfolioModifyCommand
        {
            get
            {
                return new RelayCommand(() =>
                    {
                        if (this.SelectedPortfolio != null)
                        {
                            PortfolioDialog win = new PortfolioDialog();
                            win.SetContainer(this);
                            // It opens the same 250 by 250 dialog and template as the add command,
                            // but loads the selected portfolio first.
                            win.LoadPortfolio(this.SelectedPortfolio);
                            dynamic settings = new ExpandoObject();
                            settings.ResizeMode = ResizeMode.NoResize; settings.WindowStartupLocation = WindowStartupLocation.CenterScreen; settings.Width = 250; settings.Height = 250;
                            if (WindowHelper.ShowDialog(typeof(Window), win, CrossFutureThemeKeys.CF_PorfolioAddTemplateKey, settings) == true)
                            { }
                        }
                        else
                        {
                            ((CrossFutureArbitrage)((CrossFutureSetting)this.Container).Container).MessageBox.Show("请选择组合");
                        }
                    });
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public ICommand PortfolioDeleteCommand
        {
            get
            {
                return new RelayCommand(() =>
                        {
                            // With nothing selected, this command does nothing and shows no
                            // message, unlike the modify and element-add commands.
                            if (this.SelectedPortfolio != null)
                            {
                                // If Container is not a CrossFutureSetting, or its Container is
                                // not a CrossFutureArbitrage, this cast throws
                                // InvalidCastException.
                                CrossFutureArbitrage caContainer = (CrossFutureArbitrage)((CrossFutureSetting)this.Container).Container;
                                MessageBoxResult mbResult = caContainer.MessageBox.Show("是否删除该组合？", "提示", MessageBoxButton.YesNo);
                                if (mbResult == MessageBoxResult.Yes)
                                {
                                    this.Portfolios.Remove(this.SelectedPortfolio);
                                    // The selection is cleared after removal so it does not keep
                                    // pointing at a portfolio that is no longer in Portfolios.
                                    this.SelectedPortfolio = null;
                                }
                            }                            
                        }
                        );
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public ICommand PortfolioElementAddCommand
        {
            get
            {
                return new RelayCommand(() =>
                        {
                            // Elements belong to a portfolio, so a portfolio must be selected
                            // before the element dialog opens.
                            if (this.SelectedPortfolio != null)
                            {
                                PortfolioElementDialog poWindow = new PortfolioElementDialog();
                                poWindow.SetContainer(this);
                                dynamic settings = new ExpandoObject();
                                // This dialog is wider than the portfolio dialog, at 310 by 250.
                                settings.ResizeMode = ResizeMode.NoResize; settings.WindowStartupLocation = WindowStartupLocation.CenterScreen; settings.Width = 310; settings.Height = 250;
                                if (WindowHelper.ShowDialog(typeof(Window), poWindow, CrossFutureThemeKeys.CF_PorfolioElementAddTemplateKey, settings) == true)
                                { }
                            }
                            else
                            {
                                ((CrossFutureArbitrage)((CrossFutureSetting)this.Container).Container).MessageBox.Show("请选择组合");
                            }
                        });
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public ICommand PortfolioElementDeleteCommand
        {
            get
            {
                return new RelayCommand(() =>
                        {
                            if (this.SelectedPortfolioElement != null)
                            {
                                this.SelectedPortfolio.PortfolioElementCollection.Remove(this.SelectedPortfolioElement);
                            }
                            // The selection is cleared whether or not anything was removed.
                            this.SelectedPortfolioElement = null;
                        });
            }
        }
        public CF_PortfolioSetting()
        {
            // This check makes sure a new instance always starts with a non-null, empty collection
            // for bindings and commands to use.
            if (this.Portfolios == null)
            {
                this.Portfolios = new ObservableCollection<Portfolio>();
            }
        }

    }
}
