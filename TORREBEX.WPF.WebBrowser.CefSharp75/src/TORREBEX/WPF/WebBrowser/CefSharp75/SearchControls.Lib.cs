/*
 * Code-behind for the SearchControls user control; the constructor only loads its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;
namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
	public partial class SearchControls : UserControl
	{
		public SearchControls()
		{
			InitializeComponent();
		}
	}
}
