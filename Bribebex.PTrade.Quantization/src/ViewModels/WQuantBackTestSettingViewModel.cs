/*
 * Backs the back-test settings dialog: on opening it copies the service's shared mode list for
 * display and preselects the mode flagged "1". Confirming rewrites the flags on the shared items
 * so only the chosen mode holds "1", shows a success message and closes with true; cancelling
 * closes with false.
 */
namespace Bribebex.PTrade.Quantization.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Core.Quantization.Models;
    using Bribebex.PTrade.Quantization.Services;

    using Bribebex.WPF.Core;

    public class WQuantBackTestSettingViewModel : Plugin
    {
        /// <summary>
        /// Displayed copy of the modes; the collection is new, but it holds the same item objects
        /// as the service list.
        /// </summary>
        public ObservableCollection<WQuantFQTypeInfo> FqTypeInfos
        {
            get
            {
                return GetValue(() => FqTypeInfos);
            }

            set
            {
                SetValue(
                    () => FqTypeInfos,
                    value);
            }
        }

        /// <summary>
        /// Selected mode; null when no mode is flagged "1" or the list is empty, and then OK
        /// changes no flags.
        /// </summary>
        public WQuantFQTypeInfo FqTypeInfo
        {
            get
            {
                return GetValue(() => FqTypeInfo);
            }

            set
            {
                SetValue(
                    () => FqTypeInfo,
                    value);
            }
        }

        public WQuantBackTestSettingViewModel()
        {
            FqTypeInfos = new ObservableCollection<WQuantFQTypeInfo>();
        }

        public override void OnOpened()
        {
            this.ShowSetting();
        }

        #region 命令

        public ICommand CancelCommand
        {
            get
            {
                // A new command object is built on each read of the property.
                return new DelegateCommand(CancelCommand_Executed);
            }
        }

        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(OKCommand_Executed);
            }
        }

        private void OKCommand_Executed()
        {
            // Only the in-memory flags change here; sending them to the server is done by
            // WQuantBackTestSettingService.SaveWQuantBackTestSettingInfos.
            this.SaveBackSetting();

            MessageBox.Success(PTrade.Quantization.Properties.Resources.KM_TestSettingSaveSuccessful, PTrade.Quantization.Properties.Resources.KM_WindowTitle);
            this.TryClose(true);
        }

        private void CancelCommand_Executed()
        {
            this.TryClose(false);
        }

        #endregion

        #region 回测设置相关信息

        private void ShowSetting()
        {
            var fqTypeInfos = WQuantBackTestSettingService.wQuantBackTestSettingInfo.FqTypeInfos;

            // With an empty list the dialog keeps the empty collection made by the constructor and
            // has no selection.
            if (fqTypeInfos.Count > 0)
            {
                this.FqTypeInfos = new ObservableCollection<WQuantFQTypeInfo>(fqTypeInfos);

                // For modes valued "0", "1", "0" the second is preselected; if several hold "1",
                // the earliest wins.
                this.FqTypeInfo = fqTypeInfos.FirstOrDefault(f => f.value == "1");
            }
        }

        private void SaveBackSetting()
        {
            // Edits the service's shared list in place, so the change is visible to anything that
            // later saves through the service. With no selection the flags stay as they were.
            if (this.FqTypeInfo == null)
            {
                return;
            }

            foreach (var item in WQuantBackTestSettingService.wQuantBackTestSettingInfo.FqTypeInfos)
            {
                // Rewrites every mode so that only the one whose key matches the selection holds
                // "1"; this assumes keys are unique.
                item.value = item.key == this.FqTypeInfo.key ? "1" : "0";
            }
        }

        #endregion
    }
}
