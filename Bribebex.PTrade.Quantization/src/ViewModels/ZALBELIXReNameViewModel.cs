/*
 * A rename dialog for a back-test strategy. OK runs VerifyForm, which checks the new name locally
 * and then asks the API to rename BackTestID. The dialog closes with true only when the API
 * returns ErrorNo 0. Cancel closes with false, and no API call is made.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ZALBELIXReNameViewModel", typeof(IPlugin))]
    public class ZALBELIXReNameViewModel : Plugin
    {
        public ZALBELIXReNameViewModel()
        {

        }

        #region ICommand  OKCommand

        /// <summary>
        /// Each read of this property builds a new DelegateCommand bound to OKCommandMethod.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(OKCommandMethod);
            }
        }

        #endregion

        #region ICommand  CancelCommand

        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(CancelCommandMethod);
            }
        }

        #endregion

        #region Method

        private void OKCommandMethod()
        {
            // The rename itself happens inside VerifyForm. A true result means the server has
            // already accepted the new name, not just that the form is valid.
            if (VerifyForm())
            {
                TryClose(true);
            }
        }

        private void CancelCommandMethod()
        {
            TryClose(false);
        }

        /// <summary>
        /// ErrorInfo is cleared first, so a message left over from an earlier failed attempt
        /// disappears. Checks run in a fixed order: an empty or null name fails, then a name equal
        /// to OldName fails, then the API call decides. Only the first problem found is reported.
        /// </summary>
        private bool VerifyForm()
        {
            ErrorInfo = null;

            if (NewName == null || NewName == "")
            {
                ErrorInfo = "回测策略名称不能为空！";
                return false;
            }
            else if (OldName == NewName)
            {
                ErrorInfo = "新旧策略名称不能相同！";
                return false;
            }
            else
            {
                // A nonzero ErrorNo puts the server's own message into ErrorInfo and keeps the
                // dialog open.
                var apiResult=QuantizationStatic.GetApi().TemplateBackTestReName(this.BackTestID, this.NewName);

                if (apiResult.ErrorNo == 0)
                    return true;
                else
                {
                    ErrorInfo = apiResult.ErrorInfo;
                }
                return false;
            }
           
        }
        #endregion

        public string BackTestID
        {
            get => GetValue(() => BackTestID);
            set => SetValue(() => BackTestID, value);
        }

        public string OldName
        {
            get => GetValue(() => OldName);
            set => SetValue(() => OldName, value);
        }

        public string NewName
        {
            get => GetValue(() => NewName);
            set => SetValue(() => NewName, value);
        }

        public string ErrorInfo
        {
            get => GetValue(() => ErrorInfo);
            set => SetValue(() => ErrorInfo, value);
        }
    }
}
