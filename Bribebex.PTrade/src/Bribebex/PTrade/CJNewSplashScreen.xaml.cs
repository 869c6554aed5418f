/*
 * Startup splash window that, once loaded, takes a progress-bar animation and two tip fade
 * storyboards from its resources, fills a tip list chosen by the ClientName app setting, and shows
 * one random tip. Window_Loaded must run before SetProgressState, because that method uses the
 * animation fields the handler fills, without a null check. UpdateTip keeps lastTip across calls
 * so the same tip is not drawn twice in a row. CloseSplashScreen can be called from any thread
 * because it passes the close to the window's dispatcher. A DevExpress editor localizer subclass
 * sits alongside the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Core;
using Bribebex.Core;

namespace Bribebex.PTrade
{
    /// <summary>
    /// CJNewSplashScreen.xaml 的交互逻辑
    /// </summary>
    public partial class CJNewSplashScreen : Window, ISplashScreen
    {
        /// <summary>
        /// Last tip shown; UpdateTip draws again while the random pick equals this, so two calls in
        /// a row show different text.
        /// </summary>
        private string lastTip;
        private List<string> tips;
        private int tipIndex;
        private Storyboard _tipFadeOutStoryboard;
        private Storyboard _tipFadeInStoryboard;
        /// <summary>
        /// Bar storyboard and its first child animation, both assigned in Window_Loaded and null
        /// until then.
        /// </summary>
        Storyboard _storyBoard;
        DoubleAnimation _doubleAnimation;
        private double _progressValue;
        public CJNewSplashScreen()
        {
            InitializeComponent();
        }

        public void CloseSplashScreen()
        {
            // Invoke runs synchronously on the UI thread, so a background caller blocks until the
            // window has closed.
            Dispatcher.Invoke(new Action(delegate
            {
                this.Close();
            }));
        }

        public void Progress(double value)
        {
        }

        private void UpdateTip()
        {
            // ShowTips defaults to true when unset; turning it off hides the tip block and skips
            // picking altogether.
            if (!SettingsManager.Get<bool>("ShowTips", true))
            {
                TipTextBlock.Visibility = Visibility.Collapsed;
                return;
            }

            // Tips defaults to false, so unless that setting is on, the tip text is left as it is.
            if (!SettingsManager.Get<bool>("Tips", false))
            {
                return;
            }
            Random r;
            string tip;

            do
            {
                // Each pass seeds a fresh Random from a new Guid's hash instead of drawing from
                // one shared generator.
                r = new Random(Guid.NewGuid().GetHashCode());

                // Next(Count) yields an index from 0 to Count - 1; with three tips the index is 0,
                // 1 or 2.
                var index = r.Next(tips.Count);
                tip = tips[index];

            } while (tip == lastTip);

            lastTip = tip;
            TipTextBlock.Text = tip;
            // Fade-in begins only after the new text is set, so it animates the chosen tip.
            _tipFadeInStoryboard.Begin();
        }

        public void SetProgressState(bool isIndeterminate)
        {
            // Stops any previous run before the target width is changed and the storyboard is
            // restarted from From = 0.
            _storyBoard.Stop();
            ProgressBar.IsIndeterminate = false;
            // Target is three quarters of the bar's current width: an ActualWidth of 400 gives 400
            // - 100 = 300. ActualWidth is 0 before layout, which makes the target 0.
            _doubleAnimation.To = this.ProgressBar.ActualWidth - this.ProgressBar.ActualWidth / 4;
            _storyBoard.Begin();
            ProgressBar.IsIndeterminate = true;
        }

        private void ProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // FindResource throws if moveProgressBar is not found, and the cast below expects the
            // storyboard's first child to be a DoubleAnimation.
            this._storyBoard = (Storyboard)base.FindResource("moveProgressBar");
            this._doubleAnimation = (DoubleAnimation)this._storyBoard.Children[0];
            // With FillBehavior.Stop the animated property returns to its base value when the
            // storyboard finishes, instead of holding the end value.
            this._storyBoard.FillBehavior = FillBehavior.Stop;
            _doubleAnimation.From = 0.0;
            _tipFadeOutStoryboard = (Storyboard)FindResource("Tip.FadeOut");
            _tipFadeInStoryboard = (Storyboard)FindResource("Tip.FadeIn");

            this.tips = new List<string>();
            this.tipIndex = 0;
            // ClientName from the app config picks the tip set; a missing key gives null and falls
            // through to the else branch.
            string appName = System.Configuration.ConfigurationManager.AppSettings["ClientName"];
            if (appName != null && appName.Contains("belrelin"))
            {
                // The tip block is collapsed before the list is filled; UpdateTip only ever sets
                // Visibility to Collapsed, never back to visible.
                this.TipTextBlock.Visibility = Visibility.Collapsed;
                this.tips.Add("利用经过20多年验证的专利技术，");
                this.tips.Add("为证券公司打造定制设计的证券交易平台系统.");
                this.tips.Add("按需订制建设，功能和架构灵活优化");
                this.tips.Add("分析催生新策略，开发优化快捷高效");
                this.tips.Add("自定义UI，更容易形成单位特有的风格");
                this.tips.Add("海量历史数据，清洗优化存储", 4);
                this.tips.Add("技术拓新年，稳定有保障", 4);
                this.tips.Add("强大的数据源，让数据更精准", 4);
                this.tips.Add("多种接口信号方式丰富多样", 4);
                this.tips.Add("憎手可创，VCP，");
                this.tips.Add("基础+较高封装的白盒子，给予充分的自由度，而且有专人定制建设，");
                this.tips.Add("五个统一", 4);
                this.tips.Add("定制化功能", 4);
                this.tips.Add("UI风格高度可定制", 4);
                this.tips.Add("多线程基础平台",4);
                this.tips.Add("历史数据回测", 4);
                this.tips.Add("清晰的产品说明", 4);
                this.tips.Add("基于跨平台开发的天然技术优势", 4);
                this.tips.Add("基于WPF开发的不二选择", 4);
                this.tips.Add("多语言支持", 4);
                this.tips.Add("高性能极速部署,启动", 4);
                this.tips.Add("多种交易方式",4);
                this.tips.Add("多行情服务器",4);
                this.tips.Add("证券交易所设计",4);
                this.tips.Add("金融、财务专家设计",4);
                this.tips.Add("金融数据源设计",4);
                this.tips.Add("实时资金财务分析核算",4);
                this.tips.Add("交易风险管理",4);
                this.tips.Add("行情展示和波动风险提示",4);
                this.tips.Add("B/S界面,强大的技术团队.");

            }
            else 
            {
                this.tips.Add("使用前请先阅读用户协议", 4);
                this.tips.Add("1. 行情超市：由火星盈佳科技有限公司(以下称 “本公司”)提供一站式 跨市场金融行情资源聚合服务，帮助客户通过统一的入口方便、快捷、安全地接收金融行情资源服务。", 4);
                this.tips.Add("2、本公司在提供行情超市服务投资过程中，以合理商业能力保护客户提交的个人资料和交易保密，采取加密技术进行传输。但在技术上无法确保 100%安全。客户同意本公司可依靠客户提供的资料、进行投资决策。本公司并不保证行情资料、其它数据和通讯的准确性、完整性、及时性或可依赖性。通信故障、电脑及通讯设备失灵、系统停机维修等，均可能导致服务中断或投资-|--延误。除非因本公司的疏忽或恶意行为造成的，本公司无须承担由此给投资所造成损失的责任。" , 4);
                this.tips.Add("3、 接受金融服务需要支付费用和金融服务费用，故，客户须支付与金融投资软件相关的费用。对于金融投资软件收费，本公司可依其商业判断选择与证券公司（或经纪商）分享或收取互动资讯费(或金融服务费等) 。 本公司保留随时修改收费标准的权利。", 4);
            }

            // Runs after the list is filled so that the random pick in UpdateTip has entries to
            // choose from.
            UpdateTip();
        }

        private void TipFadeOut_Completed(object sender, EventArgs e)
        {
        }
    }

    /// <summary>
    /// 本地化
    /// </summary>
    public class CustomEditorLocalizer : DevExpress.Xpf.Editors.EditorLocalizer
    {
        /// <summary>
        /// Overrides without calling the base method, so this class adds no editor strings to the
        /// table.
        /// </summary>
        protected override void PopulateStringTable()
        {
        }
    }
}
