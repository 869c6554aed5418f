/*
 * Wraps the shared FactorAnalysisSession.Session calls in Result-returning async methods for stock
 * pools, history and favourite records, config nodes, chart data, group and industry results, and
 * factor-analysis runs. Most methods run a blocking session call on a pool thread, pass the raw
 * response through JsonConverterData into a Result<T>, and then map the JSON objects to view
 * models. A run goes from Start to StartExecute, which clones the model, starts it on the server,
 * gives it a CancellationTokenSource and caches the start reply. SpeedExecute then polls
 * GetGroupSpeed and raises progress and complete events until that token is cancelled, either by
 * completion, failure or Stop. Chart getters, GetConfig and GetGroupTestResult share
 * FactorAnalysisCache entries keyed by batch id, model id or a fixed name.
 */
using TORREBEX.Log;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Config;
using QUABERIX.Component.Alpha.Common.EventHandler;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.Common.QuaberixAlphaFactorAnalysis.Entity.JsonObject;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity.JsonObject;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.EventHandler;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Session;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock;
using QUABERIX.Core;
using Response = QUABERIX.Component.Alpha.Common.Response;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Service
{
    /// <summary>
    /// Serves as both the analysis service and a login plugin. Login is a pass-through to the
    /// session, and most other members either call the session or build models locally.
    /// </summary>
    public class FactorAnalysisService : IFactorAnalysisService, ILoginPlugin
    {
        /// <summary>
        /// _log receives the converter's failure messages and the industry-progress error. Other
        /// methods log through AlphaStatic.Logger or _alphaContext.Log instead.
        /// </summary>
        HsLogger _log;
        IConfigService _config;
        FactorAnalysisContext _context;
        /// <summary>
        /// Raised by SpeedExecute once group progress reaches 1. The sender is a new object and the
        /// argument is the run model, which is the clone made in StartExecute, not the model passed
        /// to Start.
        /// </summary>
        public event FactorAnalysisCompleteEvent FactorAnalysisCompleteEventHandler;

        /// <summary>
        /// Raised by Stop after the server accepts a stop, or at once when the stop API is switched
        /// off. The sender is a new object and the argument is the model passed to Stop.
        /// </summary>
        public event FactorAnalysisCompleteEvent FactorAnalysisCancleEventHandler;

        /// <summary>
        /// Raised by SpeedExecute after each poll and on timeout, with the run model as sender. One
        /// BackTestProgress instance is reused for the whole run, so a handler that keeps it sees
        /// later polls overwrite its values.
        /// </summary>
        public event BackTestProgressEvent StockProgressUpdateEventHandler;
        public event BackTestProgressEvent IndustryProgressUpdateEventHandler;
        /// <summary>
        /// Raised first in Start with the caller's own model, before any request is sent.
        /// </summary>
        public event FactorAnalysisStartEvent FactorAnalysisStartEventHandler;
        /// <summary>
        /// Each service instance builds its own AlphaContext, which is used for the factor tree in
        /// QueryFactorList and for logging in GetGroupTestResult.
        /// </summary>
        QUABERIX.Component.Alpha.AlphaContext _alphaContext = new AlphaContext();
        /// <summary>
        /// Raised from Start's finally block whenever the final result reports HasError.
        /// </summary>
        public event FactorAnalysisErrorEvent FactorAnalysisErrorEventHandler;
        /// <summary>
        /// Only stores the three dependencies; no request is made until a method is called.
        /// </summary>
        public FactorAnalysisService(HsLogger log, IConfigService config, FactorAnalysisContext context)
        {
            this._log = log;
            this._config = config;
            this._context = context;
        }

        /// <summary>
        /// The list returned is always empty.
        /// </summary>
        public async Task<Result<List<StyleFactorModel>>> GetStyleFactorList()
        {
            // Runs on the thread pool although no request is made; ErrorNo and ErrorInfo are left
            // at the defaults of a new Result.
            return await Task.Run<Result<List<StyleFactorModel>>>(() =>
            {
                Result<List<StyleFactorModel>> error = new Result<List<StyleFactorModel>>();
                var ls = new List<StyleFactorModel>();

                error.Data = ls;
                return error;
            });
        }

        public async Task<Result<List<StockPoolCategoryModel>>> GetStockPoolCategoryList()
        {
            // Loads stock-pool categories from the session and maps each JSON entry to a
            // StockPoolCategoryModel, keeping the order of the reply.
            return await Task.Run<Result<List<StockPoolCategoryModel>>>(() =>
            {
                Result<List<StockPoolCategoryModel>> error = new Result<List<StockPoolCategoryModel>>();
                var response = FactorAnalysisSession.Session.GetCategoryList();
                Result<List<JsonStockCategoryDataIndex>> jsonData = JsonConverterData<List<JsonStockCategoryDataIndex>>(response, "获取股票池失败！");
                // On failure only ErrorInfo is copied, not ErrorNo, and Data is not assigned, so
                // callers must check the error before reading the list.
                if (jsonData.HasError)
                {
                    error.ErrorInfo = jsonData.ErrorInfo;
                    return error;
                }
                else
                {
                    List<JsonStockCategoryDataIndex> ls = jsonData.Data;
                    List<StockPoolCategoryModel> categoryModels = new List<StockPoolCategoryModel>();
                    ls.ForEach(c =>
                    {
                        StockPoolCategoryModel item = new StockPoolCategoryModel();
                        item.Category = c.category_code;
                        item.CategoryType = c.category_type;
                        item.CategorySubType = c.category_sub_type;
                        // ID takes the category code, so ID and Category always hold the same
                        // value.
                        item.ID = c.category_code; ;
                        item.Name = c.category_name;
                        item.ParentCategory = c.parent_category;
                        categoryModels.Add(item);
                    });
                    error.Data = categoryModels;
                }

                return error;
            });
        }

        #region 历史测试相关

        public async Task<Result<List<FactorAnalysisTestModel>>> GetHistoryTestList()
        {
            // Data starts as an empty list, so it is non-null even when the query fails and no
            // records are mapped.
            return await Task.Run<Result<List<FactorAnalysisTestModel>>>(() =>
            {
                Result<List<FactorAnalysisTestModel>> Result = new Result<List<FactorAnalysisTestModel>>();
                Result.Data = new List<FactorAnalysisTestModel>();

                var response = FactorAnalysisSession.Session.HistroyFactorAnalysisQuery();
                Result<List<JsonFactorAnalysisObject>> result = JsonConverterData<List<JsonFactorAnalysisObject>>(response, "获取因子分析测试记录失败");
                // The error fields are copied but the method does not return here, so any records
                // the reply also carried are still mapped. JsonConverterData replaces a missing
                // Data with an empty list, so an error reply without records yields an empty list
                // plus the error.
                if (result.HasError)
                {
                    Result.ErrorNo = result.ErrorNo;
                    Result.ErrorInfo = result.ErrorInfo;
                }

                // Records are listed newest first by create_time. A create_time that
                // DateTime.Parse rejects throws and faults the task.
                if (result.Data != null)
                    result.Data.OrderByDescending(a => DateTime.Parse(a.create_time)).ToList().ForEach(c =>
                    {
                        FactorAnalysisTestModel item = new FactorAnalysisTestModel();
                        // Every record loaded here is given AnalysisType "0", whatever the server
                        // holds.
                        item.AnalysisType = "0";
                        item.Benchmark = c.benchmark_code;
                        item.EmptyHandle = c.null_handle_type;
                        // Start and end dates go through HsDateConvertoDate, while create_time is
                        // read with DateTime.Parse, so the two kinds of field use different
                        // formats.
                        item.EndTime = QuaberixCommon.HsDateConvertoDate(c.end_date);
                        item.FactorID = c.factor_id;
                        item.FactorSort = c.factor_order;
                        item.HoldPositions = c.position_frequency;
                        item.Id = c.batch_id;
                        item.IndustryCategory = c.industry_category;
                        // The favourite flag is true only for the exact string "1".
                        item.IsFavorites = c.favorite_status == "1" ? true : false;
                        item.IsStFilter = c.st_filter == "1" ? true : false;
                        item.Name = c.analysis_name;
                        item.OldName = item.Name;
                        item.NeutralHandle = c.neutralize_type;
                        item.NewStockFilter = c.new_filter;
                        item.OutliersHandle = c.outlier_type;
                        item.RunTime = DateTime.Parse(c.create_time);
                        item.StartTime = QuaberixCommon.HsDateConvertoDate(c.start_date);
                        item.StockPoolID = c.pool_code;
                        item.StockWeightType = c.stock_weight_type;
                        item.DataBelong = c.data_belong;
                        item.CompanyID = c.company_id;
                        item.StyleFactors = c.style_factor;
                        Result.Data.Add(item);
                    });
                return Result;
            });
        }

        public async Task<Result<List<FactorAnalysisTestModel>>> GetFavoritesListTest()
        {
            // Uses the same mapping as GetHistoryTestList, but from the favourites query. A
            // create_time that DateTime.Parse rejects faults the task in the same way.
            return await Task.Run<Result<List<FactorAnalysisTestModel>>>(() =>
            {
                Result<List<FactorAnalysisTestModel>> Result = new Result<List<FactorAnalysisTestModel>>();
                Result.Data = new List<FactorAnalysisTestModel>();
                var response = FactorAnalysisSession.Session.FavoriteQuery();
                Result<List<JsonFactorAnalysisObject>> result = JsonConverterData<List<JsonFactorAnalysisObject>>(response, "获取收藏夹信息失败");
                if (result.HasError)
                {
                    Result.ErrorNo = result.ErrorNo;
                    Result.ErrorInfo = result.ErrorInfo;
                }

                if (result.Data != null)
                    result.Data.OrderByDescending(a => DateTime.Parse(a.create_time)).ToList().ForEach(c =>
                    {
                        FactorAnalysisTestModel item = new FactorAnalysisTestModel();
                        item.AnalysisType = "0";
                        item.Benchmark = c.benchmark_code;
                        item.EmptyHandle = c.null_handle_type;
                        item.EndTime = QuaberixCommon.HsDateConvertoDate(c.end_date);
                        item.FactorID = c.factor_id;
                        item.FactorSort = c.factor_order;
                        item.HoldPositions = c.position_frequency;
                        item.Id = c.batch_id;
                        item.IndustryCategory = c.industry_category;
                        // Each favourite entry gets IsFavorites = false, unlike the history
                        // mapping, which reads favorite_status.
                        item.IsFavorites = false;
                        item.IsStFilter = c.st_filter == "1" ? true : false;
                        item.Name = c.analysis_name;
                        item.OldName = item.Name;
                        item.NeutralHandle = c.neutralize_type;
                        item.NewStockFilter = c.new_filter;
                        item.OutliersHandle = c.outlier_type;
                        item.RunTime = DateTime.Parse(c.create_time);
                        item.StartTime = QuaberixCommon.HsDateConvertoDate(c.start_date);
                        item.StockPoolID = c.pool_code;
                        item.StockWeightType = c.stock_weight_type;
                        item.StyleFactors = c.style_factor;
                        item.DataBelong = c.data_belong;
                        item.CompanyID = c.company_id;
                        Result.Data.Add(item);
                    });
                return Result;
            });
        }

        /// <summary>
        /// 添加测试记录
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<Result<bool>> AddHistoryTest(FactorAnalysisTestModel model)
        {
            // The reply is only checked for errors and its dictionary content is not read. Data
            // reports true on success and false on failure, with the error fields copied.
            return await Task.Run<Result<bool>>(() =>
            {
                Result<bool> Result = new Result<bool>();
                var response = FactorAnalysisSession.Session.HistroyFactorAnalysisAdd(model);
                Result<Dictionary<string, string>> result = JsonConverterData<Dictionary<string, string>>(response, "新增因子分析测试记录失败");
                if (result.HasError)
                {
                    Result.ErrorNo = result.ErrorNo;
                    Result.ErrorInfo = result.ErrorInfo;
                    Result.Data = false;
                }
                else
                {
                    Result.Data = true;
                }
                return Result;
            });
        }

        /// <summary>
        /// 修改加测试记录
        /// </summary>
        /// <param name="modelList"></param>
        /// <returns></returns>
        public async Task<Result<bool>> UpdateHistoryTest(FactorAnalysisTestModel modelList)
        {
            // Follows the same true/false pattern as AddHistoryTest, sending the single model to
            // the update call.
            return await Task.Run<Result<bool>>(() =>
            {
                Result<bool> Result = new Result<bool>();
                var response = FactorAnalysisSession.Session.HistroyFactorAnalysisUpdate(modelList);
                Result<Dictionary<string, string>> result = JsonConverterData<Dictionary<string, string>>(response, "修改因子分析测试记录失败");
                if (result.HasError)
                {
                    Result.ErrorNo = result.ErrorNo;
                    Result.ErrorInfo = result.ErrorInfo;
                    Result.Data = false;
                }
                else
                {
                    Result.Data = true;
                }
                return Result;
            });
        }

        /// <summary>
        /// 历史数据批量删除
        /// </summary>
        /// <param name="modelList"></param>
        /// <returns></returns>
        public async Task<Result<DeleteTestModelResult>> DeleteHistoryTest(List<FactorAnalysisTestModel> modelList)
        {
            // Deletes a batch and sorts the requested models into Success and Failed using the
            // batch ids that the reply lists.
            return await Task.Run<Result<DeleteTestModelResult>>(() =>
            {
                Result<DeleteTestModelResult> Result = new Result<DeleteTestModelResult>();
                var response = FactorAnalysisSession.Session.HistroyFactorAnalysisDelete(modelList);
                Result<JsonBatchDeleteObject> result = JsonConverterData<JsonBatchDeleteObject>(response, "删除因子分析测试记录失败");
                if (result.HasError)
                {
                    Result.ErrorNo = result.ErrorNo;
                    Result.ErrorInfo = result.ErrorInfo;
                    // On error, both lists in the result are empty.
                    Result.Data = new DeleteTestModelResult();
                }
                else
                {
                    DeleteTestModelResult delete = new DeleteTestModelResult();

                    // success_del_batch_id is a comma-separated id list. For example, "a1,,b2"
                    // splits into "a1", "" and "b2". The empty piece is skipped, and each
                    // remaining id is matched to the first model in modelList whose Id equals it.
                    if (!string.IsNullOrEmpty(result.Data.success_del_batch_id))
                    {
                        string[] data1 = result.Data.success_del_batch_id.Split(',');
                        data1.ToList().ForEach(c =>
                        {
                            if (string.IsNullOrEmpty(c)) return;

                            // An id in the reply that is not among the requested models is
                            // ignored. An id repeated in the reply adds the same model again.
                            var item = modelList.FirstOrDefault(a => a.Id == c);
                            if (item == null) return;
                            delete.Success.Add(item);
                        });
                    }


                    // Failed ids are matched the same way. A model whose id appears in neither
                    // list ends up in neither Success nor Failed.
                    if (!string.IsNullOrEmpty(result.Data.fail_del_batch_id))
                    {
                        string[] data1 = result.Data.fail_del_batch_id.Split(',');
                        data1.ToList().ForEach(c =>
                        {
                            if (string.IsNullOrEmpty(c)) return;

                            FactorAnalysisTestModel item = modelList.FirstOrDefault(a => a.Id == c);
                            if (item == null) return;
                            delete.Failed.Add(item);
                        });
                    }

                    Result.Data = delete;
                }
                return Result;
            });
        }

        /// <summary>
        /// 添加收藏
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<Result<FactorAnalysisTestModel>> AddFavoritesTest(FactorAnalysisTestModel model)
        {
            // On success, Data is the same model instance that was passed in. On failure, it is a
            // new empty model, so callers should test the error rather than Data for null.
            return await Task.Run<Result<FactorAnalysisTestModel>>(() =>
            {
                Result<FactorAnalysisTestModel> error = new Result<FactorAnalysisTestModel>();
                var response = FactorAnalysisSession.Session.AnalysisFavorite(model);

                Result<Dictionary<string, string>> result = JsonConverterData<Dictionary<string, string>>(response, "添加收藏失败");
                if (result.HasError)
                {
                    error.ErrorNo = result.ErrorNo;
                    error.ErrorInfo = result.ErrorInfo;
                    error.Data = new FactorAnalysisTestModel();
                }
                else
                {
                    error.Data = model;
                }

                return error;
            });
        }

        public async Task<Result<bool>> UpdateFavoritesTest(FactorAnalysisTestModel model)
        {
            // Follows the same true/false pattern as UpdateHistoryTest, using the favourite update
            // call on the session.
            return await Task.Run<Result<bool>>(() =>
            {
                Result<bool> Result = new Result<bool>();

                var response = FactorAnalysisSession.Session.AnalysisFavoriteUpdate(model);
                Result<Dictionary<string, string>> result = JsonConverterData<Dictionary<string, string>>(response, "修改收藏信息失败");
                if (result.HasError)
                {
                    Result.ErrorNo = result.ErrorNo;
                    Result.ErrorInfo = result.ErrorInfo;
                    Result.Data = false;
                }
                else
                {
                    Result.Data = true;
                }
                return Result;
            });
        }
        /// <summary>
        /// 删除收藏信息
        /// </summary>
        /// <param name="modelList"></param>
        /// <returns></returns>
        public async Task<Result<DeleteTestModelResult>> DeleteFavoritesTest(List<FactorAnalysisTestModel> modelList)
        {
            // Mirrors DeleteHistoryTest with the favourite delete call. Ids are split, blank
            // pieces are skipped, and ids are matched against modelList in the same way, so models
            // the reply doesn't name appear in neither list.
            return await Task.Run<Result<DeleteTestModelResult>>(() =>
            {
                Result<DeleteTestModelResult> Result = new Result<DeleteTestModelResult>();

                var response = FactorAnalysisSession.Session.FavoriteDelete(modelList);
                Result<JsonBatchDeleteObject> result = JsonConverterData<JsonBatchDeleteObject>(response, "删除收藏信息失败");
                if (result.HasError)
                {
                    Result.ErrorNo = result.ErrorNo;
                    Result.ErrorInfo = result.ErrorInfo;
                    Result.Data = new DeleteTestModelResult();
                }
                else
                {
                    DeleteTestModelResult delete = new DeleteTestModelResult();

                    if (!string.IsNullOrEmpty(result.Data.success_del_batch_id))
                    {
                        string[] data1 = result.Data.success_del_batch_id.Split(',');
                        data1.ToList().ForEach(c =>
                        {
                            if (string.IsNullOrEmpty(c)) return;

                            var item = modelList.FirstOrDefault(a => a.Id == c);
                            if (item == null) return;
                            delete.Success.Add(item);
                        });
                    }


                    if (!string.IsNullOrEmpty(result.Data.fail_del_batch_id))
                    {
                        string[] data1 = result.Data.fail_del_batch_id.Split(',');
                        data1.ToList().ForEach(c =>
                        {
                            if (string.IsNullOrEmpty(c)) return;

                            FactorAnalysisTestModel item = modelList.FirstOrDefault(a => a.Id == c);
                            if (item == null) return;
                            delete.Failed.Add(item);
                        });
                    }

                    Result.Data = delete;
                }
                return Result;
            });
        }

        #endregion
        /// <summary>
        /// Delegates to the back-test service's factor tree.
        /// </summary>
        public async Task<Result<FolderFactorList>> QueryFactorList()
        {
            // Runs the back-test service's tree query on a pool thread and returns its Result
            // unchanged; no session call or JSON conversion happens here.
            return await Task.Run<Result<FolderFactorList>>(async () =>
            {
                return await _alphaContext.BackTestService.GetFactorListTree();
            });
        }

        #region 启动
        /// <summary>
        /// 获取配置信息
        /// </summary>
        /// <returns></returns>
        public async Task<Result<AlphaConfigItem>> GetConfig(string nodeName)
        {
            return await Task.Run<Result<AlphaConfigItem>>(() =>
            {
                // The parsed config is cached under the key "GetConfig", so only the first call
                // reads it through the config service.
                Result<AlphaConfigItem> Result = new Result<AlphaConfigItem>();
                AlphaConfig config = null;
                var cacheTemp = FactorAnalysisCache<AlphaConfig>.GetCache("GetConfig");
                if (cacheTemp != null)
                    config = cacheTemp;
                else
                    config = _config.GetAlphaConfig();

                // Reached only when the cache holds nothing and the config service also returns
                // null.
                if (config == null)
                    return Result<AlphaConfigItem>.GetErrorResult("初始化配置文件失败！");

                // The cache entry is written on every call that gets this far, including when the
                // value just came from the cache.
                FactorAnalysisCache<AlphaConfig>.SetCache("GetConfig", config);
                // Node names are compared exactly, and if several nodes share a name the first one
                // wins.
                var item = config.Configs.FirstOrDefault(c => c.Name == nodeName);
                // A node that is missing, or has a null or empty Items list, is reported as not
                // found.
                if ((item == null || item.Items == null) || (item.Items.Count <= 0))
                    return Result<AlphaConfigItem>.GetErrorResult($"当前节点【 {nodeName} 】未找到");
                Result.Data = item;
                return Result;
            });
        }


        #region 获取数据接口

        /// <summary>
        /// Chart getters return a cached Result per batch id when one exists. They return null when
        /// the session TryGet fails, and cache only replies whose lists are all non-empty.
        /// </summary>
        public async Task<Result<ChartICInfoModel>> GetICInfos(string batchId = "")
        {
            return await Task.Run<Result<ChartICInfoModel>>(() =>
            {
                Result<ChartICInfoModel> cacheTemp = FactorAnalysisCache<Result<ChartICInfoModel>>.GetCache(batchId);
                if (cacheTemp != null)
                {
                    return cacheTemp;
                }
                // Logged only on a cache miss, before the session is asked.
                AlphaStatic.Logger.LogInfo($"获取因子信息查询 batchId{batchId}");
                Result<ChartICInfoModel> Result = null;
                Response response;
                // When TryGetICInfos returns false, Result stays null and that null is what the
                // caller receives.
                if (FactorAnalysisSession.Session.TryGetICInfos(batchId, out response))
                {
                    Result = JsonConverterData<ChartICInfoModel>(response, "获取单因子IC信息失败");
                    // Incomplete IC data is returned but not cached, so the next call asks again.
                    if (!Result.HasError && (Result.Data != null && Result.Data.ICLine != null && Result.Data.ICAvg != null && Result.Data.ICDis != null && Result.Data.ICTime != null && Result.Data.ICLine.Count > 0 && Result.Data.ICAvg.Count > 0 && Result.Data.ICDis.Count > 0 && Result.Data.ICTime.Count > 0))
                    {
                        FactorAnalysisCache<Result<ChartICInfoModel>>.SetCache(batchId, Result);
                    }
                }
                return Result;
            });

        }

        /// <summary>
        /// IC statistics; cached only when both ICCount and ICIndustry have at least one entry.
        /// </summary>
        public async Task<Result<ChartICCountModel>> GetICCountInfo(string batchId = "")
        {
            return await Task.Run<Result<ChartICCountModel>>(() =>
            {
                Result<ChartICCountModel> CacheTemp = FactorAnalysisCache<Result<ChartICCountModel>>.GetCache(batchId);
                if (CacheTemp != null)
                {
                    return CacheTemp;
                }
                Result<ChartICCountModel> Result = null;
                Response response;
                if (FactorAnalysisSession.Session.TryGetICCountsResponse(batchId, out response))
                {
                    Result = JsonConverterData<ChartICCountModel>(response, "获取单因子IC统计失败");
                    if (!Result.HasError && (Result.Data != null && Result.Data.ICCount != null && Result.Data.ICIndustry != null && Result.Data.ICCount.Count > 0 && Result.Data.ICIndustry.Count > 0))
                    {
                        FactorAnalysisCache<Result<ChartICCountModel>>.SetCache(batchId, Result);
                    }
                }
                return Result;
            });

        }
        /// <summary>
        /// Correlation data; cached only when StatisticInfos and CorrelationInfos both have
        /// entries.
        /// </summary>
        public async Task<Result<ChartFactorModel>> GetFactorInfo(string batchId = "")
        {
            return await Task.Run<Result<ChartFactorModel>>(() =>
            {
                Result<ChartFactorModel> CacheTemp = FactorAnalysisCache<Result<ChartFactorModel>>.GetCache(batchId);
                if (CacheTemp != null)
                {
                    return CacheTemp;
                }
                Result<ChartFactorModel> Result = null;
                Response response;
                if (FactorAnalysisSession.Session.TryGetCorrelationResponse(batchId, out response))
                {
                    Result = JsonConverterData<ChartFactorModel>(response, "获取单因子相关性分析失败");
                    if (!Result.HasError && (Result.Data != null && Result.Data.StatisticInfos != null && Result.Data.CorrelationInfos != null && Result.Data.StatisticInfos.Count > 0 && Result.Data.CorrelationInfos.Count > 0))
                    {
                        FactorAnalysisCache<Result<ChartFactorModel>>.SetCache(batchId, Result);
                    }
                }
                return Result;
            });

        }

        /// <summary>
        /// Turnover data; cached once TurnOverInfos has at least one entry. An error reply or an
        /// empty list is returned but not stored.
        /// </summary>
        public async Task<Result<ChartOverModel>> GetTurnOverInfo(string batchId = "")
        {
            return await Task.Run<Result<ChartOverModel>>(() =>
            {
                Result<ChartOverModel> CacheTemp = FactorAnalysisCache<Result<ChartOverModel>>.GetCache(batchId);
                if (CacheTemp != null)
                {
                    return CacheTemp;
                }
                Result<ChartOverModel> Result = null;
                Response response;
                if (FactorAnalysisSession.Session.TryGetTurnoverResponse(batchId, out response))
                {
                    Result = JsonConverterData<ChartOverModel>(response, "单因子换手率失败");
                    if (!Result.HasError && (Result.Data != null && Result.Data.TurnOverInfos != null && Result.Data.TurnOverInfos.Count > 0))
                    {
                        FactorAnalysisCache<Result<ChartOverModel>>.SetCache(batchId, Result);
                    }
                }
                return Result;
            });

        }


        /// <summary>
        /// Group returns; cached once RatesGroups has at least one entry. An error reply is
        /// returned but never cached.
        /// </summary>
        public async Task<Result<ChartGroupRateModel>> GetGroupRateInfo(string batchId = "")
        {
            return await Task.Run<Result<ChartGroupRateModel>>(() =>
            {
                Result<ChartGroupRateModel> cacheTemp = FactorAnalysisCache<Result<ChartGroupRateModel>>.GetCache(batchId);
                if (cacheTemp != null)
                {
                    return cacheTemp;
                }
                Result<ChartGroupRateModel> Result = null;
                Response response;
                if (FactorAnalysisSession.Session.TryGetGroupRateResponse(batchId, out response))
                {
                    Result = JsonConverterData<ChartGroupRateModel>(response, "分组收益率查询失败");
                    if (!Result.HasError)
                    {
                        if (Result.Data != null && Result.Data.RatesGroups != null && Result.Data.RatesGroups.Count > 0)
                            FactorAnalysisCache<Result<ChartGroupRateModel>>.SetCache(batchId, Result);
                    }
                }
                return Result;
            });

        }

        #endregion
        #region 获取数据接口(异步)

        /// <summary>
        /// Callback form of GetICInfos, with the same cache check, session call and caching rule.
        /// The result goes to Callback through BeginInvoke instead of being returned, so the Task
        /// can finish before the callback runs, and an exception thrown by the callback is not seen
        /// by this Task.
        /// </summary>
        public async Task GetICInfos(string batchId, Action<Result<ChartICInfoModel>> Callback)
        {

            await Task.Run(() =>
            {
                Result<ChartICInfoModel> cacheTemp = FactorAnalysisCache<Result<ChartICInfoModel>>.GetCache(batchId);
                if (cacheTemp != null)
                {
                    // A cached result is handed over without logging or any session call.
                    Callback.BeginInvoke(cacheTemp, null, null);
                }
                else
                {
                    AlphaStatic.Logger.LogInfo($"获取因子信息查询 batchId{batchId}");
                    Result<ChartICInfoModel> Result = null;
                    Response response;
                    if (FactorAnalysisSession.Session.TryGetICInfos(batchId, out response))
                    {
                        Result = JsonConverterData<ChartICInfoModel>(response, "获取单因子IC信息失败");
                        if (!Result.HasError && (Result.Data != null && Result.Data.ICLine != null && Result.Data.ICAvg != null && Result.Data.ICDis != null && Result.Data.ICTime != null && Result.Data.ICLine.Count > 0 && Result.Data.ICAvg.Count > 0 && Result.Data.ICDis.Count > 0 && Result.Data.ICTime.Count > 0))
                        {
                            FactorAnalysisCache<Result<ChartICInfoModel>>.SetCache(batchId, Result);
                        }
                    }
                    // Callback receives null when TryGetICInfos fails, matching the return value
                    // of the direct form.
                    Callback.BeginInvoke(Result, null, null);
                }
            });

        }

        /// <summary>
        /// Callback form of GetICCountInfo with the same ICCount and ICIndustry caching rule. The
        /// result is delivered through BeginInvoke rather than returned.
        /// </summary>
        public async Task GetICCountInfo(string batchId, Action<Result<ChartICCountModel>> Callback)
        {

            await Task.Run(() =>
            {
                Result<ChartICCountModel> cacheTemp = FactorAnalysisCache<Result<ChartICCountModel>>.GetCache(batchId);
                if (cacheTemp != null)
                {
                    Callback.BeginInvoke(cacheTemp, null, null);
                }
                else
                {
                    Result<ChartICCountModel> Result = null;
                    Response response;
                    if (FactorAnalysisSession.Session.TryGetICCountsResponse(batchId, out response))
                    {
                        Result = JsonConverterData<ChartICCountModel>(response, "获取单因子IC统计失败");
                        if (!Result.HasError && (Result.Data != null && Result.Data.ICCount != null && Result.Data.ICIndustry != null && Result.Data.ICCount.Count > 0 && Result.Data.ICIndustry.Count > 0))
                        {
                            FactorAnalysisCache<Result<ChartICCountModel>>.SetCache(batchId, Result);
                        }
                    }
                    Callback.BeginInvoke(Result, null, null);
                }
            });

        }
        /// <summary>
        /// Callback form of GetFactorInfo. It caches only when both correlation lists are non-empty
        /// and passes null to the callback when the session TryGet fails.
        /// </summary>
        public async Task GetFactorInfo(string batchId, Action<Result<ChartFactorModel>> Callback)
        {

            await Task.Run(() =>
            {
                Result<ChartFactorModel> cacheTemp = FactorAnalysisCache<Result<ChartFactorModel>>.GetCache(batchId);
                if (cacheTemp != null)
                {
                    Callback.BeginInvoke(cacheTemp, null, null);
                }
                else
                {
                    Result<ChartFactorModel> Result = null;
                    Response response;
                    if (FactorAnalysisSession.Session.TryGetCorrelationResponse(batchId, out response))
                    {
                        Result = JsonConverterData<ChartFactorModel>(response, "获取单因子相关性分析失败");
                        if (!Result.HasError && (Result.Data != null && Result.Data.StatisticInfos != null && Result.Data.CorrelationInfos != null && Result.Data.StatisticInfos.Count > 0 && Result.Data.CorrelationInfos.Count > 0))
                        {
                            FactorAnalysisCache<Result<ChartFactorModel>>.SetCache(batchId, Result);
                        }
                    }
                    Callback.BeginInvoke(Result, null, null);
                }
            });

        }

        /// <summary>
        /// Callback form of GetTurnOverInfo with the same TurnOverInfos caching rule and the same
        /// null on a failed TryGet.
        /// </summary>
        public async Task GetTurnOverInfo(string batchId, Action<Result<ChartOverModel>> Callback)
        {

            await Task.Run(() =>
            {
                Result<ChartOverModel> cacheTemp = FactorAnalysisCache<Result<ChartOverModel>>.GetCache(batchId);
                if (cacheTemp != null)
                {
                    Callback.BeginInvoke(cacheTemp, null, null);
                }
                else
                {
                    Result<ChartOverModel> Result = null;
                    Response response;
                    if (FactorAnalysisSession.Session.TryGetTurnoverResponse(batchId, out response))
                    {
                        Result = JsonConverterData<ChartOverModel>(response, "单因子换手率失败");
                        if (!Result.HasError && (Result.Data != null && Result.Data.TurnOverInfos != null && Result.Data.TurnOverInfos.Count > 0))
                        {
                            FactorAnalysisCache<Result<ChartOverModel>>.SetCache(batchId, Result);
                        }
                    }
                    Callback.BeginInvoke(Result, null, null);
                }
            });
        }

        /// <summary>
        /// Callback form of GetGroupRateInfo. Error replies reach the callback but are not cached,
        /// and an empty RatesGroups is not cached either.
        /// </summary>
        public async Task GetGroupRateInfo(string batchId, Action<Result<ChartGroupRateModel>> Callback)
        {
            await Task.Run(() =>
            {
                Result<ChartGroupRateModel> cacheTemp = FactorAnalysisCache<Result<ChartGroupRateModel>>.GetCache(batchId);
                if (cacheTemp != null)
                {
                    Callback.BeginInvoke(cacheTemp, null, null);
                }
                else
                {
                    Result<ChartGroupRateModel> Result = null;
                    Response response;
                    if (FactorAnalysisSession.Session.TryGetGroupRateResponse(batchId, out response))
                    {
                        Result = JsonConverterData<ChartGroupRateModel>(response, "分组收益率查询失败");
                        if (!Result.HasError)
                        {
                            if (Result.Data != null && Result.Data.RatesGroups != null && Result.Data.RatesGroups.Count > 0)
                                FactorAnalysisCache<Result<ChartGroupRateModel>>.SetCache(batchId, Result);
                        }
                    }
                    Callback.BeginInvoke(Result, null, null);
                }
            });

        }
        #endregion
        /// <summary>
        /// 启动
        /// </summary>
        /// <returns></returns>
        public async Task<Result<FactorAnalysisTestModel>> Start(FactorAnalysisTestModel model)
        {
            FactorAnalysisStartEventHandler?.Invoke(this, model);
            // This start time feeds the elapsed-time log in the finally block.
            DateTime dateTime = DateTime.Now;
            // StartExecute returns a clone carrying the new batch id and token; the caller's model
            // is not given them.
            Result<FactorAnalysisTestModel> result = await StartExecute(model);
            // The try covers the start-reply check and the whole progress wait, so the finally log
            // runs once per call however the run ends.
            try
            {
                // A failed start returns at once, and the finally block still raises the error
                // event for it.
                if (result.HasError) return result;

                // Progress failures are reported through ErrorInfo on the returned result, not
                // through a thrown exception.
                string error = await SpeedExecute(result.Data);
                if (!string.IsNullOrEmpty(error))
                    result.ErrorInfo = error;

                return result;
            }
            finally
            {
                if (result.HasError)
                    FactorAnalysisErrorEventHandler?.Invoke(this, result);
                // Logs the total elapsed milliseconds, including the whole progress wait, with the
                // input parameters serialised as JSON.
                AlphaStatic.Logger.LogInfo($"单因子分析耗时：{(DateTime.Now - dateTime).TotalMilliseconds}, 参数列表：{JsonConvert.SerializeObject(model)}");
            }
        }


        /// <summary>
        /// 获取启动信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private async Task<Result<FactorAnalysisTestModel>> StartExecute(FactorAnalysisTestModel model)
        {
            return await Task.Run<Result<FactorAnalysisTestModel>>(() =>
            {
                Result<FactorAnalysisTestModel> Result = new Result<FactorAnalysisTestModel>();
                // The dates and style factors are assigned again after the clone, so the run copy
                // carries the caller's values for them directly.
                FactorAnalysisTestModel api = ObjectHelper.ClonePropertyInfo(model);
                api.RunTime = DateTime.Now;
                api.StartTime = model.StartTime;
                api.EndTime = model.EndTime;
                api.StyleFactors = model.StyleFactors;
                // The run name is the factor name, an underscore and the run time as year, month,
                // day, hour, minute and second joined by underscores. For example, FactorName
                // "ROE" gives "ROE_" followed by that stamp, so two starts in the same second get
                // the same name.
                api.Name = $"{model.FactorName}_{api.RunTime.ToString("yyyy_MM_dd_HH_mm_ss")}"; ;
                api.OldName = api.Name;
                // The clone, not the caller's model, is what the session starts and what later
                // polls and stops refer to.
                Response response = FactorAnalysisSession.Session.Start(api);
                Result<JsonStartDataObject> obj = JsonConverterData<JsonStartDataObject>(response, "启动失败！");
                // On failure, Data stays unset and no token is created, so Start returns before
                // any polling.
                if (obj.HasError)
                {
                    Result.ErrorInfo = obj.ErrorInfo;
                    Result.ErrorNo = obj.ErrorNo;
                }
                else
                {
                    // A fresh token per run. SpeedExecute and Stop cancel it to end polling.
                    api.Token = new System.Threading.CancellationTokenSource();
                    api.Id = obj.Data.batch_id;

                    // The start reply is cached under the batch id so later lookups by id can
                    // reuse it.
                    FactorAnalysisCache<JsonStartDataObject>.SetCache(api.Id, obj.Data);
                    Result.Data = api;
                }
                return Result;
            });
        }

        /// <summary>
        /// Polls group progress until it completes, fails, is cancelled or is stopped after a
        /// timeout. It returns the error text, or an empty string for completion and cancellation
        /// alike.
        /// </summary>
        private async Task<string> SpeedExecute(FactorAnalysisTestModel model)
        {
            return await Task.Run<string>(async () =>
            {
                // One progress object is shared across all polls and windows, and it is the object
                // subscribers receive.
                BackTestProgress progress = new BackTestProgress();
                int count = 0;
                // Each pass of the outer loop is one timeout window of polling.
                while (true)
                {
                    // The token is checked again after each await, because Stop or a completion
                    // may cancel it while a request is in flight.
                    if (model?.Token?.IsCancellationRequested == true) return string.Empty;
                    count = 0;
                    // Both flags are cleared at the start of each window, so a Cancel set in a
                    // window that did not stop is not carried into the next.
                    progress.IsTimeOut = false;
                    progress.Cancel = false;

                    // count adds up the seconds spent waiting in this window. With a timeout of 60
                    // and an interval of 5, the loop polls at counts 0, 5, …, 60, which is 13
                    // polls, before the timeout branch runs.
                    while (count <= FactorAnalysisSession.Session.GetProgressTimeOut)
                    {
                        if (model?.Token?.IsCancellationRequested == true) return string.Empty;
                        // Each poll asks the session for group progress through GetGroupSpeed.
                        Result<BackTestProgress> Result = await GetGroupSpeed(model);

                        if (model?.Token?.IsCancellationRequested == true) return string.Empty;

                        // Any ErrorNo other than "0", or any non-blank ErrorInfo, counts as
                        // failure. The token is cancelled so no other poller keeps waiting on this
                        // batch.
                        if (Result == null || Result.ErrorNo != "0" || !string.IsNullOrWhiteSpace(Result.ErrorInfo))
                        {
                            model?.Token?.Cancel();
                            return Result.ErrorInfo;
                        }
                        // GetGroupSpeed turns a missing progress value into 0, so a reply without
                        // it keeps the loop polling.
                        progress.SpeedOfProgress = Result.Data.SpeedOfProgress;
                        // A progress of 1 or more means done. The complete event fires before the
                        // final progress update, and then the token is cancelled.
                        if (progress.SpeedOfProgress >= 1)
                        {
                            // A Stop that lands between the poll and this point suppresses the
                            // complete event and the final update.
                            if (model?.Token?.IsCancellationRequested == true) return string.Empty;
                            FactorAnalysisCompleteEventHandler?.Invoke(new object(), model);
                            StockProgressUpdateEventHandler?.Invoke(model, progress);
                            model?.Token?.Cancel();
                            return string.Empty;
                        }
                        else
                        {
                            StockProgressUpdateEventHandler?.Invoke(model, progress);
                            // count grows by the interval before the sleep, so the window check
                            // already includes the time about to be spent.
                            count += FactorAnalysisSession.Session.GetProgressInterval;
                            // This blocks a pool thread for the whole interval. The interval is
                            // given in seconds, hence the factor of 1000.
                            System.Threading.Thread.Sleep(FactorAnalysisSession.Session.GetProgressInterval * 1000);
                        }
                    }

                    // The inner loop ends this way only once count has passed the timeout.
                    if (model?.Token?.IsCancellationRequested == true) return string.Empty;
                    // On timeout, subscribers get IsTimeOut = true and may set progress.Cancel to
                    // ask for a stop. If they don't, or the stop fails, a new window starts with
                    // count reset to 0.
                    if (count > FactorAnalysisSession.Session.GetProgressTimeOut)
                    {
                        progress.IsTimeOut = true;
                        StockProgressUpdateEventHandler?.Invoke(model, progress);
                        if (progress.Cancel)
                        {
                            // Blocks on Stop's result inside the worker; only a successful stop
                            // ends the outer loop.
                            Result<FactorAnalysisTestModel> temp = Stop(model).Result;
                            if (!temp.HasError)
                                break;
                        }
                    }
                    // A short pause of 100 ms before the next window starts polling again.
                    System.Threading.Thread.Sleep(100);
                }
                // Reached only after a successful Stop breaks the outer loop. Like completion and
                // cancellation, it returns an empty string.
                return string.Empty;
            });

        }

        /// <summary>
        /// 停止测试
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<Result<FactorAnalysisTestModel>> Stop(FactorAnalysisTestModel model)
        {
            // The session flag, compared with the string "1", chooses between asking the server to
            // stop and cancelling locally only.
            if (FactorAnalysisSession.Session.IsEnableBacktestStopApi == "1")
            {
                Result<FactorAnalysisTestModel> result = new Result<FactorAnalysisTestModel>();
                // This branch calls the session on the caller's thread without Task.Run. A failed
                // stop leaves the token alone, so polling goes on.
                QUABERIX.Component.Alpha.Common.Response response = FactorAnalysisSession.Session.Stop(model);
                Result<Dictionary<string, string>> res = JsonConverterData<Dictionary<string, string>>(response, "停止分析失败！");
                if (res.HasError)
                {
                    // ErrorNo is not copied here, only the message.
                    result.ErrorInfo = res.ErrorInfo;
                }
                else
                {
                    model?.Token?.Cancel();
                    result.Data = model;
                    // Raised only after the server accepts the stop and the token has been
                    // cancelled.
                    FactorAnalysisCancleEventHandler?.Invoke(new object(), model);
                }
                return result;
            }
            else
            {
                return await Task.Run<Result<FactorAnalysisTestModel>>(() =>
                {
                    // In the local branch, Data stays unset and no error is set. Cancelling the
                    // token makes SpeedExecute return at its next check.
                    Result<FactorAnalysisTestModel> Result = new Result<FactorAnalysisTestModel>();
                    model?.Token?.Cancel();
                    FactorAnalysisCancleEventHandler?.Invoke(new object(), model);
                    return Result;
                });
            }
        }


        /// <summary>
        /// 获取分组进度信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<Result<BackTestProgress>> GetGroupSpeed(FactorAnalysisTestModel model)
        {
            // SpeedExecute calls this on each poll. It converts the session's group-progress reply
            // into a BackTestProgress and copies ErrorNo and ErrorInfo on failure.
            return await Task.Run<Result<BackTestProgress>>(() =>
            {
                Result<BackTestProgress> Result = new Result<BackTestProgress>();

                var response = FactorAnalysisSession.Session.GroupProgressQuery(model);
                Result<JsonProgressObject> result = JsonConverterData<JsonProgressObject>(response, "获取分组进度信息失败！");
                if (result.HasError)
                {
                    Result.ErrorInfo = result.ErrorInfo;
                    Result.ErrorNo = result.ErrorNo;
                    return Result;
                }
                else
                {
                    // A null Data or a null progress becomes 0. For example, a reply with progress
                    // 0.4 gives SpeedOfProgress 0.4, and one without progress gives 0.
                    Result.Data = new BackTestProgress() { SpeedOfProgress = (result.Data?.progress).GetValueOrDefault() };
                    return Result;
                }
            });
        }

        /// <summary>
        /// 获取行业进度信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<Result<BackTestProgress>> GetIndustrySpeed(FactorAnalysisTestModel model)
        {
            // Performs the same conversion for industry progress. GetIndustryTestResult calls it
            // to check that the statistics are ready before reading them.
            return await Task.Run<Result<BackTestProgress>>(() =>
            {

                Result<BackTestProgress> Result = new Result<BackTestProgress>();
                var response = FactorAnalysisSession.Session.IndustryProgressQuery(model);
                Result<JsonProgressObject> result = JsonConverterData<JsonProgressObject>(response, "获取行业进度信息失败！");
                if (result.HasError)
                {
                    Result.ErrorInfo = result.ErrorInfo;
                    Result.ErrorNo = result.ErrorNo;
                    return Result;
                }
                else
                {
                    Result.Data = new BackTestProgress() { SpeedOfProgress = (result.Data?.progress).GetValueOrDefault() };
                    return Result;
                }
            });
        }
        #endregion
        #region 因子回测
        /// <summary>
        /// 分组测试行业
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<Result<List<TestResultModel>>> GetGroupTestResult(FactorAnalysisTestModel model)
        {
            // Builds the yearly per-bracket table for a batch. It is served from the cache keyed
            // by model.Id when a non-empty list is stored there.
            return await Task.Run<Result<List<TestResultModel>>>(() =>
            {
                Result<List<TestResultModel>> Result = new Result<List<TestResultModel>>();

                List<TestResultModel> cacheTemp = FactorAnalysisCache<List<TestResultModel>>.GetCache(model.Id);
                // An empty cached list does not count as a hit, so the empty list stored for an
                // incomplete reply makes the next call query the session again.
                if (cacheTemp != null && cacheTemp.Count > 0)
                {
                    Result.Data = cacheTemp;
                    return Result;
                }

                Result.Data = new List<TestResultModel>();
                var response = FactorAnalysisSession.Session.StockSummaryQuery(model);
                Result<JsonStockSummaryObject> resp = JsonConverterData<JsonStockSummaryObject>(response, "获取股票分组回测信息失败");
                if (resp.HasError)
                {
                    Result.ErrorInfo = resp.ErrorInfo;
                    Result.ErrorNo = resp.ErrorNo;
                    return Result;
                }

                // An incomplete reply is logged with its raw body, and an empty list is returned
                // without an error.
                if (resp.Data == null || resp.Data.bracket_info == null || resp.Data.bracket_info.Count == 0 || (resp.Data.summary_info == null || resp.Data.summary_info.Count == 0))
                {
                    _alphaContext.Log.LogError("获取股票分组信息为空，  " + response.Content);
                    // The empty result is still written to the cache under model.Id, but the hit
                    // check above needs Count > 0, so this entry is never served.
                    FactorAnalysisCache<List<TestResultModel>>.SetCache(model.Id, Result.Data);
                    return Result;
                }

                var list = new List<TestResultModel>();

                // summary_info is walked from its end, so the rows come out in reverse of the
                // order the engine sent them.
                for (int i = resp.Data.summary_info.Count - 1; i >= 0; i--)
                {
                    TestResultModel item = new TestResultModel();
                    // The "all" row gets a fixed label, and other rows show the year only.
                    item.DateTime = resp.Data.summary_info[i].datetime == "all" ? "全部年份" : QuaberixCommon.HsDateConvertoDate(resp.Data.summary_info[i].datetime).ToString("yyyy年");
                    item.IR = resp.Data.summary_info[i].information_ratio.DoubleToDouble();
                    // The bracket order becomes Q-prefixed labels, e.g. [3,1] gives "Q3,Q1".
                    item.GroupSort = resp.Data.summary_info[i].bracket_order == null ? "无数据" : string.Join(",", resp.Data.summary_info[i].bracket_order.Select(s => "Q" + s));
                    // Ratios are scaled to percent, e.g. 0.1234 becomes 12.34.
                    item.YearRate = (resp.Data.summary_info[i].long_short_annual_return * 100).DoubleToDouble();
                    item.MaxBack = (resp.Data.summary_info[i].long_short_max_drawdown * 100).DoubleToDouble();
                    // tempData maps each bracket key to that bracket's entry for the current row's
                    // datetime.
                    Dictionary<int, JsonStockSummaryBrackerInfoObject> tempData = new Dictionary<int, JsonStockSummaryBrackerInfoObject>();
                    foreach (var bg in resp.Data.bracket_info.Keys)
                    {
                        // A bracket without an entry for this year is logged and skipped, so its Q
                        // columns keep their default values.
                        if (!resp.Data.bracket_info[bg].Any(c => c.datetime == resp.Data.summary_info[i].datetime))
                        {
                            _alphaContext.Log.LogError("股票分组信息中不存在时间为：" + resp.Data.summary_info[i].datetime + "的回测信息 ");
                            _alphaContext.Log.LogError("获取股票分组信息返回json为： " + response.Content);
                        }
                        else
                        {
                            // Find returns the first entry with this datetime. Bracket keys are
                            // unique in the dictionary, so Add cannot collide.
                            var Model = resp.Data.bracket_info[bg].Find(c => c.datetime == resp.Data.summary_info[i].datetime);
                            tempData.Add(bg, Model);
                        }
                    }

                    // Bracket keys 0 to 4 fill the columns Q1 to Q5. Any other key is ignored.
                    if (tempData.ContainsKey(0))
                    {
                        // Each Q column takes excess drawdown, excess win rate and annual excess
                        // return, each multiplied by 100 like the summary fields.
                        item.Q1ForBack = (tempData[0].excess_max_drawdown * 100).DoubleToDouble();
                        item.Q1ForRate = (tempData[0].excess_win_rate * 100).DoubleToDouble();
                        item.Q1ForYear = (tempData[0].annual_excess_return * 100).DoubleToDouble();
                    }
                    if (tempData.ContainsKey(1))
                    {
                        item.Q2ForBack = (tempData[1].excess_max_drawdown * 100).DoubleToDouble();
                        item.Q2ForRate = (tempData[1].excess_win_rate * 100).DoubleToDouble();
                        item.Q2ForYear = (tempData[1].annual_excess_return * 100).DoubleToDouble();
                    }
                    if (tempData.ContainsKey(2))
                    {
                        item.Q3ForBack = (tempData[2].excess_max_drawdown * 100).DoubleToDouble();
                        item.Q3ForRate = (tempData[2].excess_win_rate * 100).DoubleToDouble();
                        item.Q3ForYear = (tempData[2].annual_excess_return * 100).DoubleToDouble();
                    }
                    if (tempData.ContainsKey(3))
                    {
                        item.Q4ForBack = (tempData[3].excess_max_drawdown * 100).DoubleToDouble();
                        item.Q4ForRate = (tempData[3].excess_win_rate * 100).DoubleToDouble();
                        item.Q4ForYear = (tempData[3].annual_excess_return * 100).DoubleToDouble();
                    }
                    if (tempData.ContainsKey(4))
                    {
                        item.Q5ForBack = (tempData[4].excess_max_drawdown * 100).DoubleToDouble();
                        item.Q5ForRate = (tempData[4].excess_win_rate * 100).DoubleToDouble();
                        item.Q5ForYear = (tempData[4].annual_excess_return * 100).DoubleToDouble();
                    }

                    list.Add(item);
                }

                // The all-years row is moved to the end, after the per-year rows.
                var temp = list.FirstOrDefault(c => c.DateTime == "全部年份");
                // For example, rows sent as 2019, 2020, all come out of the reversed loop as all,
                // 2020, 2019, and this step turns them into 2020, 2019, all.
                if (temp != null)
                {
                    list.Remove(temp);
                    list.Add(temp);
                }
                Result.Data = list;

                // The finished list is cached under model.Id, so later calls for the same batch
                // skip the session.
                FactorAnalysisCache<List<TestResultModel>>.SetCache(model.Id, Result.Data);

                return Result;
            });
        }


        /// <summary>
        /// 行业统计信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<Result<List<TestResultModel>>> GetIndustryTestResult(FactorAnalysisTestModel model)
        {
            // Checks industry progress before reading the summary, so the summary is never
            // requested for an unfinished batch.
            return await Task.Run<Result<List<TestResultModel>>>(async () =>
            {
                Result<List<TestResultModel>> Result = new Result<List<TestResultModel>>();
                //检查行业统计是否完成
                Result<BackTestProgress> speedResult = await this.GetIndustrySpeed(model);
                if (speedResult.HasError)
                {
                    Result.ErrorInfo = speedResult.ErrorInfo;
                    Result.ErrorNo = speedResult.ErrorNo;
                    return Result;
                }
                // For example, progress 0.75 returns ErrorNo "-1" without a summary request; only
                // 1.0 or more goes on.
                if (speedResult.Data.SpeedOfProgress < 1.0f)
                {
                    Result.ErrorNo = "-1";
                    Result.ErrorInfo = "行业信息还未统计完成，请稍后..";
                    _log.LogError($"GetIndustryTestResult:{Result.ErrorInfo}");
                    return Result;
                }
                // Reached only after industry progress is complete and the progress query itself
                // succeeded.
                var response = FactorAnalysisSession.Session.IndustrySummaryQuery(model);
                Result<JsonIndustrySummaryObject> result = JsonConverterData<JsonIndustrySummaryObject>(response, "获取行业统计信息失败！");
                if (result.HasError)
                {
                    Result.ErrorInfo = result.ErrorInfo;
                    Result.ErrorNo = result.ErrorNo;
                    return Result;
                }
                else
                {
                    // JsonIndustrySummaryObject names no field of the reply, so no industry rows are
                    // read from it and the list stays empty.
                    Result.Data = new List<TestResultModel>();
                    return Result;
                }
            });
        }
        #endregion
        /// <summary>
        /// Turns a raw HTTP response into a Result&lt;T&gt;. It never throws: parse errors and
        /// exceptions become ErrorNo "-1" with a message, and destopInfo is the text logged on
        /// failure. When the status is not OK, only ErrorInfo is set, from the status code, and
        /// Data stays unset.
        /// </summary>
        private Result<T> JsonConverterData<T>(QUABERIX.Component.Alpha.Common.Response response, string destopInfo) where T : class, new()
        {
            Result<T> Result = new Result<T>();
            try
            {
                if (response.Status == System.Net.HttpStatusCode.OK)
                {
                    // An empty body is reported as an error before any deserialising is tried.
                    if (string.IsNullOrEmpty(response.Content))
                    {
                        _log.LogError(string.Format("{0} :HttpContent:{1}", destopInfo, "接口返回的信息为空!"));
                        Result = new Result<T>();
                        Result.ErrorNo = "-1";
                        Result.ErrorInfo = "接口返回的信息为空!";
                        return Result;
                    }

                    // The body must hold the whole Result envelope (error fields plus Data), not
                    // the bare payload.
                    Result = JsonConvert.DeserializeObject<Result<T>>(response.Content);
                    // A body that deserialises to null, such as the JSON literal null, becomes
                    // ErrorNo "-1" with destopInfo as the message.
                    if (Result == null)
                    {
                        _log.LogError(string.Format("{0} :HttpContent:{1}", destopInfo, response.Content));
                        Result = new Result<T>();
                        Result.ErrorNo = "-1";
                        Result.ErrorInfo = destopInfo;
                    }
                    else
                    {
                        // A server-side error is only logged here, and the deserialised Result is
                        // returned with its own error fields unchanged.
                        if (Result.HasError)
                        {
                            _log.LogError(string.Format("{0}:HasError:{1}", destopInfo, Result.ErrorInfo));
                        }
                        // A missing Data is replaced by a new T, so callers can read Data without
                        // a null check even when HasError is true.
                        if (Result.Data == null)
                        {
                            _log.LogError(string.Format("{0}:HasError:{1}", destopInfo, "返回信息中，Data为空！"));
                            Result.Data = new T();
                        }
                    }
                }
                else
                {
                    // Non-OK statuses leave ErrorNo and Data untouched; only the mapped message is
                    // set.
                    _log.LogError(string.Format("HttpStatusCode{0}", string.Format("{0}:{1}", response.Status.ToString(), destopInfo)));
                    Result.ErrorInfo = QUABERIX.Component.Alpha.Common.Helper.HttpStatusCodeError.GetHttpErrorInfo(response.Status);
                }
            }
            catch (Exception ex)
            {
                // Every failure path logs the raw content first, so malformed bodies can be traced
                // from the log.
                _log.LogError(string.Format("{0},HttpContent:{1}", destopInfo, response.Content));
                _log.LogException(ex);
                // The result is rebuilt in the catch, so anything partly filled in the try is
                // discarded.
                Result = new Result<T>();
                Result.ErrorNo = "-1";
                Result.ErrorInfo = ex.Message;
            }
            return Result;
        }

        /// <summary>
        /// Passes the credentials straight to the session and returns its LoginInfo unchanged.
        /// </summary>
        public LoginInfo Login(string user, string pwd, string companyId)
        {
            return FactorAnalysisSession.Session.Login(user, pwd, companyId);
        }


        /// <summary>
        /// Sends seven chart models to OnCallback in turn: SimRateLine, IndusExpose, StyleExpose,
        /// IndusExpose again, StyleRate, IndusRate and Statistics, each filled with random values.
        /// Each goes through BeginInvoke, so the callbacks may run concurrently and in any order.
        /// </summary>
        public async Task GetSimpleTestInfos(string batchId, Action<SimpleFactorModel> OnCallback)
        {
            await Task.Run(async () =>
            {
                // Dates in the series below count forward from ten years before now.
                DateTime minDateTime = DateTime.Now.AddYears(-10);
                DateTime maxDateTime = DateTime.Now.AddYears(-1);
                // The seed comes from the current clock ticks, truncated to int.
                Random random = new Random((int)DateTime.Now.Ticks);
                int count = 365;


                #region 收益率日线



                var rateLineModel = new SimpleFactorModel();
                rateLineModel.PluginType = Common.Enums.ChartPluginType.SimRateLine;
                SimpleChartModel simpleChartModel = new SimpleChartModel();

                simpleChartModel.ChartType = Common.Enums.OxyChartType.Column;
                for (int i = 0; i < count; i++)
                {
                    // One column per day for 365 days. random.Next(-60, 60) gives -60 to 59, so
                    // the values run from -0.060 to 0.059.
                    simpleChartModel.DataSource.Add(minDateTime.AddDays(i), Convert.ToSingle(random.Next(-60, 60) / 1000.0));
                }
                rateLineModel.ChartSource.Add(simpleChartModel);

                SimpleChartModel simpleChartModel2 = new SimpleChartModel();
                simpleChartModel2.ChartType = Common.Enums.OxyChartType.Line;

                SimpleChartModel simpleChartModel3 = new SimpleChartModel();
                simpleChartModel3.ChartType = Common.Enums.OxyChartType.Line;
                // Two line series of 12 monthly points each, drawn from the same random range.
                for (int i = 0; i < 12; i++)
                {
                    simpleChartModel2.DataSource.Add(minDateTime.AddMonths(i), Convert.ToSingle(random.Next(-60, 60) / 1000.0));
                    simpleChartModel3.DataSource.Add(minDateTime.AddMonths(i), Convert.ToSingle(random.Next(-60, 60) / 1000.0));
                }

                rateLineModel.ChartSource.Add(simpleChartModel2);
                rateLineModel.ChartSource.Add(simpleChartModel3);



                OnCallback.BeginInvoke(rateLineModel, null, null);



                #endregion

                #region 行业暴露
                rateLineModel = new SimpleFactorModel();
                rateLineModel.PluginType = Common.Enums.ChartPluginType.IndusExpose;
                simpleChartModel = new SimpleChartModel();
                simpleChartModel.ChartType = Common.Enums.OxyChartType.HeatMap;

                // Heat-map rows are keyed 2000 to 2007 and columns 1 to 12. The values are
                // Next(-60, 60) divided by 10, so they run from -6.0 to 5.9.
                for (int i = 0; i < 8; i++)
                {
                    Dictionary<int, float> temp = new Dictionary<int, float>();
                    for (int j = 0; j < 12; j++)
                    {
                        temp.Add(j + 1, Convert.ToSingle(random.Next(-60, 60) / 10.0));
                    }
                    simpleChartModel.DataSource.Add(2000 + i, temp);
                }




                rateLineModel.ChartSource.Add(simpleChartModel);

                OnCallback.BeginInvoke(rateLineModel, null, null);
                #endregion

                #region 风格暴露

                rateLineModel = new SimpleFactorModel();
                rateLineModel.PluginType = Common.Enums.ChartPluginType.StyleExpose;
                simpleChartModel = new SimpleChartModel();
                simpleChartModel.ChartType = Common.Enums.OxyChartType.HeatMap;

                // Built the same way as the industry heat map, with fresh random values.
                for (int i = 0; i < 8; i++)
                {
                    Dictionary<int, float> temp = new Dictionary<int, float>();
                    for (int j = 0; j < 12; j++)
                    {
                        temp.Add(j + 1, Convert.ToSingle(random.Next(-60, 60) / 10.0));
                    }
                    simpleChartModel.DataSource.Add(2000 + i, temp);
                }




                rateLineModel.ChartSource.Add(simpleChartModel);

                OnCallback.BeginInvoke(rateLineModel, null, null);
                #endregion

                #region 行业暴露

                // A second IndusExpose model, built the same way with new random values, so the
                // callback receives that plugin type twice.
                rateLineModel = new SimpleFactorModel();
                rateLineModel.PluginType = Common.Enums.ChartPluginType.IndusExpose;
                simpleChartModel = new SimpleChartModel();
                simpleChartModel.ChartType = Common.Enums.OxyChartType.HeatMap;

                for (int i = 0; i < 8; i++)
                {
                    Dictionary<int, float> temp = new Dictionary<int, float>();
                    for (int j = 0; j < 12; j++)
                    {
                        temp.Add(j + 1, Convert.ToSingle(random.Next(-60, 60) / 10.0));
                    }
                    simpleChartModel.DataSource.Add(2000 + i, temp);
                }




                rateLineModel.ChartSource.Add(simpleChartModel);

                OnCallback.BeginInvoke(rateLineModel, null, null);
                #endregion

                #region 风格收益

                rateLineModel = new SimpleFactorModel();
                rateLineModel.PluginType = Common.Enums.ChartPluginType.StyleRate;
                simpleChartModel = new SimpleChartModel();
                simpleChartModel.ChartType = Common.Enums.OxyChartType.HeatMap;

                // The style-return heat map uses the same 8 by 12 layout and value range.
                for (int i = 0; i < 8; i++)
                {
                    Dictionary<int, float> temp = new Dictionary<int, float>();
                    for (int j = 0; j < 12; j++)
                    {
                        temp.Add(j + 1, Convert.ToSingle(random.Next(-60, 60) / 10.0));
                    }
                    simpleChartModel.DataSource.Add(2000 + i, temp);
                }




                rateLineModel.ChartSource.Add(simpleChartModel);

                OnCallback.BeginInvoke(rateLineModel, null, null);
                #endregion

                #region 行业收益

                rateLineModel = new SimpleFactorModel();
                rateLineModel.PluginType = Common.Enums.ChartPluginType.IndusRate;
                simpleChartModel = new SimpleChartModel();
                simpleChartModel.ChartType = Common.Enums.OxyChartType.HeatMap;

                // The industry-return heat map uses the same 8 by 12 layout and value range.
                for (int i = 0; i < 8; i++)
                {
                    Dictionary<int, float> temp = new Dictionary<int, float>();
                    for (int j = 0; j < 12; j++)
                    {
                        temp.Add(j + 1, Convert.ToSingle(random.Next(-60, 60) / 10.0));
                    }
                    simpleChartModel.DataSource.Add(2000 + i, temp);
                }




                rateLineModel.ChartSource.Add(simpleChartModel);

                OnCallback.BeginInvoke(rateLineModel, null, null);
                #endregion


                #region 统计
                rateLineModel = new SimpleFactorModel();
                rateLineModel.PluginType = Common.Enums.ChartPluginType.Statistics;
                List<RateCombineModel> rateCombineModels = new List<RateCombineModel>();
                // Twenty statistics rows, each dated today in yyyy-MM-dd form, with five random
                // values from -6.0 to 5.9.
                for (int i = 0; i < 20; i++)
                {
                    RateCombineModel model = new RateCombineModel();
                    model.DateTime = DateTime.Now.ToString("yyyy-MM-dd");
                    model.IR = Convert.ToSingle(random.Next(-60, 60) / 10.0);
                    model.MarkRate = Convert.ToSingle(random.Next(-60, 60) / 10.0);
                    model.RateYear = Convert.ToSingle(random.Next(-60, 60) / 10.0);
                    model.TValue = Convert.ToSingle(random.Next(-60, 60) / 10.0);
                    model.VolatYear = Convert.ToSingle(random.Next(-60, 60) / 10.0);
                    rateCombineModels.Add(model);
                }
                // The rows go into Param; no ChartSource entry is added to this model.
                rateLineModel.Param = rateCombineModels;
                OnCallback.BeginInvoke(rateLineModel, null, null);
                #endregion

            });
        }

        #region 纯因子图表（单因子分析无此数据：返回无图表的模型）
        /// <summary>
        /// Each of these returns an already completed task holding a new model with only PluginType
        /// set, without any session call.
        /// </summary>
        public Task<SimpleFactorModel> GetSimpleRateInfo(string batchId) => Task.FromResult(new SimpleFactorModel { PluginType = Common.Enums.ChartPluginType.SimRateLine });

        public Task<SimpleFactorModel> GetSimpleRateCountInfo(string batchId) => Task.FromResult(new SimpleFactorModel { PluginType = Common.Enums.ChartPluginType.Statistics });

        public Task<SimpleFactorModel> GetSimpleStyleExposure(string batchId) => Task.FromResult(new SimpleFactorModel { PluginType = Common.Enums.ChartPluginType.StyleExpose });

        public Task<SimpleFactorModel> GetSimpleIndusExposure(string batchId) => Task.FromResult(new SimpleFactorModel { PluginType = Common.Enums.ChartPluginType.IndusExpose });

        public Task<SimpleFactorModel> GetSimpleStyleRate(string batchId) => Task.FromResult(new SimpleFactorModel { PluginType = Common.Enums.ChartPluginType.StyleRate });

        public Task<SimpleFactorModel> GetSimpleIndusRate(string batchId) => Task.FromResult(new SimpleFactorModel { PluginType = Common.Enums.ChartPluginType.IndusRate });
        #endregion
    }
}
