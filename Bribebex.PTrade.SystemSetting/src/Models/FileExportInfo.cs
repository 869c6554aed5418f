/*
 * Holds the settings of one automatic export: whether it runs, its format, interval in minutes,
 * file prefix, target path, save mode and next run time. Every setting except IntervalMin is read
 * and written through the base class's GetValue/SetValue, keyed by a lambda that names the
 * property itself.
 */
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.Models
{
    /// <summary>
    ///     文件导出信息
    /// </summary>
    public class FileExportInfo : BindableBase
    {
        /// <summary>
        ///     获取或设置导出频率的最小值
        /// </summary>
        public int IntervalMin { get; set; }

        /// <summary>
        ///     初始化一个<see cref="T:Bribebex.PTrade.SystemSetting.Models.FileExportInfo" />类型的新实例。
        /// </summary>
        public FileExportInfo(int minValue)
        {
            // The lower bound is fixed at construction; the parameterless constructor leaves it at
            // 0, the int default, and it is a plain auto-property outside the base class's store.
            IntervalMin = minValue;
        }

        /// <summary>
        ///     初始化一个<see cref="T:Bribebex.PTrade.SystemSetting.Models.FileExportInfo" />类型的新实例。
        /// </summary>
        public FileExportInfo()
        {
        }

        /// <summary>
        ///     获取或设置源码导出的格式
        /// </summary>
        /// <value>The source export format.</value>
        public FileExportType FileExportType
        {
            // The typed export format, kept apart from the string ExportType at the end of the
            // class.
            get { return GetValue(() => FileExportType); }
            set { SetValue(() => FileExportType, value); }
        }

        /// <summary>
        ///     获取或设置是否启用自动导出
        /// </summary>
        public bool IsExport
        {
            get { return GetValue(() => IsExport); }
            set { SetValue(() => IsExport, value); }
        }

        /// <summary>
        ///     获取或设置自动导出的频率值，表示数据每隔多少分钟导出一次
        /// </summary>
        public int Interval
        {
            // Counted in minutes, as the summary says; IntervalMin is kept beside it as a separate
            // plain value.
            get { return GetValue(() => Interval); }
            set { SetValue(() => Interval, value); }
        }

        /// <summary>
        ///     获取或设置自动导出文件的前缀
        /// </summary>
        public string Prefix
        {
            get { return GetValue(() => Prefix); }
            set { SetValue(() => Prefix, value); }
        }

        /// <summary>
        ///     获取或设置自动导出主题数据的地址
        /// </summary>
        public string ExportPath
        {
            // Holds the target location as a plain string.
            get { return GetValue(() => ExportPath); }
            set { SetValue(() => ExportPath, value); }
        }

        /// <summary>
        ///     获取或设置下次导出数据的时间
        /// </summary>
        public System.DateTime ExportTime
        {
            // Stores the time of the next export, not the last one.
            get { return GetValue(() => ExportTime); }
            set { SetValue(() => ExportTime, value); }
        }

        /// <summary>
        ///     获取或设置保存方式
        /// </summary>
        public string ExportType
        {
            // A string save mode, independent of the FileExportType enum above.
            get { return GetValue(() => ExportType); }
            set { SetValue(() => ExportType, value); }
        }
    }
}
