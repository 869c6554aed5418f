/*
 * Exports a non-shared plugin, so each import gets its own instance. The plugin holds a text
 * string and copies it into an AvalonEdit editor when its view opens.
 */
using ICSharpCode.AvalonEdit;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;


namespace Bribebex.PTrade.Quantization.ViewModels
{

    [Export("PopQuantizationTextEditorViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PopQuantizationTextEditorViewModel : Bribebex.PTrade.Core.Plugin
    {
        private TextEditor textEditor;

        public PopQuantizationTextEditorViewModel()
        {
            
        }


        public string TextContent
        {
            get { return GetValue(() => TextContent); }
            set { SetValue(() => TextContent, value); }
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // The editor is looked up by the name tb_content only after base.OnOpened, so View
            // must be set by then.
            textEditor = VisualTreeOper.FindFirstVisualChild<TextEditor>(View, "tb_content");
            if (textEditor != null)
            {
                if (TextContent != null)
                {
                    // Text is appended after any existing content. TextContent is pushed into the
                    // editor only here, so changes made after opening are not copied by this
                    // class.
                    textEditor.AppendText(TextContent);
                }
            }
        }
    }
}
