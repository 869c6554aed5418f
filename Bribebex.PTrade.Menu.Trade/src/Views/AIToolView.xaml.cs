/*
 * Code-behind for the AI tool menu that gives the view a new AIToolViewModel as its binding
 * context.
 */
using System.Windows;


using Bribebex.PTrade.Menu.Trade.ViewModels;

namespace Bribebex.PTrade.Menu.Trade.Views
{
    /// <summary>
    /// Interaction logic for AIToolView.xaml
    /// </summary>
    public partial class AIToolView : TORREBEX.WPF.Controls.HsMenuBase
    {
        public AIToolView()
        {
            InitializeComponent();
            DataContext = new AIToolViewModel();
        }
    }
}
