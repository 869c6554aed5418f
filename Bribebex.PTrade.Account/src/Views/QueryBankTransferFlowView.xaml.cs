using System.Windows.Controls;

namespace Bribebex.PTrade.Account.Views
{
	/// <summary>
	/// 交易流水
	/// </summary>
	public partial class QueryBankTransferFlowView : UserControl {
		/// <summary>
		///  ctor
		/// </summary>
		public QueryBankTransferFlowView()
		{
			// Named containers and columns stay null until this loads the XAML layout.
			InitializeComponent();
		}
	}
}
