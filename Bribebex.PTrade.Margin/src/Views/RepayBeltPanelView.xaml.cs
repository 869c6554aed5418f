#region using...

using System.Windows.Controls;

#endregion

namespace Bribebex.PTrade.Margin.Views
{
	/// <summary>
	/// 卖券还款委托操作面板
	/// </summary>
	public partial class RepayBeltPanelView : UserControl
	{
		/// <summary>
		/// 基础类的构造函数
		/// </summary>
		public RepayBeltPanelView()
		{
			// Loads the XAML and creates EntrustPropCBox; the field stays null until this call
			// returns.
			this.InitializeComponent();
		}
	}
}
