/*
 * Code-behind for a two-tab strategy pool view that holds a grid with a check column, an ID column
 * and a name column, and keeps each tab header at half the control's width. Construction loads the
 * markup, whose named elements arrive through Connect. It then attaches a width watcher through a
 * property descriptor; Loaded refreshes that watcher and Unloaded removes it.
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

    public class KSAIV1StrategyPoolView : UserControl, IComponentConnector
    {
        /// <summary>
        /// Connect fills these fields in markup order: cTabItem1, the container, the grid, three
        /// columns, the table view, and last cTabItem2.
        /// </summary>
        internal CTabItem cTabItem1;
        internal Grid container;
        internal DevExpress.Xpf.Grid.GridControl grid;
        internal DevExpress.Xpf.Grid.GridColumn IsChecked;
        internal DevExpress.Xpf.Grid.GridColumn StrategyID;
        internal DevExpress.Xpf.Grid.GridColumn StrategyName;
        internal DevExpress.Xpf.Grid.TableView view;
        internal CTabItem cTabItem2;
        private bool _contentLoaded;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KSAIV1StrategyPoolView()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, since the width handler writes to both tab fields.
            this.LocalNewsControl();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LocalNewsControl()
        {
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(UserControl));
            if (descriptor != null)
            {
                // Each line here builds a new delegate over the same method. Delegates with the
                // same target and method compare equal, so the removals below match this
                // subscription.
                descriptor.AddValueChanged(this, new EventHandler(this.OnActualWidthChanged));
                this.Loaded += (s, e) =>
                {
                    descriptor.RemoveValueChanged(this, new EventHandler(this.OnActualWidthChanged));
                    // Removing first keeps a single subscription across repeated Loaded events.
                    descriptor.AddValueChanged(this, new EventHandler(this.OnActualWidthChanged));
                    // Applies the current width immediately rather than waiting for a change.
                    this.OnActualWidthChanged(this, EventArgs.Empty);
                };
                // Detached while unloaded; the next Loaded attaches it again.
                this.Unloaded += (s, e) => descriptor.RemoveValueChanged(this, new EventHandler(this.OnActualWidthChanged));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnActualWidthChanged(object sender, EventArgs e)
        {
            // Halves the width for each tab, so a control 640 units wide gives two tabs of 320.
            this.cTabItem1.Width = this.ActualWidth / 2.0;
            this.cTabItem2.Width = this.ActualWidth / 2.0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NudgeMediaPosition(object sender, RoutedEventArgs e)
        {
            MediaElement element = (MediaElement) sender;
            element.Position = element.Position.Add(TimeSpan.FromMilliseconds(1.0));
        }

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri("/Bribebex.PTrade.Quantization;component/views/ksaiv1strategypoolview.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // Ids 1 and 8 are the two tabs and ids 2 to 7 are the grid parts between them. Any
            // other id only sets the loaded flag.
            switch (connectionId)
            {
                case 1:
                    this.cTabItem1 = (CTabItem) target;
                    return;

                case 2:
                    this.container = (Grid) target;
                    return;

                case 3:
                    this.grid = (DevExpress.Xpf.Grid.GridControl) target;
                    return;

                case 4:
                    this.IsChecked = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 5:
                    this.StrategyID = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 6:
                    this.StrategyName = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 7:
                    this.view = (DevExpress.Xpf.Grid.TableView) target;
                    return;

                case 8:
                    this.cTabItem2 = (CTabItem) target;
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
