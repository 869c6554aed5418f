/*
 * Shows backtest content detail items bound through DataSource and offers OpenCommand, which opens
 * a modal strategy parameter window in query mode for one item. The command is built when the
 * template is applied.
 */
using TORREBEX.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using TORREBEX.WPF.Core;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using QUABERIX.Core;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit;

namespace Bribebex.PTrade.SmartInvest
{
    public class BackTestConentDetail : ComponentBase
    {
        public BackTestConentDetail()
        {
            
        }

        static BackTestConentDetail()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BackTestConentDetail), new FrameworkPropertyMetadata(typeof(BackTestConentDetail)));
        }

        /// <summary>
        /// The default collection in the metadata is one instance shared by every control that
        /// never sets DataSource.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
           DependencyProperty.Register("DataSource", typeof(ObservableCollection<ContentDetailVm>), typeof(BackTestConentDetail), new PropertyMetadata(new ObservableCollection<ContentDetailVm>()));
        [Browsable(true)]
        [Description("DataSource")]
        public ObservableCollection<ContentDetailVm> DataSource
        {
            get { return (ObservableCollection<ContentDetailVm>)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public static readonly DependencyProperty OpenCommandProperty =
         DependencyProperty.Register("OpenCommand", typeof(ICommand), typeof(BackTestConentDetail));
        [Browsable(true)]
        [Description("OpenCommand")]
        public ICommand OpenCommand
        {
            get { return (ICommand)GetValue(OpenCommandProperty); }
            set { SetValue(OpenCommandProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Built in OnApplyTemplate, so it replaces any bound OpenCommand each time the
            // template is applied.
            OpenCommand = new RelayCommand<ContentDetailVm>(vm =>
            {
                // When IsVisibleStrategyModel is 0, the command does nothing.
                if (AIRobotContext.IsVisibleStrategyModel == 0)
                {
                    return;//不显示参数
                }
                //弹出参数设置
                bool v;
                // The window constructor reports through its out argument whether the window
                // should be shown. It is owned by the main window and is shown centered and modal
                // only when that flag is true; otherwise it is never displayed.
                var win = new PopStrategyModelParamSetting(vm.ModelId, vm.FactorId, AIRobotOperation.Query, out v);
                win.Owner = QuaberixContext.MainWidow;
                if (v)
                {
                    win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                    win.ShowDialog();
                }
                
            });
        }
    }
}
