/*
 * Builds a checkable list of ETF codes for a selection dialog. The constructor turns every entry
 * of the full code dictionary into a row and pre-checks the rows whose key also appears in the
 * option dictionary. Toggling IsSelectedAll pushes its value onto every row. The OK and Cancel
 * commands only set DialogResult, and the caller reads the checked rows afterwards.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// MEF exports this as an IScreen under its contract name; NonShared gives every import a fresh
    /// instance, so each dialog starts from the dictionaries passed to it.
    /// </summary>
    [Export("NewETFTrendOptionManageViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewETFTrendOptionManageViewModel : Plugin
    {
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public ObservableCollection<ETFCodeQryResponse> ETFCodeInfos
        {
            get { return GetValue(() => ETFCodeInfos); }
            set { SetValue(() => ETFCodeInfos, value); }
        }

        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // OnUpdateSelectIsChecked reads IsSelectedAll back, so it relies on SetValue
                // having stored the new value before invoking the callback.
                SetValue(() => IsSelectedAll, value, OnUpdateSelectIsChecked);
            }
        }

        #region [ public Constructor(s) ]
        public NewETFTrendOptionManageViewModel(Dictionary<ETFTrendCodeKey, ETFTrendETFCodeInfo> allETFCodesSource,
            Dictionary<ETFTrendCodeKey, ETFTrendETFCodeInfo> etfOptionDictionary)
        {
            // Rows follow the key enumeration order of allETFCodesSource; a null or empty source
            // still yields an empty, non-null collection.
            List<ETFCodeQryResponse> Source = new List<ETFCodeQryResponse>();
            if (allETFCodesSource != null && allETFCodesSource.Count > 0)
            {
                foreach (var k in allETFCodesSource.Keys.ToArray())
                {
                    ETFCodeQryResponse codeInfo = new ETFCodeQryResponse()
                    {
                        IsChecked = false,
                        FundCode = allETFCodesSource[k].FundCode,
                        ETFName = allETFCodesSource[k].CodeName,
                        ExchangeType = allETFCodesSource[k].ExchangeType,
                        ETFCodeType = allETFCodesSource[k].ETFCodeType,
                        PdSecuFlag = allETFCodesSource[k].PdSecuFlag
                    };
                    // Membership is by key: with source keys A, B, C and an option dictionary
                    // holding only B, just the B row starts checked. etfOptionDictionary is read
                    // whenever the source has entries, so it must then be non-null.
                    if (etfOptionDictionary.ContainsKey(k))
                    {
                        codeInfo.IsChecked = true;
                    }
                    Source.Add(codeInfo);
                }
            }
            ETFCodeInfos = new ObservableCollection<ETFCodeQryResponse>(Source);
        }
        #endregion

        #region [ public Command(s) ]
        public ICommand OKCommand
        {
            get
            {
                // Each get builds a new command, which only sets DialogResult.
                return new DelegateCommand(() =>
                    {
                        this.DialogResult = true;
                    });
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                    {
                        this.DialogResult = false;
                    });
            }
        }
        #endregion

        #region [ private Method(s) ]

        private void OnUpdateSelectIsChecked()
        {
            // Every row is overwritten, so clearing select-all also unchecks rows that were
            // checked individually.
            foreach (var item in ETFCodeInfos)
            {
                item.IsChecked = IsSelectedAll;
            }
        }

        #endregion
    }
}
