/*
 * Holds process-wide settings as static state: the terminal account type, strategy visibility and
 * back-test flags, a user ID, a web domain, a cookie container, one local API object, one config
 * helper, and a large set of relative service paths. The static constructor only resets the flags,
 * so the path properties stay null until SetQueryServer runs. SetQueryServer stores its flag in
 * IsQueryServer and then fills most paths from one of two tables: tool/ai paths ending in .action,
 * or mostly .do paths. Every path is a plain get/set property, so a value assigned directly lasts
 * only until the next SetQueryServer call overwrites it. Trailing constants supply config keys,
 * parameter names, display text and a date format.
 */
using System.Net;
using System.Windows;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 外挂服务通用配置信息
    /// </summary>
    public static class AIRobotStatic
    {
        /// <summary>
        /// A static field rather than a const or readonly value, so its value is read each time it
        /// is used and any code in the process can reassign it for all readers.
        /// </summary>
        public static decimal default_value_decimal = -999999;

        /// <summary>
        /// 外挂系统参数，回测弹窗返回记录最大数量
        /// </summary>
        public const string Path_AIRobotSystem_MaxBackTextNum = "AIRobotSystem/MaxBackTextNum";

        /// <summary>
        /// 外挂系统参数，外挂系统是否显示
        /// </summary>
        public const string Path_AIRobotSystem_IsVisibleModel = "AIRobotSystem/IsVisibleModel";

        /// <summary>
        /// 外挂系统参数，是否保存账户配置
        /// </summary>
        public const string Path_AIRobotSystem_IsSaveAccountConfig = "AIRobotSystem/IsSaveAccountConfig";
        
        /// <summary>
        /// 外挂本地API
        /// </summary>
        private static readonly AIRobotLocalApi s_Api = new AIRobotLocalApi();

        /// <summary>
        /// 外挂本地配置获取
        /// </summary>
        private static readonly AIRobotConfigHelper s_Config = new AIRobotConfigHelper();

        /// <summary>
        /// 理财师cookie
        /// </summary>
        private static System.Net.CookieContainer m_svrContainer = null;

        /// <summary>
        /// 外挂对应终端账户类型
        /// </summary>
        private static AccountType m_accountType = AccountType.AccountType_UFX;

        /// <summary>
        /// 第一个策略是否显示
        /// </summary>
        private static bool m_IsFirstStrategyVisible = false;

        /// <summary>
        /// 第二个策略是否显示
        /// </summary>
        private static bool m_IsSecondStrategyVisible = false;
        
        /// <summary>
        /// 第三个策略是否显示
        /// </summary>
        private static bool m_IsThirdStrategyVisible = false;

        /// <summary>
        /// 是否可以进行策略回测
        /// </summary>
        private static bool m_IsCanBackTest = true;

        /// <summary>
        /// 是否请求服务端接口
        /// </summary>
        private static bool m_IsQueryServer = false;

        /// <summary>
        /// 服务接口对应的用户ID
        /// </summary>
        private static string m_UserId;

        /// <summary>
        /// web 领域
        /// </summary>
        private static string m_domain;

        /// <summary>
        /// 组合模型信息收集推荐接口
        /// </summary>
        private static string m_ModelInfoCollectResource;

        /// <summary>
        /// 组合模型信息增加接口
        /// </summary>
        private static string m_ModelInfoAddResource;

        /// <summary>
        /// 组合模型信息修改接口
        /// </summary>
        private static string m_ModelInfoModResource;

        /// <summary>
        /// 组合模型信息查询接口
        /// </summary>
        private static string m_ModelInfoQryResource;
        /// <summary>
        /// 组合模型信息导出
        /// </summary>
        private static string m_AllModelInfoExportResource;
        /// <summary>
        /// 组合模型信息导入
        /// </summary>
        private static string m_AllModelInfoImportResource;


        /// <summary>
        /// 组合模型信息回测查询接口
        /// </summary>
        private static string m_BackTestModelInfoQryResource;

        /// <summary>
        /// 组合模型信息删除接口
        /// </summary>
        private static string m_ModelInfoDelResource;

        /// <summary>
        /// 因子列表查询接口
        /// </summary>
        private static string m_FactorInfoListQryResource;

        /// <summary>
        /// 因子信息保存接口
        /// </summary>
        private static string m_FactorInfoSaveResource;

        /// <summary>
        /// 因子信息修改接口
        /// </summary>
        private static string m_FactorInfoModResource;

        /// <summary>
        /// 因子信息删除接口
        /// </summary>
        private static string m_FactorInfoDelResource;

        /// <summary>
        /// 因子信息0/1值查询接口
        /// </summary>
        private static string m_FactorInfoQryResource;

        /// <summary>
        /// 因子回测结果查询接口
        /// </summary>
        private static string m_FactorBackTestQryResource;

        /// <summary>
        /// 因子检查接口
        /// </summary>
        private static string m_FactorBackTestCheckResource;

        /// <summary>
        /// 因子回测开始接口
        /// </summary>
        private static string m_FactorBackTestStartResource;

        /// <summary>
        /// 因子回测结束接口
        /// </summary>
        private static string m_FactorBackTestEndResource;

        /// <summary>
        /// 策略回测结果查询
        /// </summary>
        private static string m_StrategyBackTestQryResource;

        /// <summary>
        /// 策略回测失败日志查询
        /// </summary>
        private static string m_StrategyBackTestErrorLogResource;

        /// <summary>
        /// 策略回测正常日志查询
        /// </summary>
        private static string m_StrategyBackTestNormalLogResource;

        /// <summary>
        /// 历史回测任务错误日志查询
        /// </summary>
        private static string m_StrategyHisBackTestErrorLogResource;

        /// <summary>
        /// 历史回测任务成功日志查询
        /// </summary>
        private static string m_StrategyHisBackTestNormalLogResource;

        /// <summary>
        /// 策略回测交易日志查询
        /// </summary>
        private static string m_StrategyTradeLogResource;

        /// <summary>
        /// 策略回测检查
        /// </summary>
        private static string m_StrategyBackTestCheckResource;

        /// <summary>
        /// 策略回测开始查询
        /// </summary>
        private static string m_StrategyBackTestStartResource;

        /// <summary>
        /// 策略回测结束
        /// </summary>
        private static string m_StrategyBackTestEndResource;

        /// <summary>
        /// 策略交易开始调用接口路径
        /// </summary>
        private static string m_StrategyTradeStartResource;

        /// <summary>
        /// 策略交易停止调用接口路径
        /// </summary>
        private static string m_StrategyTradeStopResource;

        /// <summary>
        /// 策略交易委托查询调用接口路径
        /// </summary>
        private static string m_StrategyTradeEntrustInfoQryResource;

        /// <summary>
        /// 策略交易成交查询调用接口路径
        /// </summary>
        private static string m_StrategyTradeBusinessInfoQryResource;

        /// <summary>
        /// 策略交易持仓查询调用接口路径
        /// </summary>
        private static string m_StrategyTradePositionInfoQryResource;

        /// <summary>
        /// 策略交易资金查询调用接口路径
        /// </summary>
        private static string m_StrategyTradeFundInfoQryResource;

        /// <summary>
        /// 获取实时策略状态查询
        /// </summary>
        private static string m_GetStrategyTradeInfoResource;

        /// <summary>
        /// 过滤器回测结果查询
        /// </summary>
        private static string m_FilterResultQryResource;

        /// <summary>
        /// 过滤器回测结果增加操作
        /// </summary>
        private static string m_FilterResultAddResource;

        /// <summary>
        /// 过滤器回测结果删除操作
        /// </summary>
        private static string m_FilterResultDelResource;

        /// <summary>
        /// 自定义策略信息查询操作
        /// </summary>
        private static string m_CustomStrategyInfoQryResource;

        /// <summary>
        /// 自定义策略信息删除操作
        /// </summary>
        private static string m_CustomStrategyInfoDelResource;

        /// <summary>
        /// 回测列表查询操作
        /// </summary>
        private static string m_GetBackTestListResource;

        /// <summary>
        /// 获取回测详情操作
        /// </summary>
        private static string m_GetBackTestFactorInfoResource;

        /// <summary>
        /// 实盘列表修改策略名称
        /// </summary>
        private static string m_ModStrategyName;

        /// <summary>
        /// 实盘列表删除策略
        /// </summary>
        private static string m_DelStrategyId;

        /// <summary>
        /// AI交易委托接口
        /// </summary>
        private static string m_EntrustStockWithDrawResource;

        /// <summary>
        /// 统计查询接口
        /// </summary>
        private static string m_StrategyTradeResultResource;

        /// <summary>
        /// 统计查询接口
        /// </summary>
        private static string m_StrategyTradeStatResource;

        /// <summary>
        /// 保存交易因子
        /// </summary>
        private static string m_TradeFactorInfoSaveResource;

        /// <summary>
        /// 查询交易因子结果
        /// </summary>
        private static string m_TradeFactorInfoQueryResource;

        /// <summary>
        /// 日期相关数据查询接口
        /// </summary>
        private static string m_AIDateSettingResource;

        /// <summary>
        /// 交易因子回测查询委托记录
        /// </summary>
        private static string m_BacktestEntrustQryResource;
        /// <summary>
        /// 一键清仓
        /// </summary>
        private static string m_SellAllUFXResource;
        /// <summary>
        /// Backing field for SellAllPTResource. Both SetQueryServer branches give it the same
        /// ptrade clear path, as they do for the UFX field above, so the server-query flag never
        /// changes where a clear-out request for either account kind goes.
        /// </summary>
        private static string m_SellAllPTResource;
        /// <summary>
        /// 获取新股申购数据
        /// </summary>
        private static string m_GetIPOStockUFXResource;
        /// <summary>
        /// The IPO fields come in a UFX triple and a PT triple (stock list, result, entrust), each
        /// with its own property. Both SetQueryServer branches assign identical strings to all six,
        /// so these paths do not depend on the flag.
        /// </summary>
        private static string m_GetIPOResultUFXResource;
        /// <summary>
        /// SetQueryServer assigns this field the auto/ipo/qry.action path, while the result field
        /// above gets auto/ipo/res.action, so the two are distinct endpoints.
        /// </summary>
        private static string m_EntrustIPOStockUFXResource;
        /// <summary>
        /// The three PT fields mirror the three UFX ones; their paths differ only in using the
        /// ptrade segment where the UFX paths use auto.
        /// </summary>
        private static string m_GetIPOStockPTResource;
        private static string m_GetIPOResultPTResource;
        private static string m_EntrustIPOStockPTResource;
        /// <summary>
        /// 构造函数
        /// </summary>
        static AIRobotStatic()
        {            
            // The static constructor runs once, before the first access to any static member of
            // this class. The field initializers, including creation of the API and config
            // objects, run before this body, so these assignments only repeat values the fields
            // already hold.
            m_IsFirstStrategyVisible = false;
            m_IsSecondStrategyVisible = false;
            m_IsThirdStrategyVisible = false;
            // Assigns through the property rather than the field; the setter does nothing but
            // store the value, so the result is the same as writing m_IsCanBackTest directly.
            IsCanBackTest = true;
            // No path field is touched here, so every resource property reads null until
            // SetQueryServer is called, and any caller that builds a request URL before then gets
            // a null path.
            m_IsQueryServer = false;
        }

        /// <summary>
        /// 设置是否查询服务端接口
        /// </summary>
        /// <param name="flag"></param>
        public static void SetQueryServer(bool flag)
        {
            // The flag is stored before any path is assigned, so reading IsQueryServer afterwards
            // tells which table was loaded. IsQueryServer can also be set on its own through its
            // setter, which changes the flag without reloading any path.
            IsQueryServer = flag;

            // true loads a table where every path sits under tool/ai and ends in .action. false
            // loads a table where most paths use a different prefix and end in .do; the log paths
            // keep .action, and the back-test control, trade control, trade queries, clear-out,
            // IPO, rename, delete and withdraw entrust paths stay exactly as in the true table.
            if (flag == true)
            {
                // Each line here goes through a public setter into the matching private field. No
                // assignment reads another property, so the order of these lines has no effect on
                // the final values.
                ModelInfoCollectResource = "tool/ai/factor/group/qry/recom.action";
                ModelInfoAddResource = "tool/ai/factor/group/info/add.action";
                ModelInfoModResource = "tool/ai/factor/group/info/mod.action";
                // The model query, add, modify, delete, export and import paths all share the
                // factor/group/info stem and differ only in the last segment.
                ModelInfoQryResource = "tool/ai/factor/group/info/qry.action";
                AllModelInfoExportResource = "tool/ai/factor/group/info/export.action";
                AllModelInfoImportResource = "tool/ai/factor/group/info/import.action";
                ModelInfoDelResource = "tool/ai/factor/group/info/del.action";
                BackTestModelInfoQryResource = "tool/ai/factor/group/backtest/qry.action";
                FactorInfoListQryResource = "tool/ai/factor/list/qry.action";
                // Save and modify get the same path in both branches, so the path alone never
                // tells the server whether a factor is new or being edited.
                FactorInfoSaveResource = "tool/ai/factor/info/save.action";
                FactorInfoModResource = "tool/ai/factor/info/save.action";
                FactorInfoDelResource = "tool/ai/factor/info/del.action";                
                FactorInfoQryResource = "tool/ai/factor/info/qry.action";
                // In this branch the factor back-test query, check, start and end paths are the
                // same four strings later given to the strategy back-test properties.
                FactorBackTestQryResource = "tool/ai/factor/backtest/qry.action";                
                FactorBackTestCheckResource = "tool/ai/factor/backtest/check.action";                
                FactorBackTestStartResource = "tool/ai/factor/backtest/start.action";
                FactorBackTestEndResource = "tool/ai/factor/backtest/end.action";
                // These four repeat the factor back-test paths above, so factor and strategy back
                // tests reach the same endpoints here. Because they are separate properties,
                // either set can be repointed through its own setter without touching the other.
                StrategyBackTestQryResource = "tool/ai/factor/backtest/qry.action";
                StrategyBackTestCheckResource = "tool/ai/factor/backtest/check.action";
                StrategyBackTestStartResource = "tool/ai/factor/backtest/start.action";
                StrategyBackTestEndResource = "tool/ai/factor/backtest/end.action";
                // The trade-factor back-test entrust query sits under strategy/trade here, next to
                // the trade start and stop paths, rather than under factor.
                BacktestEntrustQryResource = "tool/ai/strategy/trade/backtest.action";
                StrategyTradeStartResource = "tool/ai/strategy/trade/start.action";
                StrategyTradeStopResource = "tool/ai/strategy/trade/stop.action";
                // The live strategy state query and the four entrust, business, position and fund
                // queries that follow share the strategy/trade prefix and differ only in their
                // last segments.
                GetStrategyTradeInfoResource = "tool/ai/strategy/trade/info/qry.action";
                StrategyTradeEntrustInfoQryResource = "tool/ai/strategy/trade/entrust/qry.action";
                StrategyTradeBusinessInfoQryResource = "tool/ai/strategy/trade/business/qry.action";
                StrategyTradePositionInfoQryResource = "tool/ai/strategy/trade/position/qry.action";
                StrategyTradeFundInfoQryResource = "tool/ai/strategy/trade/fund/qry.action";
                // The three filter result paths share the filter/info stem and differ only in the
                // last segment.
                FilterResultQryResource = "tool/ai/filter/info/qry.action";
                FilterResultAddResource = "tool/ai/filter/info/add.action";
                FilterResultDelResource = "tool/ai/filter/info/del.action";
                // In each branch the back-test error and normal log properties receive one
                // identical path, and so do the two history log properties, so which kind of log
                // comes back is not decided by the path.
                StrategyBackTestErrorLogResource = "/tool/ai/strategy/backtest/log/qry.action";
                StrategyBackTestNormalLogResource = "/tool/ai/strategy/backtest/log/qry.action";
                StrategyHisBackTestErrorLogResource = "/tool/ai/strategy/hisbacktest/log/qry.action";
                StrategyHisBackTestNormalLogResource = "/tool/ai/strategy/hisbacktest/log/qry.action";
                // The trade log is a query endpoint in this branch; the other branch points the
                // same property at a record path instead.
                StrategyTradeLogResource = "tool/ai/strategy/trade/log/qry.action";
                // Clear-out and IPO paths are split by account kind through their path segments:
                // auto for the properties named UFX and ptrade for those named PT. This method
                // does not choose between the pairs, so the caller has to pick one.
                SellAllUFXResource = "tool/ai/account/auto/clear.action";
                SellAllPTResource = "tool/ai/account/ptrade/clear.action";
                GetIPOStockUFXResource = "tool/ai/account/auto/ipo.action";
                GetIPOResultUFXResource = "tool/ai/account/auto/ipo/res.action";
                EntrustIPOStockUFXResource = "tool/ai/account/auto/ipo/qry.action";
                GetIPOStockPTResource = "tool/ai/account/ptrade/ipo.action";
                GetIPOResultPTResource = "tool/ai/account/ptrade/ipo/res.action";
                EntrustIPOStockPTResource = "tool/ai/account/ptrade/ipo/qry.action";
                // The custom strategy query and delete paths both sit under sellcycle in this
                // branch.
                CustomStrategyInfoQryResource = "tool/ai/custom/strategy/sellcycle/qry.action";
                CustomStrategyInfoDelResource = "tool/ai/custom/strategy/sellcycle/del.action";
                // The back-test list and detail queries share the tool/ai/backtest prefix with the
                // rename and delete paths just below.
                GetBackTestListResource = "tool/ai/backtest/list/qry.action";
                GetBackTestFactorInfoResource = "tool/ai/backtest/factorqry/qry.action";
                // ModStrategyName and DelStrategyId hold endpoint paths, not a name or an ID, and
                // they receive the same strings in both branches.
                ModStrategyName = "tool/ai/backtest/mod.action";
                DelStrategyId = "tool/ai/backtest/del.action";
                // The withdraw entrust path is identical in both branches.
                EntrustStockWithDrawResource = "tool/ai/strategy/trade/entrust.action";
                // Result and stat are assigned in both branches. The other branch sets them
                // earlier, beside the filter paths, but order has no effect on the outcome.
                StrategyTradeResultResource = "tool/ai/strategy/trade/result.action";
                StrategyTradeStatResource = "tool/ai/strategy/trade/stat.action";
                // Trade-factor back-test results are read from a factor/trade path here, and from
                // the matching .do path in the other branch.
                TradeFactorInfoQueryResource = "tool/ai/factor/trade/backtest/qry.action";
                // The date query lives under strategy/trade/date here and moves to a past/date
                // path in the other branch.
                AIDateSettingResource = "tool/ai/strategy/trade/date/qry.action";
            }
            else
            {
                // From here most query and edit paths switch to the .do table, while the control
                // and account paths below keep the tool/ai strings of the branch above, so
                // flipping the flag only moves the query and edit traffic.
                ModelInfoCollectResource = "pbBroker/ai/model/info/collect.do";
                ModelInfoAddResource = "pbBroker/ai/model/info/add.do";
                ModelInfoModResource = "pbBroker/ai/model/info/modify.do";
                ModelInfoQryResource = "pbBroker/ai/model/info/query.do";
                AllModelInfoExportResource = "pbBroker/ai/model/info/export.do";
                AllModelInfoImportResource = "pbBroker/ai/model/info/import.do";
                // The model delete path ends in delete here, where the other branch uses del; the
                // add, modify and query paths follow the same longer naming.
                ModelInfoDelResource = "pbBroker/ai/model/info/delete.do";
                BackTestModelInfoQryResource = "pbBroker/ai/model/backtest/query.do";
                FactorInfoListQryResource = "pbBroker/ai/factor/list/query.do";
                FactorInfoSaveResource = "pbBroker/ai/factor/info/save.do";
                // Factor save and modify again share one path, as in the true branch.
                FactorInfoModResource = "pbBroker/ai/factor/info/save.do";
                FactorInfoDelResource = "pbBroker/ai/factor/info/delete.do";
                FactorInfoQryResource = "pbBroker/ai/factor/info/query.do";
                FactorBackTestQryResource = "pbBroker/ai/factor/backtest/query.do";
                // The three factor back-test control paths here, and the three strategy ones
                // below, are the same strings as in the true branch, so checking, starting or
                // ending a back test reaches the same endpoint whatever the flag.
                FactorBackTestCheckResource = "tool/ai/factor/backtest/check.action";
                FactorBackTestStartResource = "tool/ai/factor/backtest/start.action";
                FactorBackTestEndResource = "tool/ai/factor/backtest/end.action";
                // Strategy back-test results are again read from the factor back-test query path,
                // matching the pairing used in the other branch.
                StrategyBackTestQryResource = "pbBroker/ai/factor/backtest/query.do";
                StrategyBackTestCheckResource = "tool/ai/factor/backtest/check.action";
                StrategyBackTestStartResource = "tool/ai/factor/backtest/start.action";
                StrategyBackTestEndResource = "tool/ai/factor/backtest/end.action";
                BacktestEntrustQryResource = "pbBroker/ai/strategy/trade/backtest/query.do";
                // Trade start and stop are unchanged from the true branch, so starting or stopping
                // live trading does not depend on the flag.
                StrategyTradeStartResource = "tool/ai/strategy/trade/start.action";
                StrategyTradeStopResource = "tool/ai/strategy/trade/stop.action";
                GetStrategyTradeInfoResource = "pbBroker/ai/strategy/trade/info/query.do";
                // The entrust, business, position and fund queries also keep the tool/ai strings
                // of the true branch.
                StrategyTradeEntrustInfoQryResource = "tool/ai/strategy/trade/entrust/qry.action";
                StrategyTradeBusinessInfoQryResource = "tool/ai/strategy/trade/business/qry.action";
                StrategyTradePositionInfoQryResource = "tool/ai/strategy/trade/position/qry.action";
                StrategyTradeFundInfoQryResource = "tool/ai/strategy/trade/fund/qry.action";
                // Filter results move under strategy/trade/filter here, instead of the filter/info
                // stem used by the other table.
                FilterResultQryResource = "pbBroker/ai/strategy/trade/filter/query.do";
                FilterResultAddResource = "pbBroker/ai/strategy/trade/filter/add.do";
                FilterResultDelResource = "pbBroker/ai/strategy/trade/filter/delete.do";
                // Result and stat get separate query paths, which are assigned here rather than at
                // the end of the branch.
                StrategyTradeResultResource = "pbBroker/ai/strategy/trade/result/query.do";
                StrategyTradeStatResource = "pbBroker/ai/strategy/trade/stat/query.do";
                // The log paths take this branch's prefix but keep the .action suffix of the other
                // table. Error and normal still share one path, as do the two history logs.
                StrategyBackTestErrorLogResource = "pbBroker/ai/strategy/backtest/log/qry.action";
                StrategyBackTestNormalLogResource = "pbBroker/ai/strategy/backtest/log/qry.action";
                StrategyHisBackTestErrorLogResource = "pbBroker/ai/strategy/hisbacktest/log/qry.action";
                StrategyHisBackTestNormalLogResource = "pbBroker/ai/strategy/hisbacktest/log/qry.action";
                // The trade log property points at a record path here rather than at a log query
                // path.
                StrategyTradeLogResource = "pbBroker/ai/strategy/trade/record.do";
                // Clear-out and IPO paths are copied unchanged from the true branch.
                SellAllUFXResource = "tool/ai/account/auto/clear.action";
                SellAllPTResource = "tool/ai/account/ptrade/clear.action";
                GetIPOStockUFXResource = "tool/ai/account/auto/ipo.action";
                GetIPOResultUFXResource = "tool/ai/account/auto/ipo/res.action";
                EntrustIPOStockUFXResource = "tool/ai/account/auto/ipo/qry.action";
                GetIPOStockPTResource = "tool/ai/account/ptrade/ipo.action";
                GetIPOResultPTResource = "tool/ai/account/ptrade/ipo/res.action";
                EntrustIPOStockPTResource = "tool/ai/account/ptrade/ipo/qry.action";
                // Custom strategy query and delete move under factor/sellcycle in this branch.
                CustomStrategyInfoQryResource = "pbBroker/ai/factor/sellcycle/query.do";
                CustomStrategyInfoDelResource = "pbBroker/ai/factor/sellcycle/delete.do";
                // The back-test list and detail queries read from factor/backtest restore and
                // result paths in this branch.
                GetBackTestListResource = "pbBroker/ai/factor/backtest/restore/query.do";
                GetBackTestFactorInfoResource = "pbBroker/ai/factor/backtest/result/query.do";
                // Rename, delete and withdraw entrust keep the same tool/ai strings used by the
                // true branch.
                ModStrategyName = "tool/ai/backtest/mod.action";
                DelStrategyId = "tool/ai/backtest/del.action";
                EntrustStockWithDrawResource = "tool/ai/strategy/trade/entrust.action";
                // The trade-factor back-test query uses this branch's factor/trade path.
                TradeFactorInfoQueryResource = "pbBroker/ai/factor/trade/backtest/query.do";
                // The date query uses a past/date path here, unlike the strategy/trade/date path
                // of the other branch.
                AIDateSettingResource = "pbBroker/ai/past/date/query.do";
            }
        }

        /// <summary>
        /// 外挂对应系统内部API
        /// </summary>
        public static AIRobotLocalApi Api
        {
            // Returns the one AIRobotLocalApi created when the type initialises. There is no
            // setter and the field is readonly, so every caller in the process gets the same
            // instance.
            get { return s_Api; }
        }

        /// <summary>
        /// 外挂本地配置文件
        /// </summary>
        public static AIRobotConfigHelper Config
        {
            // Returns the one AIRobotConfigHelper created at type initialisation. Like Api, it
            // cannot be replaced, so all callers share it and any state it keeps.
            get { return s_Config; }
        }

        /// <summary>
        /// winform链接服务端用的cookie
        /// </summary>
        public static CookieContainer svrContainer
        {
            // Null until some code assigns a container, and the getter never creates one, so a
            // reader has to handle null. Being static, a single container is shared by every
            // caller in the process.
            get { return m_svrContainer; }
            // Assigning replaces the shared container for every later reader; a reference taken
            // earlier keeps pointing at the old object.
            set { m_svrContainer = value; }
        }

        /// <summary>
        /// 外挂对应终端账户类型
        /// </summary>
        public static AccountType accountType
        {
            // Starts as AccountType_UFX from the field initializer, which is also
            // default(AccountType) because that member is 0.
            get { return m_accountType; }
            // Stores any AccountType value as given, including an integer cast to the enum that
            // matches none of the declared members.
            set { m_accountType = value; }
        }        
             

        /// <summary>
        /// 第一个组合模型是否显示
        /// </summary>
        public static bool IsFirstStrategyVisible
        {
            // The three strategy visibility flags start false and are independent, so nothing here
            // stops several of them from being true at once.
            get { return m_IsFirstStrategyVisible; }
            set { m_IsFirstStrategyVisible = value; }
        }

        /// <summary>
        /// 第二个组合模型是否显示
        /// </summary>
        public static bool IsSecondStrategyVisible
        {
            // The second visibility flag is a plain pass-through and changes neither of the
            // others.
            get { return m_IsSecondStrategyVisible; }
            set { m_IsSecondStrategyVisible = value; }
        }

        /// <summary>
        /// 第三个组合模型是否显示
        /// </summary>
        public static bool IsThirdStrategyVisible
        {
            // The third visibility flag is also independent and starts false.
            get { return m_IsThirdStrategyVisible; }
            set { m_IsThirdStrategyVisible = value; }
        }

        /// <summary>
        /// 是否可以进行策略回测
        /// </summary>
        public static bool IsCanBackTest
        {
            // Starts true through both the field initializer and the static constructor; the
            // setter stores whatever value it is given.
            get { return m_IsCanBackTest; }
            set { m_IsCanBackTest = value; }
        }

        /// <summary>
        /// 是否请求服务端接口
        /// </summary>
        public static bool IsQueryServer
        {
            // Reports the flag stored by SetQueryServer or by a direct assignment. Assigning here
            // does not reload the paths, so the flag and the loaded table can disagree until
            // SetQueryServer is called again.
            get { return m_IsQueryServer; }
            set { m_IsQueryServer = value; }
        }

        /// <summary>
        /// 服务接口对应的用户ID
        /// </summary>
        public static string USER_ID
        {
            // Null until assigned; the class never sets it.
            get { return m_UserId; }
            set { m_UserId = value; }
        }

        /// <summary>
        /// web 领域
        /// </summary>
        public static string DoMain
        {
            // Null until assigned, and the path properties never include it, so it is kept apart
            // from the relative paths.
            get { return m_domain; }
            set { m_domain = value; }
        }

        /// <summary>
        /// 组合模型信息收集推荐接口
        /// </summary>
        public static string ModelInfoCollectResource
        {
            // Like every path property after it, this is a plain pass-through. It reads null
            // before SetQueryServer runs, and a value set here lasts only until the next
            // SetQueryServer call replaces it.
            get { return m_ModelInfoCollectResource; }
            set { m_ModelInfoCollectResource = value; }
        }

        /// <summary>
        /// 组合模型信息增加接口
        /// </summary>
        public static string ModelInfoAddResource
        {
            get { return m_ModelInfoAddResource; }
            set { m_ModelInfoAddResource = value; }
        }

        /// <summary>
        /// 组合模型信息修改接口
        /// </summary>
        public static string ModelInfoModResource
        {
            get { return m_ModelInfoModResource; }
            set { m_ModelInfoModResource = value; }
        }

        /// <summary>
        /// 组合模型信息查询接口
        /// </summary>
        public static string ModelInfoQryResource
        {
            get { return m_ModelInfoQryResource; }
            set { m_ModelInfoQryResource = value; }
        }

        /// <summary>
        /// 组合模型信息导出接口
        /// </summary>
        public static string AllModelInfoExportResource
        {
            get { return m_AllModelInfoExportResource; }
            set { m_AllModelInfoExportResource = value; }
        }

        /// <summary>
        /// 组合模型信息导入接口
        /// </summary>
        public static string AllModelInfoImportResource
        {
            get { return m_AllModelInfoImportResource; }
            set { m_AllModelInfoImportResource = value; }
        }

        /// <summary>
        /// 组合模型信息回测查询接口
        /// </summary>
        public static string BackTestModelInfoQryResource
        {
            // Holds the model back-test query path; in both branches it differs from the factor
            // back-test query path.
            get { return m_BackTestModelInfoQryResource; }
            set { m_BackTestModelInfoQryResource = value; }
        }

        /// <summary>
        /// 组合模型信息删除接口
        /// </summary>
        public static string ModelInfoDelResource
        {
            get { return m_ModelInfoDelResource; }
            set { m_ModelInfoDelResource = value; }
        }

        /// <summary>
        /// 因子列表查询接口
        /// </summary>       
        public static string FactorInfoListQryResource
        {
            // The factor list query uses a list path, separate from the single factor query path
            // further down.
            get { return m_FactorInfoListQryResource; }
            set { m_FactorInfoListQryResource = value; }
        }

        /// <summary>
        /// 因子信息保存接口
        /// </summary>    
        public static string FactorInfoSaveResource
        {
            // Receives the same string as FactorInfoModResource in both branches of
            // SetQueryServer.
            get { return m_FactorInfoSaveResource; }
            set { m_FactorInfoSaveResource = value; }
        }

        /// <summary>
        /// 因子信息删除接口
        /// </summary>
        public static string FactorInfoDelResource
        {
            get { return m_FactorInfoDelResource; }
            set { m_FactorInfoDelResource = value; }
        }

        /// <summary>
        /// 因子信息0/1值查询接口
        /// </summary>        
        public static string FactorInfoQryResource
        {
            get { return m_FactorInfoQryResource; }
            set { m_FactorInfoQryResource = value; }
        }


        /// <summary>
        /// 因子信息修改接口
        /// </summary>
        public static string FactorInfoModResource
        {
            // Shares its value with FactorInfoSaveResource unless one of them is reassigned
            // directly after SetQueryServer.
            get { return m_FactorInfoModResource; }
            set { m_FactorInfoModResource = value; }
        }

        /// <summary>
        /// 因子回测检查接口
        /// </summary>
        public static string FactorBackTestCheckResource
        {
            get { return m_FactorBackTestCheckResource; }
            set { m_FactorBackTestCheckResource = value; }
        }

        /// <summary>
        /// 因子回测开始接口
        /// </summary>
        public static string FactorBackTestStartResource
        {
            get { return m_FactorBackTestStartResource; }
            set { m_FactorBackTestStartResource = value; }
        }

        /// <summary>
        /// 因子回测结束接口
        /// </summary>
        public static string FactorBackTestEndResource
        {
            get { return m_FactorBackTestEndResource; }
            set { m_FactorBackTestEndResource = value; }
        }

        /// <summary>
        /// 因子回测结果查询接口
        /// </summary>
        public static string FactorBackTestQryResource
        {
            // In both branches this holds the same string as StrategyBackTestQryResource.
            get { return m_FactorBackTestQryResource; }
            set { m_FactorBackTestQryResource = value; }
        }
        
        /// <summary>
        /// 策略回测检查接口
        /// </summary>
        public static string StrategyBackTestCheckResource
        {
            get { return m_StrategyBackTestCheckResource; }
            set { m_StrategyBackTestCheckResource = value; }
        }

        /// <summary>
        /// 策略回测开始接口
        /// </summary>
        public static string StrategyBackTestStartResource
        {
            get { return m_StrategyBackTestStartResource; }
            set { m_StrategyBackTestStartResource = value; }
        }

        /// <summary>
        /// 策略回测结束接口
        /// </summary>
        public static string StrategyBackTestEndResource
        {
            get { return m_StrategyBackTestEndResource; }
            set { m_StrategyBackTestEndResource = value; }
        }

        /// <summary>
        /// 策略回测结果查询接口
        /// </summary>
        public static string StrategyBackTestQryResource
        {
            // Set to the factor back-test query path by both branches of SetQueryServer.
            get { return m_StrategyBackTestQryResource; }
            set { m_StrategyBackTestQryResource = value; }
        }

        /// <summary>
        /// 策略交易开始接口
        /// </summary>
        public static string StrategyTradeStartResource
        {
            get { return m_StrategyTradeStartResource; }
            set { m_StrategyTradeStartResource = value; }
        }

        /// <summary>
        /// 策略交易停止接口
        /// </summary>
        public static string StrategyTradeStopResource
        {
            get { return m_StrategyTradeStopResource; }
            set { m_StrategyTradeStopResource = value; }
        }

        /// <summary>
        /// 策略交易委托查询接口
        /// </summary>
        public static string StrategyTradeEntrustInfoQryResource
        {
            get { return m_StrategyTradeEntrustInfoQryResource; }
            set { m_StrategyTradeEntrustInfoQryResource = value; }
        }

        /// <summary>
        /// 策略交易成交查询接口
        /// </summary>
        public static string StrategyTradeBusinessInfoQryResource
        {
            get { return m_StrategyTradeBusinessInfoQryResource; }
            set { m_StrategyTradeBusinessInfoQryResource = value; }
        }

        /// <summary>
        /// 策略交易持仓查询接口
        /// </summary>
        public static string StrategyTradePositionInfoQryResource
        {
            get { return m_StrategyTradePositionInfoQryResource; }
            set { m_StrategyTradePositionInfoQryResource = value; }
        }

        /// <summary>
        /// 策略交易资金查询接口
        /// </summary>
        public static string StrategyTradeFundInfoQryResource
        {
            get { return m_StrategyTradeFundInfoQryResource; }
            set { m_StrategyTradeFundInfoQryResource = value; }
        }

        /// <summary>
        /// 获取策略实时状态查询接口
        /// </summary>
        public static string GetStrategyTradeInfoResource
        {
            get { return m_GetStrategyTradeInfoResource; }
            set { m_GetStrategyTradeInfoResource = value; }
        }

        /// <summary>
        /// 过滤器回测结果查询接口
        /// </summary>
        public static string FilterResultQryResource
        {
            get { return m_FilterResultQryResource; }
            set { m_FilterResultQryResource = value; }
        }

        /// <summary>
        /// 过滤器回测结果增加操作接口
        /// </summary>
        public static string FilterResultAddResource
        {
            get { return m_FilterResultAddResource; }
            set { m_FilterResultAddResource = value; }
        }

        /// <summary>
        /// 过滤器回测结果删除操作接口
        /// </summary>
        public static string FilterResultDelResource
        {
            get { return m_FilterResultDelResource; }
            set { m_FilterResultDelResource = value; }
        }

        /// <summary>
        /// 策略回测失败日志查询接口
        /// </summary>
        public static string StrategyBackTestErrorLogResource
        {
            // Error and normal back-test log properties receive the same path from SetQueryServer.
            get { return m_StrategyBackTestErrorLogResource; }
            set { m_StrategyBackTestErrorLogResource = value; }
        }

        /// <summary>
        /// 策略回测正常日志查询接口
        /// </summary>
        public static string StrategyBackTestNormalLogResource
        {
            get { return m_StrategyBackTestNormalLogResource; }
            set { m_StrategyBackTestNormalLogResource = value; }
        }

        /// <summary>
        /// 历史回测任务错误日志查询接口
        /// </summary>
        public static string StrategyHisBackTestErrorLogResource
        {
            // The two history log properties also share one path in each branch.
            get { return m_StrategyHisBackTestErrorLogResource; }
            set { m_StrategyHisBackTestErrorLogResource = value; }
        }

        /// <summary>
        /// 历史回测任务成功日志查询接口
        /// </summary>
        public static string StrategyHisBackTestNormalLogResource
        {
            get { return m_StrategyHisBackTestNormalLogResource; }
            set { m_StrategyHisBackTestNormalLogResource = value; }
        }

        /// <summary>
        /// 策略回测交易日志查询接口
        /// </summary>
        public static string StrategyTradeLogResource
        {
            get { return m_StrategyTradeLogResource; }
            set { m_StrategyTradeLogResource = value; }
        }

        /// <summary>
        /// 一键清仓查询接口
        /// </summary>
        public static string SellAllUFXResource
        {
            // Both clear-out properties carry the same summary comment; their paths differ only in
            // the auto versus ptrade segment, and neither depends on the flag.
            get { return m_SellAllUFXResource; }
            set { m_SellAllUFXResource = value; }
        }
        /// <summary>
        /// 一键清仓查询接口
        /// </summary>
        public static string SellAllPTResource
        {
            get { return m_SellAllPTResource; }
            set { m_SellAllPTResource = value; }
        }

        /// <summary>
        /// 获取新股申购列表查询接口
        /// </summary>
        public static string GetIPOStockUFXResource
        {
            // The IPO list, result and entrust paths come in UFX and PT versions; all six are the
            // same in both branches.
            get { return m_GetIPOStockUFXResource; }
            set { m_GetIPOStockUFXResource = value; }
        }
        /// <summary>
        /// 获取新股申购结果查询接口
        /// </summary>
        public static string GetIPOResultUFXResource
        {
            get { return m_GetIPOResultUFXResource; }
            set { m_GetIPOResultUFXResource = value; }
        }

        /// <summary>
        /// 新股申购进度查询接口
        /// </summary>
        public static string EntrustIPOStockUFXResource
        {
            get { return m_EntrustIPOStockUFXResource; }
            set { m_EntrustIPOStockUFXResource = value; }
        }

        /// <summary>
        /// 获取新股申购列表查询接口
        /// </summary>
        public static string GetIPOStockPTResource
        {
            get { return m_GetIPOStockPTResource; }
            set { m_GetIPOStockPTResource = value; }
        }
        /// <summary>
        /// 获取新股申购结果查询接口
        /// </summary>
        public static string GetIPOResultPTResource
        {
            get { return m_GetIPOResultPTResource; }
            set { m_GetIPOResultPTResource = value; }
        }

        /// <summary>
        /// 新股申购进度查询接口
        /// </summary>
        public static string EntrustIPOStockPTResource
        {
            get { return m_EntrustIPOStockPTResource; }
            set { m_EntrustIPOStockPTResource = value; }
        }

        /// <summary>
        /// 自定义策略信息查询接口
        /// </summary>
        public static string CustomStrategyInfoQryResource
        {
            get { return m_CustomStrategyInfoQryResource; }
            set { m_CustomStrategyInfoQryResource = value; }
        }

        /// <summary>
        /// 自定义策略信息删除接口
        /// </summary>
        public static string CustomStrategyInfoDelResource
        {
            get { return m_CustomStrategyInfoDelResource; }
            set { m_CustomStrategyInfoDelResource = value; }
        }

        /// <summary>
        /// 回测列表查询接口
        /// </summary>
        public static string GetBackTestListResource
        {
            // Points at a tool/ai/backtest list path when the flag is true and at a
            // factor/backtest restore path when it is false.
            get { return m_GetBackTestListResource; }
            set { m_GetBackTestListResource = value; }
        }

        /// <summary>
        /// 获取回测详情接口
        /// </summary>
        public static string GetBackTestFactorInfoResource
        {
            get { return m_GetBackTestFactorInfoResource; }
            set { m_GetBackTestFactorInfoResource = value; }
        }

        /// <summary>
        /// 实盘列表修改策略名称
        /// </summary>
        public static string ModStrategyName
        {
            // Holds an endpoint path for renaming, not a strategy name, and is the same in both
            // branches.
            get { return m_ModStrategyName; }
            set { m_ModStrategyName = value; }
        }

        /// <summary>
        /// 实盘列表删除策略
        /// </summary>
        public static string DelStrategyId
        {
            // Holds an endpoint path for deletion, not an ID, and is the same in both branches.
            get { return m_DelStrategyId; }
            set { m_DelStrategyId = value; }
        }

        /// <summary>
        /// AI交易下单接口
        /// </summary>
        public static string EntrustStockWithDrawResource 
        {
            // Set to the trade entrust path in both branches, so it does not depend on the flag.
            get { return m_EntrustStockWithDrawResource; }
            set { m_EntrustStockWithDrawResource = value; }
        }

        /// <summary>
        /// 交易统计查询接口
        /// </summary>
        public static string StrategyTradeResultResource
        {
            // This and StrategyTradeStatResource share one summary comment, yet SetQueryServer
            // gives them distinct paths, result versus stat, in each branch.
            get { return m_StrategyTradeResultResource; }
            set { m_StrategyTradeResultResource = value; }
        }

        /// <summary>
        /// 交易统计查询接口
        /// </summary>
        public static string StrategyTradeStatResource
        {
            // Holds the stat path, which is separate from the result path in both branches.
            get { return m_StrategyTradeStatResource; }
            set { m_StrategyTradeStatResource = value; }
        }


        /// <summary>
        /// 保存交易因子
        /// </summary>
        public static string TradeFactorInfoSaveResource
        {
            // The backing field is written only through this setter.
            get { return m_TradeFactorInfoSaveResource; }
            set { m_TradeFactorInfoSaveResource = value; }
        }
        /// <summary>
        /// 查询交易因子结果
        /// </summary>
        public static string TradeFactorInfoQueryResource
        {
            // Assigned by both SetQueryServer branches, one factor/trade back-test query path per
            // table.
            get { return m_TradeFactorInfoQueryResource; }
            set { m_TradeFactorInfoQueryResource = value; }
        }

        /// <summary>
        /// 日期相关数据查询接口
        /// </summary>
        public static string AIDateSettingResource
        {
            // Assigned by both branches; the two tables point it at differently named date paths.
            get { return m_AIDateSettingResource; }
            set { m_AIDateSettingResource = value; }
        }

        /// <summary>
        /// 交易因子回测查询委托记录接口
        /// </summary>
        public static string BacktestEntrustQryResource
        {
            // Assigned by both branches, a strategy/trade path in one table and a .do path in the
            // other.
            get { return m_BacktestEntrustQryResource; }
            set { m_BacktestEntrustQryResource = value; }
        }

        #region 配置键与提示文字

        /// <summary>资金分配(收益目标)配置节点，其下每项的 Key 为下列分配键</summary>
        public const string cfg_StrategyFundAllot = "StrategyFundAllot";
        /// <summary>分配项的序号属性</summary>
        public const string AllotSort = "AllotSort";
        /// <summary>分配项的选中属性</summary>
        public const string IsChecked = "IsChecked";

        // 分配键：与委托参数(entrust)的字段同名
        public const string buy_refer_ratio = "buy_refer_ratio";
        /// <summary>
        /// There are eight allocation keys; each pairs with the display constant of the same stem
        /// plus _condition below, for example capital_use_ratio with capital_use_ratio_condition.
        /// </summary>
        public const string capital_use_ratio = "capital_use_ratio";
        public const string profit_refer_ratio = "profit_refer_ratio";
        public const string loss_refer_ratio = "loss_refer_ratio";
        public const string capital_of_per_share = "capital_of_per_share";
        public const string max_position = "max_position";
        public const string capital_of_transaction = "capital_of_transaction";
        public const string hold_days = "hold_days";

        // 分配维度的显示文字
        public const string buy_refer_ratio_condition = "买入参考比例";
        /// <summary>
        /// Display texts line up one-to-one with the allocation keys above and in the same order,
        /// so adding a key needs a matching text here.
        /// </summary>
        public const string capital_use_ratio_condition = "资金使用比例";
        public const string profit_refer_ratio_condition = "止盈比例";
        public const string loss_refer_ratio_condition = "止损比例";
        public const string capital_of_per_share_condition = "单只个股资金";
        public const string max_position_condition = "最大持仓数";
        public const string capital_of_transaction_condition = "单批交易资金";
        public const string hold_days_condition = "持有天数";

        /// <summary>选股要素配置节点，其下每项的 Key 为下列要素键</summary>
        public const string Strategy_Stock_Second_Element = "StrategyStockSecondElement";
        /// <summary>要素项的序号属性</summary>
        public const string default_element_key = "ElementSort";
        /// <summary>要素项的选中属性</summary>
        public const string default_element_key_ischoosed = "IsChoosed";

        // 要素键：与策略参数(strategy)的字段同名
        public const string Element_stock_pb_times_low = "pb_times_low";
        /// <summary>
        /// The pb and pe elements each come as a low and high pair. The Element_ prefix appears
        /// only in the constant names, not in the key strings.
        /// </summary>
        public const string Element_stock_pb_times_high = "pb_times_high";
        public const string Element_stock_pe_times_low = "pe_times_low";
        public const string Element_stock_pe_times_high = "pe_times_high";

        /// <summary>用户所选策略模型的配置节点</summary>
        public const string ConfigKeyStrategyModelId = "StrategyModelId";

        /// <summary>交易因子类型：组合策略模型</summary>
        public const string COMPOSE_STRATEGY_MODEL = "1";
        /// <summary>交易因子类型：多因子模型</summary>
        public const string MULTI_FACTOR_MODEL = "2";

        /// <summary>交易频率：单次</summary>
        public const string frequency_one = "1";
        /// <summary>交易频率：连续</summary>
        public const string frequency_zero = "0";
        /// <summary>未指定自定义策略时启动交易所用的策略号</summary>
        public const string default_strategy_id = "";

        /// <summary>日期格式，如 20200131</summary>
        public const string DateFormat = "yyyyMMdd";

        /// <summary>
        /// Tip and mb_title_info hold the same text, so either one gives the same message box
        /// title.
        /// </summary>
        public const string Tip = "提示";
        public const string Success = "成功";
        public const string mb_title_info = "提示";
        /// <summary>
        /// Message text about allocations that come with the chosen strategy and cannot be changed.
        /// </summary>
        public const string mb_AllotAllocation = "已选择的策略自带资金分配，不能再修改。";

        #endregion

        /// <summary>
        /// 终端账户类型
        /// </summary>
        public enum AccountType
        {
            /// <summary>
            /// Values are explicit, so each member keeps its integer when cast or stored as a
            /// number even if members are reordered. AccountType_UFX is 0 and therefore
            /// default(AccountType).
            /// </summary>
            AccountType_UFX = 0,
            AccountType_PT = 1,
            AccountType_PTrade = 2,
            AccountType_Simulation = 3,
            // The account type the older AI-robot page (010) sets for a stock account.
            Stock = 4,
        }
    }
}
