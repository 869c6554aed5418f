#region using...

using System.Windows.Controls;

#endregion

namespace Bribebex.PTrade.Margin.Views
{
	/// <summary>
	///     深交所投票确认委托 查询界面
	/// </summary>
	public partial class QueryMarginSZVoteEntrustView : UserControl
	{
		#region Ctor

		/// <summary>
		///     基础类的构造函数
		/// </summary>
		public QueryMarginSZVoteEntrustView()
		{
			// Loads the XAML and builds the grid; the MeetingSeq and EntrustDate columns exist
			// only after this call.
			InitializeComponent();
		}

		#endregion
	}
}
