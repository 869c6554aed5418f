/*
 * Backs a dialog for choosing a strategy provider and, for any provider other than the built-in
 * "0" entry, entering a name. InitializeProviders fills the list: it clears it, puts a fixed entry
 * with id "0" at the front, appends the supplied providers and selects the front entry. Selecting
 * a provider toggles IsShowNameText. OK validates the selection and name before closing with true,
 * while Cancel closes with false.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Core.Quantization.HttpRequest;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// NonShared, so every import gets a new instance whose provider list starts empty.
    /// </summary>
    [Export("StrategyProviderSelectViewModel",typeof(Bribebex.PBOXFAST.Infrastructure.IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StrategyProviderSelectViewModel : Plugin
    {
        public StrategyProviderSelectViewModel()
        {
            this.StrategyProviders = new ObservableCollection<StrategyProvidersInfo>();
        }

        #region Commands

        public ICommand OKCommand{get { return new DelegateCommand(OK);}}
        public ICommand CancelCommand{get { return new DelegateCommand(Cancel);}}

        
        private void OK()
        {
            // Clears the previous message so only the current failure is shown; the dialog stays
            // open while ErrorInfo is set.
            this.ErrorInfo = null;
            if (this.SelectedProvider == null)
            {
                this.ErrorInfo = "请选择策略商";
                return;
            }
            // Provider "0" needs no name; any other id needs non-blank text, and whitespace only
            // counts as blank.
            if (this.SelectedProvider.strategyProviderId != "0" && string.IsNullOrWhiteSpace(this.StrategyName))
            {
                this.ErrorInfo = "请输入策略商名称";
                return;
            }
            TryClose(true);
        }

        private void Cancel()
        {
            TryClose(false);
        }
        

        #endregion

        #region Properties
        /// <summary>
        /// 策略商集合
        /// </summary>
        public ObservableCollection<StrategyProvidersInfo> StrategyProviders
        {
            get { return GetValue(() => StrategyProviders); }
            set { SetValue(() => StrategyProviders, value); }
        }

        /// <summary>
        /// 选中的策略商
        /// </summary>
        public StrategyProvidersInfo SelectedProvider
        {
            get { return GetValue(()=>SelectedProvider);}
            set
            {
                // The callback checks the new selection's id: "0" hides the name input and any
                // other id shows it.
                SetValue(() => SelectedProvider, value, () =>
                    {
                        if (this.SelectedProvider.strategyProviderId == "0")
                        {
                            this.IsShowNameText = false;
                            return;
                        }
                        this.IsShowNameText = true;
                    });
            }
        }
        /// <summary>
        /// 选中的策略商ID
        /// </summary>
        public string SelectedProviderId
        {
            // Needs a selection, since it reads the id directly from SelectedProvider.
            get { return this.SelectedProvider.strategyProviderId.ToString(); }
        }

        /// <summary>
        /// 策略名称
        /// </summary>
        public string StrategyName
        {
            get { return GetValue(()=> StrategyName); }
            set
            {
                SetValue(()=>StrategyName,value);
            }
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo
        {
            get { return GetValue(()=>ErrorInfo); }
            set { SetValue(()=>ErrorInfo,value); }
        }
        /// <summary>
        /// 是否显示策略商的名称
        /// </summary>
        public bool IsShowNameText
        {
            get { return GetValue(() => IsShowNameText); }
            set { SetValue(() => IsShowNameText, value); }
        }


        #endregion

        #region Methods

        public void InitializeProviders(QuantizationStrategyProvidersInfo providersInfo,string defaultStrategyName=null)
        {
            this.StrategyProviders.Clear();
            // A null default name becomes empty, so the OK check treats it as blank.
            this.StrategyName = defaultStrategyName??string.Empty;

            var defauleProvider = new StrategyProvidersInfo()
            {
                strategyProviderId = "0",
                strategyProviderName = "其他"
            };

            this.StrategyProviders.Add(defauleProvider);

           
            // Null or empty provider data leaves only the "0" entry in the list.
            if (providersInfo != null && providersInfo.data != null && providersInfo.data.Count > 0)
            {
                foreach (var item in providersInfo.data)
                {
                    this.StrategyProviders.Add(item);
                }
            }
            // The "0" entry was added first, so it is the one selected, which also hides the name
            // input through the SelectedProvider callback.
            if (this.StrategyProviders.Count > 0)
            {
                this.SelectedProvider = this.StrategyProviders[0];
            }
        }
        #endregion
    }
}
