/*
 * User control whose constructor only loads its XAML-defined layout through InitializeComponent
 * and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
  public partial class KSAIV1HisBackTestView : UserControl
  {
    #region 事件
    public KSAIV1HisBackTestView()
    {
      this.InitializeComponent();
    }
    #endregion
  }
}
