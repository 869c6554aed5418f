/*
 * Code-behind that only loads a compiled markup resource into the control when it is constructed.
 * The flag checked first makes later calls to InitializeComponent do nothing.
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

    public class KSAIV1NewShareShellView : UserControl, IComponentConnector
    {
        private bool _contentLoaded;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KSAIV1NewShareShellView()
        {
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
            Uri resourceLocator = new Uri("/Bribebex.PTrade.Quantization;component/views/ksaiv1newsharepaperstockpoolview.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode, MethodImpl(MethodImplOptions.NoInlining), EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // The markup names no elements for this class, so any id only records that the content
            // is loaded.
            this._contentLoaded = true;
        }
    }
}
