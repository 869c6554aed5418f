using Newtonsoft.Json;
using TORREBEX.Log;
using System.Collections.Generic;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Quantization.HttpRequest;
using System.Net.Sockets;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// HTTP verbs for calls to the trading server. Member names are upper case, so ToString()
    /// yields the verb token as sent. The first member is zero, so an unassigned Method field
    /// defaults to GET.
    /// </summary>
    public enum Method
    {
        /// <summary>
        /// Must stay first. It is the default(Method) value, and a new member inserted above it
        /// would silently change that default.
        /// </summary>
        GET,
        POST,
        PUT,
        DELETE,
        HEAD,
        OPTIONS,
        PATCH,
        /// <summary>
        /// MERGE is not one of the verbs defined by core HTTP. Keep it last so that the integer
        /// values of the earlier members do not shift if they are cast or stored anywhere.
        /// </summary>
        MERGE
    }

    /// <summary>
    /// 用来处理Http请求
    /// </summary>
    public interface IHttpRequestApi
    {
        /// <summary>
        /// 查询策略信息
        /// </summary>
        /// <param name="strategyType">策略类型</param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeListInfo> QueryTradeInfos(string strategyType = "");

        /// <summary>
        /// 查询策略信息
        /// </summary>
        /// <param name="strategyType">策略类型</param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeListInfo> QueryTradeInfosEx(string strategyType = "");

        /// <summary>
        /// Looks up the strategy behind one trade. The argument is a single trade id, not the
        /// semicolon-joined list that DeleteTrade, StartTrade, PauseTrade and StopTrade accept.
        /// </summary>
        QuantizationApiResult<StrategyInfo> QueryTradeStrategyByTradeId(string tradeId);

        /// <summary>
        /// 获取已经创建的策略
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationStrategyInfo> QueryStrategyInfos(string userId);

        /// <summary>
        /// 修改交易名称
        /// </summary>
        /// <param name="id">交易信息Id</param>
        /// <param name="newName">新名称</param>
        /// <returns></returns>
        QuantizationApiResultEx ModifyTradeName(string id, string newName);

        /// <summary>
        /// 创建交易
        /// </summary>
        /// <param name="name">交易名称</param>
        /// <param name="type">交易类型</param>
        /// <param name="id">策略第一步创建的策略Id</param>
        /// <param name="businessType">策略类型</param>
        /// <param name="frequency">策略交易频率</param>
        /// <param name="stockTradeUnit">股票交易单位</param>
        /// <param name="futureTradeUnit">期货交易单位</param>
        /// <param name="businessMode">业务模式（1-杠杆交易，2-普通交易）</param>
        /// <param name="isDeleteTradeData">区分中高频数据删除（1-删除两个模块全量数据，2-删除实时交易数据）</param>
        /// <returns></returns>
        QuantizationApiResultEx AddTrade(string name, string type, string id,
            string businessType, string frequency, string stockTradeUnit, string futureTradeUnit, string businessMode,
            string tradeId = null, string isRebuild = "0", string isDeleteTradeData = "0", string restartTime = null);

        /// <summary>
        /// 删除交易
        /// </summary>
        /// <param name="Ids">交易Id，多个时以半角分号拼接“09047c09cb5a46f0b6ffa1ff05ac9034;cd94aa5c06b14c47b29d67489cdb159d;ec21c604637b43bbb7fac8710dbcf7fa”示例</param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeDeleteInfo> DeleteTrade(string Ids);

        /// <summary>
        /// 启动交易
        /// </summary>
        /// <param name="Ids">多个时以半角分号拼接</param>
        /// <returns></returns>
        QuantizationApiResultEx StartTrade(string Ids);

        /// <summary>
        /// 暂停交易
        /// </summary>
        /// <param name="Ids">多个时以半角分号拼接</param>
        /// <returns></returns>
        QuantizationApiResultEx PauseTrade(string Ids);

        /// <summary>
        /// 停止交易
        /// </summary>
        /// <param name="Ids">多个时以半角分号拼接</param>
        /// <returns></returns>
        QuantizationApiResultEx StopTrade(string Ids);

        /// <summary>
        /// 查询交易日志
        /// </summary>
        /// <param name="id">交易id</param>
        /// <param name="offset">交易日志条数</param>
        /// <param name="date">交易日期</param>
        QuantizationApiResult<QuantizationTradeLogInfo> QueryTradeLog(string id, int offset, string date);

        /// <summary>
        /// 查询交易持仓
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="date">交易日期；通过查询历史交易信息获取日期，/trade/queryTradeHisInfo接口```CreationTime```参数获得</param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradePositionInfos> QueryTradePosition(string id, string date);

        /// <summary>
        /// 查询期货交易持仓
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="date">交易日期；通过查询历史交易信息获取日期，/trade/queryTradeHisInfo接口```CreationTime```参数获得</param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeFuturePositionInfos> QueryTradeFuturePosition(string id, string date);

        /// <summary>
        /// 查询期权交易持仓
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="date">交易日期；通过查询历史交易信息获取日期，/trade/queryTradeHisInfo接口```CreationTime```参数获得</param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeOptionPositionInfos> QueryTradeOptionPosition(string id, string date);

        /// <summary>
        /// 查询交易委托
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="qryType">查询类型；1 - 单日日委托 2 - 按日区间委托</param>
        /// <param name="offset">交易委托条数</param>
        /// <param name="startDate">起始日期</param>
        /// <param name="endDate">截止日期</param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeEntrustInfos> QueryTradeEntrust(string id, string qryType, int offset, string startDate, string endDate);

        /// <summary>
        /// 查询期货交易委托
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="offset">交易委托条数</param>
        /// <param name="date">交易日期</param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeFutureEntrustInfos> QueryTradeFutureEntrust(string id, int offset, string date);

        /// <summary>
        /// 查询期权交易委托
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="offset">交易委托条数</param>
        /// <param name="date">交易日期</param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeOptionEntrustInfos> QueryTradeOptionEntrust(string id, int offset, string date);

        /// <summary>
        /// 查询交易成交
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="offset">交易成交条数</param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeResultInfos> QueryTradeResult(string id, int offset);

        /// <summary>
        /// 查询交易统计
        /// </summary>
        /// <param name="id">交易Id</param>
        /// <param name="offset">交易统计条数</param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeStatInfos> QueryTradeStat(string id, int offset);

        /// <summary>
        /// 查询交易易单元
        /// </summary>
        /// <param name="businessType">交易类型</param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeUnitListInfo> QueryTradeUnit(string businessType);

        /// <summary>
        /// 委托撤单
        /// </summary>
        /// <param name="tradeId">交易Id</param>
        /// <param name="entrustNo">委托编号</param>
        /// <param name="businessType">交易类型</param>
        /// <returns></returns>
        QuantizationApiResult CancelTradeEntrust(string tradeId, string entrustNo, string businessType, string exchangeType = null);

        /// <summary>
        /// 查询历史日志
        /// </summary>
        /// <param name="tradeId">交易Id</param>
        /// <param name="queryDate">查询日期</param>
        /// <param name="errorNo">返回错误</param>
        /// <returns></returns>
        byte[] QueryHistoryTradeLog(string tradeId, string queryDate, out int errorNo);

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="path">上传文件地址</param>
        /// <returns></returns>
        QuantizationApiResult  UpLoadStrategyFile(string key, string path);
        /// <summary>
        /// Same parameters and result type as UpLoadStrategyFile: a transfer key and a local file
        /// path. Callers must pick the method that matches the kind of file, since the compiler
        /// cannot tell the two apart.
        /// </summary>
        QuantizationApiResult UpLoadSearchFile(string key, string path);
        /// <summary>
        /// 获取上传的类型
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult<UpLoadStrategySettingInfo> GetUpLoadStrategySetting();

        /// <summary>
        /// 获取服务端配置
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult<ClientConfigInfo> GetClientConfig();

        /// <summary>
        /// 下载策略配置文件
        /// </summary>
        /// <param name="type">类型(1-策略应用配置)</param>
        /// <param name="fileName">文件名称</param>
        /// <returns></returns>
        string DownLoadStrategyConfigFile(string type, string fileName, out int errorNo);

        /// <summary>
        /// 上传策略配置文件
        /// </summary>
        /// <param name="key">传输key</param>
        /// <param name="path">上传文件地址</param>
        /// <returns></returns>
        QuantizationApiResult UpLoadStrategyConfigFile(string key, string path);

        /// <summary>
        /// 上传交易配置文件
        /// </summary>
        /// <param name="key">传输key</param>
        /// <param name="path">上传文件地址</param>
        /// <returns></returns>
        QuantizationApiResult UpLoadTradeConfigFile(string key, string path);
        #region 平台处理模块

        #region 搬砖做T 多角色
        /// <summary>
        /// 搬砖做T 多角色参数添加
        /// </summary>
        /// <param name="type">1-参数添加，2-跟随大哥</param>
        /// <param name="levelType">1-初级，2-中级，3-高级</param>
        /// <param name="tradeOb">交易对象</param>
        /// <param name="stockCode">股票代码</param>
        /// <param name="stockName">股票名称</param>
        /// <param name="triPriceGapArray">1-1%,2-2%,3-3%</param>
        /// <param name="prePriceArray">1-0.8%,2-0.9%,3-1.0%</param>
        /// <param name="overflowPrice">溢价买卖价</param>
        /// <param name="nowTime">当前日期时间</param>
        /// <returns></returns>
        QuantizationApiResult MATemplateParamsAdd(string type, int levelType, string tradeOb, string stockCode, string stockName, string[] triPriceGapArray, string[] prePriceArray, string overflowPrice, string nowTime);

        /// <summary>
        /// 搬砖做T 多角色模块添加
        /// </summary>
        /// <param name="type">1-添加，2-修改</param>
        /// <param name="positionRatio">仓位比例</param>
        /// <param name="limitDifCount">每日委托笔数</param>
        /// <param name="maxCount">最大成交次数</param>
        /// <param name="ids">ids 委托Id</param>
        /// <returns></returns>
        QuantizationApiResult MATemplateModuleAdd(string type, int positionRatio, int limitDifCount, int maxCount, string ids = "[]");
        /// <summary>
        /// 搬砖做T多角色卖出循环模块
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stockCode"></param>
        /// <param name="gainRateByLow"></param>
        /// <param name="gainRateByCost"></param>
        /// <param name="gainRateByMean"></param>
        /// <param name="premiumPriceMean"></param>
        /// <param name="gainAmountRate"></param>
        /// <param name="gainOrderType"></param>
        /// <param name="gainPremiumPrice"></param>
        /// <param name="lossRateByLow"></param>
        /// <param name="lossRateByCost"></param>
        /// <param name="lossRateByMean"></param>
        /// <param name="lossAmountRate"></param>
        /// <param name="lossOrderType"></param>
        /// <param name="lossPremiumPrice"></param>
        /// <returns></returns>
        QuantizationApiResult MASELLTemplateParamsAdd(string type, string stockCode, string gainRateByLow, string gainRateByCost,
            string gainRateByMean, string premiumPriceMean, string gainAmountRate, string gainOrderType, string gainPremiumPrice, string lossRateByLow, string lossRateByCost,
            string lossRateByMean, string lossAmountRate, string lossOrderType, string lossPremiumPrice);
       /// <summary>
       /// 浮动卖出模板
       /// </summary>
       /// <param name="type"></param>
       /// <param name="stockCode"></param>
       /// <param name="ThreeValueRate"></param>
       /// <param name="ThreeValuePrice"></param>
       /// <param name="amTime"></param>
       /// <param name="pmTime"></param>
       /// <param name="SellRate"></param>
       /// <returns></returns>
        QuantizationApiResult JHJJSELLTemplateParamsAdd(string type, string stockCode, string ThreeValueRate, string ThreeValuePrice,string amTime, string pmTime, string SellRate);

        /// <summary>
        /// 搬砖做T易 强制卖出循环模块删除
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        QuantizationApiResult MATemplateParamsDelete(string type, string id);


        /// <summary>
        /// 交易相关参数添加
        /// </summary>
        /// <param name="type">1-添加个股参数（JSON字符串）</param>
        /// <param name="stocks">stocks 个股参数</param>
        /// <returns></returns>
        QuantizationApiResult TemplateTradeParamsAdd(string type, string stocks = "[]");

        /// <summary>
        /// 盯盘查询模块参数
        /// </summary>
        /// <param name="type">1-查询（JSON字符串）</param>
        /// <param name="module">1-盯盘模块</param>
        /// <returns></returns>
        QuantizationApiResult<QuareLioMonitorInfo> TemplateParamsQuery(string type, string module);


        /// <summary>
        /// 财务分析专用添加
        /// </summary>
        /// <param name="type"></param>
        /// <param name="reportQ">报告期</param>
        /// <param name="publRate">发布率</param>
        /// <returns></returns>
        QuantizationApiResult FinanceAnalysisTemplateParamsAdd(string type, string reportQ, string publRate);
       /// <summary>
       /// 查询财务分析专用参数
       /// </summary>
       /// <param name="type"></param>
       /// <param name="yq"></param>
       /// <param name="rankType"></param>
       /// <param name="rankNum"></param>
       /// <returns></returns>
       QuantizationApiResult<FinanceAnalysisInfos> FinanceAnalysisInfoQuery(string type, string yq=null, string rankType=null,string rankNum=null);

        /// <summary>
        /// 策略商城参数添加
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="strategyId"></param>
        /// <returns></returns>
        QuantizationApiResult StrategyMallParamsAdd(string type, string module, string strategyId);

        /// <summary>
        /// 策略商城参数添加
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="strategyId"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        QuantizationApiResult StrategyMallParamsAdd(string type, string module, string strategyId, IList<KeyValuePair<string, string>> list);

        /// <summary>
        /// 策略商城添加策略
        /// </summary>
        /// <param name="strategyType"></param>
        /// <param name="strategyId"></param>
        /// <param name="strategyData"></param>
        /// <returns></returns>
        QuantizationApiResultEx StrategyMallAddTrade(string strategyType, string strategyId, string strategyData);

        /// <summary>
        /// 策略商城模板参数查询
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="strategyId"></param>
        /// <param name="strategyType"></param>
        /// <returns></returns>
        QuantizationApiResult<StrategyMallInfo> StrategyMallTemplateParamsQuery(string type, string module, string strategyId, string strategyType);

        /// <summary>
        /// 策略商城策略参数查询
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="tradeId"></param>
        /// <param name="strategyId"></param>
        /// <param name="strategyType"></param>
        /// <returns></returns>
        QuantizationApiResult<StrategyMallInfo> StrategyMallTradeParamsQuery(string type, string module, string tradeId, string strategyId, string strategyType);

        /// <summary>
        /// 策略商城模板参数修改
        /// </summary>
        /// <param name="type"></param>
        /// <param name="strategyType"></param>
        /// <param name="strategyId"></param>
        /// <param name="strategyData"></param>
        /// <returns></returns>
        QuantizationApiResult StrategyMallTemplateParamsModify( string type, string strategyType, string strategyId, string strategyData);

        /// <summary>
        /// 策略商城模板参数删除
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="strategyId"></param>
        /// <param name="createTime"></param>
        /// <returns></returns>
        QuantizationApiResult StrategyMallTemplateParamsDelete(string type, string module, string strategyId, string createTime);

       /// <summary>
       /// 策略商城参数添加
       /// </summary>
       /// <param name="type"></param>
       /// <param name="module"></param>
       /// <param name="list"></param>
       /// <returns></returns>
        QuantizationApiResult TradeTemplateParamsAdd(string type, string module, IList<KeyValuePair<string, string>> list=null);

        /// <summary>
        /// 策略商城参数修改
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        QuantizationApiResult TradeTemplateParamsModify(string type, string module, IList<KeyValuePair<string, string>> list=null);

        /// <summary>
        /// 策略商城参数删除
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        QuantizationApiResult TradeTemplateParamsDel(string type, string module, IList<KeyValuePair<string, string>> list=null);

        /// <summary>
        /// 策略商城参数查询
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="qryType"></param>
        /// <param name="list"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        QuantizationApiResult<TradeTemplateInfo> TradeTemplateParamsQuery(string type, string module, string qryType=null, IList<KeyValuePair<string, string>> list=null, string flag=null);

        /// <summary>
        /// 策略商城添加策略
        /// </summary>
        /// <param name="strategyName"></param>
        /// <returns></returns>
        QuantizationApiResult<TradeTemplateIdInfo> TradeTemplateStrategyAdd(string strategyName);

        /// <summary>
        /// 策略商城状态查询
        /// </summary>
        /// <param name="type"></param>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        QuantizationApiResult<TradeTemplateStatusInfo> TradeTemplateStatusQuery(string type, string tradeId = null);

        /// <summary>
        /// 模板化参数文件创建
        /// </summary>
        /// <param name="type">1-策略创建完成，2-策略修改完成</param>
        /// <returns></returns>
        QuantizationApiResult<string> TemplateTradeParamsInfoCreate (string type);

        /// <summary>
        /// 查询单个策略详情
        /// </summary>
        /// <param name="strategyId"></param>
        /// <returns></returns>
        QuantizationApiResult<TemplateStrategyInfo> TemplateStrategyInfoQuery(string strategyId);

        /// <summary>
        /// 模板化回测参数文件创建
        /// </summary>
        /// <param name="type"></param>
        /// <param name="backTestId"></param>
        /// <returns></returns>
        QuantizationApiResult TemplateBackTestParamsInfoCreate(string type, string backTestId);

        /// <summary>
        /// 模板化回测创建
        /// </summary>
        /// <param name="backTestType">创建类型</param>
        /// <param name="backTestId">回测Id</param>
        /// <param name="frequency">回测,"0.Tick,2.1min,3.15min,4.30min,5.日线"</param>
        /// <param name="startTime">回测起始时间</param>
        /// <param name="endTime">回测截止时间</param>
        /// <param name="baseCapital">初始资金</param>
        /// <param name="code">证券代码列表</param>
        /// <param name="strategyId">策略Id</param>
        /// <returns></returns>
        QuantizationApiResult<TemplateBackTestIdInfo> TemplateBackTestBuild(string backTestType, string backTestId, string frequency,
                                              string startTime, string endTime,
                                              string baseCapital, string code, string strategyId);

        /// <summary>
        /// 模板化回测终止
        /// </summary>
        /// <param name="backtestId"></param>
        /// <returns></returns>
        QuantizationApiResult TemplateBackTestTerminate(string backtestId);


        /// <summary>
        /// 回测统计信息
        /// </summary>
        /// <param name="backtestId"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        QuantizationApiResult<TemplateBackTestDetailInfo> TemplateBackTestDetailQuery(string backtestId, string offset);
        /// <summary>
        /// Same parameters and result type as TemplateBackTestDetailQuery, so swapping one for the
        /// other still compiles. Both take offset as a string, unlike the int offsets used by the
        /// trade log, entrust, result and stat queries.
        /// </summary>
        QuantizationApiResult<TemplateBackTestDetailInfo> TemplateBackTestDetailQueryNew(string backtestId, string offset);

        /// <summary>
        /// 截止到当天策略回测统计信息
        /// </summary>
        /// <param name="strategyid"></param>
        /// <returns></returns>
        QuantizationApiResult<TemplateBackTestSummaryInfo> TemplateGetBacktestSummaryQuery(string strategyid);


        /// <summary>
        /// 回测策略日志
        /// </summary>
        /// <param name="logType"></param>
        /// <param name="backtestId"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        QuantizationApiResult<BackTestLogInfo> GetStrategyBacktestLog(string logType, string backtestId, string offset);


        /// <summary>
        /// 回测历史列表
        /// </summary>
        /// <param name="backtestType"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        QuantizationApiResult<TemplateBackTestListInfo> TemplateBackTestListQuery(string backtestType, string offset);


        /// <summary>
        /// 回测历史列表查看删除
        /// </summary>
        /// <param name="backTestId"></param>
        /// <returns></returns>
        QuantizationApiResult TemplateBackTestDelete(string backTestId);

        /// <summary>
        /// 回测历史列表重命名
        /// </summary>
        /// <param name="backTestId"></param>
        /// <param name="backTestName"></param>
        /// <returns></returns>
        QuantizationApiResult TemplateBackTestReName(string backTestId, string backTestName);
        /// <summary>
        /// 回测历史列表导出
        /// </summary>
        /// <param name="backTestId"></param>
        /// <param name="fileSavePath"></param>
        /// <param name="errorInfo"></param>
        void TemplateBackTestExport(string backTestId, string fileSavePath, out string errorInfo);

        #endregion 搬砖做T 多角色


       /// <summary>
       /// 融资融券登录
       /// </summary>
       /// <param name="username"></param>
       /// <param name="password"></param>
       /// <param name="isSignAppropriateness"></param>
       /// <returns></returns>
        QuantizationApiResult LoginRZRQ(string username, string password,string isSignAppropriateness);

        /// <summary>
        /// 其他账号模式的登陆
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="businessType">业务类型</param>
        /// <param name="isSignAppropriateness">是否签署风险告知书 1-是 0-否</param>
        /// <returns></returns>
        QuantizationApiResult OtherLogin(string username, string password, string businessType, string isSignAppropriateness);

        /// <summary>
        /// 账号金额查询
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult<TemplateAccountFundInfo> TemplateQueryAccountFund();

        /// <summary>
        /// 账号持仓查询
        /// </summary>
        /// <param name="bQuery">是否查询持仓</param>
        /// <returns></returns>
        QuantizationApiResult<TemplateAccountHoldInfos> TemplateQueryAccountHold(bool bQuery = true);
        /// <summary>
        /// 快交易功能委托API
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stockCode"></param>
        /// <param name="price"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        QuantizationApiResult QuickTradeEntrust(string type,string stockCode, string price, string amount); 
        #endregion

        /// <summary>
        /// 获取量化服务器时间信息
        /// </summary>
        /// <returns></returns>
        string GetQuantizationServerTime();

        /// <summary>
        /// 收盘后用户主动关闭模拟交易环境
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult CloseEnvironment();

        /// <summary>
        /// 开盘前用户主动开启模拟交易环境
        /// </summary>
        /// <returns></returns>
        bool OpenEnvironment();

        #region ZALBELIX
        /// <summary>
        /// ZALBELIX 专属查询模块
        /// </summary>
        /// <param name="type">1-交易股池导入、期权因子导入2-交易股池查询、期权因子查询</param>
        /// <param name="module">1-导入模块 2-查询模块</param>
        /// <param name="qryType">资金因子导入类别查询：现金比率因子、成交量波动率因子、总体风险水平因子、市场恐贪指数因子、非系统性风险因子</param>
        /// <param name="qryType2">期权因子导出类别：期权隐含波动率、期权偏度、股指期权期限结构、期权市场ETF成交额比例、期权持仓量比例</param>
        /// <param name="list"></param>
        /// <returns></returns>
        QuantizationApiResult<List<ZALBELIXFactorSaveInfo>> ZALBELIXOptionFactorQuery(string type, string module, string qryType = null, string qryType2 = null, IList<KeyValuePair<string, string>> list = null);

        /// <summary>
        /// 获取KSAI交易股池的策略模版参数
        /// </summary>
        /// <param name="strType">1-策略模版参数添加2-策略模版参数修改3-策略模版参数查询</param>
        /// <param name="strModule">1-交易股池导入接口2-交易股池查询接口</param>
        /// <param name="strQryType">交易股池查询类型：1-今日收盘前计划、2-明日收盘前计划</param>
        /// <returns></returns>
        QuantizationApiResult<ZALBELIXTradeStockPoolInfo> ZALBELIXTemplateParamsQuery(string strType, string strModule, string strQryType);

        /// <summary>
        /// KSAI专属：市场风险指标查询
        /// </summary>
        /// <param name="strType">1-市场风险模块类型添加2-市场风险模块类型修改3-市场风险模块类型查询</param>
        /// <param name="strModule">1-市场风险指标管理2-市场风险指标查询</param>
        /// <param name="strQryType">1-当前市场风险水平、2-AI大数</param>
        /// <returns></returns>
        QuantizationApiResult<ZALBELIXMarketRiskParamInfo> ZALBELIXMarketRiskQuery(string strType, string strModule, string strQryType);

        /// <summary>
        /// KSAI模式结果添加
        /// </summary>
        /// <param name="strType">类型：1-批量添加2-单个添加</param>
        /// <param name="strModule">模块类型：1-交易股池导入模块参数添加2-期权因子信息导入模块参数添加3-市场风险指标管理参数添加</param>
        /// <param name="strJsonName">strType=1-模版依次传入的JSON字符串2-在交易模式下，股票代码3-市场风险等级</param>
        /// <param name="strJsonValue">strType=1-模版依次传入的JSON字符串对应的参数值2-AI交易信号3-当前市场风险水平</param>
        /// <returns></returns>
        QuantizationApiResult ZALBELIXTemplateParamsAdd(string strType, string strModule, string strJsonName, string strJsonValue);
        #endregion

        #region 可视化低代码
        /// <summary>
        /// 可视化低代码-业务策略配置文件查询
        /// </summary>
        /// <param name="strType">1-策略文件查询 2-策略标准模型文件查询</param>
        /// <param name="strModule">1-策略信息 2-标准模型参数</param>
        /// <param name="strStrategyType">策略类别：</param>
        /// <param name="strFileName">策略应用或策略参数，要查询的文件名</param>
        /// <returns></returns>
        QuantizationApiResult<string> CodelessCommonQuery(string strType, string strModule, string strStrategyType, string strFileName);

        /// <summary>
        /// 可视化低代码-业务策略配置文件修改
        /// </summary>
        /// <param name="strType">1-策略文件修改 2-策略标准模型文件修改</param>
        /// <param name="strStrategyType">策略类别：</param>
        /// <param name="strFileName">策略应用或策略参数，要修改的文件名</param>
        /// <param name="strFileData">修改文本内容</param>
        /// <returns></returns>
        QuantizationApiResult CodelessCommonModify(string strType, string strStrategyType, string strFileName, string strFileData);
        #endregion

        #region WQuant低代码
        /// <summary>
        /// WQuant低代码-业务策略配置文件查询
        /// </summary>
        /// <param name="strModule">1-策略信息</param>
        /// <param name="strFileName">要查询的文件名</param>
        /// <param name="strID">回测ID、交易ID：1中的字段标识了状态文件对应的回测ID或交易ID，2中的字段标识了交易ID</param>
        /// <returns></returns>
        QuantizationApiResult<string> WQuantQuery(string strModule, string strFileName, string strID = null);

        /// <summary>
        /// WQuant低代码-业务策略配置文件修改
        /// </summary>
        /// <param name="strFileName">要修改的文件名</param>
        /// <param name="strFileData">修改文本内容</param>
        /// <returns></returns>
        QuantizationApiResult WQuantModify(string strFileName, string strFileData);

        /// <summary>
        /// WQuant低代码创建/开始交易
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult<string> WQuantCreateTrade();

        /// <summary>
        /// WQuant低代码创建/开始回测
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult<string> WQuantCreateBackTest();
        #endregion

    }
}
