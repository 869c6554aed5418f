namespace Bribebex.PTrade.Stock.Views
{
    using System.Windows.Controls;

    /// <summary>QueryLimitInfoView.xaml 的交互逻辑</summary>
    public partial class QueryLimitInfoView : UserControl
    {
        #region Constructors/Destructors

        /// <summary>Initializes a new instance of the <see cref="QueryLimitInfoView"/> class.</summary>
        public QueryLimitInfoView()
        {
            // Creates both grids, the main one and the KCXP one, stacked in the same cell; every
            // named field is null until this call returns.
            this.InitializeComponent();
        }


        #endregion
    }
}
