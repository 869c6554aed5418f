/*
 * Code-behind for a stock pool grid that has a check column ahead of the stock columns.
 * Construction loads the compiled XAML. As WPF parses it, Connect receives each named element with
 * its id and keeps it in the matching field. Once the constructor has returned, the container, the
 * grid, its eight columns and the table view are all reachable from code.
 */
namespace Bribebex.PTrade.Quantization.Views
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    public class KSAIV1StockPoolView : UserControl, IComponentConnector
    {
        /// <summary>
        /// Ids 1 and 2 fill the container and the grid, ids 3 to 10 fill the eight columns from the
        /// check column onward, and id 11 fills the table view.
        /// </summary>
        internal Grid container;
        internal DevExpress.Xpf.Grid.GridControl grid;
        internal DevExpress.Xpf.Grid.GridColumn IsChecked;
        internal DevExpress.Xpf.Grid.GridColumn StockCode;
        internal DevExpress.Xpf.Grid.GridColumn StockName;
        internal DevExpress.Xpf.Grid.GridColumn ChangePct;
        internal DevExpress.Xpf.Grid.GridColumn LastPrice;
        internal DevExpress.Xpf.Grid.GridColumn StrategyCombo;
        internal DevExpress.Xpf.Grid.GridColumn Industry;
        internal DevExpress.Xpf.Grid.GridColumn Region;
        internal DevExpress.Xpf.Grid.TableView view;
        /// <summary>
        /// Set at the start of InitializeComponent so that a second call skips the load.
        /// </summary>
        private bool _contentLoaded;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KSAIV1StockPoolView()
        {
            // All control fields stay null until this call has loaded the markup.
            this.InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining), GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri("/Bribebex.PTrade.Quantization;component/views/ksaiv1stockpoolview.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // The cast for each id must match the element type in the markup, or the load throws
            // InvalidCastException. Unlisted ids only set the loaded flag.
            switch (connectionId)
            {
                case 1:
                    this.container = (Grid) target;
                    return;

                case 2:
                    this.grid = (DevExpress.Xpf.Grid.GridControl) target;
                    return;

                case 3:
                    this.IsChecked = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 4:
                    this.StockCode = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 5:
                    this.StockName = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 6:
                    this.ChangePct = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 7:
                    this.LastPrice = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 8:
                    this.StrategyCombo = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 9:
                    this.Industry = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 10:
                    this.Region = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 11:
                    this.view = (DevExpress.Xpf.Grid.TableView) target;
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
