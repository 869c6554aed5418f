#region using...

using System.Windows.Controls;

#endregion

namespace Bribebex.PTrade.Margin.Views
{
	/// <summary>
	///     上交所投票确认委托 查询界面
	/// </summary>
	public partial class QueryMarginSHVoteEntrustView : UserControl
	{
		#region Ctor

		/// <summary>
		///     基础类的构造函数
		/// </summary>
		public QueryMarginSHVoteEntrustView()
		{
			// InitializeComponent loads the XAML and creates the grid and its columns; named
			// elements stay null until it runs.
			InitializeComponent();
		}

		#endregion
	}
}
