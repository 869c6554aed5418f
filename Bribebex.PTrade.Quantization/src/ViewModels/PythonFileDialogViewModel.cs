/*
 * Asks for a strategy name and, depending on TitleName, either creates a new ".P" file from the
 * templates or renames an existing one, both inside a folder for each fund account. OnOpened
 * records the file path for the name the dialog opened with. OKCommand validates the edited name,
 * acts on it and closes with true, while failures keep the dialog open with ErrorInfo set.
 */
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
    [Export("PythonFileDialogViewModel", typeof(IPlugin))]
    public class PythonFileDialogViewModel : Plugin
    {
        private string RootDir;
        private string oldFilePath;
        public PythonFileDialogViewModel()
        {
            // Example: FundAccount "123" gives ".\python\ptrade\123\", a path relative to the
            // working directory.
            RootDir = string.Format(@".\python\ptrade\{0}\", this.SecuUser.FundAccount);
        }

        /// <summary>
        /// 视图打开
        /// </summary>
        public override void OnOpened()
        {
            // Captured before the user edits StrategyName, this is the source path a rename moves
            // from.
            oldFilePath = RootDir + StrategyName + ".P";

            Focus(() => StrategyName);  // 聚焦策略名称
        }

        /// <summary>
        /// 确定命令
        /// </summary>
        public ICommand OKCommand { get { return new DelegateCommand(() =>
        {
            try
            {
                if (string.IsNullOrEmpty(StrategyName))
                {
                    ErrorInfo = "名称不能为空";
                    Focus(() => StrategyName);
                    return;
                }

                String fileName = RootDir +  StrategyName + ".P";
                // Checked before the separator test, so a name equal to the one the dialog opened
                // with is also rejected, since that file exists.
                if (File.Exists(fileName))
                {
                    ErrorInfo = "此策略名称已存在";
                    Focus(() => StrategyName);
                    return;
                }

                if(StrategyName.Contains("/") || StrategyName.Contains("\\"))
                {
                    ErrorInfo = "名称不能包含/或者\\";
                    Focus(() => StrategyName);
                    return;
                }

                // Any other title does nothing and leaves the dialog open.
                if (TitleName == "新建")
                {
                    StreamWriter writer = new StreamWriter(new FileStream(fileName, FileMode.Create));
                    // The new file holds the init template followed by the main template, each
                    // ending in a line break.
                    writer.WriteLine(CodeToTemplate.InitStrategyTemplate());                         //写策略
                    writer.WriteLine(CodeToTemplate.MainTemplate());
                    writer.Close();
                    TryClose(true);
                }
                else if(TitleName == "重命名")
                {
                    // File.Move throws if oldFilePath is missing; the message then lands in
                    // ErrorInfo.
                    File.Move(oldFilePath, fileName);
                    TryClose(true);
                }
            }
            catch (Exception ex)
            {
                ErrorInfo = ex.Message;
            }
        }); } }

        /// <summary>
        /// 取消命令
        /// </summary>
        public ICommand CancelCommand { get { return new DelegateCommand(() =>
        {
            TryClose(false);
        }); } }

        /// <summary>
        /// 对话框标题名称
        /// </summary>
        public string TitleName
        {
            get { return GetValue(() => TitleName); }
            set { SetValue(() => TitleName, value); }
        }

        /// <summary>
        /// 策略名称
        /// </summary>
        public string StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }
        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrorInfo
        {
            get { return GetValue(() => ErrorInfo); }
            set { SetValue(() => ErrorInfo, value); }
        }
    }
}
