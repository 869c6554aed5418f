/*
 * Builds a Bribebex.PTrade.Bootstrapper while the WPF application object is being constructed.
 */
using System.Runtime;
using System.Windows;

namespace PTrade
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            new Bribebex.PTrade.Bootstrapper();
        }
    }
}
