/*
 * Code-behind for a WPF user control. It does nothing beyond loading its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;

namespace Bribebex.PTrade.Quantization.Views
{
     /// <summary>
     /// HAStrategyMallTradeView.xaml 的交互逻辑
     /// </summary>
     public partial class HAStrategyMallTradeView : UserControl
     {
          public HAStrategyMallTradeView()
          {
               // This creates the named elements declared in the markup.
               InitializeComponent();
          }
     }
}
