namespace Bribebex.PTrade.Stock.Advance.Views
{
    using Bribebex.PTrade.Stock.Advance.ViewModels;

    /// <summary>
    /// 打板交易 - View
    /// </summary>
    public partial class GrabTradeView
    {
        #region ---- 构造方法 ----
        /// <summary>
        /// 构造方法
        /// </summary>
        public GrabTradeView()
        {
            InitializeComponent();

            // The handler is attached after InitializeComponent, so it only reacts to DataContext
            // assignments made from this point on.
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Picks the font sizes once per DataContext change. Later changes to IsEnableBigFontSize
        /// on the same view model do not reach these resources until the DataContext is set again.
        /// </summary>
        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext, or one of another type, leaves whatever sizes were last written
            // in place.
            var viewModel = DataContext as GrabTradeViewModel;
            if (viewModel != null) {
                // The big-font set raises each key: CommonFontSize goes from 12 to 16,
                // CommonFontSize12 from 10 to 13, and CommonFontSize13 from 18 to 24.
                if(viewModel.IsEnableBigFontSize)
                {
                    // These writes go to this control's own Resources, so they override same-named
                    // keys from outer dictionaries only for lookups made inside this view.
                    Resources["CommonFontSize"] = 16d;
                    Resources["CommonFontSize12"] = 13d;
                    Resources["CommonFontSize13"] = 24d;
                }
                else
                {
                    // The normal set is written explicitly, so switching back from the big-font
                    // set restores these sizes rather than keeping the larger ones.
                    Resources["CommonFontSize"] = 12d;
                    Resources["CommonFontSize12"] = 10d;
                    Resources["CommonFontSize13"] = 18d;
                }

            }
        }
        #endregion
    }
}
