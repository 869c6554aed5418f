/*
 * WPF user control whose only behaviour is loading its XAML-defined layout.
 */
#region using...

using System.Windows.Controls;

#endregion

namespace Bribebex.PTrade.Margin.Views
{
	/// <summary>
	///     融资融券标的证券查询
	/// </summary>
	public partial class QueryMarglorneVexView : UserControl
	{
		public QueryMarglorneVexView()
		{
			// Builds the XAML content; named elements are usable only after this call.
			InitializeComponent();
		}
	}
}
