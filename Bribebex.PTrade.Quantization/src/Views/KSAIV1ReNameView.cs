/*
 * Code-behind for a window based on CWindow whose constructor loads its compiled markup once. It
 * stores no named elements, so Connect only sets the loaded flag.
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
    using System.Windows.Markup;

    public class KSAIV1ReNameView : CWindow, IComponentConnector
    {
        private bool _contentLoaded;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KSAIV1ReNameView()
        {
            // The flag makes this a one-time load, so a later call to InitializeComponent returns
            // at once.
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
            Uri resourceLocator = new Uri("/Bribebex.PTrade.Quantization;component/views/ksaiv1renameview.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }
    }
}
