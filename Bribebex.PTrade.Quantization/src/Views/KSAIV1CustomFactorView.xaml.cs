/*
 * Window whose constructor does nothing except load the layout defined in its XAML through
 * InitializeComponent.
 */
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using ICSharpCode.AvalonEdit;

namespace Bribebex.PTrade.Quantization.Views
{
  public partial class KSAIV1CustomFactorView : CWindow
  {
    #region 事件
    public KSAIV1CustomFactorView()
    {
      this.InitializeComponent();
    }
    #endregion
  }
}
