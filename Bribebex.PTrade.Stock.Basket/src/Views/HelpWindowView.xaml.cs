/*
 * Opens the bundled help page in the help window's browser control as soon as the window is built.
 * It does nothing when the help file is absent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Basket.Views
{
    /// <summary>
    /// HelpWindowView.xaml 的交互逻辑
    /// </summary>
    public partial class HelpWindowView : CWindow
    {
        public HelpWindowView()
        {
            InitializeComponent();
            InitHelpWindow();
        }

        public void InitHelpWindow()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            string filepath = string.Format("{0}/help/help_ptrade.html", path);
            // html文件替换成PTrade.Core.dll目录下一样名称的html文件
            string dllPath = path.Replace("ETFTrade/", "");
            Uri u = new Uri(string.Format("{0}help/help_ptrade.html", dllPath));
            // Existence is checked under the base directory, but navigation targets the path with
            // "ETFTrade/" removed. For example, "C:/app/ETFTrade/" becomes
            // "C:/app/help/help_ptrade.html".
            if (System.IO.File.Exists(filepath))
            {
                this.samlogin.Navigate(u);
            }
        }
    }
}
