/*
 * Hosts a code editor for one Python strategy. When the view opens, OnOpened loads StrategyCodes
 * into the CodeEditor, applies the theme and wires the editor's save, save-as, key and text
 * events. A key press arms dirty tracking, after which any text change sets IsStrategyChange.
 * Editor_SaveEvent and SaveStrategy write the text to FullName only while that flag is set and the
 * strategy is not the running one, then clear it. Theme messages from the event aggregator restyle
 * the editor once it exists.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Tool.CodeEditor;
using Microsoft.Win32;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("PythonCodeEditorViewModel", typeof(IPlugin))]
    public class PythonCodeEditorViewModel : Plugin, IHandle<ThemeChangedMessage>
    {
        /// <summary>
        /// Null until OnOpened finds the control named codeEditor in the view.
        /// </summary>
        private CodeEditor editor;

        public PythonCodeEditorViewModel()
        {
           UcfContext.EventAggregator.Subscribe(this);
        }
        public override void OnOpened()
        {
           IsStrategyChange = false;
          
           this.editor = View.FindFirstVisualChild<CodeEditor>("codeEditor");
            if (editor != null)
            {
                try
                {
                    // Initialize loads the editor setup from a relative path, so it resolves
                    // against the process working directory; any failure in this block is
                    // swallowed by the empty catch and can leave the editor partly configured.
                    this.editor.Initialize(@".\python\CodeEditor.yaml");
                    this.editor.TextEditor.IsReadOnly = IsReadOnly;
                    // A "Theme" setting equal to "Black" picks the dark theme; a missing item
                    // yields null through ?. and falls to the light theme.
                    if (Global.UserConfig.GetItem("Theme")?.Value == "Black")
                    {
                        this.editor.SetThemes("DarkTheme");
                    }
                    else
                    {
                        this.editor.SetThemes("LightTheme");
                    }
                    // With null StrategyCodes no handlers are attached, so saving, save-as and
                    // dirty tracking stay inactive for this opening.
                    if (StrategyCodes != null)
                    {
                        // Text is assigned before TextChanged is attached, so loading the code
                        // does not mark the strategy as changed.
                        editor.Text = StrategyCodes;
                        //注册保存事件
                        this.editor.SaveEvent += Editor_SaveEvent;
                        this.editor.KeyDown += Editor_KeyDown;
                        this.editor.TextChanged += Editor_TextChanged;
                        this.editor.SaveAsEvent += Editor_SaveAsEvent;
                    }
                }
                catch { }
            }
        }

        private void Editor_SaveAsEvent(object a, EventArgs b)
        {
            try
            {
                SaveFileDialog Dialog = new SaveFileDialog();
                Dialog.Title = "另存为";
                Dialog.Filter = "python文件（*.py）|*.py|所有文件(*.*)|*.*";
                //初次打开时期保存文件名
                Dialog.FileName = StrategyName;
                //是否记忆上次打开文件夹
                Dialog.RestoreDirectory = true;
                // ShowDialog returns a nullable bool, so cancelling or closing the dialog (false
                // or null) skips the write.
                if (Dialog.ShowDialog() == true)
                {
                    // Save As writes editor.Text, so edits since opening are part of the copy.
                    StreamWriter writer = new StreamWriter(new FileStream(Dialog.FileName, FileMode.Create));
                    // FileMode.Create truncates an existing file, and WriteLine adds one line
                    // terminator after the text; IsStrategyChange is left as it was, so the
                    // strategy file itself still counts as unsaved.
                    writer.WriteLine(editor.Text);
                    writer.Close();
                    MessageBox.Success("策略另存成功", "提示");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "错误");
            }
        }

        /// <summary>
        /// Set by the first key press and never cleared, so TextChanged ignores every change,
        /// including programmatic ones, until the user has typed at least once in this instance.
        /// </summary>
        bool keydown = false;

        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (!keydown)
            {
                keydown = true;
            }
        }
        private void Editor_TextChanged(object sender, EventArgs e)
        {
            if (!keydown)
            {
                return;
            }
            //右边有*表示文本发生变化
            if (!IsStrategyChange)
            {
                // Only the false-to-true change happens here; clearing the flag is left to the
                // save paths after a successful write.
                IsStrategyChange = true;
            }
        }

        /// <summary>
        /// 策略代码
        /// </summary>
        public string StrategyCodes
        {
            // Read only in OnOpened, so setting it afterwards does not change the text of an
            // editor that is already open.
            get { return GetValue(() => StrategyCodes); }
            set { SetValue(() => StrategyCodes, value); }
        }
        /// <summary>
        /// 是否有更新
        /// </summary>
        public bool IsStrategyChange
        {
            get { return GetValue(() => IsStrategyChange); }
            set { SetValue(() => IsStrategyChange, value); }
        }
        /// <summary>
        /// 策略全路径
        /// </summary>
        public string FullName
        {
            get
            {
                return GetValue(() => FullName);
            }
            set
            {
                SetValue(() => FullName, value);
            }
        }
        /// <summary>
        /// 策略名称
        /// </summary>
        public string StrategyName
        {
            get
            {
                return GetValue(() => StrategyName);
            }
            set
            {
                SetValue(() => StrategyName, value);
            }
        }
        /// <summary>
        /// 是否只读
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return GetValue(() => IsReadOnly);
            }
            set
            {
                SetValue(() => IsReadOnly, value);
            }
        }

        /// <summary>
        /// 保存回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Editor_SaveEvent(object sender, EventArgs e)
        {
            try
            {
                // Saving is refused when this strategy's name matches the one PythonStrategyStatic
                // reports as running, so a running strategy's file is not rewritten.
                var runStrategy = PythonStrategyStatic.RunningPythonStrategy;
                if (StrategyName == runStrategy)
                {
                    MessageBox.Error(
                        String.Format("策略正在运行，无法编辑和保存"),
                        "错误");
                    return;
                }

                // When nothing changed since opening or the last save, the save does nothing and
                // shows no message.
                if (IsStrategyChange)
                {
                    StreamWriter writer = new StreamWriter(new FileStream(FullName, FileMode.Create));
                    writer.WriteLine(editor.Text);
                    writer.Close();
                    // The flag is cleared only after Close returns; an exception before that
                    // leaves it set and shows the error, so the next save tries again.
                    IsStrategyChange = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "错误");
            }
        }

        #region IHandle<ThemeChangedMessage>
        public void MsgHandle(ThemeChangedMessage value, string srcHandleID = null)
        {
            // Subscription happens in the constructor, so this can run before OnOpened; editor is
            // then null, or stays null if the control was not found, and the message is ignored.
            this.editor?.SetThemes(value.ThemeName);
        }
        #endregion

        /// <summary>
        /// 保存策略
        /// </summary>
        public void SaveStrategy()
        {
            // Repeats the checks and write of Editor_SaveEvent so callers outside the editor can
            // save the same way.
            try
            {
                var runStrategy = PythonStrategyStatic.RunningPythonStrategy;
                if (StrategyName == runStrategy)
                {
                    MessageBox.Error(
                        String.Format("策略正在运行，无法编辑和保存"),
                        "错误");
                    return;
                }

                if (IsStrategyChange)
                {
                    StreamWriter writer = new StreamWriter(new FileStream(FullName, FileMode.Create));
                    writer.WriteLine(editor.Text);
                    writer.Close();
                    IsStrategyChange = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, "错误");
            }
        }
    }

}
