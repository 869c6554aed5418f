/*
 * Code-behind for the prepare-setting UserControl, whose only member is an empty constructor.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using System.Runtime.CompilerServices;
namespace SELLAFEN.ETFArbitrage.Themes.Templates
{
  /// <summary>Interaction logic for ETFArbitragePrepareSettingTemplate.xaml</summary>
  public partial class ETFArbitragePrepareSettingTemplate:UserControl
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ETFArbitragePrepareSettingTemplate(){
    }
  }
}
