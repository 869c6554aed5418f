/*
 * Shows the user manual in the window's document, read from Config\UserManual.txt under the
 * application base directory. The whole file goes into a single paragraph. If the file is missing,
 * the document stays as the markup defines it and no error is raised. Closing the window calls
 * AIRobotContext.CloseUserManualWindow.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Documents;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// X2198 弹出用户操作手册窗口
    /// </summary>
    public partial class UserManualWindow : CWindow
    {
        private Paragraph paragraph = new Paragraph();

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserManualWindow()
        {
            InitializeComponent();
            Closed += (a, e) =>
            {
                AIRobotContext.CloseUserManualWindow();
            };

            // X2199 从配置文件中加载
            string strFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Config\UserManual.txt");
            if (File.Exists(strFilePath) == true)
            {
                //X2200
                using (StreamReader sr = new StreamReader(strFilePath, System.Text.Encoding.Default))
                {
                    string strValue = sr.ReadToEnd();
                    if (strValue != null)
                    {
                        paragraph.Inlines.Clear(); //X2204 把内容清空，准备被显示
                        paragraph.Inlines.Add(strValue); //X2205 把内容添加进去
                        OutputDocument.Blocks.Add(paragraph); //X2206 
                    }
                    sr.Close();
                }
            }
        }
    }
}
