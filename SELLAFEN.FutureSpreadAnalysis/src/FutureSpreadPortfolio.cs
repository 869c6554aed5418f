/*
 * Models a named futures-spread portfolio: a list of stock details, one separately held detail,
 * and commands for a UI to add, edit and remove details. Add and modify open a
 * FutureSpreadDetailEditor as a modal dialog centred on screen, handing it this portfolio and its
 * Container. Delete acts on Details directly, and Clone makes a deep copy.
 */
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.FutureSpreadAnalysis
{
    public class FutureSpreadPortfolio : Setting, ICloneable
    {
        public Guid Id { get; set; }

        public String Name
        {
            get => GetValue(() => Name);
            set => SetValue(() => Name, value);
        }

        public ObservableCollection<FutureSpreadPortfolioDetail> Details
        {
            get => GetValue(() => Details);
            set => SetValue(() => Details, value);
        }

        public FutureSpreadPortfolioDetail PortfolioDetail
        {
            get => GetValue(() => PortfolioDetail);
            set => SetValue(() => PortfolioDetail, value);
        }
        
        public FutureSpreadPortfolio()
        {
            Details = new ObservableCollection<FutureSpreadPortfolioDetail>();
        }

        /// <summary>
        /// JsonIgnore keeps the command out of the serialized portfolio, and each read of the
        /// property builds a new RelayCommand.
        /// </summary>
        [JsonIgnore]
        public ICommand AddDetailCommand => new RelayCommand(() =>
        {
            try
            {
                if (this == null)
                {
                    return;
                }

                dynamic win = new ExpandoObject();
                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                win.ResizeMode = ResizeMode.NoResize;
                win.ShowInTaskbar = false;

                // If Container is not a QCControl the cast throws, the exception is only logged,
                // and no dialog opens.
                var container = (QCControl)Container;
                var colorEditor = new FutureSpreadDetailEditor();
                colorEditor.SetContainer(Container);
                // The editor gets this portfolio itself. This command adds nothing to Details and
                // ignores the dialog result; repeat entry is enabled here but not when modifying.
                colorEditor.Portfolio = this;
                colorEditor.EnableRepeat = true;

                WindowHelper.ShowDialog(container.WindowType, colorEditor, Themes.FutureSpreadThemeKeys.FutureSpreadDetailEditorTemplateKey, win, this);

            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        });

        [JsonIgnore]
        public ICommand ModifyDetailCommand => new RelayCommand<FutureSpreadPortfolioDetail>((detail) =>
        {
            try
            {
                if (detail == null)
                {
                    return;
                }

                dynamic win = new ExpandoObject();
                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                win.ResizeMode = ResizeMode.NoResize;
                win.ShowInTaskbar = false;

                var container = (QCControl)Container;
                var colorEditor = new FutureSpreadDetailEditor();
                colorEditor.SetContainer(Container);
                colorEditor.Portfolio = this;
                // Only the stock code, name and amount of the chosen detail are passed in.
                colorEditor.ModifyStockCode = detail.StockCode;
                colorEditor.StockName = detail.StockName;
                colorEditor.Amount = detail.Amount;
                colorEditor.IsModify = true;
                colorEditor.EnableRepeat = false;

                var w = WindowHelper.ShowDialog(container.WindowType, colorEditor, Themes.FutureSpreadThemeKeys.FutureSpreadDetailEditorTemplateKey, win, this);

                // A false dialog result leaves the detail unchanged.
                if (!w)
                {
                    return;
                }

                // Only Amount is written back, and a null editor amount becomes 0, so a cleared
                // field saves Amount = 0.
                detail.Amount = colorEditor.Amount.GetValueOrDefault();
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
        });

        [JsonIgnore]
        public ICommand DeleteDetailCommand => new RelayCommand<FutureSpreadPortfolioDetail>((detail) =>
        {
            if (detail == null)
            {
                return;
            }

            // Removing an item that is not in Details changes nothing, and the can-execute
            // predicate disables the command for a null parameter.
            Details?.Remove(detail);
        }, (detail) => detail != null);

        /// <summary>
        /// Id is copied unchanged, so the clone keeps the same identity. Every detail is cloned
        /// into the clone's own Details, and PortfolioDetail is cloned on its own, so the copy is
        /// never the same instance as any entry in the clone's Details.
        /// </summary>
        public object Clone()
        {
            FutureSpreadPortfolio PortfolioClone = new FutureSpreadPortfolio();
            PortfolioClone.Id = this.Id;
            PortfolioClone.Name = this.Name;
            foreach (FutureSpreadPortfolioDetail PortfolioDetail in Details)
            {
                FutureSpreadPortfolioDetail PortfolioDetailClone = (FutureSpreadPortfolioDetail)PortfolioDetail.Clone();
                PortfolioClone.Details.Add(PortfolioDetailClone);
            }
            if (this.PortfolioDetail != null)
                PortfolioClone.PortfolioDetail = (FutureSpreadPortfolioDetail)this.PortfolioDetail.Clone();
            return PortfolioClone;
        }
    }
}
