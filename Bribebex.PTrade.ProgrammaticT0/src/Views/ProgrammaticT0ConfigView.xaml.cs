/*
 * Window code-behind, derived from CWindow, whose only logic is loading its paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.ProgrammaticT0.Views
{
    /// <summary>
    /// ProgrammaticT0ConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class ProgrammaticT0ConfigView : CWindow
    {
        public ProgrammaticT0ConfigView()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
