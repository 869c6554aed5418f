/*
 * Backs a confirm dialog with four bound text properties. Save checks the entered values and
 * closes the dialog with true only when they pass, while Cancel closes it with false.
 */
using System;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
  public class BondTradeBtjComfirmViewModel : Plugin
  {
    public string CbpconferId
    {
      get => this.GetValue<string>(() => this.CbpconferId);
      set => this.SetValue<string>(() => this.CbpconferId, value);
    }

    public string Remark
    {
      get => this.GetValue<string>(() => this.Remark);
      set => this.SetValue<string>(() => this.Remark, value);
    }

    public string OppoBondInvestorType
    {
      get => this.GetValue<string>(() => this.OppoBondInvestorType);
      set
      {
        this.SetValue<string>(() => this.OppoBondInvestorType, value);
      }
    }

    public string WindowTitle
    {
      get => this.GetValue<string>(() => this.WindowTitle);
      set => this.SetValue<string>(() => this.WindowTitle, value);
    }

    /// <summary>
    /// Each read of this property builds a new DelegateCommand instance.
    /// </summary>
    public ICommand SaveCommand => new DelegateCommand(new Action(this.Save));

    public ICommand CancelCommand => new DelegateCommand(new Action(this.Cancel));

    private void Save()
    {
      // The investor type is tested as a substring of a string-table text. When it matches, an
      // empty CbpconferId blocks saving before the Remark check runs, so at most one message shows
      // per attempt.
      if (StringTable.Get(17158).Contains(this.OppoBondInvestorType) && string.IsNullOrEmpty(this.CbpconferId))
        MessageBox.Info(StringTable.Get(17172), StringTable.Get(15276));
      else if (string.IsNullOrEmpty(this.Remark))
        MessageBox.Info(StringTable.Get(17190), StringTable.Get(15276));
      else
        this.TryClose(new bool?(true));
    }

    private void Cancel() => this.TryClose(new bool?(false));
  }
}
