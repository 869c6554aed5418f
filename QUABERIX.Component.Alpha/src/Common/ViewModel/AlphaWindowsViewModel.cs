/*
 * Supplies OK and Cancel commands for dialog windows. Each one takes the window as its command
 * parameter, sets DialogResult to true or false, and closes it. A null parameter does nothing.
 */
using TORREBEX.WPF.Core;
using System.Windows.Input;

namespace QUABERIX.Component.Alpha.Common.ViewModel
{
   public class AlphaWindowsViewModel
    {
        public ICommand BtnOk
        {
            get { return new RelayCommand<object>((obj) =>
            {
                if (obj != null)
                {
                    var widown = obj as System.Windows.Window;
                    // Setting DialogResult throws InvalidOperationException unless the window was
                    // opened with ShowDialog.
                    widown.DialogResult = true;
                    widown.Close();
                }
            }); }
        }

        public ICommand BtnCancel
        {
            get
            {
                return new RelayCommand<object>((obj) =>
                {
                    if (obj != null)
                    {
                        var widown = obj as System.Windows.Window;
                        widown.DialogResult = false;
                        widown.Close();
                    }
                });
            }
        }
    }
}
