/*
 * Shows a strategy's description text in a code-editor control when the view opens.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using ICSharpCode.AvalonEdit;
using QUABERIX.Core;
using Bribebex.WPF.Controls;
using QUABERIX.Engine.BackTesting;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("StrategyMallExplainViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StrategyMallExplainViewModel : Plugin
    {
        private TextEditor TBoxTextEditor;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategyMallExplainViewModel()
            : base()
        {
        }


        #region 事件

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            // The editor is filled only here, from StrategyIntroduce, and setting the property
            // later does not touch the editor, so the property must be set before the view opens.
            // The view must also contain an editor with this name, because the result is used
            // directly.
            TBoxTextEditor = VisualTreeOper.FindFirstVisualChild<TextEditor>(this.View, SR.StrategyMallTBoxTextEditor);
            TBoxTextEditor.Clear();
            TBoxTextEditor.AppendText(StrategyIntroduce);

            
        }

        public string StrategyIntroduce
        {
            get { return GetValue(() => StrategyIntroduce); }
            set { SetValue(() => StrategyIntroduce, value); }
        }

        #endregion




    }
}
