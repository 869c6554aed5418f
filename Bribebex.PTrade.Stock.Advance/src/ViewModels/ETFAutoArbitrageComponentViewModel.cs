/*
 * Holds the ETF component rows for a dialog, plus a flag saying whether they are the default set;
 * both are set only in the constructor. The list passed in is copied into a new
 * ObservableCollection, so later changes to the caller's list do not show up here. OK and Cancel
 * only set DialogResult to true or false for the caller to read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using DelegateCommand = Bribebex.WPF.Core.DelegateCommand;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [Export("ETFAutoArbitrageComponentViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ETFAutoArbitrageComponentViewModel : Plugin
    {
        /// <summary>
        /// Stays null until OK or Cancel is pressed.
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue<bool?>(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public bool IsDefaultComponentInfos
        {
            get { return GetValue<bool>(() => IsDefaultComponentInfos); }
            set { SetValue(() => IsDefaultComponentInfos, value); }
        }

        public ObservableCollection<ETFComponentInfo> ComponentInfos
        {
            get { return GetValue<ObservableCollection<ETFComponentInfo>>(() => ComponentInfos); }
            set { SetValue(() => ComponentInfos, value); }
        }

        public ETFAutoArbitrageComponentViewModel(bool isDefaultComponentInfos, List<ETFComponentInfo> componentInfos)
        {
            IsDefaultComponentInfos = isDefaultComponentInfos;

            ComponentInfos = new ObservableCollection<ETFComponentInfo>(componentInfos);
        }


        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(() => { DialogResult = true; });
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() => { DialogResult = false; });
            }
        }
    }
}
