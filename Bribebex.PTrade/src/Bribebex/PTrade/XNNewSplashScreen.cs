namespace Bribebex.PTrade
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using DevExpress.Xpf.Core;

    public class XNNewSplashScreen : Window, ISplashScreen, IComponentConnector
    {
        string currentTip;
        List<string> tips;
        int tipIndex;
        Storyboard showingStoryboard;
        Storyboard highlightedStoryboard;
        Storyboard hidingStoryboard;
        DoubleAnimation determinateAnimation;
        double progressStep;

        internal Grid MainGrid;
        internal ImageBrush BackgroundBrush;
        internal ItemsControl TitleTBlock;
        internal ItemsControl SmallTitleTBlock;
        internal TextBlock TipTextBlock;
        internal ProgressBar ProgressBar;

        bool contentLoaded;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XNNewSplashScreen()
        {
            progressStep = 20.0;
            this.InitializeComponent();
            this.InitializeTips();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CloseSplashScreen()
        {
            this.hidingStoryboard.Begin();
            this.showingStoryboard.Stop();
            this.highlightedStoryboard.Stop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Progress(double value)
        {
            if (this.ProgressBar.IsIndeterminate)
            {
                this.determinateAnimation.From = new double?(this.ProgressBar.Value);
                this.determinateAnimation.To = new double?(value);
                this.showingStoryboard.Begin();
            }
            else
            {
                this.ProgressBar.Value = value;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitializeTips()
        {
            this.tips = new List<string>
            {
                "Initializing...",
                "Loading resources...",
                "Applying skin templates...",
                "Preparing your trading environment..."
            };
            this.tipIndex = new Random().Next(0, this.tips.Count);
            this.currentTip = this.tips[this.tipIndex];
            this.TipTextBlock.Text = "Tip: " + this.currentTip;
            this.showingStoryboard = (this.FindResource("IndeterminateShowingStateAnimation") as Storyboard);
            this.highlightedStoryboard = (this.FindResource("IndeterminateHighlightedStateAnimation") as Storyboard);
            this.hidingStoryboard = (this.FindResource("HidingAnimation") as Storyboard);
            this.determinateAnimation = (this.FindResource("DeterminateAnimation") as DoubleAnimation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetProgressState(bool isIndeterminate)
        {
            this.ProgressBar.IsIndeterminate = isIndeterminate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnProgressValueChanged(object e, RoutedPropertyChangedEventArgs<double> i)
        {
            if (i.NewValue > 30.0)
            {
                this.TipTextBlock.Text = "Tip: " + (this.tips[this.tipIndex + 1 & this.tips.Count - 1] = "Applying skin settings...");
            }

            if (i.NewValue > 70.0)
            {
                this.TipTextBlock.Text = "Tip: " + (this.tips[this.tipIndex + 1 & this.tips.Count - 1] = "Preparing your home page...");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnDragMouseDown(object e, MouseButtonEventArgs i)
        {
            this.DragMove();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            Application.LoadComponent(this, new Uri("/PTrade;component/XNNewSplashScreen.xaml", UriKind.Relative));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnCloseClick(object e, RoutedEventArgs i)
        {
            this.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnWindowClosed(object e, EventArgs i)
        {
        }
    }
}
