namespace Bribebex.PTrade.Stock.Advance.Views
{
    using Bribebex.PTrade.Stock.Advance.ViewModels;

    /// <summary>
    /// 可转债套利 - View
    /// </summary>
    public partial class ConvertibleArbitrageView
    {
        #region ---- 构造方法 ----
        /// <summary>
        /// 构造方法
        /// </summary>
        public ConvertibleArbitrageView()
        {
            InitializeComponent();
        }
        #endregion
    }

    /// <summary>
    /// 打板交易参数设置 - View
    /// </summary>
    public partial class GrabTradeConfigView
    {
        #region ---- 构造方法 ----
        /// <summary>
        /// 构造方法
        /// </summary>
        public GrabTradeConfigView()
        {
            InitializeComponent();
        }
        #endregion
    }

    /// <summary>
    /// 打板交易下单确认 - View
    /// </summary>
    public partial class EntrustConfirmView
    {
        #region ---- 构造方法 ----
        /// <summary>
        /// 构造方法
        /// </summary>
        public EntrustConfirmView()
        {
            InitializeComponent();
        }
        #endregion
    }

    /// <summary>
    /// 主股东委托交易 - View
    /// </summary>
    public partial class MajorShareholderEntrustView
    {
        #region ---- 构造方法 ----
        /// <summary>
        /// 构造方法
        /// </summary>
        public MajorShareholderEntrustView()
        {
            InitializeComponent();
        }
        #endregion
    }

    /// <summary>
    /// 主股东委托交易 添加计划 - View
    /// </summary>
    public partial class MajorShareholderAddPlanView
    {
        #region ---- 构造方法 ----
        /// <summary>
        /// 构造方法
        /// </summary>
        public MajorShareholderAddPlanView()
        {
            InitializeComponent();
        }
        #endregion
    }

    /// <summary>
    /// 追板交易 设置配置模板 - View
    /// </summary>
    public partial class ChaseLimitUpParaTemplateView
    {
        #region ---- 构造方法 ----
        /// <summary>
        /// 构造方法
        /// </summary>
        public ChaseLimitUpParaTemplateView()
        {
            InitializeComponent();
        }
        #endregion
    }

    /// <summary>
    /// 主股东委托交易 - 股票代码界面
    /// </summary>
    public partial class MajorShareholderStockCodeAddView
    {
        #region ---- 构造方法 ----
        /// <summary>
        /// 构造方法
        /// </summary>
        public MajorShareholderStockCodeAddView()
        {
            InitializeComponent();
        }
        #endregion
    }
    /// <summary>
    /// 分账户交易 添加账户 - View
    /// </summary>
    public partial class MulAccountAddAccountView
    {
        #region ---- 构造方法 ----
        /// <summary>
        /// 构造方法
        /// </summary>
        public MulAccountAddAccountView()
        {
            InitializeComponent();
        }
        #endregion
    }

    /// <summary>
    /// 分账户交易 添加分组 - View
    /// </summary>
    public partial class MulAccountAddGroupView
    {
        #region ---- 构造方法 ----
        /// <summary>
        /// 构造方法
        /// </summary>
        public MulAccountAddGroupView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
