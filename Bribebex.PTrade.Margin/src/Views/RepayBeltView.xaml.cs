#region using...

using System.Windows.Controls;

#endregion

namespace Bribebex.PTrade.Margin.Views
{
	/// <summary>
	///     卖券还款委托 查询界面
	/// </summary>
	public partial class RepayBeltView : UserControl
	{
		/// <summary>
		///     构造函数
		/// </summary>
		public RepayBeltView()
		{
			// Loads the XAML, an empty Grid, so any content on this screen comes from outside this
			// class.
			InitializeComponent();
		}
	}
}
