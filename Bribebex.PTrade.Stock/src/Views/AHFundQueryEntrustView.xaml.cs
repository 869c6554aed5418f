/*
 * WPF user control code-behind whose constructor only builds the visual tree declared in its XAML,
 * adding no logic of its own.
 */
using QUABERIX.Common;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using Bribebex.WPF.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;


namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// AHFundQueryEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class AHFundQueryEntrustView : UserControl
    {
		
			
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AHFundQueryEntrustView()
		{
			// Named XAML elements stay null until this call returns.
			InitializeComponent();
		}
    }
}
