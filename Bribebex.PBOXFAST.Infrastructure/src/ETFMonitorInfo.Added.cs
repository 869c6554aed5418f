namespace Bribebex.PBOXFAST.Infrastructure
{
    public partial class ETFMonitorInfo
    {
        /// <summary>
        /// 监控状态（018 ETF 自动套利读取上一套申赎是否已终止）
        /// </summary>
        public string Status
        {
            get { return GetValue(() => Status); }
            set { SetValue(() => Status, value); }
        }
    }
}
