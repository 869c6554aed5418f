/*
 * Holds settings for automatic basket trading: a run flag, a basket file path, an export path, a
 * timer flag and an interval.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class BasketAutoTradeData : BindableBase
    {
        public bool IsAutoRun { get; set; }
        public string BasketFilePath { get; set; }
        /// <summary>
        /// Only this property goes through the base class's GetValue and SetValue. The others are
        /// plain auto-properties.
        /// </summary>
        public string FileExportPath { get { return GetValue(() => FileExportPath); } set { SetValue(() => FileExportPath, value); } }
        public bool IsTimer { get; set; }
        /// <summary>
        /// If no value is assigned, the interval defaults to 1.
        /// </summary>
        public int Interval { get; set; } = 1;
    }
}
