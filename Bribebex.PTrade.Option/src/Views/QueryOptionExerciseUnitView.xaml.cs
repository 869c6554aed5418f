using System.Windows.Controls;

namespace Bribebex.PTrade.Option.Views
{
    /// <summary>
    /// 可行权单元
    /// </summary>
    public partial class QueryOptionExerciseUnitView : UserControl
    {
        public QueryOptionExerciseUnitView()
        {
            InitializeComponent();
        }
    }
}
