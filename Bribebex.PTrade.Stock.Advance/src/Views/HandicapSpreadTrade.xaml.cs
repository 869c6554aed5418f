/*
 * Code-behind for nine WPF views, each a partial class whose constructor only calls
 * InitializeComponent, the method generated from its paired XAML that loads the markup and
 * connects its named elements. Five derive from UserControl, so they are placed inside other
 * content; four derive from CWindow. No state is shared and no logic is written here.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// HandicapSpreadTrade.xaml 的交互逻辑
    /// </summary>
    public partial class HandicapSpreadTradeView : UserControl
    {
        public HandicapSpreadTradeView()
        {
            // InitializeComponent must run before anything touches a named element, because those
            // fields stay null until the markup is loaded.
            InitializeComponent();
        }
    }
    /// <summary>
    /// 盘口扫单视图
    /// </summary>
    public partial class HandicapSweepView : UserControl
    {
        public HandicapSweepView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// 盘口扫单操盘设置视图
    /// </summary>
    public partial class HandicapSweepConfigView : Bribebex.WPF.Controls.CWindow
    {
        public HandicapSweepConfigView()
        {
            // The base class here must match the root element of the paired XAML, or the generated
            // partial class will not compile.
            InitializeComponent();
        }
    }

    /// <summary>
    /// 盘口对敲操盘设置视图
    /// </summary>
    public partial class HandicapSpreadTradeConfigView : Bribebex.WPF.Controls.CWindow
    {
        public HandicapSpreadTradeConfigView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// 可转债自动套利参数设定视图
    /// </summary>
    public partial class ConvertibleAutoArbitrageParaTemplateView : Bribebex.WPF.Controls.CWindow
    {
        public ConvertibleAutoArbitrageParaTemplateView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// 追封涨停两次设置视图
    /// </summary>
    public partial class ChaseLimitUpTwoConfigView : Bribebex.WPF.Controls.CWindow
    {
        public ChaseLimitUpTwoConfigView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// 追封涨停两次视图
    /// </summary>
    public partial class ChaseLimitUpTwoView : UserControl
    {
        public ChaseLimitUpTwoView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// 追封涨停视图
    /// </summary>
    public partial class ChaseLimitUpView : UserControl
    {
        public ChaseLimitUpView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// 可转债自动套利视图
    /// </summary>
    public partial class ConvertibleAutoArbitrageView : UserControl
    {
        public ConvertibleAutoArbitrageView()
        {
            // A view with no matching XAML x:Class has no generated InitializeComponent, so this
            // call would not compile.
            InitializeComponent();
        }
    }
}
