using System.Windows.Forms.Integration;
using ScintillaNET;

namespace QFormulaTool
{
    /// <summary>承载公式代码编辑器（WinForms 的 Scintilla）的边框。</summary>
    public class Border : System.Windows.Controls.Border
    {
        public Border()
        {
            Scintilla = new Scintilla();
            Child = new WindowsFormsHost { Child = Scintilla };
        }

        public Scintilla Scintilla { get; private set; }
    }
}
