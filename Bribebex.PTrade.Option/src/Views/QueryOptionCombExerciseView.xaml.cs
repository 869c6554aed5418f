/*
 * Code-behind for a user control that, on every resize, sizes the combgrid element to the control
 * and then calls CheckWindowType.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Shell.Common;

namespace Bribebex.PTrade.Option.Views
{
    /// <summary>
    /// QueryOptionCombExerciseView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryOptionCombExerciseView : UserControl
    {
        public QueryOptionCombExerciseView()
        {
            this.SizeChanged += new SizeChangedEventHandler((sender, e) =>
            {
                // combgrid takes 40% of the control's height and its full width. For example, an
                // ActualHeight of 500 gives combgrid a Height of 200.
                this.combgrid.Height = this.ActualHeight * 0.4;
                this.combgrid.Width = this.ActualWidth;

                this.CheckWindowType();
            });

            this.InitializeComponent();
        }
    }
}
