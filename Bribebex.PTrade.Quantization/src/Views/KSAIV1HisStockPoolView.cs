/*
 * Code-behind for a stock pool view built around a DevExpress grid. The constructor loads the
 * compiled XAML, and while WPF parses that markup it calls Connect once for each named element, so
 * each grid, column and table view ends up in its field. Code elsewhere in the class can use these
 * fields only after InitializeComponent has run.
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

    public class KSAIV1HisStockPoolView : UserControl, IComponentConnector
    {
        /// <summary>
        /// Connect fills this field with id 1. Ids 2 to 11 fill the grid, its eight columns and its
        /// table view in declaration order, so the field list mirrors the markup.
        /// </summary>
        internal Grid container;
        internal DevExpress.Xpf.Grid.GridControl grid;
        internal DevExpress.Xpf.Grid.GridColumn StockCode;
        internal DevExpress.Xpf.Grid.GridColumn StockName;
        internal DevExpress.Xpf.Grid.GridColumn ChangePct;
        internal DevExpress.Xpf.Grid.GridColumn OpenPrice;
        internal DevExpress.Xpf.Grid.GridColumn LastPrice;
        internal DevExpress.Xpf.Grid.GridColumn StrategyCombo;
        internal DevExpress.Xpf.Grid.GridColumn Industry;
        internal DevExpress.Xpf.Grid.GridColumn Region;
        internal DevExpress.Xpf.Grid.TableView view;
        /// <summary>
        /// Guards against loading the markup twice. It is set before the load starts, and Connect
        /// also sets it for any id it does not list.
        /// </summary>
        private bool _contentLoaded;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KSAIV1HisStockPoolView()
        {
            // This must run first, because every control field is null until it returns.
            this.InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri("/Bribebex.PTrade.Quantization;component/views/ksaiv1hisstockpoolview.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never), MethodImpl(MethodImplOptions.NoInlining), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // Each id matches one named element in the markup, in document order. An id outside 1
            // to 11 falls through and only sets the loaded flag.
            switch (connectionId)
            {
                case 1:
                    this.container = (Grid) target;
                    return;

                case 2:
                    this.grid = (DevExpress.Xpf.Grid.GridControl) target;
                    return;

                case 3:
                    this.StockCode = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 4:
                    this.StockName = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 5:
                    this.ChangePct = (DevExpress.Xpf.Grid.GridColumn) target;
                    return;

                case 6:
                    this.OpenPrice = (DevExpress.Xpf.Grid.GridColumn) target;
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
