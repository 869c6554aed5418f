/*
 * Backs the pure factor analysis screens by forwarding each request to the shared
 * PureFactorAnalysisSession.Session, turning the reply into a Result<T> through JsonConverterData,
 * and mapping the parsed rows into UI models. A run follows a fixed path: Start raises the start
 * event, StartExecute submits a modified clone of the parameters and attaches the server batch id
 * and a CancellationTokenSource to it, and SpeedExecute then polls GetGroupSpeed until progress
 * reaches 1, an error is reported or the token is cancelled. Stop can cancel that token from
 * another caller. Most query methods wrap synchronous session calls in Task.Run, and the chart
 * queries keep their results in FactorAnalysisCache under a key built from the method name and the
 * batch id. The single-factor chart members return a fixed error result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using TORREBEX.Log;
using QUABERIX.Core;
using Response = QUABERIX.Component.Alpha.Common.Response;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity.JsonObject;
using QUABERIX.Component.Alpha.Common.Enums;
using Newtonsoft.Json;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control;
using QUABERIX.Component.Alpha.Common.Config;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.EventHandler;
using QUABERIX.Component.Alpha.Common.EventHandler;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Service
{
    /// <summary>
    /// Keeps no per-run state in its own fields: the batch id and cancellation token of a run
    /// travel on the FactorAnalysisTestModel, and cached replies are held through the static
    /// FactorAnalysisCache&lt;T&gt; accessors, so two instances of this class share the same cache
    /// entries.
    /// </summary>
    public class PureFactorAnalysisService : IFactorAnalysisService, ILoginPlugin
    {
        /// <summary>
        /// Logger that JsonConverterData uses for parse and status failures and that StartExecute
        /// uses to write the serialized run parameters at debug level.
        /// </summary>
        private HsLogger _log;

        /// <summary>
        /// Created with the instance and used only by QueryFactorList to reach BackTestService.
        /// </summary>
        private AlphaContext _alphaContext = new AlphaContext();

        /// <summary>
        /// Read only by GetConfig, and only when no AlphaConfig is cached yet.
        /// </summary>
        private IConfigService _config;

        /// <summary>
        /// Raised by SpeedExecute once polled progress reaches 1, with a fresh object as sender and
        /// the running model as argument, just before the final progress update.
        /// </summary>
        public event FactorAnalysisCompleteEvent FactorAnalysisCompleteEventHandler;

        /// <summary>
        /// Raised by Stop after the run's token is cancelled; on the server-stop path it fires only
        /// when the stop request succeeded.
        /// </summary>
        public event FactorAnalysisCompleteEvent FactorAnalysisCancleEventHandler;

        /// <summary>
        /// Raised on every poll in SpeedExecute and again on timeout and completion, with the model
        /// as sender and the shared BackTestProgress instance as argument.
        /// </summary>
        public event BackTestProgressEvent StockProgressUpdateEventHandler;

        /// <summary>
        /// Raised by Start with the caller's original model before anything is sent to the server.
        /// </summary>
        public event FactorAnalysisStartEvent FactorAnalysisStartEventHandler;

        /// <summary>
        /// Raised from Start's finally block whenever the start step itself returned an error.
        /// </summary>
        public event FactorAnalysisErrorEvent FactorAnalysisErrorEventHandler;

        public PureFactorAnalysisService(HsLogger log, IConfigService config)
        {
            // Both dependencies are stored as given; neither is checked for null here.
            _log = log;
            _config = config;
        }

        #region ILoginPlugin
        /// <summary>
        /// Login is passed straight to the shared session object, and its LoginInfo comes back
        /// unchanged.
        /// </summary>
        public LoginInfo Login(string user, string pwd, string companyId)
        {
            return PureFactorAnalysisSession.Session.Login(user, pwd, companyId);
        }
        #endregion

        #region IConfig
        /// <summary>
        /// Looks up one named node of the alpha configuration. The whole AlphaConfig is loaded once
        /// from _config and then served from the cache. An error result comes back when the
        /// configuration cannot be loaded, when no node has the exact name, or when the node exists
        /// but has a null or empty Items list. For example, a node named "X" with zero items still
        /// produces the not-found error.
        /// </summary>
        public async Task<Result<AlphaConfigItem>> GetConfig(string nodeName)
        {
            return await Task.Run(() =>
            {
                Result<AlphaConfigItem> result = new Result<AlphaConfigItem>();
                // The cache key is the literal method name, not the node name, so every nodeName
                // reads from the same cached AlphaConfig object.
                AlphaConfig config = FactorAnalysisCache<AlphaConfig>.GetCache(nameof(GetConfig));
                if (config == null)
                {
                    // Reached only on a cache miss, so later edits to the configuration source are
                    // not picked up while the cache entry lives.
                    config = _config.GetAlphaConfig();
                }
                if (config == null)
                {
                    return Result<AlphaConfigItem>.GetErrorResult("初始化配置文件失败！");
                }
                // Stored on every call, including cache hits, so a successful lookup always
                // refreshes the same entry.
                FactorAnalysisCache<AlphaConfig>.SetCache(nameof(GetConfig), config);
                // Matching is exact and case-sensitive; if two nodes share a name, only the first
                // is ever returned.
                var factorReturn = config.Configs.FirstOrDefault(a => a.Name == nodeName);
                if (factorReturn == null || factorReturn.Items == null || factorReturn.Items.Count <= 0)
                    return Result<AlphaConfigItem>.GetErrorResult(string.Format("当前节点【 {0} 】未找到",
                                nodeName));
                result.Data = factorReturn;
                return result;
            });
        } 
        #endregion

        #region IFavoriteAnalysis
        /// <summary>
        /// 获取我的收藏列表
        /// </summary>
        /// <returns></returns>
        public async Task<Result<List<FactorAnalysisTestModel>>> GetFavoritesListTest()
        {
            // Fetches the favorites list and converts each server row into a
            // FactorAnalysisTestModel, newest first.
            var jsonResult = await Task.Run(() =>
            {
                var result = new Result<List<FactorAnalysisTestModel>>();
                result.Data = new List<FactorAnalysisTestModel>();
                // The session call runs synchronously inside Task.Run, so the awaiting caller
                // stays free while the request blocks a pool thread.
                var response1 = PureFactorAnalysisSession.Session.FavoriteQuery();

                // A failed conversion is not fatal here: error fields are copied and any Data that
                // did parse is still mapped below.
                var jsonObj = this.JsonConverterData<List<JsonFactorAnalysisObject>>(response1, "获取收藏夹信息失败");
                if (jsonObj.HasError)
                {
                    result.ErrorNo = jsonObj.ErrorNo;
                    result.ErrorInfo = jsonObj.ErrorInfo;
                }
                if (jsonObj.Data != null)
                {
                    // Rows are ordered by parsing create_time. A row whose create_time cannot be
                    // parsed makes DateTime.Parse throw, and that exception surfaces at the
                    // caller's await rather than as an error Result.
                    jsonObj.Data.OrderByDescending(a => DateTime.Parse(a.create_time))
                        .ToList().ForEach(c =>
                        {
                            FactorAnalysisTestModel fa = new FactorAnalysisTestModel();
                            // Every favorite entry gets the literal AnalysisType "0", whatever the
                            // server sent.
                            fa.AnalysisType = "0";
                            fa.Benchmark = c.benchmark_code;
                            fa.EmptyHandle = c.null_handle_type;
                            fa.EndTime = QuaberixCommon.HsDateConvertoDate(c.end_date);
                            fa.FactorID = c.factor_id;
                            fa.FactorSort = c.factor_order;
                            fa.HoldPositions = c.position_frequency;
                            fa.Id = c.batch_id;
                            fa.IndustryCategory = c.industry_category;
                            // Entries from this list are always marked as not favorite, unlike the
                            // history list, which reads favorite_status.
                            fa.IsFavorites = false;
                            // Only the exact string "1" counts as the ST filter being on; null or
                            // any other value maps to false.
                            fa.IsStFilter = c.st_filter == "1";
                            fa.Name = c.analysis_name;
                            // OldName starts out equal to Name, so the pair only differs after the
                            // UI renames the entry.
                            fa.OldName = fa.Name;
                            fa.NeutralHandle = c.neutralize_type;
                            fa.NewStockFilter = c.new_filter;
                            fa.OutliersHandle = c.outlier_type;
                            // RunTime is parsed from the same create_time used for sorting, so it
                            // follows the same parse rules.
                            fa.RunTime = DateTime.Parse(c.create_time);
                            fa.StartTime = QuaberixCommon.HsDateConvertoDate(c.start_date);
                            fa.StockPoolID = c.pool_code;
                            fa.StockWeightType = c.stock_weight_type;
                            fa.DataBelong = c.data_belong;
                            fa.CompanyID = c.company_id;
                            fa.StyleFactors = c.style_factor;
                            result.Data.Add(fa);
                        });
                }
                return result;
            });
            return jsonResult;
        }

        /// <summary>
        /// 收藏纯因子分析
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<Result<FactorAnalysisTestModel>> AddFavoritesTest(FactorAnalysisTestModel model)
        {
            // Adds the given analysis to the favorites. Apart from its error state, the body of
            // the server reply is ignored.
            return await Task.Run(() =>
            {
                var res = new Result<FactorAnalysisTestModel>();

                var response = PureFactorAnalysisSession.Session.AnalysisFavorite(model);
                // Parsed as a string dictionary only so JsonConverterData can report errors; the
                // dictionary contents are not read.
                var result = this.JsonConverterData<Dictionary<string, string>>(response, "添加收藏失败");
                if (result.HasError)
                {
                    res.ErrorNo = result.ErrorNo;
                    res.ErrorInfo = result.ErrorInfo;
                    // On failure, Data is an empty model rather than null, so callers can read its
                    // properties without a null check.
                    res.Data = new FactorAnalysisTestModel();
                }
                else
                {
                    // On success, the caller's own model instance is returned unchanged; no
                    // server-assigned fields are copied into it.
                    res.Data = model;
                }
                return res;
            });
        }

        /// <summary>
        /// 修改我的收藏
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<Result<bool>> UpdateFavoritesTest(FactorAnalysisTestModel model)
        {
            // Renames or updates a favorite. True means only that the server reported no error.
            return await Task.Run(() =>
            {
                var res = new Result<bool>();

                var response = PureFactorAnalysisSession.Session.AnalysisFavoriteUpdate(model);
                var result = this.JsonConverterData<Dictionary<string, string>>(response, "修改收藏信息失败");
                if (result.HasError)
                {
                    res.ErrorNo = result.ErrorNo;
                    res.ErrorInfo = result.ErrorInfo;
                    res.Data = false;
                }
                else
                    res.Data = true;

                return res;
            });
        }

        /// <summary>
        /// 删除我的收藏
        /// </summary>
        /// <returns></returns>
        public async Task<Result<DeleteTestModelResult>> DeleteFavoritesTest(List<FactorAnalysisTestModel> modelList)
        {
            // Deletes several favorites in one request and splits the result into the models that
            // were deleted and the models that failed, using the id lists the server returns.
            return await Task.Run(() =>
            {
                var res = new Result<DeleteTestModelResult>();

                var response = PureFactorAnalysisSession.Session.FavoriteDelete(modelList);
                // The batch-delete reply carries two comma-separated id strings, one for successes
                // and one for failures.
                var result = this.JsonConverterData<JsonBatchDeleteObject>(response, "删除收藏信息失败");
                if (result.HasError)
                {
                    res.ErrorNo = result.ErrorNo;
                    res.ErrorInfo = result.ErrorInfo;
                    // On request failure, both lists in the returned result stay empty, so callers
                    // cannot tell which models were affected.
                    res.Data = new DeleteTestModelResult();
                }
                else
                {
                    DeleteTestModelResult deleteResult = new DeleteTestModelResult();
                    // Worked example: if the success string is "a,,b" and modelList holds models
                    // with Ids "a" and "c", the split yields "a", "" and "b". The empty entry is
                    // skipped, "b" has no matching model and is skipped, and only model "a" lands
                    // in Success.
                    if (!string.IsNullOrEmpty(result.Data.success_del_batch_id))
                    {
                        var successIds = result.Data.success_del_batch_id.Split(',');
                        successIds.ToList().ForEach(item =>
                        {
                            if (string.IsNullOrEmpty(item))
                                return;
                            // Only the first model with a matching Id is reported, so duplicate
                            // Ids in modelList show up once.
                            var ss = modelList.FirstOrDefault(a => a.Id == item);
                            if (ss == null)
                                return;
                            deleteResult.Success.Add(ss);
                        });
                    }

                    // Failed ids go through the same skip rules as successes. An id that appears
                    // in both strings puts the same model in both lists.
                    if (!string.IsNullOrEmpty(result.Data.fail_del_batch_id))
                    {
                        var failedIds = result.Data.fail_del_batch_id.Split(',');
                        failedIds.ToList().ForEach(item =>
                        {
                            if (string.IsNullOrEmpty(item))
                                return;
                            var ff = modelList.FirstOrDefault(a => a.Id == item);
                            if (ff == null)
                                return;
                            deleteResult.Failed.Add(ff);
                        });
                    }
                    // Models that the server lists in neither string appear in neither list.
                    res.Data = deleteResult;
                }
                return res;
            });
        }
        #endregion

        #region IHistoryAnalysis
        /// <summary>
        /// 获取纯因子分析历史记录
        /// </summary>
        /// <returns></returns>
        public async Task<Result<List<FactorAnalysisTestModel>>> GetHistoryTestList()
        {
            // Loads the analysis history with the same mapping and newest-first order as the
            // favorites list, except that the favorite flag is read from the server row.
            var jsonResult = await Task.Run(() =>
            {
                var result = new Result<List<FactorAnalysisTestModel>>();
                result.Data = new List<FactorAnalysisTestModel>();
                var response1 = PureFactorAnalysisSession.Session.HistroyFactorAnalysisQuery();

                // As with favorites, an error is recorded but any parsed rows are still returned
                // alongside it.
                var jsonObj = this.JsonConverterData<List<JsonFactorAnalysisObject>>(response1, "获取纯因子分析测试记录失败");
                if (jsonObj.HasError)
                {
                    result.ErrorNo = jsonObj.ErrorNo;
                    result.ErrorInfo = jsonObj.ErrorInfo;
                }
                if (jsonObj.Data != null)
                {
                    // Sorting parses create_time once more for every comparison key, and a
                    // malformed value throws out of the task.
                    jsonObj.Data.OrderByDescending(a => DateTime.Parse(a.create_time))
                        .ToList().ForEach(c =>
                        {
                            FactorAnalysisTestModel fa = new FactorAnalysisTestModel();
                            fa.AnalysisType = "0";
                            fa.Benchmark = c.benchmark_code;
                            fa.EmptyHandle = c.null_handle_type;
                            fa.EndTime = QuaberixCommon.HsDateConvertoDate(c.end_date);
                            fa.FactorID = c.factor_id;
                            fa.FactorSort = c.factor_order;
                            fa.HoldPositions = c.position_frequency;
                            fa.Id = c.batch_id;
                            fa.IndustryCategory = c.industry_category;
                            // Marked as favorite only when favorite_status is exactly "1".
                            fa.IsFavorites = c.favorite_status == "1";
                            fa.IsStFilter = c.st_filter == "1";
                            fa.Name = c.analysis_name;
                            fa.OldName = fa.Name;
                            fa.NeutralHandle = c.neutralize_type;
                            fa.NewStockFilter = c.new_filter;
                            fa.OutliersHandle = c.outlier_type;
                            fa.RunTime = DateTime.Parse(c.create_time);
                            fa.StartTime = QuaberixCommon.HsDateConvertoDate(c.start_date);
                            fa.StockPoolID = c.pool_code;
                            fa.StockWeightType = c.stock_weight_type;
                            fa.DataBelong = c.data_belong;
                            fa.CompanyID = c.company_id;
                            fa.StyleFactors = c.style_factor;
                            result.Data.Add(fa);
                        });
                }
                return result;
            });
            return jsonResult;
        }

        /// <summary>
        /// 增加纯因子分析历史记录
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<Result<bool>> AddHistoryTest(FactorAnalysisTestModel model)
        {
            // Records a finished or started analysis in the server history. Only success or
            // failure is reported back.
            return await Task.Run(() =>
            {
                var res = new Result<bool>();

                var response = PureFactorAnalysisSession.Session.HistroyFactorAnalysisAdd(model);
                // The reply dictionary is parsed only for its error state.
                var result = this.JsonConverterData<Dictionary<string, string>>(response, "新增因子分析测试记录失败");
                if (result.HasError)
                {
                    res.ErrorNo = result.ErrorNo;
                    res.ErrorInfo = result.ErrorInfo;
                    res.Data = false;
                }
                else
                    res.Data = true;

                return res;
            });
        }

        /// <summary>
        /// 修改纯因子分析历史记录
        /// </summary>
        /// <param name="modelList"></param>
        /// <returns></returns>
        public async Task<Result<bool>> UpdateHistoryTest(FactorAnalysisTestModel modelList)
        {
            // The parameter is a single model despite its name; it is sent as the replacement
            // history record.
            return await Task.Run(() =>
            {
                var res = new Result<bool>();

                var response = PureFactorAnalysisSession.Session.HistroyFactorAnalysisUpdate(modelList);
                var result = this.JsonConverterData<Dictionary<string, string>>(response, "修改因子分析测试记录失败");
                if (result.HasError)
                {
                    res.ErrorNo = result.ErrorNo;
                    res.ErrorInfo = result.ErrorInfo;
                    res.Data = false;
                }
                else
                    res.Data = true;

                return res;
            });
        }

        /// <summary>
        /// 删除纯因子分析历史记录
        /// </summary>
        /// <param name="modelList"></param>
        /// <returns></returns>
        public async Task<Result<DeleteTestModelResult>> DeleteHistoryTest(List<FactorAnalysisTestModel> modelList)
        {
            // Deletes history records in a batch and matches the returned success and failure id
            // strings back to the given models, following the same skip rules as
            // DeleteFavoritesTest.
            return await Task.Run(() =>
            {
                var res = new Result<DeleteTestModelResult>();

                var response = PureFactorAnalysisSession.Session.HistroyFactorAnalysisDelete(modelList);
                // Same batch-delete reply shape as the favorites delete, with comma-separated
                // success and failure ids.
                var result = this.JsonConverterData<JsonBatchDeleteObject>(response, "删除因子分析测试记录失败");
                if (result.HasError)
                {
                    res.ErrorNo = result.ErrorNo;
                    res.ErrorInfo = result.ErrorInfo;
                    res.Data = new DeleteTestModelResult();
                }
                else
                {
                    DeleteTestModelResult deleteResult = new DeleteTestModelResult();
                    if (!string.IsNullOrEmpty(result.Data.success_del_batch_id))
                    {
                        // Empty fragments from stray commas and ids missing from modelList are
                        // dropped silently.
                        var successIds = result.Data.success_del_batch_id.Split(',');
                        successIds.ToList().ForEach(item =>
                        {
                            if (string.IsNullOrEmpty(item))
                                return;
                            var ss = modelList.FirstOrDefault(a => a.Id == item);
                            if (ss == null)
                                return;
                            deleteResult.Success.Add(ss);
                        });
                    }

                    if (!string.IsNullOrEmpty(result.Data.fail_del_batch_id))
                    {
                        // A model whose id is in neither string is left out of both lists.
                        var failedIds = result.Data.fail_del_batch_id.Split(',');
                        failedIds.ToList().ForEach(item =>
                        {
                            if (string.IsNullOrEmpty(item))
                                return;
                            var ff = modelList.FirstOrDefault(a => a.Id == item);
                            if (ff == null)
                                return;
                            deleteResult.Failed.Add(ff);
                        });
                    }
                    res.Data = deleteResult;
                }
                return res;
            });
        }
        #endregion

        #region 纯因子分析

        #region 股票分组收益(UC50 左侧-> 右侧前一半)
        /// <summary>
        /// 启动纯因子分析
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<Result<FactorAnalysisTestModel>> Start(FactorAnalysisTestModel model)
        {
            //开始统计时间，记录纯因子分析流程执行时间，用于性能监控

            FactorAnalysisStartEventHandler?.Invoke(this, model);
            // The timer starts after the start event is raised and stops only in the finally
            // block, so the logged duration covers submitting the run and the whole polling phase
            // up to completion, cancellation or error.
            var begin = DateTime.Now;
            // Everything after this point works on startResult.Data, the clone that carries the
            // server batch id and token, not on the caller's model.
            var startResult = await StartExecute(model);
            // The finally block runs on every exit, including the early return on a start error,
            // so the error event and the timing log are never skipped.
            try
            {
                // A failed start returns before any polling, and Data is left unset in that case.
                if (startResult.HasError)
                    return startResult;
                // Awaits the full polling loop. It returns an empty string on completion, on
                // cancellation or after a successful stop, and returns the server's error text
                // otherwise.
                var speedResult = await SpeedExecute(startResult.Data);
                // A polling error is reported through ErrorInfo on the same result that still
                // carries the started model, so callers keep the batch id even when polling
                // failed.
                if (!string.IsNullOrEmpty(speedResult))
                    startResult.ErrorInfo = speedResult;
                return startResult;
            }
            finally
            {
                // Checks only the start result's error state when deciding whether to raise the
                // error event.
                if (startResult.HasError)
                    FactorAnalysisErrorEventHandler?.Invoke(this, startResult);

            //因子分析耗时日志统计
            AlphaStatic.Logger.LogInfo(
            $"纯因子分析耗时：{(DateTime.Now - begin).TotalMilliseconds}, 参数列表：{Newtonsoft.Json.JsonConvert.SerializeObject(model)}");
            }
        }

        /// <summary>
        /// 启动
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private async Task<Result<FactorAnalysisTestModel>> StartExecute(FactorAnalysisTestModel model)
        {
            // Builds the parameters for one run, submits them, and on success returns the
            // parameter object with the server batch id and a new cancellation token attached.
            return await Task.Run(() =>
            {
                Result<FactorAnalysisTestModel> res = new Result<FactorAnalysisTestModel>();
                // The run uses the object returned by ObjectHelper.ClonePropertyInfo; RunTime,
                // Name, OldName, Token and Id are set on that object, not on the caller's model.
                var parms = ObjectHelper.ClonePropertyInfo(model);
                // RunTime is taken once here, so the generated name and the recorded run time
                // agree to the second.
                parms.RunTime = DateTime.Now;
                parms.StartTime = model.StartTime;
                parms.EndTime = model.EndTime;
                parms.StyleFactors = model.StyleFactors;
                // The name is FactorName, an underscore, and the run time formatted as
                // year_month_day_hour_minute_second. Two runs of the same factor started within
                // the same second therefore get the same name.
                parms.Name = string.Format("{0}_{1}", model.FactorName, parms.RunTime.ToString("yyyy_MM_dd_HH_mm_ss"));
                parms.OldName = parms.Name;
                // The debug dump is wrapped so that a serialization failure on the parameters
                // cannot stop the run from being submitted.
                try
                {
                    _log.LogDebug(JsonConvert.SerializeObject(parms));
                }
                catch (Exception)
                {
                }

                // The submit call blocks this pool thread until the server answers.
                var response1 = PureFactorAnalysisSession.Session.Start(parms);
                var result = this.JsonConverterData<JsonStartDataObject>(response1, "启动失败！");
                if (result.HasError)
                {
                    res.ErrorInfo = result.ErrorInfo;
                    res.ErrorNo = result.ErrorNo;
                }
                else
                {
                    // Each successful start gets its own CancellationTokenSource. SpeedExecute
                    // checks it between polls, and both SpeedExecute and Stop cancel it.
                    parms.Token = new System.Threading.CancellationTokenSource();
                    // The server batch id becomes the model Id, which every later progress, stop
                    // and chart query sends back.
                    parms.Id = result.Data.batch_id;
                    // The raw start reply is cached under the batch id for later lookup.
                    FactorAnalysisCache<JsonStartDataObject>.SetCache(parms.Id, result.Data);
                    res.Data = parms;
                }
                return res;
            });
        }
        /// <summary>
        /// 进度
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private async Task<string> SpeedExecute(FactorAnalysisTestModel model)
        {
            // Polls progress for a started run. The loop blocks a pool thread with Thread.Sleep
            // between requests, and the awaited GetGroupSpeed adds a second Task.Run hop on each
            // poll.
            return await Task.Run(async () =>
            {

                //参数2：[写死]uc5022_progress_time_out 查询进度接口超时时间（取任务时间比配置项更大的情况） 秒
                BackTestProgress progress = new BackTestProgress();
                // Counts the seconds of waiting within one timeout window, advanced by the poll
                // interval rather than measured from the clock.
                int timeOut = 0;
                // Each pass of the outer loop is one timeout window; a new window starts whenever
                // the previous one runs out without finishing or being stopped.
                while (!progress.Cancel)
                {
                    // Cancellation is checked before each window, before each poll and right after
                    // each poll, so a Stop issued during a request is noticed as soon as that
                    // request returns.
                    if (model?.Token?.IsCancellationRequested == true)
                        return string.Empty;

                    // The counter and flags are reset at the start of every window, so IsTimeOut
                    // reported on the next poll is false again.
                    timeOut = 0;//超时记录
                    progress.IsTimeOut = false;//是否超时
                    progress.Cancel = false;//是否结束

                    // Worked example: with a timeout of 60 and an interval of 5, polls run at
                    // counts 0, 5, … 60, which is 13 polls, and the loop leaves the window when
                    // the count reaches 65.
                    while (timeOut <= PureFactorAnalysisSession.Session.GetProgressTimeOut)
                    {
                        if (model?.Token?.IsCancellationRequested == true)
                            return string.Empty;

                        // Each poll makes a fresh server request through GetGroupSpeed using the
                        // model's batch id.
                        var result = await GetGroupSpeed(model);
                        // Checked again after the await because Stop may have cancelled the token
                        // while the request was in flight.
                        if (model?.Token?.IsCancellationRequested == true)
                            return string.Empty;

                        // An error reply only ends polling when it carries text; an error with
                        // blank ErrorInfo falls through and the run keeps polling.
                        if (result == null || result.ErrorNo != "0")
                        {
                            if (!string.IsNullOrWhiteSpace(result.ErrorInfo))
                            {
                                //超时或错误
                                model?.Token?.Cancel();
                                // The token is cancelled before returning, so other holders of the
                                // model see the run as finished; the text becomes Start's
                                // ErrorInfo.
                                return result.ErrorInfo;
                            }
                        }
                        else
                        {
                            //结束
                            progress.SpeedOfProgress = result.Data.SpeedOfProgress;
                            // A progress of 1 or more ends the run; for example, 0.75 keeps
                            // polling while 1.0 completes it.
                            if (progress.SpeedOfProgress >= 1)
                            {
                                // The completion event is raised before the final progress update,
                                // so completion handlers run before progress listeners see the
                                // last value.
                                FactorAnalysisCompleteEventHandler?.Invoke(new object(), model);
                                StockProgressUpdateEventHandler?.Invoke(model, progress);
                                // Cancelling after success marks the token as done for any other
                                // code watching it.
                                model?.Token?.Cancel();
                                return string.Empty;
                            }
                        }

                        // Raised after every poll that did not end the run, including error polls
                        // without text; in those cases the progress value stays at the last
                        // successful reading.
                        StockProgressUpdateEventHandler?.Invoke(model, progress);
                        // The interval is in seconds, so it is added to the counter directly and
                        // multiplied by 1000 for the sleep below.
                        timeOut += PureFactorAnalysisSession.Session.GetProgressInterval;
                        System.Threading.Thread.Sleep(PureFactorAnalysisSession.Session.GetProgressInterval * 1000);
                    }

                    if (model?.Token?.IsCancellationRequested == true)
                        return string.Empty;

                    // Reached only when a window ran out. Listeners get an update with IsTimeOut
                    // set to true.
                    if (timeOut > PureFactorAnalysisSession.Session.GetProgressTimeOut)
                    {
                        //超时
                        progress.IsTimeOut = true;
                        StockProgressUpdateEventHandler?.Invoke(model, progress);
                        // If progress.Cancel is true at this point, a stop is requested. A
                        // successful stop ends polling; a failed stop leaves Cancel true, so the
                        // outer loop exits and the method still returns an empty string.
                        if (progress.Cancel)
                        {
                            // .Result blocks this pool thread until Stop finishes its server call.
                            var stop = Stop(model).Result;
                            if (!stop.HasError)
                                return string.Empty;
                        }
                    }

                    // Short pause before the next window begins.
                    System.Threading.Thread.Sleep(100);
                }

                // Leaving the outer loop is treated as a normal end, with no error text.
                return string.Empty;
            });
        }

        /// <summary>
        /// 停止分析
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<Result<FactorAnalysisTestModel>> Stop(FactorAnalysisTestModel model)
        {
            //股票分组收益UC506：批次任务停止回测|因子IC分析UC509：批次任务停止回测 
            if (PureFactorAnalysisSession.Session.IsEnableBacktestStopApi == "1")
            {
                // Behaviour depends on the session flag being exactly "1". In that branch the
                // server is asked to stop the batch, and this branch runs synchronously even
                // though the method is async. On failure only ErrorInfo is set, the token is left
                // alone, and polling carries on.
                var result = new Result<FactorAnalysisTestModel>();
                var response = PureFactorAnalysisSession.Session.Stop(model);
                // The reply content is read only for its error state.
                var res = this.JsonConverterData<Dictionary<string, string>>(response, "停止分析失败！");
                if (res.HasError)
                {
                    result.ErrorInfo = res.ErrorInfo;
                }
                else
                {
                    // Cancelling the token on success is what makes SpeedExecute return at its
                    // next cancellation check.
                    model?.Token?.Cancel();
                    // On success, the result carries the same model instance that was passed in.
                    result.Data = model;
                    FactorAnalysisCancleEventHandler?.Invoke(new object(), model);
                }
                return result;
            }
            else
            {
                // Without the stop API, cancelling is purely local: no server call is made, the
                // token is cancelled, the cancel event is raised, and an empty result with no Data
                // is returned.
                return await Task.Run(() =>
                {
                    var result = new Result<FactorAnalysisTestModel>();
                    model?.Token?.Cancel();
                    FactorAnalysisCancleEventHandler?.Invoke(new object(), model);
                    return result;
                });
            }
        }
        #endregion

        #region 股票分组收益(UC55 右侧后一半)

        /// <summary>
        /// 获取收益率信息
        /// </summary>
        /// <param name="batchId"></param>
        /// <returns></returns>
        public async Task<SimpleFactorModel> GetSimpleRateInfo(string batchId)
        {
            // Builds the return charts for one batch: a long-short line, a daily line and a
            // monthly column series. The result is cached only once all three are present.
            return await Task.Run(async () =>
            {
                // Example key: for batch "B1" the key is "GetSimpleRateInfoB1". Since keys are
                // built from the method name and batch id, the chart methods here do not share
                // entries.
                var cacheKey = $"{nameof(this.GetSimpleRateInfo)}{batchId}";
                // A cache hit returns the same SimpleFactorModel object held in the cache.
                var cache = FactorAnalysisCache<SimpleFactorModel>.GetCache(cacheKey);
                if (cache != null)
                {
                    return cache;
                }
                SimpleFactorModel simpleFactorModel = new SimpleFactorModel();
                // The plugin type tells the UI which chart plugin renders this model.
                simpleFactorModel.PluginType = ChartPluginType.SimRateLine;

                //多空股票池收益（多空差）曲线
                if (PureFactorAnalysisSession.Session.TrySimpleLongShortQuery(batchId, out Response response))
                {
                    // Parsed only when the session's Try call reports success.
                    var resultLongShort = this.JsonConverterData<SimpleLongShortModel>(response, "获取纯因子分组多空净值失败");
                    // A missing or empty series is skipped, which leaves the model with fewer than
                    // three charts.
                    if (resultLongShort != null && resultLongShort.Data != null && resultLongShort.Data.SumLongShorts != null && resultLongShort.Data.SumLongShorts.Count > 0)
                    {
                        //构造曲线数据
                        var simpleChartModel = new SimpleChartModel();
                        simpleChartModel.ChartType = OxyChartType.Line;
                        simpleChartModel.Param = "LongShort";
                        // Points are added in the order the reply lists them.
                        foreach (var item in resultLongShort.Data.SumLongShorts)
                        {
                            simpleChartModel.DataSource.Add(item.Key, item.Value);
                        }
                        simpleFactorModel.ChartSource.Add(simpleChartModel);
                    }
                }

                //分组日、月收益曲线
                if (PureFactorAnalysisSession.Session.TrySimpleRateQuery(batchId, out Response responseRate))
                {
                    // The rate query supplies both the daily and the monthly series in a single
                    // reply.
                    var resultRate = this.JsonConverterData<SimpleRateModel>(responseRate, "获取纯因子收益率失败");
                    // Both series must be non-empty; if either is empty, neither of the two charts
                    // from this reply is added.
                    if (resultRate != null && resultRate.Data != null && resultRate.Data.Minfos != null && resultRate.Data.Dinfos != null && resultRate.Data.Minfos.Count > 0 && resultRate.Data.Dinfos.Count > 0)
                    {
                        //构造曲线数据
                        var simpleChartModelDay = new SimpleChartModel();
                        simpleChartModelDay.ChartType = OxyChartType.Line;
                        simpleChartModelDay.Param = "Minfos";
                        // The line series is filled from Dinfos, the daily points.
                        foreach (var item in resultRate.Data.Dinfos)
                        {
                            simpleChartModelDay.DataSource.Add(item.Key, item.Value);
                        }
                        simpleFactorModel.ChartSource.Add(simpleChartModelDay);


                        //构造柱状数据
                        var simpleChartRateModel = new SimpleChartModel();
                        // The column series comes from Minfos and is given no Param.
                        simpleChartRateModel.ChartType = OxyChartType.Column;
                        foreach (var item in resultRate.Data.Minfos)
                        {
                            simpleChartRateModel.DataSource.Add(item.Key, item.Value);
                        }
                        simpleFactorModel.ChartSource.Add(simpleChartRateModel);
                    }
                }

                // Worked example: if the long-short query fails but the rate query succeeds, Count
                // is 2, the partial model is returned, nothing is cached, and the next call
                // queries the server again.
                if (simpleFactorModel.ChartSource != null && simpleFactorModel.ChartSource.Count == 3)
                {
                    FactorAnalysisCache<SimpleFactorModel>.SetCache(cacheKey, simpleFactorModel);
                }

                return simpleFactorModel;
            });
        }
        #endregion

        #region 描述性统计(UC55)明细数据
        /// <summary>
        /// 获取描述性统计信息
        /// </summary>
        /// <param name="batchId"></param>
        /// <returns></returns>
        public async Task<SimpleFactorModel> GetSimpleRateCountInfo(string batchId)
        {
            // Builds the per-year descriptive statistics table for a batch. It caches the table
            // only when the server returned at least one row.
            return await Task.Run(async () =>
            {
                //获取缓存数据
                var cacheKey = $"{nameof(this.GetSimpleRateCountInfo)}{batchId}";
                // The cache is checked before any server call.
                var cache = FactorAnalysisCache<SimpleFactorModel>.GetCache(cacheKey);
                if (cache != null)
                {
                    return cache;
                }

                SimpleFactorModel simpleFactorModel = new SimpleFactorModel();
                // The plugin type selects the statistics table view.
                simpleFactorModel.PluginType = ChartPluginType.Statistics;

                //描述性统计
                if (PureFactorAnalysisSession.Session.TrySimpleRateCombineQuery(batchId, out Response response))
                {
                    // Parsed only when the Try call on the session succeeds.
                    var resultRateCombine = this.JsonConverterData<SimpleRateCombineModel>(response, "获取纯因子组合收益失败");
                    // No rows leaves Param null, which also prevents caching below.
                    if (resultRateCombine != null && resultRateCombine.Data != null && resultRateCombine.Data.RateItems != null && resultRateCombine.Data.RateItems.Count > 0)
                    {
                        List<RateCombineModel> rateCombineModels = new List<RateCombineModel>();
                        // Rows are ordered by the DateTime string in descending order, using
                        // YearComparer to compare the keys.
                        var sortSource = resultRateCombine.Data.RateItems.OrderByDescending(p => p.DateTime, new YearComparer()).ToList();

                        if (sortSource != null)
                        {
                            foreach (var item in sortSource)
                            {

                                var rateCombineModel = new RateCombineModel();
                                // Labels: "all" becomes the whole-period label; any other value of
                                // four or more characters keeps its first four characters followed
                                // by the year suffix; shorter values leave the label unset.
                                if (!string.IsNullOrEmpty(item.DateTime))
                                {
                                    if (item.DateTime == "all")
                                    {
                                        rateCombineModel.DateTime = "全部年份";
                                    }
                                    else if (item.DateTime.Length >= 4)
                                    {
                                        rateCombineModel.DateTime = string.Format("{0}年", item.DateTime.Substring(0, 4));
                                    }
                                }
                                rateCombineModel.IR = item.IR;
                                rateCombineModel.MarkRate = item.SignificantRatio;
                                // Scaled to percent and rounded to one decimal through a string
                                // round trip: an AnnualReturn of 0.1234 becomes 12.34, is
                                // formatted as "12.3" and is parsed back to 12.3. Formatting and
                                // parsing both use the current culture.
                                rateCombineModel.RateYear = double.Parse((item.AnnualReturn * 100).ToString("0.0"));
                                rateCombineModel.BenefitRatio = item.BenefitRatio;
                                rateCombineModel.TValue = item.TValueMean;
                                // Annual volatility goes through the same percent-and-one-decimal
                                // conversion.
                                rateCombineModel.VolatYear = double.Parse((item.AnnualVolatility * 100).ToString("0.0"));
                                rateCombineModels.Add(rateCombineModel);
                            }
                        }
                        // Param is set only after at least one row has been mapped.
                        simpleFactorModel.Param = rateCombineModels;
                    }
                }

                // Only a populated table is cached, so an empty result is fetched again next time.
                if (simpleFactorModel.Param != null)
                {
                    FactorAnalysisCache<SimpleFactorModel>.SetCache(cacheKey, simpleFactorModel);
                }

                return simpleFactorModel;
            });
        }
        #endregion

        #region 股票分组收益(UC52)风格暴露
        /// <summary>
        /// 获取风格因子暴露
        /// </summary>
        /// <param name="batchId"></param>
        /// <returns></returns>
        public async Task<SimpleFactorModel> GetSimpleStyleExposure(string batchId)
        {
            // Fetches the style factor exposure list for a batch and caches it once it is
            // non-empty.
            return await Task.Run(async () =>
            {
                //获取缓存数据
                var cacheKey = $"{nameof(this.GetSimpleStyleExposure)}{batchId}";
                // A cache hit skips the server completely.
                var cache = FactorAnalysisCache<SimpleFactorModel>.GetCache(cacheKey);
                if (cache != null)
                {
                    return cache;
                }
                SimpleFactorModel simpleFactorModel = new SimpleFactorModel();
                simpleFactorModel.PluginType = ChartPluginType.StyleExpose;

                if (PureFactorAnalysisSession.Session.TrySimpleStyleExposureQuery(batchId, out Response response))
                {
                    // Parsed only when the session's Try call succeeds.
                    var resultStyleExposure = this.JsonConverterData<SimpleStyleExposureModel>(response, "获取风格因子暴露失败");
                    // An empty or missing list leaves Param null, so the empty model is returned
                    // uncached.
                    if (resultStyleExposure != null && resultStyleExposure.Data != null && resultStyleExposure.Data.StyleExposureInfos != null && resultStyleExposure.Data.StyleExposureInfos.Count > 0)
                    {
                        // The parsed list object is handed to the UI as it is, without any
                        // mapping.
                        simpleFactorModel.Param = resultStyleExposure.Data.StyleExposureInfos;
                    }
                }

                // Caching depends on Param alone, so this entry is created only when exposure rows
                // exist.
                if (simpleFactorModel.Param != null)
                {
                    FactorAnalysisCache<SimpleFactorModel>.SetCache(cacheKey, simpleFactorModel);
                }

                return simpleFactorModel;
            });
        }
        #endregion

        #region 股票分组收益(UC53&UC54)行业
        /// <summary>
        /// 获取行业因子暴露
        /// </summary>
        /// <param name="batchId"></param>
        /// <returns></returns>
        public async Task<SimpleFactorModel> GetSimpleIndusExposure(string batchId)
        {
            // Fetches the industry exposure list for a batch, following the same cache and
            // empty-result rules as the style exposure query.
            return await Task.Run(async () =>
            {
                //获取缓存数据
                var cacheKey = $"{nameof(this.GetSimpleIndusExposure)}{batchId}";
                // The key combines this method's name with the batch id.
                var cache = FactorAnalysisCache<SimpleFactorModel>.GetCache(cacheKey);
                if (cache != null)
                {
                    return cache;
                }

                SimpleFactorModel simpleFactorModel = new SimpleFactorModel();
                simpleFactorModel.PluginType = ChartPluginType.IndusExpose;

                if (PureFactorAnalysisSession.Session.TrySimpleIndusExposureQuery(batchId, out Response response))
                {
                    // Parsed only when the Try call succeeds.
                    var resultIndusExposure = this.JsonConverterData<SimpleIndusExposureModel>(response, "获取行业因子暴露失败");
                    // Null checks run down the whole chain before the list is used.
                    if (resultIndusExposure != null && resultIndusExposure.Data != null && resultIndusExposure.Data.IndusExposureInfos != null && resultIndusExposure.Data.IndusExposureInfos.Count > 0)
                    {
                        // The server list is passed through unchanged as the chart parameter.
                        simpleFactorModel.Param = resultIndusExposure.Data.IndusExposureInfos;
                    }
                }

                // Only a non-empty result is cached.
                if (simpleFactorModel.Param != null)
                {
                    FactorAnalysisCache<SimpleFactorModel>.SetCache(cacheKey, simpleFactorModel);
                }

                return simpleFactorModel;
            });
        }
        #endregion

        /// <summary>
        /// 获取风格因子收益率
        /// </summary>
        /// <param name="batchId"></param>
        /// <returns></returns>
        public async Task<SimpleFactorModel> GetSimpleStyleRate(string batchId)
        {
            // Fetches the style factor return series for a batch and caches it when it is
            // non-empty.
            return await Task.Run(async () =>
            {
                //获取缓存数据
                var cacheKey = $"{nameof(GetSimpleStyleRate)}{batchId}";
                // The cache is checked first, with a key built from this method's name and the
                // batch id.
                var cache = FactorAnalysisCache<SimpleFactorModel>.GetCache(cacheKey);
                if (cache != null)
                {
                    return cache;
                }

                SimpleFactorModel simpleFactorModel = new SimpleFactorModel();
                simpleFactorModel.PluginType = ChartPluginType.StyleRate;

                if (PureFactorAnalysisSession.Session.TrySimpleStyleRateQuery(batchId, out Response response))
                {
                    // Parsed only when the session's Try call succeeds.
                    var resultIndusExposure = this.JsonConverterData<SimpleStyleRateModel>(response, "获取风格因子收益率失败");
                    // The rows are read from the IndusExposureInfos property of
                    // SimpleStyleRateModel.
                    if (resultIndusExposure != null && resultIndusExposure.Data != null && resultIndusExposure.Data.IndusExposureInfos != null && resultIndusExposure.Data.IndusExposureInfos.Count > 0)
                    {
                        simpleFactorModel.Param = resultIndusExposure.Data.IndusExposureInfos;
                    }
                }

                // Caching happens only when rows were found.
                if (simpleFactorModel.Param != null)
                {
                    FactorAnalysisCache<SimpleFactorModel>.SetCache(cacheKey, simpleFactorModel);
                }

                return simpleFactorModel;
            });
        }

        /// <summary>
        /// 获取行业收益率
        /// </summary>
        /// <param name="batchId"></param>
        /// <returns></returns>
        public async Task<SimpleFactorModel> GetSimpleIndusRate(string batchId)
        {
            // Fetches the industry return series for a batch, with the same cache rule as the
            // other chart queries.
            return await Task.Run(async () =>
            {
                //获取缓存数据
                var cacheKey = $"{nameof(GetSimpleIndusRate)}{batchId}";
                // A cache hit returns without a server call.
                var cache = FactorAnalysisCache<SimpleFactorModel>.GetCache(cacheKey);
                if (cache != null)
                {
                    return cache;
                }

                SimpleFactorModel simpleFactorModel = new SimpleFactorModel();
                simpleFactorModel.PluginType = ChartPluginType.IndusRate;

                if (PureFactorAnalysisSession.Session.TrySimpleIndusRateQuery(batchId, out Response response))
                {
                    // Parsed only when the Try call succeeds.
                    var resultIndusExposure = this.JsonConverterData<SimpleIndusRateModel>(response, "获取行业收益率失败");
                    // Empty rows leave Param null, and the model is then returned without being
                    // cached.
                    if (resultIndusExposure != null && resultIndusExposure.Data != null && resultIndusExposure.Data.IndusExposureInfos != null && resultIndusExposure.Data.IndusExposureInfos.Count > 0)
                    {
                        simpleFactorModel.Param = resultIndusExposure.Data.IndusExposureInfos;
                    }
                }

                if (simpleFactorModel.Param != null)
                {
                    // Stored so that later views of the same batch reuse this result.
                    FactorAnalysisCache<SimpleFactorModel>.SetCache(cacheKey, simpleFactorModel);
                }

                return simpleFactorModel;
            });
        }
        #endregion

        #region 其他函数
        /// <summary>
        /// 获取分组进度速度
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task<Result<BackTestProgress>> GetGroupSpeed(FactorAnalysisTestModel model)
        {
            // Makes one progress request for the model's batch; SpeedExecute calls it on every
            // poll.
            return await Task.Run(() =>
            {
                var result = new Result<BackTestProgress>();
                var response = PureFactorAnalysisSession.Session.GetSpeed(model);
                var res = this.JsonConverterData<JsonProgressObject>(response, "获取分组进度信息失败！");
                // Both the error number and the error text are copied, which lets SpeedExecute
                // test ErrorNo against "0".
                if (res.HasError)
                {
                    result.ErrorInfo = res.ErrorInfo;
                    result.ErrorNo = res.ErrorNo;
                    return result;
                }
                else
                {
                    BackTestProgress progress = new BackTestProgress();
                    // A reply without data or without a progress value gives null, and
                    // GetValueOrDefault turns that into 0. The poller then treats it as no
                    // progress and keeps polling.
                    var SpeedOfProgress = res.Data?.progress;
                    progress.SpeedOfProgress = SpeedOfProgress.GetValueOrDefault();
                    result.Data = progress;
                    return result;
                }
            });
        }
        #endregion

        /// <summary>
        /// JSON转换公共方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="response"></param>
        /// <param name="destopInfo"></param>
        /// <returns></returns>
        private Result<T> JsonConverterData<T>(Response response, string destopInfo)
            where T : class, new()
        {
            // Central reply parser with three outcomes. An OK status is deserialized as a whole
            // Result<T>. Any other status produces an error text from HttpStatusCodeError. A
            // thrown exception produces ErrorNo "-1" with the exception message. The method itself
            // never returns null.
            var result = new Result<T>();
            try
            {
                if (response.Status == HttpStatusCode.OK)
                {
                    // The whole body, including the server's error number, error text and data, is
                    // taken from the JSON; the new Result created above is discarded.
                    result = JsonConvert.DeserializeObject<Result<T>>(response.Content);
                    // A body that deserializes to null, for example an empty string, becomes error
                    // "-1" carrying the caller's message.
                    if (result == null)
                    {
                        _log.LogError(string.Format("{0} :HttpContent:{1}", destopInfo, response.Content));
                        result = new Result<T>();
                        result.ErrorNo = "-1";
                        result.ErrorInfo = destopInfo;
                    }
                    else
                    {
                        // Server-reported errors are logged but returned unchanged, with the
                        // server's own ErrorNo and ErrorInfo.
                        if (result.HasError)
                        {
                            _log.LogError(string.Format("{0}:HasError:{1}", destopInfo, result.ErrorInfo));
                        }
                        if (result.Data == null)
                        {
                            _log.LogError(string.Format("{0}:HasError:{1}", destopInfo, "返回信息中，Data为空！"));
                            // Missing Data is replaced by a new T, which is why T must be a class
                            // with a parameterless constructor. After this point, callers on the
                            // OK path can read Data without a null check.
                            result.Data = new T();
                        }
                    }
                }
                else
                {
                    // Only ErrorInfo is set on this path; ErrorNo keeps whatever value a new
                    // Result has.
                    _log.LogError(string.Format("HttpStatusCode{0}", string.Format("{0}:{1}", response.Status.ToString(), destopInfo)));
                    result.ErrorInfo = HttpStatusCodeError.GetHttpErrorInfo(response.Status);
                }
            }
            catch (Exception ex)
            {
                _log.LogError(string.Format("{0},HttpContent:{1}", destopInfo, response.Content));
                _log.LogException(ex, null);
                // A fresh Result replaces any partly filled one, so no half-parsed data leaks out
                // after an exception.
                result = new Result<T>();
                result.ErrorNo = "-1";
                result.ErrorInfo = ex.Message;
            }
            return result;
        }

        #region IFactorAnalysisPlugin
        /// <summary>
        /// 获取纯因子库因子类别
        /// </summary>
        /// <returns></returns>
        public async Task<Result<List<StockPoolCategoryModel>>> GetStockPoolCategoryList()
        {
            // Loads the stock pool categories and maps each row to a StockPoolCategoryModel.
            return await Task.Run(() =>
            {
                var result = new Result<List<StockPoolCategoryModel>>();
                var response = PureFactorAnalysisSession.Session.GetCategoryList();
                var res = this.JsonConverterData<List<JsonStockCategoryDataIndex>>(response, "获取股票池失败");
                // Only ErrorInfo is copied on failure, and Data is left unset.
                if (res.HasError)
                {
                    result.ErrorInfo = res.ErrorInfo;
                    return result;
                }

                // Relies on JsonConverterData having substituted an empty list when the reply had
                // no data.
                List<JsonStockCategoryDataIndex> temp = res.Data;
                List<StockPoolCategoryModel> ls = new List<StockPoolCategoryModel>();
                temp.ForEach(c =>
                {
                    StockPoolCategoryModel pc = new StockPoolCategoryModel();
                    pc.Category = c.category_code;
                    pc.CategoryType = c.category_type;
                    pc.CategorySubType = c.category_sub_type;
                    // ID and Category both take category_code, so the category code doubles as the
                    // identifier.
                    pc.ID = c.category_code;
                    pc.Name = c.category_name;
                    pc.ParentCategory = c.parent_category;
                    ls.Add(pc);
                });
                result.Data = ls;

                return result;
            });
        }

        /// <summary>
        /// 获取风格因子列表（目前是barra）
        /// </summary>
        /// <returns></returns>
        public async Task<Result<List<StyleFactorModel>>> GetStyleFactorList()
        {
            // Builds the selectable style factor list from the factor tree returned by
            // QueryFactorList, taking only the factors that belong to one specific folder.
            return await Task.Run(async () =>
            {
                var result = new Result<List<StyleFactorModel>>();
                List<StyleFactorModel> ls = new List<StyleFactorModel>();

                // This awaits the whole factor tree, including all folders and all factors.
                var configs = await QueryFactorList();
                if (configs == null || configs.HasError)
                {
                    _log.LogError("系统配置异常，请联系管理员！详细信息：请在ConfigService.xml中配置风格因子列表");
                    // A null reply gets a short fixed message; otherwise the tree query's own
                    // error text is passed on.
                    result.ErrorInfo = configs == null ? "获取因子" : configs.ErrorInfo;
                }
                else
                {
                    // The folder is the first one whose CategoryName matches the literal folder
                    // name and whose CompanyID is "91000"; both must match exactly.
                    var folder = configs.Data.Folder?.FirstOrDefault(a => a.CategoryName == "风格barra因子" && a.CompanyID == "91000");
                    if (folder == null)
                    {
                        // A missing folder sets ErrorInfo, but execution continues: the filter
                        // below then matches nothing and Data becomes an empty list.
                        result.ErrorInfo = "未找到【风格barra因子】目录，请联系系统管理员！";
                    }
                    // The filter checks folder for null inside the predicate, so a missing folder
                    // yields an empty sequence instead of an exception.
                    var fl = configs.Data.FactorList?.Where(c => folder != null && c.CategoryID == folder.CategoryID);
                    fl?.ToList()?.ForEach(c =>
                        {
                            StyleFactorModel pc = new StyleFactorModel();
                            // Every factor starts unchecked and enabled; the UI decides what the
                            // user may select.
                            pc.IsChecked = false;
                            pc.IsEnabled = true;
                            pc.ID = c.FactorId;
                            pc.Name = c.FactorChiName;
                            pc.CompanyID = c.CompanyID;
                            pc.DataBelong = c.DataBelong;
                            ls.Add(pc);
                        });
                }

                // Data is always a list, possibly empty, even when ErrorInfo is set.
                result.Data = ls;
                return result;
            });
        }
        #endregion

        #region OptionSetting 配置查询

        /// <summary>
        /// 查询纯因子文件夹和因子
        /// </summary>
        public async Task<Result<FolderFactorList>> QueryFactorList()
        {
            // Delegates to BackTestService.GetFactorListTree on this instance's AlphaContext,
            // wrapped in an extra Task.Run hop.
            return await Task.Run(async () =>
            {
                return await _alphaContext.BackTestService.GetFactorListTree();
            });
        }
        #endregion

        #region 单因子图表（纯因子分析无此数据）
        /// <summary>
        /// The single error text returned by every single-factor chart member below.
        /// </summary>
        private const string NotProvided = "纯因子分析不提供此数据";

        /// <summary>
        /// These members meet the service interface without calling the server: each returns an
        /// error result with NotProvided, and the Task.FromResult forms finish at once.
        /// </summary>
        public Task<Result<ChartICInfoModel>> GetICInfos(string batchId) => Task.FromResult(Result<ChartICInfoModel>.GetErrorResult(NotProvided));

        /// <summary>
        /// The callback forms run the callback on a pool thread through Task.Run; an exception
        /// thrown by the callback faults the returned task.
        /// </summary>
        public Task GetICInfos(string batchId, Action<Result<ChartICInfoModel>> Callback) => Task.Run(() => Callback(Result<ChartICInfoModel>.GetErrorResult(NotProvided)));

        /// <summary>
        /// IC statistics are not provided in pure factor analysis, so this member returns the fixed
        /// error result.
        /// </summary>
        public Task<Result<ChartICCountModel>> GetICCountInfo(string batchId) => Task.FromResult(Result<ChartICCountModel>.GetErrorResult(NotProvided));

        /// <summary>
        /// Same fixed error, delivered through the callback on a pool thread.
        /// </summary>
        public Task GetICCountInfo(string batchId, Action<Result<ChartICCountModel>> Callback) => Task.Run(() => Callback(Result<ChartICCountModel>.GetErrorResult(NotProvided)));

        /// <summary>
        /// Factor chart data is not available here either and gets the fixed error result.
        /// </summary>
        public Task<Result<ChartFactorModel>> GetFactorInfo(string batchId) => Task.FromResult(Result<ChartFactorModel>.GetErrorResult(NotProvided));

        /// <summary>
        /// Same fixed error, delivered through the callback.
        /// </summary>
        public Task GetFactorInfo(string batchId, Action<Result<ChartFactorModel>> Callback) => Task.Run(() => Callback(Result<ChartFactorModel>.GetErrorResult(NotProvided)));

        /// <summary>
        /// Turnover data is not provided and gets the fixed error result.
        /// </summary>
        public Task<Result<ChartOverModel>> GetTurnOverInfo(string batchId) => Task.FromResult(Result<ChartOverModel>.GetErrorResult(NotProvided));

        /// <summary>
        /// Same fixed error, passed to the callback.
        /// </summary>
        public Task GetTurnOverInfo(string batchId, Action<Result<ChartOverModel>> Callback) => Task.Run(() => Callback(Result<ChartOverModel>.GetErrorResult(NotProvided)));

        /// <summary>
        /// Group return data comes from GetSimpleRateInfo in this service, so this interface member
        /// only returns the fixed error.
        /// </summary>
        public Task<Result<ChartGroupRateModel>> GetGroupRateInfo(string batchId) => Task.FromResult(Result<ChartGroupRateModel>.GetErrorResult(NotProvided));

        /// <summary>
        /// Same fixed error, delivered through the callback.
        /// </summary>
        public Task GetGroupRateInfo(string batchId, Action<Result<ChartGroupRateModel>> Callback) => Task.Run(() => Callback(Result<ChartGroupRateModel>.GetErrorResult(NotProvided)));

        /// <summary>
        /// Only GetGroupSpeed tracks progress in this service; the industry progress query always
        /// returns the error result.
        /// </summary>
        public Task<Result<BackTestProgress>> GetIndustrySpeed(FactorAnalysisTestModel model) => Task.FromResult(Result<BackTestProgress>.GetErrorResult(NotProvided));

        /// <summary>
        /// Group test results are not produced here, so the fixed error result is returned.
        /// </summary>
        public Task<Result<List<TestResultModel>>> GetGroupTestResult(FactorAnalysisTestModel model) => Task.FromResult(Result<List<TestResultModel>>.GetErrorResult(NotProvided));

        /// <summary>
        /// Industry test results get the same fixed error result.
        /// </summary>
        public Task<Result<List<TestResultModel>>> GetIndustryTestResult(FactorAnalysisTestModel model) => Task.FromResult(Result<List<TestResultModel>>.GetErrorResult(NotProvided));
        #endregion
    }
}
