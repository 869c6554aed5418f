/*
 * Shows a strategy's Python source read-only: when opened, it finds the view's code editor, sets
 * it up for ".py", and copies StrategyCode into it once.
 */
using System;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using QUABERIX.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 策略Pyton代码查看
    /// </summary>
    [Export("QuantizationStrategyCodeEditorViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationStrategyCodeEditorViewModel : Plugin
    {
        /// <summary>
        ///  构造函数
        /// </summary>
        public QuantizationStrategyCodeEditorViewModel()
        {
        }

        /// <summary>
        /// 页面打开时
        /// </summary>
        public override void OnOpened()
        {
            // Looks for the editor named "StrategyCodeEditor" in the view's visual tree; if it is
            // not found, nothing else happens.
            _codeEditor = VisualTreeOper.FindFirstVisualChild<QUABERIX.Tool.CodeEditor.CodeEditor>(View, "StrategyCodeEditor");
            if(_codeEditor!=null)
            {
                try
                {
                    // The editor is initialized for Python before the text is assigned, and is
                    // then made read-only.
                    _codeEditor.Initialize(".py");
                    _codeEditor.Text = StrategyCode;
                    _codeEditor.TextEditor.IsReadOnly = true;

                }
                catch (Exception)
                {

                }
            }                           
        }

        /// <summary>
        /// 策略Pyton代码
        /// </summary>
        public string StrategyCode
        {
            get
            {
                return GetValue(() => StrategyCode);
            }
            set
            {
                // Changes made after OnOpened are not copied into the editor by this code.
                SetValue(() => StrategyCode, value);
            }
        }

        #region Members
        /// <summary>
        /// 策略Pyton代码编辑器
        /// </summary>
        private QUABERIX.Tool.CodeEditor.CodeEditor _codeEditor;
        #endregion
    }
}
