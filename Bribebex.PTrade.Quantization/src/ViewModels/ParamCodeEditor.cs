/*
 * Holds the state behind a parameter code editor window: a title and the Python code editor view
 * model it hosts. Both are stored through the base class's GetValue and SetValue calls, not
 * through fields declared here.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels {
    public class ParamCodeEditor : BindableBase {

        //
        // 摘要:
        //     窗口标题
        public string Header {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => Header); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => Header, value); }
        }

        //
        // 摘要:
        //     代码编辑器插件界面
        public PythonCodeEditorViewModel CodeEditorPlugin {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetValue(() => CodeEditorPlugin); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetValue(() => CodeEditorPlugin, value); }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ParamCodeEditor() {
        }
    }
}
