/*
 * Holds a list of per-stock limit settings plus an on/off flag, and lets the user add stocks
 * through a modal picker and remove them by command. StockAddModify opens a DetailStockAddModify
 * dialog bound to StockList. When that dialog returns true, it appends a new PerDetailLimitSet
 * built from the selected stock with default handicaps. PerDetailLimitSet is the item type: name,
 * code, market, and build and close handicaps with integer offsets, all stored through the
 * view-model base's GetValue/SetValue.
 */
namespace SELLAFEN.FutureSpotArbitrage
{
    using TORREBEX.WPF.Core;
    using SELLAFEN.FutureSpotArbitrage.Themes;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;

    public class DetailLimitSet : Setting
    {
        /// <summary>
        /// The list starts empty so that the add and delete commands work before any setting values
        /// are assigned.
        /// </summary>
        public DetailLimitSet()
        {
            StockList = new System.Collections.ObjectModel.ObservableCollection<PerDetailLimitSet>();
        }

        public System.Collections.ObjectModel.ObservableCollection<PerDetailLimitSet> StockList
        {
            get { return GetValue<System.Collections.ObjectModel.ObservableCollection<PerDetailLimitSet>>(() => StockList); }
            set { SetValue<System.Collections.ObjectModel.ObservableCollection<PerDetailLimitSet>>(() => StockList, value); }
        }

        /// <summary>
        /// Plain flag; nothing in this class reads it.
        /// </summary>
        public bool IsOpenLimitSet
        {
            get
            {
                return base.GetValue<bool>(() => IsOpenLimitSet);
            }
            set
            {
                base.SetValue<bool>(() => IsOpenLimitSet, value);
            }
        }

        /// <summary>
        /// JsonIgnore makes Newtonsoft.Json skip the command when the setting is serialized; each
        /// read builds a new RelayCommand bound to StockAddModify.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ICommand AddStockCommand
        {
            get
            {
                return new RelayCommand(this.StockAddModify);
            }
        }

        /// <summary>
        /// A null parameter is ignored; otherwise the passed item is removed by reference, and an
        /// item not in the list leaves it unchanged.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ICommand DeleteStockCommand
        {
            get
            {
                return new RelayCommand<PerDetailLimitSet>((a) => { if (a != null) { this.StockList.Remove(a); } });
            }
        }

        /// <summary>
        /// Requires this.Container to be a FutureSpotSetting whose own Container is a
        /// FutureSpotArbitrage; if either cast fails, an InvalidCastException is thrown. The dialog
        /// receives StockList through SetTarget.
        /// </summary>
        public void StockAddModify()
        {
            DetailStockAddModify fka = new DetailStockAddModify();
            fka.SetTarget(this.StockList);
            fka.SetContainer(((FutureSpotSetting)this.Container).Container);
            // Window options are gathered in an ExpandoObject and passed to
            // WindowHelper.ShowDialog together with the dialog view model and its template key.
            dynamic info = new System.Dynamic.ExpandoObject();
            info.ResizeMode = System.Windows.ResizeMode.NoResize;
            info.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            info.Width = 300;
            info.Height = 300;
            info.SizeToContent = "Width&Height";
            var result = WindowHelper.ShowDialog(((FutureSpotArbitrage)((FutureSpotSetting)this.Container).Container).WindowType, fka, FutureSpotThemeKeys.DetailStockAddModifyTemplateKey, info);
            // Only a result of true adds an item; false or null leaves StockList unchanged.
            if (result == true)
            {
                // New entries default to Handicap.买一 for building and Handicap.卖一 for closing,
                // while code, name and market come from the dialog's selected stock.
                PerDetailLimitSet newItem = new PerDetailLimitSet();
                newItem.BuildHandicap = Handicap.买一;
                newItem.StockCode = fka.GetSelectedStock().ProdCode;
                newItem.StockName = fka.GetSelectedStock().Name;
                newItem.CloseHandicap = Handicap.卖一;
                newItem.Market = fka.GetSelectedStock().MarketCode;
                this.StockList.Add(newItem);
            }
        }

        /// <summary>
        /// Only forwards to Setting.SetContainer; StockAddModify later casts the Container it
        /// reads.
        /// </summary>
        public override void SetContainer(SELLAFEN.IContainer container)
        {
            base.SetContainer(container);
        }
    }

    /// <summary>
    /// Item type of DetailLimitSet.StockList; each property is read and written through the base
    /// GetValue/SetValue, keyed by the property expression.
    /// </summary>
    public class PerDetailLimitSet : ViewModelBase
    {
        public string StockName
        {
            get
            {
                return base.GetValue<string>(() => StockName);
            }
            set
            {
                base.SetValue<string>(() => StockName, value);
            }
        }

        public string StockCode
        {
            get
            {
                return base.GetValue<string>(() => StockCode);
            }
            set
            {
                base.SetValue<string>(() => StockCode, value);
            }
        }

        public Handicap BuildHandicap
        {
            get
            {
                return base.GetValue<Handicap>(() => BuildHandicap);
            }
            set
            {
                base.SetValue<Handicap>(() => BuildHandicap, value);
            }
        }

        public Handicap CloseHandicap
        {
            get
            {
                return base.GetValue<Handicap>(() => CloseHandicap);
            }
            set
            {
                base.SetValue<Handicap>(() => CloseHandicap, value);
            }
        }

        /// <summary>
        /// Both offsets keep their default of 0 on items created by StockAddModify, which never
        /// sets them.
        /// </summary>
        public int CloseHandicapOffset
        {
            get
            {
                return base.GetValue<int>(() => CloseHandicapOffset);
            }
            set
            {
                base.SetValue<int>(() => CloseHandicapOffset, value);
            }
        }

        public int BuildHandicapOffset
        {
            get
            {
                return base.GetValue<int>(() => BuildHandicapOffset);
            }
            set
            {
                base.SetValue<int>(() => BuildHandicapOffset, value);
            }
        }

        /// <summary>
        /// Filled from the selected stock's MarketCode when StockAddModify creates the item.
        /// </summary>
        public string Market
        {
            get
            {
                return base.GetValue<string>(() => Market);
            }
            set
            {
                base.SetValue<string>(() => Market, value);
            }
        }
    }
}
