/*
 * Code-behind for a view with no named elements. The constructor loads its compiled markup once,
 * guarded by a flag, and Connect never stores a control, so every id only sets that flag.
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

    public class KSAIV1MainView : UserControl, IComponentConnector
    {
        private bool _contentLoaded;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KSAIV1MainView()
        {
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
            Uri resourceLocator = new Uri("/Bribebex.PTrade.Quantization;component/views/ksaiv1mainview.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // The markup names no elements, so there is nothing to store, and any id just marks
            // the content as loaded.
            this._contentLoaded = true;
        }
    }
}
