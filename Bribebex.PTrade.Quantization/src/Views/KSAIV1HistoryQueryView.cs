/*
 * Code-behind for a two-tab view that keeps each of its two tab headers at half of the control's
 * width. The constructor loads the markup, which fills the tab fields through Connect, then
 * watches ActualWidth through a property descriptor, because ActualWidth raises no ordinary change
 * event. Loaded re-attaches that watcher and sizes the tabs at once; Unloaded detaches it.
 */
namespace Bribebex.PTrade.Quantization.Views
{
    using Bribebex.WPF.Controls;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public class KSAIV1HistoryQueryView : UserControl, IComponentConnector
    {
        internal CTabItem cTabItem1;
        internal CTabItem cTabItem2;
        private bool _contentLoaded;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KSAIV1HistoryQueryView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent because the width handler writes to the tab fields
            // that the markup load fills.
            this.LocalNewsControl();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LocalNewsControl()
        {
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(UserControl));
            // FromProperty can return null; in that case no width tracking is set up and this
            // class never resizes the tabs.
            if (descriptor != null)
            {
                EventHandler handler = new EventHandler(this.OnActualWidthChanged);
                descriptor.AddValueChanged(this, handler);
                base.Loaded += delegate (object s, RoutedEventArgs args)
                {
                    // Removing before adding keeps exactly one subscription, whether this is the
                    // first Loaded after the constructor's add or a later one after Unloaded.
                    descriptor.RemoveValueChanged(this, handler);
                    descriptor.AddValueChanged(this, handler);
                    // Sizes the tabs now, since the width may not change again after loading.
                    this.OnActualWidthChanged(this, EventArgs.Empty);
                };
                base.Unloaded += delegate (object s, RoutedEventArgs args)
                {
                    descriptor.RemoveValueChanged(this, handler);
                };
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnActualWidthChanged(object sender, EventArgs e)
        {
            // Splits the width evenly: a control 900 units wide gives each tab 450.
            this.cTabItem1.Width = this.ActualWidth / 2.0;
            this.cTabItem2.Width = this.ActualWidth / 2.0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NudgeMediaPosition(object sender, RoutedEventArgs e)
        {
            MediaElement element = (MediaElement) sender;
            element.Position = element.Position.Add(TimeSpan.FromMilliseconds(1.0));
        }

        [MethodImpl(MethodImplOptions.NoInlining), GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri("/Bribebex.PTrade.Quantization;component/views/ksaiv1historyqueryview.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.cTabItem1 = (CTabItem) target;
                    return;

                case 2:
                    this.cTabItem2 = (CTabItem) target;
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
