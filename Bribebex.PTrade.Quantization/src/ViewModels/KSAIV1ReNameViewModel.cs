/*
 * Backs a rename dialog for a backtest. OK checks the new name, asks the quantization API to
 * rename BackTestID, and closes with true only when the call returns ErrorNo 0. Cancel closes with
 * false, and a failure leaves the dialog open with its message in ErrorInfo.
 */
using System.ComponentModel.Composition;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.Windows.Input;
using Bribebex.WPF.Core;
using System.Windows;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("KSAIV1ReNameViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KSAIV1ReNameViewModel : Plugin
    {
        public KSAIV1ReNameViewModel()
        {
        }
        public string BackTestID
        {
            get { return GetValue(() => BackTestID); }
            set { SetValue(() => BackTestID, value); }
        }
        public string OldName
        {
            get { return GetValue(() => OldName); }
            set { SetValue(() => OldName, value); }
        }
        public string NewName
        {
            get { return GetValue(() => NewName); }
            set { SetValue(() => NewName, value); }
        }

        public string ErrorInfo
        {
            get { return GetValue(() => ErrorInfo); }
            set { SetValue(() => ErrorInfo, value); }
        }
        public ICommand OKCommand 
        {
            // Each read of this property builds a new DelegateCommand over the same handler.
            get { return  new DelegateCommand(ExecuteOKCommand); }
        }
        public ICommand CancelCommand 
        {
            get { return  new DelegateCommand(ExecuteCancelCommand); }
        }
        
        private void ExecuteOKCommand()
        {
            if(Validate())
            {
                TryClose(true);
            }
        }

        private void ExecuteCancelCommand()
        {
            TryClose(false);
        }

        /// <summary>
        /// Performs the rename itself as well as the checks, so true means the API call has already
        /// succeeded.
        /// </summary>
        private bool Validate()
        {
            ErrorInfo = null;
            // Only null and "" are rejected here, so a name made only of spaces goes on to the
            // comparison and the API.
            if(NewName == null || NewName == "")
            {
                ErrorInfo = "新名称不能为空";
                return false;
            }
            // The string compare is case-sensitive, so OldName "Test" with NewName "test" passes.
            if(OldName == NewName)
            {
                ErrorInfo = "新旧名相同，请修改";
                return false;
            }
            var result = QuantizationStatic.GetApi().TemplateBackTestReName(BackTestID, NewName);
            if(result.ErrorNo == 0)
            {
                return true;
            }
            else
            {
                ErrorInfo = result.ErrorInfo;
                return false;
            }
        }
    }
}
