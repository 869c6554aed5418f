using System;
using System.Collections;
using System.Collections.Generic;
using Bribebex.PTrade.Core.Quantization.Models;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// 枚举方法
    /// </summary>
    public enum Method
    {
        /// <summary>
        /// These are the standard HTTP verbs plus MERGE. The shown interface never takes a Method
        /// value, so nothing here ties a request to a verb. Adding or reordering members changes
        /// the underlying integer of each name, which matters to any code that stores or casts them
        /// as numbers.
        /// </summary>
        GET, POST, PUT, DELETE, HEAD, OPTIONS, PATCH, MERGE
    }
    /// <summary>
    /// 量化交易接口定义
    /// </summary>
    public interface IHttpRequestApi
    {
        #region 交易管理
        /// <summary>
        /// 查询交易实例
        /// </summary>
        /// <param name="strategyType"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeListInfo> QueryTradeInfos(string strategyType = "");

        /// <summary>
        /// 查询交易实例-个性定制模块
        /// </summary>
        /// <param name="strategyType"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeListInfo> QueryTradeInfosEx(string strategyType = "");

        /// <summary>
        /// 查询交易策略
        /// </summary>
        /// <param name="tradeId"></param>
        QuantizationApiResult<StrategyInfo> QueryTradeStrategyByTradeId(string tradeId, string strategyProviderId);

        /// <summary>
        /// 查询交易策略列表
        /// </summary>
        /// <param name="userId"></param>
        QuantizationApiResult<QuantizationStrategyInfo> QueryStrategyInfos(string userId);

        /// <summary>
        /// 修改交易名称
        /// </summary>
        /// <param name="id">交易实例ID</param>
        /// <param name="newName">新名称</param>
        QuantizationApiResultEx ModifyTradeName(string id, string newName, string strategyProviderId);

        /// <summary>
        /// 交易/仿真 创建
        /// </summary>
        /// <param name="id">策略ID</param>
        /// <param name="businessType">交易类型</param>
        /// <param name="frequency">频率间隔（单位分钟）</param>
        /// <param name="stockTradeUnit">股票资金交易单元</param>
        /// <param name="futureTradeUnit">期货资金交易单元</param>
        /// <param name="businessMode">业务类型</param>
        /// <returns></returns>
        QuantizationApiResultEx AddTrade(string name, string type, string id, string businessType, string frequency,
            string stockTradeUnit, string futureTradeUnit,string businessMode, 
            string tradeId = null, string isRebuild = "0", string isDeleteTradeData = "0", string restartTime = null);

        /// <summary>
        /// 删除交易
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeDeleteInfo> DeleteTrade(string Ids);

        /// <summary>
        /// 启动交易
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        QuantizationApiResultEx StartTrade(string Ids);

        /// <summary>
        /// 暂停交易
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        QuantizationApiResultEx PauseTrade(string Ids);

        /// <summary>
        /// 停止交易
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        QuantizationApiResultEx StopTrade(string Ids);

        /// <summary>
        /// 交易日志查看
        /// </summary>
        /// <param name="id"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeLogInfo> QueryTradeLog(string id, int offset, string date);

        /// <summary>
        /// 查询持仓
        /// </summary>
        /// <param name="id"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradePositionInfos> QueryTradePosition(string id, string date);

        /// <summary>
        /// 查询期货持仓
        /// </summary>
        /// <param name="id"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeFuturePositionInfos> QueryTradeFuturePosition(string id, string date);

        /// <summary>
        /// 查询期权持仓
        /// </summary>
        /// <param name="id"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeOptionPositionInfos> QueryTradeOptionPosition(string id, string date);

        /// <summary>
        /// 查询今日成交和今日委托
        /// </summary>
        /// <param name="id"></param>
        /// <param name="qryType"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeEntrustInfos> QueryTradeEntrust(string id, string qryType, int offset, 
            string startDate, string endDate);

        /// <summary>
        /// 查询期货今日委托
        /// </summary>
        /// <param name="id"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeFutureEntrustInfos> QueryTradeFutureEntrust(string id, int offset, string date);

        /// <summary>
        /// 查询期权今日委托
        /// </summary>
        /// <param name="id"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeOptionEntrustInfos> QueryTradeOptionEntrust(string id, int offset, string date);

        /// <summary>
        /// 查询成交详情
        /// </summary>
        /// <param name="id"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeResultInfos> QueryTradeResult(string id, int offset);

        /// <summary>
        /// 查询统计
        /// </summary>
        /// <param name="id"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeStatInfos> QueryTradeStat(string id, int offset);

        /// <summary>
        /// 查询交易单元
        /// </summary>
        /// <param name="businessType"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationTradeUnitListInfo> QueryTradeUnit(string businessType);

        #endregion

        #region 策略管理

        /// <summary>
        /// 查询非CTP策略信息
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult<QuantizationStrategyProvidersInfo> QueryStrategyProvidersInfo();

        /// <summary>
        /// 查询公共第三方策略日志
        /// </summary>
        /// <param name="strategyProviderId"></param>
        /// <param name="strategyUuid"></param>
        /// <returns></returns>
        QuantizationApiResult<QuantizationStrategyLogsInfo> QueryStrategyLogsInfo(int strategyProviderId, string strategyUuid);

        /// <summary>
        /// 启动公共第三方策略
        /// </summary>
        /// <param name="strategyProviderId"></param>
        /// <param name="strategyUuid"></param>
        /// <returns></returns>
        QuantizationApiResult StartExStrategy(int strategyProviderId, string strategyUuid);

        /// <summary>
        /// 停止公共第三方策略
        /// </summary>
        /// <param name="strategyProviderId"></param>
        /// <param name="strategyUuid"></param>
        /// <returns></returns>
        QuantizationApiResult StopExStrategy(int strategyProviderId, string strategyUuid);

        /// <summary>
        /// 删除公共第三方策略
        /// </summary>
        /// <param name="strategyProviderId"></param>
        /// <param name="strategyUuid"></param>
        /// <returns></returns>
        QuantizationApiResult DeleteExStrategy(int strategyProviderId, string strategyUuid);

        #endregion

        #region 交易模板

        /// <summary>
        /// 撤销交易委托
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="entrustNo"></param>
        /// <param name="businessType"></param>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        QuantizationApiResult CancelTradeEntrust(string tradeId,string entrustNo,string businessType, string exchangeType = null);

        /// <summary>
        /// 查询历史交易模拟实例日志
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="queryDate"></param>
        /// <param name="errorNo"></param>
        /// <returns></returns>
        byte[] QueryHistoryTradeLog(string tradeId, string queryDate, out int errorNo);

        /// <summary>
        /// 量化上传代码文件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="path"></param>
        /// <param name="strategyProviderId"></param>
        /// <param name="strategyName"></param>
        /// <returns></returns>
        QuantizationApiResult UpLoadStrategyFile(string key, string path, string strategyProviderId,string strategyName);

        /// <summary>
        /// 量化上传因子文件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        QuantizationApiResult UpLoadSearchFile(string key, string path);

        /// <summary>
        /// 量化获取代码文件上传设定
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult<UpLoadStrategySettingInfo> GetUpLoadStrategySetting();

        /// <summary>
        /// 获取客户端配置
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult<ClientConfigInfo> GetClientConfig();

        /// <summary>
        /// 下载交易模板客户端配置文件
        /// </summary>
        /// <param name="type"></param>
        /// <param name="fileName"></param>
        /// <param name="errorNo"></param>
        /// <returns></returns>
        string DownLoadStrategyConfigFile(string type,string fileName, out int errorNo);

        /// <summary>
        /// 上传交易模板客户端配置文件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        QuantizationApiResult UpLoadStrategyConfigFile(string key, string path);

        /// <summary>
        /// 上传交易实例配置客户端配置文件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        QuantizationApiResult UpLoadTradeConfigFile(string key, string path);
        #endregion

        #region 定制策略

        /// <summary>
        /// 成交额最大买入条件增加模板保存方法
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        QuantizationApiResult MATemplateParamsAdd(string type, int levelType, string tradeOb, string stockCode, 
            string stockName, string[] triPriceGapArray, string[] prePriceArray, string overflowPrice, string nowTime);

        /// <summary>
        /// 成交额最大买入条件增加自选策略新增库存白名单
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        QuantizationApiResult MATemplateModuleAdd(string type, int positionRatio, int limitDifCount, int maxCount, 
            string ids = "[]");

        /// <summary>
        /// 条件单策略自定义模块/卖出策略
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        QuantizationApiResult MASELLTemplateParamsAdd(string type, string stockCode, string gainRateByLow, string gainRateByCost,
            string gainRateByMean, string premiumPriceMean, string gainAmountRate, string gainOrderType, string gainPremiumPrice,
            string lossRateByLow, string lossRateByCost, string lossRateByMean, string lossAmountRate, string lossOrderType, string lossPremiumPrice);

        /// <summary>
        /// This overload has no summary, unlike its neighbours. Its parameters are all strings, so
        /// rates, prices and the morning and afternoon times arrive already formatted by the
        /// caller. Passing a number as text in the wrong format is not caught by the signature, so
        /// validation has to happen before the call or on the server.
        /// </summary>
        QuantizationApiResult JHJJSELLTemplateParamsAdd(string type, string stockCode,
            string ThreeValueRate, string ThreeValuePrice,
            string amTime, string pmTime, string SellRate);
        /// <summary>
        /// 成交额最大买入条件增加模板删除方法
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        QuantizationApiResult MATemplateParamsDelete(string type, string id);

        /// <summary>
        /// 成交额最大买入条件增加交易实例模块更新方法
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stocks"></param>
        /// <returns></returns>
        QuantizationApiResult TemplateTradeParamsAdd(string type, string stocks = "[]");

        /// <summary>
        /// 查询策略信息的查询方法
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        QuantizationApiResult<QuareLioMonitorInfo> TemplateParamsQuery(string type, string module);

        /// <summary>
        /// 财务分析策略信息的添加方法
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        QuantizationApiResult FinanceAnalysisTemplateParamsAdd(String type, String reportQ, String publRate);
        /// <summary>
        /// 财务分析策略信息的查询方法
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        QuantizationApiResult<FinanceAnalysisInfos> FinanceAnalysisInfoQuery(String type, String yq = null, String rankType = null, String rankNum = null);

        #endregion

        #region 策略商城

        /// <summary>
        /// 策略商城策略信息的添加方法
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="strategyId"></param>
        /// <returns></returns>
        QuantizationApiResult StrategyMallParamsAdd(string type, string module, string strategyId);
        /// <summary>
        /// This overload takes the same identifying strings as the three-argument version plus an
        /// ordered list of key/value pairs. A list of KeyValuePair is used rather than a
        /// dictionary, so duplicate keys and insertion order are both kept as supplied. Callers
        /// with no extra fields should use the shorter overload rather than pass an empty list,
        /// since the two may not behave the same.
        /// </summary>
        QuantizationApiResult StrategyMallParamsAdd(string type, string module, string strategyId, IList<KeyValuePair<string, string>> list);

        /// <summary>
        /// 策略商城策略添加入交易的方法
        /// </summary>
        /// <param name="strategyType"></param>
        /// <param name="strategyId"></param>
        /// <returns></returns>
        QuantizationApiResultEx StrategyMallAddTrade(string strategyType, string strategyId, string strategyData);

        /// <summary>
        /// 策略商城策略模板查询方法
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="strategyId"></param>
        /// <param name="strategyType"></param>
        /// <returns></returns>
        QuantizationApiResult<StrategyMallInfo> StrategyMallTemplateParamsQuery(string type, string module, string strategyId, string strategyType);

        /// <summary>
        /// 策略商城交易参数查询方法
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        QuantizationApiResult<StrategyMallInfo> StrategyMallTradeParamsQuery(string type, string module, string tradeId, string strategyId, string strategyType);

        /// <summary>
        /// 策略商城模板数据修改方法
        /// </summary>
        /// <param name="type"></param>
        /// <param name="strategyType"></param>
        /// <param name="strategyId"></param>
        /// <param name="strategyData"></param>
        /// <returns></returns>
        QuantizationApiResult StrategyMallTemplateParamsModify(string type, string strategyType, string strategyId, string strategyData);


        /// <summary>
        /// 策略商城模板数据删除方法
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="strategyId"></param>
        /// <param name="createTime"></param>
        /// <returns></returns>
        QuantizationApiResult StrategyMallTemplateParamsDelete(string type, string module, string strategyId, string createTime);
        #endregion

        #region 通用交易模板
        /// <summary>
        /// 交易模板策略数据添加方法
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        QuantizationApiResult TradeTemplateParamsAdd(string type, string module, IList<KeyValuePair<string, string>> list = null);

        /// <summary>
        /// 交易模板策略数据修改方法
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        QuantizationApiResult TradeTemplateParamsModify(string type, string module, IList<KeyValuePair<string, string>> list = null);

        /// <summary>
        /// 交易模板策略数据删除方法
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        QuantizationApiResult TradeTemplateParamsDel(string type, string module, IList<KeyValuePair<string, string>> list = null);

        /// <summary>
        /// 交易模板策略数据数据查询方法
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="qryType"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        QuantizationApiResult<TradeTemplateInfo> TradeTemplateParamsQuery(string type, string module, string qryType = null, IList<KeyValuePair<string, string>> list = null, string flag = null);

        /// <summary>
        /// 交易模板策略ID新建方法
        /// </summary>
        /// <param name="strategyName"></param>
        /// <returns></returns>
        QuantizationApiResult<TradeTemplateIdInfo> TradeTemplateStrategyAdd(string strategyName);

        /// <summary>
        /// 交易模板策略运行状态查询方法
        /// </summary>
        /// <param name="type"></param>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        QuantizationApiResult<TradeTemplateStatusInfo> TradeTemplateStatusQuery(string type, string tradeId);

        /// <summary>
        /// 新建量化交易实例，返回实例ID，用于存储量化交易模板参数数据。
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        QuantizationApiResult<string> TemplateTradeParamsInfoCreate(string type);

        /// <summary>
        /// 查询量化交易实例的策略参数。
        /// </summary>
        /// <param name="strategyId"></param>
        /// <returns></returns>
        QuantizationApiResult<TemplateStrategyInfo> TemplateStrategyInfoQuery(string strategyId);
        #endregion

        #region 回测模板
        /// <summary>
        /// 回测模板参数创建
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        QuantizationApiResult TemplateBackTestParamsInfoCreate(string type, string backTestId);

        /// <summary>
        /// 回测模板创建
        /// </summary>
        /// <param name="backTestType"></param>
        /// <returns></returns>
        QuantizationApiResult<TemplateBackTestIdInfo> TemplateBackTestBuild(string backTestType, string backTestId, string frequency,
            string startTime, string endTime, string baseCapital, string code, string strategyId, string stockName);

        /// <summary>
        /// 回测模板终止
        /// </summary>
        /// <param name="backtestId"></param>
        /// <returns></returns>
        QuantizationApiResult TemplateBackTestTerminate(string backtestId);

        /// <summary>
        /// 回测模板详情获取
        /// </summary>
        /// <param name="backtestId"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        QuantizationApiResult<TemplateBackTestDetailInfo> TemplateBackTestDetailQuery(string backtestId, string offset);

        /// <summary>
        /// 回测模板详情获取（-新服务）
        /// </summary>
        /// <param name="backtestId"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        QuantizationApiResult<TemplateBackTestDetailInfo> TemplateBackTestDetailQueryNew(string backtestId, string offset);

        /// <summary>
        /// 获取当前策略存在有效回测的统计结果
        /// </summary>
        /// <param name="strategyid"></param>
        /// <returns></returns>
        QuantizationApiResult<TemplateBackTestSummaryInfo> TemplateGetBacktestSummaryQuery(string strategyid);


        /// <summary>
        /// 回测模板获取日志
        /// </summary>
        /// <param name="logType"></param>
        /// <param name="backtestId"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        QuantizationApiResult<BackTestLogInfo> GetStrategyBacktestLog(string logType, string backtestId, string offset);

        /// <summary>
        /// 回测模板获取列表
        /// </summary>
        /// <param name="backtestType"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        QuantizationApiResult<TemplateBackTestListInfo> TemplateBackTestListQuery(string backtestType, string offset);
        /// <summary>
        /// 回测模板删除
        /// </summary>
        /// <param name="backTestId"></param>
        /// <returns></returns>
        QuantizationApiResult TemplateBackTestDelete(string backTestId);
        /// <summary>
        /// 回测模板重命名
        /// </summary>
        /// <param name="backTestId"></param>
        /// <param name="backTestName"></param>
        /// <returns></returns>
        QuantizationApiResult TemplateBackTestReName(string backTestId, string backTestName);

        /// <summary>
        /// 回测模板导出
        /// </summary>
        void TemplateBackTestExport(string backTestId,string fileSavePath,out string errorInfo);

        #endregion

        #region 券商登录
        /// <summary>
        /// 券商两融登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        QuantizationApiResult LoginRZRQ(string username, string password, string isSignAppropriateness);
        /// <summary>
        /// 其他券商登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        QuantizationApiResult OtherLogin(string username, string password, string businessType, string isSignAppropriateness,
             string nodeType);
        #endregion

        #region 账户模板
        /// <summary>
        /// 账户模板—查询账户额度
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult<TemplateAccountFundInfo> TemplateQueryAccountFund();
        /// <summary>
        /// 账户模板—查询账户持仓
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult<TemplateAccountHoldInfos> TemplateQueryAccountHold(bool bQuery = true);
        #endregion

        #region 快速交易模板
        /// <summary>
        /// 快速下单
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="price"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        QuantizationApiResult QuickTradeEntrust(string type, string stockCode, string price, string amount);
        #endregion

        #region Research Service Test
        /// <summary>
        /// 研究服务，获取服务器时间
        /// </summary>
        /// <returns></returns>
        string GetQuantizationServerTime();

        /// <summary>
        /// 研究服务，关闭服务器
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult CloseEnvironment();

        /// <summary>
        /// 研究服务，打开服务器
        /// </summary>
        /// <returns></returns>
        bool OpenEnvironment();

        /// <summary>
        /// 停止docker
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        QuantizationApiResult StopDocker(string userId);

        /// <summary>
        /// 启动docker
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        QuantizationApiResult StartDocker(string userId);

        /// <summary>
        /// 探测docker
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        int CheckDocker(string userId, string serverAddress = null, System.Net.CookieContainer cookieContainer = null);
        #endregion

        #region KSAI模板
        /// <summary>
        /// ZALBELIX
        /// </summary>
        /// <param name="type"></param>
        /// <param name="module"></param>
        /// <param name="qryType">0：获取配置数据；1：获取市场风险状态日志或者基地市场行情日志</param>
        /// <param name="qryType2">当qryType=1时，0：市场风险状态日志；1：基地市场行情日志</param>
        /// <param name="list"></param>
        /// <returns></returns>
        QuantizationApiResult<List<ZALBELIXFactorSaveInfo>> ZALBELIXOptionFactorQuery(string type, string module, string qryType = null, string qryType2 = null, IList<KeyValuePair<string, string>> list = null);

        /// <summary>
        /// KSAI策略选参模板查询
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strQryType"></param>
        /// <returns></returns>
        QuantizationApiResult<ZALBELIXTradeStockPoolInfo> ZALBELIXTemplateParamsQuery(string strType,string strModule, string strQryType);

        /// <summary>
        /// KSAI策略市场风控状态（基地状态）
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strQryType"></param>
        /// <returns></returns>
        QuantizationApiResult<ZALBELIXMarketRiskParamInfo> ZALBELIXMarketRiskQuery(string strType, string strModule, string strQryType);
        #region ZALBELIX
        /// <summary>
        /// This method takes one JSON name and one JSON value as separate strings rather than a
        /// structured object. The caller therefore owns the serialisation of strJsonValue, and a
        /// malformed or unescaped value goes through the signature unchanged. The nested region
        /// wraps only this single method, so moving it outside the outer ZALBELIX region changes
        /// grouping only, not behaviour.
        /// </summary>
        QuantizationApiResult ZALBELIXTemplateParamsAdd(string strType, string strModule, string strJsonName, string strJsonValue);
        #endregion
        #endregion

        #region 低代码模板
        /// <summary>
        /// 低代码查询模板
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strModule"></param>
        /// <param name="strStrategyType"></param>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        QuantizationApiResult<string> CodelessCommonQuery(string strType, string strModule, string strStrategyType, string strFileName);

        /// <summary>
        /// 低代码策略模板修改
        /// </summary>
        /// <param name="strType"></param>
        /// <param name="strStrategyType"></param>
        /// <param name="strFileName"></param>
        /// <param name="strFileData"></param>
        /// <returns></returns>
        QuantizationApiResult CodelessCommonModify(string strType, string strStrategyType, string strFileName, string strFileData);
        #endregion

        #region quant平台常量
        /// <summary>
        /// quant平台-因子库
        /// </summary>
        /// <param name="strModule"></param>
        /// <param name="strFileName"></param>
        /// <param name="strID"></param>
        /// <returns></returns>
        QuantizationApiResult<string> WQuantQuery(string strModule, string strFileName, string strID = null);
        /// <summary>
        /// quant平台-交易策略
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strFileData"></param>
        /// <returns></returns>
        QuantizationApiResult WQuantModify(string strFileName, string strFileData);
        /// <summary>
        /// quant平台-创建交易策略
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult<string> WQuantCreateTrade();
        /// <summary>
        /// quant平台-创建回测策略
        /// </summary>
        /// <returns></returns>
        QuantizationApiResult<string> WQuantCreateBackTest();
        #endregion
    }
}
