using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.EventHandler;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.EventHandler;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Service
{
    /// <summary>
    /// Contract for the factor-effectiveness test screen: fetching factors and stock pools,
    /// starting and stopping tests, managing history and favourites, and loading chart data by
    /// batch ID. It extends ILoginPlugin, so every implementation must also meet that contract.
    /// </summary>
    public interface IFactorAnalysisService: ILoginPlugin
    {
        /// <summary>
        /// Raised when a test finishes. It shares the FactorAnalysisCompleteEvent delegate with the
        /// cancel event, so a handler attached to both cannot tell completion from cancellation by
        /// signature alone.
        /// </summary>
        event FactorAnalysisCompleteEvent FactorAnalysisCompleteEventHandler;
        /// <summary>
        /// Cancellation uses the same delegate type as completion. Attach handlers separately if
        /// the two outcomes need different UI handling.
        /// </summary>
        event FactorAnalysisCompleteEvent FactorAnalysisCancleEventHandler;
        /// <summary>
        /// 透传每个股票的回测进度
        /// </summary>
        event BackTestProgressEvent StockProgressUpdateEventHandler;
        /// <summary>
        /// 开始因子测试事件
        /// </summary>
        event FactorAnalysisStartEvent FactorAnalysisStartEventHandler;
        /// <summary>
        /// 开始测试异常事件.
        /// </summary>
        event FactorAnalysisErrorEvent FactorAnalysisErrorEventHandler;
        
        /// <summary>
        /// 获取风格因子列表
        /// </summary>
        /// <returns></returns>
        Task<Result<List<StyleFactorModel>>> GetStyleFactorList();
        
        /// <summary>
        /// Returns the stock pool categories a test can be run over, wrapped in Result like the
        /// other lookups.
        /// </summary>
        Task<Result<List<StockPoolCategoryModel>>> GetStockPoolCategoryList();

        #region  测试历史和我的收藏
        /// <summary>
        /// 获取收藏测试列表
        /// </summary>
        /// <returns></returns>
        Task<Result<List<FactorAnalysisTestModel>>> GetFavoritesListTest();

        /// <summary>
        /// 收藏
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        Task<Result<FactorAnalysisTestModel>> AddFavoritesTest(FactorAnalysisTestModel model);

        /// <summary>
        /// 更新收藏
        /// </summary>
        /// <param name="modelList"></param>
        /// <returns></returns>
        Task<Result<bool>> UpdateFavoritesTest(FactorAnalysisTestModel modelList);

        /// <summary>
        /// 删除收藏
        /// </summary>
        /// <param name="modelList">删除的收藏集合</param>
        /// <returns></returns>
        Task<Result<DeleteTestModelResult>> DeleteFavoritesTest(List<FactorAnalysisTestModel> modelList);

        /// <summary>
        /// 获取历史测试列表
        /// </summary>
        /// <returns></returns>
        Task<Result<List<FactorAnalysisTestModel>>> GetHistoryTestList();

        /// <summary>
        /// 添加到历史
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        Task<Result<bool>> AddHistoryTest(FactorAnalysisTestModel model);

        /// <summary>
        /// 更新历史测试(重新设置历史未非测试中得状态用得)
        /// </summary>
        /// <param name="modelList"></param>
        /// <returns></returns>
        Task<Result<bool>> UpdateHistoryTest(FactorAnalysisTestModel modelList);

        /// <summary>
        /// 删除历史消息
        /// </summary>
        /// <param name="modelList">删除的消息集合</param>
        /// <returns></returns>
        Task<Result<DeleteTestModelResult>> DeleteHistoryTest(List<FactorAnalysisTestModel> modelList);

        #endregion


        /// <summary>
        /// 获取因子列表
        /// </summary>
        /// <returns></returns>
        Task<Result<FolderFactorList>> QueryFactorList();

        /// <summary>
        /// 获取选择回测配置栏目
        /// </summary>
        /// <returns></returns>
        Task<Result<AlphaConfigItem>> GetConfig(string nodeName);

        /// <summary>
        /// 获取IC图表信息
        /// </summary>
        /// <param name="batchId"></param>
        /// <returns></returns>
        Task<Result<ChartICInfoModel>> GetICInfos(string batchId);

        /// <summary>
        /// 异步获取IC图表信息
        /// </summary>
        /// <param name="batchId"></param>
        /// <param name="Callback"></param>
        /// <returns></returns>
        Task GetICInfos(string batchId, System.Action<Result<ChartICInfoModel>> Callback);

        /// <summary>
        /// Returns the IC count chart data for one test batch. The overload with a callback below
        /// delivers the same Result through the Action instead of the returned task.
        /// </summary>
        Task<Result<ChartICCountModel>> GetICCountInfo(string batchId);

        /// <summary>
        /// 异步获取ICCount图表信息
        /// </summary>
        /// <param name="batchId"></param>
        /// <param name="Callback"></param>
        /// <returns></returns>
        Task GetICCountInfo(string batchId, System.Action<Result<ChartICCountModel>> Callback);

        /// <summary>
        /// Returns the factor chart data for the given batch ID.
        /// </summary>
        Task<Result<ChartFactorModel>> GetFactorInfo(string batchId);

        /// <summary>
        /// Callback form of GetFactorInfo. The returned Task carries no data; the Result reaches
        /// the caller only through Callback.
        /// </summary>
        Task GetFactorInfo(string batchId, System.Action<Result<ChartFactorModel>> Callback);

        /// <summary>
        /// Returns the turnover chart data for the given batch ID.
        /// </summary>
        Task<Result<ChartOverModel>> GetTurnOverInfo(string batchId);

        /// <summary>
        /// 异步换手率
        /// </summary>
        /// <param name="batchId"></param>
        /// <param name="Callback"></param>
        /// <returns></returns>
        Task GetTurnOverInfo(string batchId, System.Action<Result<ChartOverModel>> Callback);

        /// <summary>
        /// Returns the group return chart data for the given batch ID.
        /// </summary>
        Task<Result<ChartGroupRateModel>> GetGroupRateInfo(string batchId);

        /// <summary>
        /// Callback form of GetGroupRateInfo. The data arrives only through Callback.
        /// </summary>
        Task GetGroupRateInfo(string batchId, System.Action<Result<ChartGroupRateModel>> Callback);

        /// <summary>
        /// Unlike the chart methods, the Simple* methods return SimpleFactorModel directly with no
        /// Result wrapper, so callers get no success flag or message from the signature.
        /// </summary>
        Task<SimpleFactorModel> GetSimpleRateInfo(string batchId);

        /// <summary>
        /// Same shape as GetSimpleRateInfo, for the rate count view of a batch.
        /// </summary>
        Task<SimpleFactorModel> GetSimpleRateCountInfo(string batchId);

        /// <summary>
        /// Style exposure view of a batch, returned unwrapped.
        /// </summary>
        Task<SimpleFactorModel> GetSimpleStyleExposure(string batchId);

        /// <summary>
        /// Industry exposure view of a batch, returned unwrapped.
        /// </summary>
        Task<SimpleFactorModel> GetSimpleIndusExposure(string batchId);

        /// <summary>
        /// Style return view of a batch, returned unwrapped.
        /// </summary>
        Task<SimpleFactorModel> GetSimpleStyleRate(string batchId);

        /// <summary>
        /// Industry return view of a batch, returned unwrapped.
        /// </summary>
        Task<SimpleFactorModel> GetSimpleIndusRate(string batchId);

        #region 回测相关

        /// <summary>
        /// 开始因子有效性测试
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        Task<Result<FactorAnalysisTestModel>> Start(FactorAnalysisTestModel model);

        /// <summary>
        /// 停止因子有效性测试
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        Task<Result<FactorAnalysisTestModel>> Stop(FactorAnalysisTestModel model);
        /// <summary>
        /// 查询评估因子回测结果加载进度
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        Task<Result<BackTestProgress>> GetGroupSpeed(FactorAnalysisTestModel model);
        /// <summary>
        /// Industry counterpart of GetGroupSpeed. It takes the same test model and returns the same
        /// progress type.
        /// </summary>
        Task<Result<BackTestProgress>> GetIndustrySpeed(FactorAnalysisTestModel model);
        /// <summary>
        /// 获取评估因子回测结果
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        Task<Result<List<TestResultModel>>> GetGroupTestResult(FactorAnalysisTestModel model);
        /// <summary>
        /// Industry counterpart of GetGroupTestResult. It returns one TestResultModel list for the
        /// given test.
        /// </summary>
        Task<Result<List<TestResultModel>>> GetIndustryTestResult(FactorAnalysisTestModel model);
        #endregion
    }
}
