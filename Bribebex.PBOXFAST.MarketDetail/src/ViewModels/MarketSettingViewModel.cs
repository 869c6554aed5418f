/*
 * Backs a dialog for choosing the columns of a market quote board. OnOpened first finds the
 * market's category from the market code. It then fills EnableColumns from that category's default
 * layout and CurrentColumns from its saved layout. The commands add, remove and reorder entries in
 * CurrentColumns, matching columns by PropertyName and keeping the first three positions fixed.
 * Confirm rebuilds a layout from CurrentColumns using the default layout's fields, saves it and
 * sets DialogResult to true, while Cancel sets it to false.
 */
using QUABERIX.Component.Quote;
using QUABERIX.Component.Quote.Common.Model;
using System.Collections.ObjectModel;
using System.Linq;
using Bribebex.WPF.Core;
using System;

namespace Bribebex.PBOXFAST.MarketDetail.ViewModels
{
    public class MarketSettingViewModel : Bribebex.PTrade.Core.Plugin
    {
        private QuoteBoardConfig _quoteBoardConfig;
        private string _marketCode;
        /// <summary>
        /// Set by OnOpened and used again by Confirm as the category of the saved layout.
        /// </summary>
        internal string _marketCategory;

        /// <summary>
        /// _defaultLayout lists every field offered for the category, and _layout is the saved
        /// selection. Confirm copies fields only from the default layout, so a current column
        /// missing from it is dropped on save.
        /// </summary>
        private QuaberixQuoteBoardLayout _defaultLayout;
        private QuaberixQuoteBoardLayout _layout;

        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public ObservableCollection<MarketSettingModel> EnableColumns
        {
            get { return GetValue(() => EnableColumns); }
            set { SetValue(() => EnableColumns, value); }
        }

        public ObservableCollection<MarketSettingModel> CurrentColumns
        {
            get { return GetValue(() => CurrentColumns); }
            set { SetValue(() => CurrentColumns, value); }
        }

        public MarketSettingModel SelectedEnableColumn
        {
            get { return GetValue(() => SelectedEnableColumn); }
            set { SetValue(() => SelectedEnableColumn, value); }
        }

        public MarketSettingModel SelectedCurrentColumn
        {
            get { return GetValue(() => SelectedCurrentColumn); }
            set { SetValue(() => SelectedCurrentColumn, value); }
        }

        public MarketSettingViewModel()
        {
            CurrentColumns = new ObservableCollection<MarketSettingModel>();
            EnableColumns = new ObservableCollection<MarketSettingModel>();
        }

        public MarketSettingViewModel(string marketCode)
        {
            // Kept so that OnOpened can look up the market's category.
            _marketCode = marketCode;
            CurrentColumns = new ObservableCollection<MarketSettingModel>();
            EnableColumns = new ObservableCollection<MarketSettingModel>();
        }

        /// <summary>
        /// The category has to be awaited before either layout can be fetched, because both lookups
        /// are keyed on it. The default layout's key is built by formatting a shared string with
        /// the category, while the saved layout uses the category directly.
        /// </summary>
        public async override void OnOpened()
        {
            _marketCategory = (string)await ComponentFieldsConfigOper.Instance.GetMarketCategory(string.Empty, _marketCode);
            _defaultLayout = ComponentFieldsConfigOper.Instance.GetDefaultQuoteBoardLayout((MarketCategoryType)string.Format(Bribebex.PTrade.PTradeStrings.MarketDetailCategoryQuote, _marketCategory));

            _layout = ComponentFieldsConfigOper.Instance.GetQuoteBoardLayout((MarketCategoryType)_marketCategory);


            if (_defaultLayout != null && _defaultLayout.Fields != null)
            {
                foreach (var item in _defaultLayout.Fields)
                {
                    EnableColumns.Add(GetSettingModel(item));
                }
            }

            if (_layout != null && _layout.Fields != null)
            {
                foreach (var item in _layout.Fields)
                {
                    CurrentColumns.Add(GetSettingModel(item));
                }
            }
        }

        /// <summary>
        /// Each command getter builds a new DelegateCommand on every read, and the commands hold no
        /// state of their own.
        /// </summary>
        public DelegateCommand MoveUpCommand
        {
            get { return new DelegateCommand(() => MoveUp()); }
        }

        public DelegateCommand MoveDownCommand
        {
            get { return new DelegateCommand(() => MoveDown()); }
        }

        public DelegateCommand AddColumnCommand
        {
            get { return new DelegateCommand(() => AddColumn()); }
        }

        public DelegateCommand AddAllColumnsCommand
        {
            get { return new DelegateCommand(() => AddAllColumns()); }
        }

        public DelegateCommand RemoveColumnCommand
        {
            get { return new DelegateCommand(() => RemoveColumn()); }
        }

        public DelegateCommand RemoveAllColumnsCommand
        {
            get { return new DelegateCommand(() => RemoveAllColumns()); }
        }

        public DelegateCommand ConfirmCommand
        {
            get { return new DelegateCommand(() => Confirm()); }
        }

        public DelegateCommand CancelCommand
        {
            get { return new DelegateCommand(() => Cancel()); }
        }

        private void AddColumn()
        {
            if (SelectedEnableColumn == null)
            {
                return;
            }
            // Columns are matched by PropertyName, not by instance. If the column is already
            // shown, it is selected in the current list instead of being added a second time.
            MarketSettingModel model = CurrentColumns.FirstOrDefault(p => p.PropertyName == SelectedEnableColumn.PropertyName);
            if (model == null)
            {
                Execute.OnUIThread(() =>
                {
                    CurrentColumns.Add(SelectedEnableColumn);
                });
            }
            else
            {
                this.SelectedCurrentColumn = model;
            }
        }

        private void AddAllColumns()
        {
            // Appends every available column that is not yet shown, in EnableColumns order, after
            // the ones already present. Existing entries keep their positions.
            foreach (MarketSettingModel enableColumn in EnableColumns)
            {
                if (CurrentColumns.FirstOrDefault(p => p.PropertyName == enableColumn.PropertyName) == null)
                {
                    Execute.OnUIThread(() =>
                    {
                        CurrentColumns.Add(enableColumn);
                    });
                }
            }
        }

        private void RemoveColumn()
        {
            // Only columns after the first three can be removed. With no selection the index is
            // -1, and like indexes 0 to 2 it fails the check.
            int currentIndex = CurrentColumns.IndexOf(SelectedCurrentColumn);
            if (currentIndex > 2)
            {
                int afterIndex;
                // afterIndex is the position to select once the item is gone. Removing the last
                // item selects the new last one: with 6 columns and index 5, afterIndex is 4, the
                // final slot of the 5 that remain. Otherwise the same index now holds the next
                // column, so removing index 3 of 6 selects what was index 4.
                if (currentIndex == CurrentColumns.Count() - 1)
                {
                    int i;
                    currentIndex = i = currentIndex - 1;
                    afterIndex = i;
                }
                else
                {
                    afterIndex = currentIndex;
                }

                Execute.OnUIThread(() =>
                {
                    CurrentColumns.Remove(this.SelectedCurrentColumn);
                    this.SelectedCurrentColumn = CurrentColumns[afterIndex];
                });
            }
        }

        private void RemoveAllColumns()
        {
            Execute.OnUIThread(() =>
            {
                // Keeps the first three fixed columns, or fewer if the list is shorter. It assigns
                // a new collection through the property instead of clearing the existing one.
                CurrentColumns = new ObservableCollection<MarketSettingModel>(CurrentColumns.Take(3));
            });
        }

        private void MoveUp()
        {
            int index = CurrentColumns.IndexOf(SelectedCurrentColumn);
            // Index 3 is excluded, so no column can move up into the three fixed slots.
            if (index > 0 && index > 3)
            {
                Execute.OnUIThread(() =>
                {
                    CurrentColumns.Move(index, index - 1);
                });
            }
        }

        private void MoveDown()
        {
            int index = CurrentColumns.IndexOf(SelectedCurrentColumn);
            // Needs an item after the selection and a selection past the first three. Index 2 or
            // lower, or no selection, does nothing.
            if (index < CurrentColumns.Count - 1 && index > 2)
            {
                Execute.OnUIThread(() =>
                {
                    CurrentColumns.Move(index, index + 1);
                });
            }
        }

        private void Confirm()
        {
            // Without a default layout nothing is saved, and DialogResult is left unset.
            if (_defaultLayout == null || _defaultLayout.Fields == null)
            {
                return;
            }
            QuaberixQuoteBoardLayout config = new QuaberixQuoteBoardLayout();
            config.Category = (MarketCategoryType)_marketCategory;
            // The saved order follows CurrentColumns. Each saved entry is the default layout's
            // field with the matching ID, so names come from the default layout.
            foreach (MarketSettingModel column in CurrentColumns)
            {
                var findField = _defaultLayout.Fields.FirstOrDefault(p => p.ID == column.PropertyName);
                if (findField != null)
                {
                    config.Fields.Add(findField);
                }
            }
            ComponentFieldsConfigOper.Instance.SetQuoteBoardLayout(config);
            DialogResult = true;
        }

        /// <summary>
        /// The field ID becomes PropertyName, the key that every add, remove and save lookup
        /// compares.
        /// </summary>
        private MarketSettingModel GetSettingModel(QuaberixQuoteBoardLayoutField p)
        {
            return new MarketSettingModel()
            {
                Header = p.Name,
                PropertyName = p.ID
            };
        }

        private MarketSettingModel GetSettingModel(QuoteBoardConfigItem item)
        {
            return new MarketSettingModel()
            {
                Header = item.Header,
                PropertyName = item.PropertyName
            };
        }

        private QuoteBoardConfigItem GetConfigColumn(MarketSettingModel marketSettingModel)
        {
            return _quoteBoardConfig.FieldParams.Fields.Find(p => p.PropertyName == marketSettingModel.PropertyName);
        }

        private void Cancel()
        {
            this.DialogResult = false;
        }
    }
}
