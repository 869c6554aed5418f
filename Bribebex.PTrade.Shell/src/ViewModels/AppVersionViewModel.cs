/*
 * Collects application and machine details once, when the view model is built, and offers them as
 * text the user can copy. The constructor reads the application name from settings and the other
 * fields from AppEnvironment, then turns the running executable's icon into a WPF image. The
 * properties are plain auto-properties, so values are captured at construction and not refreshed.
 * OnCopy, reached through CopyCommand, writes the fields one per line to the clipboard and closes
 * the screen whether or not that succeeded.
 */
using Bribebex.Debug;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// NonShared means MEF creates a new instance for each import, so each one gathers the
    /// environment details again; the export uses the contract name "AppVersionViewModel" with type
    /// IScreen.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("AppVersionViewModel", typeof(IScreen))]
    public class AppVersionViewModel : Screen
    {
        public AppVersionViewModel()
        {
            AppName = SettingService.Read<string>(Bribebex.PTrade.Shell.ConstantLocal.S_APP_NAME);
            AppVersion = AppEnvironment.AppVersion;
            OSVersion = AppEnvironment.OSVersion;
            HostName = AppEnvironment.HostName;
            DotNETVersion = AppEnvironment.DotNetVersion;
            CPUSerialNumber = AppEnvironment.CPUSerialNumber;
            DiskSerialNumber = AppEnvironment.DiskSerialNumber;
            DiskPartitionInfo = AppEnvironment.DiskPartitionInfo;
            DiskVolumeSerialNumber = AppEnvironment.DiskVolumeSerialNumber;
            Mac = AppEnvironment.GetMac();
            LocalIp = AppEnvironment.GetLocalIP();
            RealIp = AppEnvironment.GetRealIP();
            TradeIp = AppEnvironment.GetTradeIp();
            Directory = Environment.CurrentDirectory;
            // MainModule.FileName is the path of the current process's executable, so the icon is
            // the one associated with the running program's file.
            Icon icon = Icon.ExtractAssociatedIcon(Process.GetCurrentProcess().MainModule.FileName);
            // The rectangle spans the whole icon from its origin, for example Int32Rect(0, 0, 32,
            // 32) for a 32 by 32 icon, so the full image is converted.
            AppIcon = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, new Int32Rect(0, 0, icon.Width, icon.Height), BitmapSizeOptions.FromEmptyOptions());
            // Disposal comes after the conversion because the conversion reads icon.Handle.
            icon.Dispose();
        }

        /// <summary>
        /// 应用程序图标
        /// </summary>
        public ImageSource AppIcon { get; set; }
        /// <summary>
        /// 应用程序名称
        /// </summary>
        public string AppName { get; set; }
        /// <summary>
        /// 应用程序版本
        /// </summary>
        public string AppVersion { get; set; }
        /// <summary>
        /// 操作系统版本
        /// </summary>
        public string OSVersion { get; set; }
        /// <summary>
        /// 主机名
        /// </summary>
        public string HostName { get; set; }
        /// <summary>
        /// .NET版本
        /// </summary>
        public string DotNETVersion { get; set; }
        /// <summary>
        /// CPU序列号
        /// </summary>
        public string CPUSerialNumber { get; set; }
        /// <summary>
        ///  磁盘序列号
        /// </summary>
        public string DiskSerialNumber { get; set; }
        /// <summary>
        /// 磁盘分区信息
        /// </summary>
        public string DiskPartitionInfo { get; set; }
        /// <summary>
        /// 磁盘卷序列号
        /// </summary>
        public string DiskVolumeSerialNumber { get; set; }
        /// <summary>
        /// 网卡地址
        /// </summary>
        public string Mac { get; set; }
        /// <summary>
        /// 本地IP地址
        /// </summary>
        public string LocalIp { get; set; }
        /// <summary>
        /// 真实IP地址
        /// </summary>
        public string RealIp { get; set; }
        /// <summary>
        /// 交易IP地址
        /// </summary>
        public string TradeIp { get; set; }
        /// <summary>
        /// 当前目录
        /// </summary>
        public string Directory { get; set; }
        /// <summary>
        /// 复制命令
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                // Each read of the property builds a new command that wraps OnCopy; no command
                // instance is kept.
                return new DelegateCommand(OnCopy);
            }
        }
        /// <summary>
        /// 复制命令的执行方法
        /// </summary>
        public void OnCopy()
        {
            // The order of the AppendLine calls is the order of the lines in the pasted text: the
            // bare application name first, then one labelled line per field.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(AppName);
            sb.AppendLine(string.Format(@"程序版本：{0}", AppVersion));
            sb.AppendLine(string.Format(@"操作系统：{0}", OSVersion));
            sb.AppendLine(string.Format(@"主机名称：{0}", HostName));
            sb.AppendLine(string.Format(@"安装目录：{0}", Directory));
            sb.AppendLine(string.Format(@".Net框架：{0}", DotNETVersion));
            sb.AppendLine(string.Format(@"CPU序列号：{0}", CPUSerialNumber));
            sb.AppendLine(string.Format(@"硬盘序列号：{0}", DiskSerialNumber));
            sb.AppendLine(string.Format(@"分区信息：{0}", DiskPartitionInfo));
            sb.AppendLine(string.Format(@"Volume序列号：{0}", DiskVolumeSerialNumber));
            sb.AppendLine(string.Format(@"MAC地址：{0}", Mac));
            sb.AppendLine(string.Format(@"本机IP：{0}", LocalIp));
            sb.AppendLine(string.Format(@"Server IP：{0}", RealIp));
            sb.AppendLine(string.Format(@"Trade IP：{0}", TradeIp));
            // Clipboard.SetDataObject can throw, for example when another process holds the
            // clipboard, so the failure is logged instead of being raised to the caller.
            try
            {
                Clipboard.SetDataObject(sb.ToString());
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
            finally
            {
                // Because this runs in finally, the screen closes both after a successful copy and
                // after a logged failure.
                TryClose();
            }
        }
    }
}
