namespace Bribebex.TradeApi
{
	public partial class ETFCodeQryResponse
	{
		/// <summary>
		/// 是否已生成 ETF 计算报表（018 新 ETF 趋势的代码管理只为未生成的代码加载成分；没有回复字段填写它）
		/// </summary>
		public bool IsCreateESTReportFile
		{
			get { return GetValue(() => this.IsCreateESTReportFile); }
			set { SetValue(() => this.IsCreateESTReportFile, value); }
		}
	}
}
