/*
 * Code-behind for a user control that calls CheckWindowType again each time the control's size
 * changes.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Shell.Common;

namespace Bribebex.PTrade.Option.Views
{
    /// <summary>
    /// QueryOptionCombExerciseFlowView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryOptionCombExerciseFlowView : UserControl
    {
        public QueryOptionCombExerciseFlowView()
        {
            // The handler runs on every resize, including the first layout pass, so the check
            // follows the control's current size.
            this.SizeChanged += new SizeChangedEventHandler((sender, e) =>
            {
                this.CheckWindowType();
            });

            this.InitializeComponent();
        }
    }
}
