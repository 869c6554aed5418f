/*
 * Backs a factor-parameters dialog that holds a title and a bindable list of
 * ZALBELIXFactorParamsData rows. Its two commands close the dialog with true for confirm or false
 * for cancel, so whoever opened it can tell which one the user chose.
 */
using Bribebex.PTrade.Core;
using System.Windows;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using System.Linq.Expressions;
using Bribebex.PTrade.Quantization.Models;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported under a named IPlugin contract; NonShared gives every import its own instance, so
    /// each dialog starts with a fresh, empty list.
    /// </summary>
    [Export("ZALBELIXFactorParamsSettingViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXFactorParamsSettingViewModel : Plugin
    {
        public ZALBELIXFactorParamsSettingViewModel()
            : base()
        {
            // The list starts empty rather than null so a bound view has a collection to show
            // before any rows are added.
            FactorParamsSource = new ObservableCollection<ZALBELIXFactorParamsData>();
        }

        public override void OnOpened()
        {
        }
        #region【 定 义 】

        /// <summary>
        /// 标题
        /// </summary>
        public string TitleName
        {
            get { return base.GetValue(() => TitleName); }
            set { base.SetValue(() => TitleName, value); }
        }

        /// <summary>
        /// 展示记录
        /// </summary>
        public ObservableCollection<ZALBELIXFactorParamsData> FactorParamsSource
        {
            get { return base.GetValue(() => FactorParamsSource); }
            set { base.SetValue(() => FactorParamsSource, value); }
        }
        #endregion

        #region【 指 令 】

        /// <summary>
        /// 确认
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                // Each read of the property returns a new DelegateCommand wrapping OKCommandAct.
                return new DelegateCommand(OKCommandAct);
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(CancelCommandAct);
            }
        }
        #endregion

        #region【 方 法 】

        private void OKCommandAct()
        {
            // Closing with true rather than false is what separates confirm from cancel for the
            // code that showed this dialog.
            TryClose(true);

        }

        private void CancelCommandAct()
        {
            TryClose(false);
        }
        #endregion
    }
}
