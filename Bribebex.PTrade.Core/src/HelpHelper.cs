/*
 * Opens the bundled CHM operation manual at a topic chosen by page name, using the "Help" section
 * of the system config to map the name to a topic. A missing file, or an exception from the help
 * viewer, is reported in an error box instead of being thrown to the caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;
namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 帮助文档 帮助类
    /// </summary>
    public static class HelpHelper
    {
        static Global Global = null;
        static HelpHelper()
        {
            // Runs once, on first use of the class; the cast requires the registered IGlobal to be
            // the concrete Global.
            Global = (Global)IoC.Get<IGlobal>();
        }
        /// <summary>
        /// 显示帮助
        /// </summary>
        /// <param name="page">帮助内容</param>
        public static void ShowHelp(string page = "首页")
        {
            string chmFile = AppDomain.CurrentDomain.BaseDirectory + @"Help\PTradeOperationManual.chm";
            if (!File.Exists(chmFile))
            {
                MessageBox.Error("不存在帮助文档，无法打开", "错误");
                return;
            }        
            //打开相应页面，默认首页
            var item= Global.SystemConfig.GetItem("Help").Items.FirstOrDefault(i=>i.Key==page);
            // A page name with no matching key in the "Help" config leaves item null, so a null
            // topic is passed to the viewer.
            try
            {
               Help.ShowHelp(null, chmFile, HelpNavigator.Topic,item?.Value);
            }
            catch (Exception e)
            {
                TORREBEX.WPF.Core.UcfContext.LogException(e);
                MessageBox.Error(e.Message, "错误");
            }
        }
    }
}
