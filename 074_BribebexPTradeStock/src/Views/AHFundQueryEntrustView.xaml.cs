using Microsoft.Practices.Unity;
using Microsoft.Practices.Prism.Regions;
using QUABERIX.Common.Events;
using QUABERIX.Common;
using QUABERIX.Infrastructure;
using QUABERIX.Core;
using QUABERIX.Infrastructure.Context;
using QUABERIX.Infrastructure.Model;
using QUABERIX.Infrastructure.Security;
using QUABERIX.Common.Exceptions;
using PBOXFAST.Infrastructure.Logging;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Stock.Utils;
using Bribebex.WPF.Controls;
using PTrade.Core.Dictionaries.Stock;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using Bribebex.PTrade.Stock.Utils.Excel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Xpf.Grid.Printing;
using System.Runtime.CompilerServices;


namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// AHFundQueryEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class AHFundQueryEntrustView : UserControl
    {
		
			
		/// <summary>
		/// NoInlining keeps this constructor as a separate stack frame.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AHFundQueryEntrustView()
		{
			// Named grids are null before this call. The four tables share one cell, and later
			// ones draw over earlier ones.
			InitializeComponent();
		}
    }
}
