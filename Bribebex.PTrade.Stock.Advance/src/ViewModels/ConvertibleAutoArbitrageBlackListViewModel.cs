/*
 * Keeps an editable list of quote snapshots for a dialog. The constructor loads the given items
 * into a new observable collection, and Add and Delete change only that collection. Save and
 * Cancel just set DialogResult to true or false, so the caller decides whether to read BlackList
 * back after the dialog closes.
 */
using QUABERIX.Common.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class ConvertibleAutoArbitrageBlackListViewModel : Plugin
    {
        public ObservableCollection<QuoteSnapshot> BlackList { get => GetValue(() => BlackList); set => SetValue(() => BlackList, value); }

        public bool? DialogResult { get => GetValue(() => DialogResult); set => SetValue(() => DialogResult, value); }

        public ConvertibleAutoArbitrageBlackListViewModel(List<QuoteSnapshot> blackList)
        {
            // Wraps the passed items in a new collection so the bound view sees each add and
            // remove.
            BlackList = new ObservableCollection<QuoteSnapshot>(blackList);
        }

        public override void OnOpened()
        {
            base.OnOpened();
            FocusedElement = FocusedElement.TextBox;
        }

        /// <summary>
        /// Because this is an expression-bodied property, every read builds a new command instance.
        /// A null argument is ignored without a message.
        /// </summary>
        public ICommand AddCommand => new DelegateCommand<QuoteSnapshot>(a => 
        {
            if (a != null)
            {
                // Duplicates are found by matching both ProdCode and MarketCode, not by reference.
                // So the same product code on two different markets counts as two separate
                // entries.
                if (BlackList.FirstOrDefault(s => s.ProdCode == a.ProdCode && s.MarketCode == a.MarketCode) != null)
                {
                    MessageBox.Info("该个债已在黑名单中！");

                    return;
                }
                BlackList.Add(a);
            }
        });

        public ICommand DeleteCommand => new DelegateCommand<QuoteSnapshot>(a =>
        {
            // Removal uses the collection's default equality for QuoteSnapshot, so only an item
            // equal to one already in the list is removed.
            if (BlackList.Contains(a))
            {
                BlackList.Remove(a);
            }
        });

        public ICommand SaveCommand => new DelegateCommand(() =>
        {
            DialogResult = true;
        });

        public ICommand CancelCommand => new DelegateCommand(() =>
        {
            DialogResult = false;
        });
    }
}
