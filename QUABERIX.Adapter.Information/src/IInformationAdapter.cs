using System;
using System.Collections.Generic;
using System.Data;
using QUABERIX.Common.Models;

namespace QUABERIX.Adapter.Information
{
    /// <summary>
    /// Contract for the market information source: news, reports, announcements, marquees,
    /// calendars, fund, bond and convertible-bond data, finance indexes, fund flows, cross-border
    /// trading flows, credit benchmarks, exchange rates, option pricing and basic security data.
    /// Every query returns an interface type, so callers depend only on the shape of the result and
    /// not on how it is fetched.
    /// </summary>
    public interface IInformationAdapter
    {
        /// <summary>
        /// Takes a list of configs rather than one, so one adapter can be set up from several
        /// entries at once. Keep this first in the lifecycle, since the query members take no
        /// connection or endpoint arguments of their own.
        /// </summary>
        void Initialize(List<InformationAdapterConfig> adapterConfig);
        /// <summary>
        /// Returns the web address for news as a plain string; callers build on it themselves.
        /// </summary>
        string GetNewsWebAddr();

        /// <summary>
        /// 获取新闻列表
        /// </summary>
        /// <param name="prodCode">品种编码</param>
        /// <param name="marketCode">市场编码</param>
        INewsList GetNewsList(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100);

		/// <summary>
		/// 获取新闻列表
		/// </summary>
		INewsList GetMarketNewsList(string categoryId, int pageNo = 1, int pageCount = 100);

		/// <summary>
		/// 获得资讯报告列表
		/// </summary>
		/// <param name="prodCode">品种编码</param>
		/// <param name="marketCode">市场编码</param>
		IReportList GetReportList(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100);

		/// <summary>
		/// 获取新闻跑马灯
		/// </summary>
		/// <returns>广播列表</returns>
		IMarqueeList GetMarqueeList(int count);

		/// <summary>
		/// 获取公告列表
		/// </summary>
		/// <param name="prodCode">品种编码</param>
		/// <param name="marketCode">市场编码</param>
		/// <returns>公告列表</returns>
		IAnnouncementList GetAnnouncementList(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100);

		/// <summary>
		/// 获取公告列表
		/// </summary>
		/// <returns>公告列表</returns>
		IAnnouncementList GetMarketAnnouncementList(string categoryId, int pageNo = 1, int pageCount = 100);

		/// <summary>
		/// 获取财经日历
		/// </summary>
		/// <param name="dateTime">网站默认为当前时间(服务器时间)</param>
		/// <returns>财经日历</returns>
		ICalendarList GetCalendarList(DateTime dateTime);

        /// <summary>
        /// 获取债券日历
        /// </summary>
        /// <param name="pageSize">分页默认200</param>
        /// <returns>债券日历</returns>
        IBondCalendarList GetBondCalendarList(int pageNo = 1, int pageSize = 200);

        /// <summary>
		/// 获取经济数据日历
		/// </summary>
		/// <param name="dateTime">网站默认为当前时间(服务器时间)</param>
		/// <returns>经济数据日历</returns>
		IEconomicCalendarList GetEconomicCalendarList(DateTime dateTime, int pageNo = 1, int pageCount = 100);

		/// <summary>
		/// 获取新股日历
		/// </summary>
		/// <returns>新股日历</returns>
		INewSharesList GetNewSharesList();


		/// <summary>
        /// 获取资金进出方向快照信息
        /// </summary>
        /// <param name="prodCode">品种编码</param>
        /// <param name="marketCode">市场编码</param>
		/// <param name="dataCount">记录数，目前仅支持60</param>
        IFundFlowSnapshot GetFundFlow(string prodCode, string marketCode, int dataCount);

        /// <summary>
        /// 获取快讯数据
        /// </summary>
        /// <param name="marketCode">市场编码</param>
        IExpressNews GetExpressNews(string marketCode, int pageNo = 1, int pageCount = 100);

		/// <summary>
		/// 获取财务数据
		/// </summary>
		/// <param name="prodCode">品种编码</param>
		/// <param name="marketCode">市场编码</param>
		IFinanceData GetFinanceData(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100);

		/// <summary>
		/// GetFinanceIndex(SGZB001) 获取股票财务主要指标数据
		/// </summary>
		/// <param name="prodCode">品种编码</param>
		/// <param name="marketCode">市场编码</param>
		IFinanceIndex GetFinanceIndex(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100);

		/// <summary>
		/// GetFinanceEPS(SGZB003) 获取股票每股收益数据
		/// </summary>
		/// <param name="prodCode">品种编码</param>
		/// <param name="marketCode">市场编码</param>
		IFinanceEPS GetFinanceEPS(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100);

		/// <summary>
		/// GetFinanceBond(JSZB002) 获取可转债基础数据
		/// </summary>
		/// <param name="prodCode">品种编码</param>
		/// <param name="marketCode">市场编码</param>
		IFinanceBond GetFinanceBond(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100);

		/// <summary>
		/// GetFinanceETF(QT_JJZBSJ) 获取基金ETF基础数据
		/// </summary>
		/// <param name="prodCode">品种编码</param>
		/// <param name="marketCode">市场编码</param>
		IFinanceETF GetFinanceETF(string prodCode, string marketCode, int pageNo = 1, int pageCount = 100);

        /// <summary>
        /// 获取基金基本信息数据
        /// </summary>
        IFundAllBaseInfo GetFundAllBaseInfo(string prodCode, string marketCode);

        /// <summary>
        /// 获取基金基金经理数据
        /// </summary>
		IFundAllManagerInfo GetFundAllManagerInfo(string prodCode, string marketCode);

        /// <summary>
        /// 获取基金公司数据
        /// </summary>
		IFundAllCompanyInfo GetFundAllCompanyInfo(string prodCode, string marketCode);

        /// <summary>
        /// 获取基金业绩数据
        /// </summary>
		IFundAllPerformanceInfo GetFundAllPerformanceInfo(string prodCode, string marketCode);

        /// <summary>
        /// 获取指定时间段的每日基金数据
        /// </summary>
		IFundAllValueInfo GetFundAllValueList(string prodCode, string marketCode, string startDate, string endDate, string period, string rightRecovery);

        /// <summary>
        /// 基金分红派息数据
        /// </summary>
		IFundDividendRecordList GetFundDividendRecordList(string prodCode, string marketCode);

        /// <summary>
        /// 基金排行
        /// </summary>
        IFundNetWorthDataList GetFundNetWorthDataList(string plateCode, int pageNo = 1, int pageSize = 100, string sortField = null, SortType? sortDirection = null);

        /// <summary>
        /// 基金列表计算指标
        /// </summary>
        IFundNetWorthDataList GetFundDataList(string gilCodes, string indexs);

        /// <summary>
        /// 获取银行间债券基本信息数据
        /// 信用债收益模型 --收益类型选择 -- 银行间债券查看基本信息
        /// </summary>
        IBankBondBaseInfo GetBankBondBaseInfo(string prodCode, string marketCode, string[] exceptCode);

        /// <summary>
        /// 获取境外账户资金流向.
        /// </summary>
        /// <param name="tradingType">交易类型 （0 沪股通5分钟[仅支持当天], 1 沪股通历史(天),2 深股通5分钟[仅支持当天],3 深股通历史(天) ）</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        IList<IHSGTTradingDayInfo> GetHSGTTradingDayInfo(int tradingType, DateTime startDate, DateTime endDate);

        /// <summary>
        /// 查询转债明细数据.
        /// </summary>
        IExchangeBondDataList GetExchangeBondDataList(
            ExchangeBondParams extParams, 
            int pageNo = 1, int pageSize = 100, string sortField = null, SortType? sortDirection = null);

        /// <summary>
        /// 查询转债扩展明细数据
        /// </summary>
        List<IExchangeBondDataExtend> GetExchangeBondDataExtendList(List<string> gilCodes, List<int> indexs);

        /// <summary>
        /// 查询转债行业列表
        /// </summary>
        Dictionary<string, string> GetExchangeBondIndustryList();

        /// <summary>
        /// 查询转债地域列表
        /// </summary>
        Dictionary<string, string> GetExchangeBondRegionList();
        
        /// <summary>
        /// 查询当前基准/千行基准/国开基准
        /// </summary>
        /// <param name="bondType">1、中债基准利率 （当前基准中债国开收益率曲线中1月，3月，1年，1月，3月，1年的数据）
        /// 2、千行基准信用债（当前信用利差的有关数据10y中短期票据：AA+，AA，AA-；5y城投债：AA,AA-，A-2 ）
        /// 3、国开基准信用债（当前信用利差的有关数据10y中短期票据：AA+，AA，AA-；5y城投债：AA, AA-， A-2）</param>
        IList<IBenchmarkOfCreditDebt> GetBenchmarkOfCreditDebt(int bondType);

        /// <summary>
        /// 利率债基础数据
        /// </summary>
        /// <param name="bondType">债券类型：1.中短期票据，2.城投债 3.利率债？</param>
        IInterestBondInfos GetInterestBondInfos(BondTypeEnum bondType);

        /// <summary>
        /// 利率债优选样本
        /// 由GetInterestBondInfos做二级筛选
        /// </summary>
        /// <param name="bondType">债券类型：1.中短期票据，2.城投债 11.主权利率，12.信用利率，13.政金利率？</param>
        /// <param name="remainingTerm">剩余期限：>=2Y & <=3Y = 1, >= 5Y & <= 7Y = 2</param>
        IInterestBondSamples GetInterestBondSamples(BondTypeEnum bondType, string remainingTerm);

        /// <summary>
        /// 信用债基准
        /// 按Term分组，每个组分别根据subjectRating筛选
        /// 可转债固定
        /// </summary>
        /// <param name="bondType">债券类型1：中短期票据，2：城投债</param>
        /// <param name="remainingTerm">剩余期限：>=2Y & <=3Y = 1, >= 5Y & <= 7Y = 2</param>
        /// <param name="subjectRating">主体信用评级：0：AA+，1：AA，2：AA-，3：AA(2)，4：A-2</param>
        IList<IBenchmarkOfCreditDebtOfCoupon> GetBenchmarkOfCreditDebtOfCoupon(int bondType, string remainingTerm, string subjectRating);

        /// <summary>
        /// 信用债优选样本
        /// 信用债由此得到
        /// </summary>
        IList<IBenchmarkOfNewCreditBond> GetBenchmarkOfNewCreditBond(int bondType, string remainingTerm, string subjectRating);

        /// <summary>
        /// 信用债历史走势
        /// </summary>
        /// <param name="bondType">债券类型1：中短期票据，2：城投债</param>
        /// <param name="remainingTerm">剩余期限：>=2Y & <=3Y = 1, >= 5Y & <= 7Y = 2</param>
        /// <param name="subjectRating">主体信用评级：0：AA+，1：AA，2：AA-，3：AA(2)，4：A-2</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        IBondHistoryDataList GetCreditDebtHistoricalTrend(int bondType,
            string remainingTerm, string subjectRating, string startDate, string endDate);

        /// <summary>
        /// 利率债历史走势
        /// </summary>
        /// <param name="bondType">债券类型关联字典表(1中短期票据，2城投债 11主权利率，12信用利率，13政金利率，等)</param>
        /// <param name="remainingTerm">剩余期限：>=2Y & <=3Y = 1, >= 5Y & <= 7Y = 2</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        IBondHistoryDataList GetInterestRateDebtHistoricalTrend(int bondType,
            string remainingTerm, string startDate, string endDate);

        /// <summary>
        /// 获取指数成分股列表
        /// </summary>
        IIndexConstituentList GetIndexConstituentList(string gilCode, string marketCode);

        /// <summary>
        /// 外汇-外汇着盘—银行间外汇市场汇率
        /// </summary>
        DataTable GetInterbankForeignExchangeRate(int priceType, DateTime tradeDate);

        /// <summary>
        /// Takes a gilCode, the same code form used by GetIndexConstituentList and GetFundDataList,
        /// rather than the prodCode and marketCode pair used by most other members. Keep the two
        /// code forms apart when calling.
        /// </summary>
        string GetFundType(string gilCode);

        /// <summary>
        /// 期权计算器.
        /// </summary>
        IOptionData GetOptionPricingData(string prodCode);


        /// <summary>
        /// Batch lookup: one call covers a whole list of QuoteCode values, which avoids one round
        /// trip per security. The result is a list, so callers should not assume it lines up
        /// one-to-one or in order with the codes passed in, since nothing in the signature promises
        /// that.
        /// </summary>
        IList<IStockBasicData> GetStockBasicData(IList<QuoteCode> codes);

        /// <summary>
        /// 排序基金列表.
        /// 
        /// 录入表：【个股】-【基金】-【基金排行】-【开放式】-【累进】（添加标的排序）
        /// 录入表：【个股】-【基金】-【基金排行】-【封闭式】-【封闭式】（添加标的排序）
        /// 显示表：【个股】-【基金】-【基金排行】-【开放式】-【累进】（显示标的排序）
        /// 显示表：【个股】-【基金】-【基金排行】-【封闭式】-【封闭式】（显示标的排序））
        /// </summary>
        IList<IFundBasicData> SortFundBasicData(IList<QuoteCode> codes, string sortName, SortType sort = default(SortType));

        /// <summary>
        /// Same batch pattern as GetStockBasicData, but for funds. SortFundBasicData returns the
        /// same element type for the same kind of input and adds a sort on top.
        /// </summary>
        IList<IFundBasicData> GetFundBasicData(IList<QuoteCode> codes);

        /// <summary>
        /// Batch basic data for convertible bonds, keyed by QuoteCode like the other basic-data
        /// lookups.
        /// </summary>
        IList<ICBBasicData> GetCBBasicData(IList<QuoteCode> codes);

        /// <summary>
        /// Batch basic data for interbank bonds. This is kept apart from GetBankBondBaseInfo, which
        /// takes a single prodCode and marketCode plus an exceptCode array and returns a different
        /// type.
        /// </summary>
        IList<IBankBondBasicData> GetBankBondBasicData(IList<QuoteCode> codes);
    }
}
