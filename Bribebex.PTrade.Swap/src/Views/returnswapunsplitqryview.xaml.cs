/*
 * Code-behind for the unsplit query view; the constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Converters;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Swap.Views
{
    public partial class ReturnSwapUnSplitQryView : UserControl
    {
        public ReturnSwapUnSplitQryView()
        {
            InitializeComponent();
        }
    }
}
