#region using...

using System.Windows.Controls;

#endregion

namespace Bribebex.PTrade.Margin.Views
{
	/// <summary>
	///     余券查询 查询界面
	/// </summary>
	public partial class QueryUnClearSecurityView : UserControl
	{
		/// <summary>
		///     构造函数
		/// </summary>
		public QueryUnClearSecurityView()
		{
			// Loads the XAML, which holds only an empty Grid, so this screen shows no columns of
			// its own.
			InitializeComponent();
		}
	}
}
