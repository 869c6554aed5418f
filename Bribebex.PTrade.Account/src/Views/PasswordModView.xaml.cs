/*
 * Code-behind for a user control whose constructor only loads the content declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Account.Views
{
    /// <summary>
    /// Interaction logic for PasswordModView.xaml
    /// </summary>
    public partial class PasswordModView : UserControl
    {
        public PasswordModView()
        {
            InitializeComponent();
        }
    }
}
