/*
 * Hosts a strategy's parameters through the Strategy dependency property, which the panel's XAML
 * can bind to. Its change callback is empty, so assigning a new strategy runs no code in this
 * class; any refresh comes from bindings alone.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;

namespace Bribebex.PTrade.Stock.Advance.Controls
{
    /// <summary>
    /// StrategyParameterPanel.xaml 的交互逻辑
    /// </summary>
    public partial class StrategyParameterPanel : UserControl
    {
        public static readonly DependencyProperty StrategyProperty =
            DependencyProperty.Register("Strategy", typeof(IStrategy),
                typeof(StrategyParameterPanel),
                new PropertyMetadata(HandlerStrategyChanged));
        public IStrategy Strategy
        {
            get { return (IStrategy)GetValue(StrategyProperty); }
            set { SetValue(StrategyProperty, value); }
        }

        /// <summary>
        /// Any reaction to a changed strategy, such as rebuilding parameter fields, would go here.
        /// </summary>
        static void HandlerStrategyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public StrategyParameterPanel()
        {
            InitializeComponent();
        }
    }
}
