/*
 * Backs a MEF-exported dialog that shows a title and a collection of factor parameter rows; OK
 * closes it with true and Cancel with false, and neither changes the rows.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using TORREBEX.WPF.Controls;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Quantization.Models;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("WQuantFactorParamsViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WQuantFactorParamsViewModel : Plugin
    {
        #region ctor
        public WQuantFactorParamsViewModel()
        {
            // Starts with an empty collection so the view can bind before a caller fills it or
            // replaces it through the setter.
            FactorParamsSource = new ObservableCollection<WQuantFactorParamsData>();
        }
        #endregion

        #region Property
        public string TitleName { get { return GetValue(() => TitleName); } set { SetValue(() => TitleName, value); } }
        public ObservableCollection<WQuantFactorParamsData> FactorParamsSource { get { return GetValue(() => FactorParamsSource); } set { SetValue(() => FactorParamsSource, value); } }
        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // No check runs before closing, so the rows are left exactly as they are.
                    TryClose(true);
                });
            }
        }
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    TryClose(false);
                });
            }
        }
        #endregion

        #region override

        public override void OnOpened()
        {
        }
        #endregion
    } 
}
