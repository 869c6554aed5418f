/*
 * A RichTextBox subclass that records a keyboard shortcut and draws it as a row of key blocks
 * joined by "+". A key press is turned into a shortcut string by ShortcutHelper and stored in the
 * two-way Shortcut property. The change callback then rebuilds the first paragraph from that
 * string, one templated block per key. Values pushed in through a binding take the same callback,
 * so typed and bound shortcuts render the same way.
 */
using QUABERIX.Common.Models.Settings;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Bribebex.WPF.Core;

namespace Bribebex.WPF.Controls
{
    public class CKeyInput : RichTextBox
    {
        #region Fields & Property
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(CKeyInput));


        public static readonly DependencyProperty KeyTemplateProperty =
           DependencyProperty.Register("KeyTemplate", typeof(DataTemplate), typeof(CKeyInput));

        /// <summary>
        /// Two-way by default, so a recorded shortcut flows back to the bound source; the callback
        /// only fires when the value actually changes, so pressing the same shortcut again does not
        /// redraw.
        /// </summary>
        public static readonly DependencyProperty ShortcutProperty =
            DependencyProperty.Register("Shortcut", typeof(string), typeof(CKeyInput), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnShortcutChanged));

        public static readonly DependencyProperty WaterMarkProperty =
            DependencyProperty.Register("WaterMark", typeof(string), typeof(CKeyInput), new PropertyMetadata("Record Shortcut"));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)this.GetValue(CornerRadiusProperty);
            set => this.SetValue(CornerRadiusProperty, value);
        }

        public DataTemplate KeyTemplate
        {
            get => (DataTemplate)this.GetValue(KeyTemplateProperty);
            set => this.SetValue(KeyTemplateProperty, value);
        }

        public string Shortcut
        {
            get => (string)this.GetValue(ShortcutProperty);
            set => this.SetValue(ShortcutProperty, value);
        }

        public string WaterMark
        {
            get => (string)this.GetValue(WaterMarkProperty);
            set => this.SetValue(WaterMarkProperty, value);
        }
        #endregion

        #region Methods

        static CKeyInput()
        {

            DefaultStyleKeyProperty.OverrideMetadata(typeof(CKeyInput), new FrameworkPropertyMetadata(typeof(CKeyInput)));
        }

        private static void OnShortcutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CKeyInput keyInput)
            {

                // A null shortcut becomes an empty string, which splits into no entries and leaves
                // the paragraph cleared.
                keyInput.WriteKey(e.NewValue != null ? e.NewValue.ToString() : string.Empty);
            }
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // Replaces the default menu so the box offers no editing commands.
            e.Handled = true; // 拦截默认菜单
        }


        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // When the helper returns null the key is left unhandled and passes on to normal
            // RichTextBox input; a non-null result is stored and marked handled so it is not typed
            // as text.
            string shortcuts = ShortcutHelper.GetShortcut(e);
            if (shortcuts != null)
            {
                Shortcut = shortcuts;
                e.Handled = true;
            }
        }



        private void WriteKey(string data)
        {
            // Requires the document's first block to be a Paragraph: the "as" cast otherwise
            // yields null and the Clear call throws; each call replaces that paragraph's entire
            // contents.
            Paragraph paragraph = this.Document.Blocks.FirstBlock as Paragraph;
            paragraph.Inlines.Clear();

            // 按分割字符分割为数组
            string[] splitKeys = data.Split(HotKeySetting.Intervalkeynames, StringSplitOptions.RemoveEmptyEntries);

            // 遍历每个快捷键并添加小方块
            for (int i = 0; i < splitKeys.Length; i++)
            {
                // Example: entries "Ctrl", " ", "S" give Ctrl, then "+" (a later non-blank "S"
                // exists), the blank entry is skipped, then S with no trailing "+".
                string key = splitKeys[i].Trim(); // 去除空格
                if (string.IsNullOrEmpty(key)) continue;

                // 创建InlineUIContainer容器并添加到段落
                InlineUIContainer container = CreateKeyInlineBlock(key);
                // The "+" is added only when a later non-blank entry follows, so skipped blank
                // entries leave no trailing "+".
                paragraph.Inlines.Add(container);
                CaretPosition = this.CaretPosition.DocumentEnd; // 光标重置到末尾（不影响显示）

                // 添加分隔符（除了最后一个快捷键）
                if (Array.FindIndex(splitKeys, i + 1, s => !string.IsNullOrWhiteSpace(s)) >= 0)
                {
                    // Plain text between blocks; it is not part of the Shortcut value.
                    paragraph.Inlines.Add("+");
                }
            }
        }

        private InlineUIContainer CreateKeyInlineBlock(string keyText)
        {

            // Each key is shown through KeyTemplate; with no template set, the ContentPresenter
            // shows the key string as plain text.
            InlineUIContainer container = new InlineUIContainer(new ContentPresenter() { Content = keyText, ContentTemplate = KeyTemplate })
            {
                // Centres the block on the text line so it sits level with the "+" separators.
                BaselineAlignment = System.Windows.BaselineAlignment.Center
            };
            return container;
        }

        #endregion
    }
}
