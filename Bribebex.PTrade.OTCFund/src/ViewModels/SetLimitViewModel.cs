/*
 * Dialog model for editing up and down limits. Values from a LimitInfo are shown as percentages.
 * OK converts them back to fractions and sets DialogResult to true, and Cancel sets it to false.
 */
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
  public class SetLimitViewModel : Plugin
  {
    public bool? DialogResult
    {
      get { return GetValue(() => DialogResult); }
      set { SetValue(() => DialogResult, value); }
    }

    public double UpLimit
    {
      get { return GetValue(() => UpLimit); }
      set { SetValue(() => UpLimit, value); }
    }

    public bool EnableUpLimit
    {
      get { return GetValue(() => EnableUpLimit); }
      set { SetValue(() => EnableUpLimit, value); }
    }
    public double DownLimit
    {
      get { return GetValue(() => DownLimit); }
      set { SetValue(() => DownLimit, value); }
    }

    public bool EnableDownLimit
    {
      get { return GetValue(() => EnableDownLimit); }
      set { SetValue(() => EnableDownLimit, value); }
    }

    public SetLimitViewModel(LimitInfo warnInfo)
    {
      // Scales fractions to percentages for editing, e.g. a stored 0.05 is shown as 5; the enable
      // flags are copied unchanged.
      UpLimit = warnInfo.UpLimit * 100;
      EnableUpLimit = warnInfo.EnableUpLimit;
      DownLimit = warnInfo.DownLimit * 100;
      EnableDownLimit = warnInfo.EnableDownLimit;
    }

    public ICommand OKCommand
    {
      get
      {
        return new DelegateCommand(() =>
        {
          // Converts back to fractions, e.g. 5 becomes 0.05. After Cancel the properties keep
          // their percentage values.
          UpLimit /= 100;
          DownLimit /= 100;
          DialogResult = true;
        });
      }
    }

    public ICommand CancelCommand
    {
      get
      {
        return new DelegateCommand(() =>
        {
          DialogResult = false;
        });
      }
    }
  }
}
