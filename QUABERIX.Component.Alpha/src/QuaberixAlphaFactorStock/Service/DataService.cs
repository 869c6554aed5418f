/*
 * Stores and reads records in a local LiteDB database, loads a factor tree from a JSON text file,
 * and calls remote services for system settings and scene calendars. Every database method hands a
 * lambda to a Func object, calls Call(), and then returns a result variable that the lambda sets.
 * Each entity type has its own collection, named after the type. The remote methods run a blocking
 * helper call inside Task.Run and pass the HTTP response through JsonConverterData. They then copy
 * its error fields, or map its Data into the app's own model types.
 */
using LiteDB;
using TORREBEX.Log;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity.JsonObject;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Session;
using QUABERIX.Core;
using Response = QUABERIX.Component.Alpha.Common.Response;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Threading.Tasks;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    internal class DataService : IDataService
    {
        /// <summary>
        /// Logger shared by all the remote methods and by JsonConverterData for failures and empty
        /// replies.
        /// </summary>
        HsLogger _log;
        public DataService(HsLogger log)
        {
            _log = log;
        }

        /// <summary>
        /// Finds the next free ID by reading the whole collection through Query and adding one to
        /// its largest ID. For example, stored IDs 3 and 7 give 8. An empty or null result gives 1.
        /// </summary>
        public int GetPrimaryKey<T>() where T : TBase
        {
            var query = Query<T>();
            if (query != null && query.Count() > 0)
            {
                var max = query.Max(x => x.ID);
                return ++max;
            }
            return 1;
        }
        /// <summary>
        /// Bulk insert. Only entities whose ID is zero or negative get new, consecutive IDs,
        /// starting from GetPrimaryKey. Entities that already have a positive ID keep it.
        /// </summary>
        public int Add<T>(IEnumerable<T> enumerable) where T : TBase
        {
            // Stays -1 unless the action runs and reaches the insert.
            int result = -1;

            Func func = new Func()
            {
                Action = (db) =>
                {
                    ILiteCollection<T> col = db.GetCollection<T>(typeof(T).Name);
                    // Worked example: if the largest stored ID is 7 and the incoming IDs are 0, 5,
                    // 0, they become 8, 5, 9. The caller's objects are changed in place.
                    var next = GetPrimaryKey<T>();
                    foreach (var entity in enumerable)
                    {
                        if (entity.ID <= 0)
                        {
                            entity.ID = next;
                            next++;
                        }
                    }
                    // Insert of a sequence returns how many documents were written, so that count
                    // becomes the result.
                    if (col != null)
                        result = col.Insert(enumerable);
                }
            };

            func.Call();

            return result;
        }
        /// <summary>
        /// Single insert. An ID of zero or less is replaced with the next free ID, on the caller's
        /// object.
        /// </summary>
        public int Add<T>(T entity) where T : TBase
        {
            int result = -1;
            Func func = new Func()
            {
                Action = (db) =>
                {
                    ILiteCollection<T> col = db.GetCollection<T>(typeof(T).Name);

                    if (entity.ID <= 0)
                    {
                        entity.ID = GetPrimaryKey<T>();

                    }
                    if (col != null)
                        col.Insert(entity);
                    // Set to 1 after the insert step, whatever the insert call itself reported.
                    result = 1;
                }
            };

            func.Call();
            return result;
        }

        /// <summary>
        /// Removes every document in T's collection that matches the predicate. Returns the count
        /// that DeleteMany reports, or -1 if the action did not assign it.
        /// </summary>
        public int Delete<T>(Expression<Func<T, bool>> predicate) where T : TBase
        {
            int result = -1;
            Func func = new Func()
            {
                Action = (db) =>
                {
                    ILiteCollection<T> col = db.GetCollection<T>(typeof(T).Name);
                    result = col.DeleteMany(predicate);
                }
            };

            func.Call();

            return result;
        }

        /// <summary>
        /// Matches on ID alone, so any stored document with the same ID is removed, even if its
        /// other fields differ from entity.
        /// </summary>
        public int Delete<T>(T entity) where T : TBase
        {

            int result = -1;

            Func func = new Func()
            {
                Action = (db) =>
                {
                    ILiteCollection<T> col = db.GetCollection<T>(typeof(T).Name);
                    result = col.DeleteMany(x => x.ID == entity.ID);
                }
            };

            func.Call();

            return result;
        }

        /// <summary>
        /// Returns every document in T's collection as a list. The null-conditional operators mean
        /// a null collection or cursor leaves result null rather than empty.
        /// </summary>
        public IEnumerable<T> Query<T>() where T : TBase
        {
            List<T> result = new List<T>();
            Func func = new Func()
            {
                Action = (db) =>
                {
                    ILiteCollection<T> col = db.GetCollection<T>(typeof(T).Name);
                    result = col?.FindAll()?.ToList();
                }
            };
            // The empty list created above is what comes back if the action never assigns result.
            func.Call();
            return result;
        }

        /// <summary>
        /// Like Query&lt;T&gt;() but filtered by the predicate, which LiteDB evaluates against the
        /// stored documents.
        /// </summary>
        public IEnumerable<T> Query<T>(Expression<Func<T, bool>> predicate) where T : TBase
        {
            List<T> result = new List<T>();
            Func func = new Func()
            {
                Action = (db) =>
                {
                    ILiteCollection<T> col = db.GetCollection<T>(typeof(T).Name);
                    result = col.Find(predicate)?.ToList();
                }
            };
            func.Call();
            return result;
        }
        /// <summary>
        /// Builds the factor tree from a JSON file under the application's base directory, not from
        /// the database. The returned list holds every TALTATOR entry first and then every iBrain
        /// entry, each group in file order.
        /// </summary>
        public IEnumerable<T> QueryGene<T>() where T : TBase
        {
            // Read throws if the file is missing, and the exception is not caught here.
            var dataContent = Read(AppDomain.CurrentDomain.BaseDirectory + "DLL\\QUABERIX\\Alpha\\全部因子数据.txt");
            var result = JsonConvert.DeserializeObject<JsonRoot>(dataContent);
            var ls = new List<GeneData>();
            // Entries whose name contains "量化因子" are tagged "iBrain" and always get Flag "1". All
            // other entries are tagged "TALTATOR" and keep their own flag. Entries named "股票池" are left
            // out of both groups.
            var list = new List<GeneData>(result.data.Where(s => !s.factor_name.Contains("量化因子") && s.factor_name != "股票池").Select(s => new GeneData()
            {
                Desc = s.desc,
                FactorId = s.factor_id,
                FactorName = s.factor_name,
                Flag = s.flag,
                PFactorId = s.p_factor_id,
                Operator = s.@operator,
                Param = s.param,
                IndId = s.p_ind_id,
                Unit = s.unit,//单位
                Item = Convert(s.item,"TALTATOR"),
                FactorSource = "TALTATOR"
            }));
            ls.AddRange(list);
            var iBrainFactors = new List<GeneData>(result.data.Where(s => s.factor_name.Contains("量化因子") && s.factor_name != "股票池").Select(s => new GeneData()
            {
                Desc = s.desc,
                FactorId = s.factor_id,
                FactorName = s.factor_name,
                Flag = 1.ToString(),
                PFactorId = s.p_factor_id,
                Operator = s.@operator,
                Param = s.param,
                IndId = s.p_ind_id,
                Unit = s.unit,//单位
                Item = Convert(s.item, "iBrain"),//子节点列表
                FactorSource = "iBrain"
            }));
            ls.AddRange(iBrainFactors);
            // The as cast yields null whenever T is not GeneData, so callers only get the data
            // when they ask for GeneData.
            return ls as IEnumerable<T>;
        }

        /// <summary>
        /// Copies a list of JSON nodes into GeneData recursively. Each descendant gets the same
        /// factorSource as its top-level parent, so a whole subtree carries one tag.
        /// </summary>
        private List<GeneData> Convert(List<JsonGeneData> json, string factorSource)
        {
            var ls = new List<GeneData>();
            // A null child list becomes an empty list, which also ends the recursion at leaf
            // nodes.
            if (json == null) return ls;
            json.ForEach(a =>
            {
                var gene = new GeneData();
                gene.Desc = a.desc;
                gene.FactorId = a.factor_id;
                gene.FactorName = a.factor_name;
                // Child flags are copied as they are. Only top-level iBrain entries have their
                // Flag forced to "1" in QueryGene.
                gene.Flag = a.flag;
                gene.PFactorId = a.p_factor_id;
                gene.Unit = a.unit;
                gene.Param = a.param;
                gene.Operator = a.@operator;
                gene.IndId = a.p_ind_id;
                gene.Item = Convert(a.item, factorSource);
                gene.FactorSource = factorSource;
                ls.Add(gene);
            });
            return ls;
        }





        /// <summary>
        /// Returns the whole file as one string, decoded as UTF-8. The using block closes the
        /// reader even when the read throws.
        /// </summary>
        public string Read(string path)
        {

            using (System.IO.StreamReader reader = new System.IO.StreamReader(path, System.Text.Encoding.UTF8))
            {
                return reader.ReadToEnd();

            }
        }


        public int Update<T>(IEnumerable<T> enumerable) where T : TBase
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Replaces the stored document that has the same ID. LiteDB's Update reports whether a
        /// document was found, and that is mapped to 0 when found and -1 when not. Note that 0 here
        /// means success, unlike Add, which returns 1.
        /// </summary>
        public int Update<T>(T entity) where T : TBase
        {
            int result = -1;
            Func func = new Func()
            {
                Action = (db) =>
                {
                    ILiteCollection<T> col = db.GetCollection<T>(typeof(T).Name);
                    result = col.Update(entity) ? 0 : -1;
                }
            };

            func.Call();

            return result;
        }

        /// <summary>
        /// Task.Run moves the blocking HTTP call off the caller's thread. The awaited task then
        /// hands the mapped settings back.
        /// </summary>
        public async Task<Result<SysSettingModel>> QuerySystemSetting()
        {
            return await Task.Run<Result<SysSettingModel>>(() =>
            {
                var result = new Result<SysSettingModel>();

                var response = WebResponseHelper.QuerySystemSetting();
                // The second argument is the message used in the log and as ErrorInfo when the
                // reply cannot be parsed.
                var responseResult = JsonConverterData<JsonSystemSetting>(response, "获取系统设置参数失败！");
                if (responseResult.HasError)
                {
                    result.ErrorInfo = responseResult.ErrorInfo;
                    result.ErrorNo = responseResult.ErrorNo;
                    result.Data = null;
                }
                else
                {
                    // Data can still be null on paths where JsonConverterData did not parse a
                    // body, such as a non-OK HTTP status.
                    if (responseResult.Data != null)
                    {
                        SysSettingModel model = new SysSettingModel();
                        // Maps each server field one to one onto the model: calculation type,
                        // gear, benchmark code, weight type, position cost ratio and position
                        // frequency.
                        model.FactorMethod = responseResult.Data.factor_calc_type;
                        model.Gear = responseResult.Data.factor_calc_gear;
                        model.Index = responseResult.Data.benchmark_code;
                        model.StockWeightType = responseResult.Data.factor_weight_type;
                        model.TWareHouseRate = responseResult.Data.position_cost_ratio;
                        model.TWareHousePeriod = responseResult.Data.position_frequency;
                        result.Data = model;
                    }
                    else
                        _log.LogError($"获取系统设置参数返回值为空：{response.Content}");
                }

                return result;
            });
        }

        /// <summary>
        /// Fetches the current settings with the same call as QuerySystemSetting. The model
        /// argument is not read. The result only carries the error fields on failure, and a logged
        /// message when the reply has no data.
        /// </summary>
        public async Task<Result<SysSettingModel>> UpdateSystemSetting(SysSettingModel model)
        {
            return await Task.Run<Result<SysSettingModel>>(() =>
            {
                var result = new Result<SysSettingModel>();
                var response = WebResponseHelper.QuerySystemSetting();
                var responseResult = JsonConverterData<JsonSystemSetting>(response, "获取系统设置参数失败！");
                if (responseResult.HasError)
                {
                    result.ErrorInfo = responseResult.ErrorInfo;
                    result.ErrorNo = responseResult.ErrorNo;
                    result.Data = null;
                }
                else
                {
                    if (responseResult.Data != null)
                    {
                    }
                    else
                        _log.LogError($"获取系统设置参数返回值为空：{response.Content}");
                }
                return result;
            });
        }


        /// <summary>
        /// 转换数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="response"></param>
        /// <returns></returns>
        private Result<T> JsonConverterData<T>(Response response, string destopInfo) where T : class, new()
        {

            // Turns an HTTP response into a Result<T> with four possible outcomes. A non-OK status
            // sets ErrorInfo from the status code. Empty content gives ErrorNo "-1". JSON that
            // deserializes to null gives "-1" with destopInfo as ErrorInfo. Any exception, for
            // example malformed JSON, gives "-1" with the exception message.
            Result<T> result = new Result<T>();
            try
            {
                if (response.Status == HttpStatusCode.OK)
                {
                    if (String.IsNullOrEmpty(response.Content))
                    {
                        _log.LogError($"{destopInfo} :HttpContent:{"接口返回的信息为空!"}");
                        result = new Result<T> { ErrorNo = "-1", ErrorInfo = "接口返回的信息为空!" };
                        return result;
                    }

                    // The response body is expected to have the shape of Result<T> itself, with
                    // the error fields and Data at the top level.
                    result = JsonConvert.DeserializeObject<Result<T>>(response.Content);
                    if (result == null)
                    {
                        _log.LogError($"{destopInfo} :HttpContent:{response.Content}");
                        result = new Result<T> { ErrorNo = "-1", ErrorInfo = destopInfo };
                    }
                    else
                    {
                        ///如果请求 成功 且返回的数据错误
                        if (result.HasError)
                        {
                            // A reply that parses but reports an error is only logged. It is
                            // returned as it is, so callers see its HasError and error fields.
                            _log.LogError($"{destopInfo}:HasError:{result.ErrorInfo}");
                        }
                        if (result.Data == null)
                        {
                            _log.LogError($"{destopInfo}:HasError:{"返回信息中，Data为空！"}");
                            // A parsed reply with no Data gets a new, empty T. On this path
                            // callers can read Data fields without a null check.
                            result.Data = new T();
                        }
                    }
                }
                else
                {
                    _log.LogError($"HttpStatusCode{response.Status.ToString() + ":" + destopInfo}");
                    // On this path ErrorNo is not set; only ErrorInfo carries the HTTP failure.
                    result.ErrorInfo = HttpStatusCodeError.GetHttpErrorInfo(response.Status);
                }
            }
            catch (Exception ex)
            {
                // response.Content is read again here for logging, so the log shows the raw body
                // that failed.
                _log.LogError($"{destopInfo},HttpContent:{response.Content}");
                _log.LogException(ex);
                result = new Result<T> { ErrorNo = "-1", ErrorInfo = ex.Message };
            }

            return result;
        }


        /// <summary>
        /// 查询场景回测信息
        /// </summary>
        /// <returns></returns>
        public async Task<Result<List<SceneInfo>>> QuerySceneInfo()
        {
            // Loads the scene calendar list from the service and maps each entry to SceneInfo.
            // Result.Data is a list in every case, and empty on error.
            return await Task.Run<Result<List<SceneInfo>>>(() =>
            {
                var result = new Result<List<SceneInfo>>();

                var response = WebResponseHelper.QuerySceneInfo();
                var responseResult = JsonConverterData<JsonSceneInfoList>(response, "获取场景日历列表失败！");
                if (responseResult.HasError)
                {
                    result.ErrorInfo = responseResult.ErrorInfo;
                    result.ErrorNo = responseResult.ErrorNo;
                    result.Data = new List<SceneInfo>();
                }
                else
                {
                    result.Data = new List<SceneInfo>();
                    // A null Data or a null scene_list leaves the list empty instead of throwing.
                    responseResult.Data?.scene_list?.ForEach(a =>
                    {
                        SceneInfo info = new SceneInfo();
                        info.Des = a.memo;
                        // Server dates come in the service's own format and are turned into dates
                        // by HsDateConvertoDate.
                        info.End = QuaberixCommon.HsDateConvertoDate(a.end_date);
                        info.Start = QuaberixCommon.HsDateConvertoDate(a.start_date);
                        info.ID = a.scene_id;
                        info.Name = a.scene_name;
                        result.Data.Add(info);
                    });
                }

                return result;
            });
        }

        /// <summary>
        /// 查询单场景回测信息
        /// </summary>
        /// <returns></returns>
        public async Task<Result<SceneInfo>> QuerySingleSceneInfo(SceneInfo scene)
        {
            // Fetches one scene by the given scene and returns a freshly built SceneInfo. The
            // caller's object is not changed.
            return await Task.Run<Result<SceneInfo>>(() =>
            {
                // On error, Data is an empty SceneInfo rather than null.
                var result = new Result<SceneInfo>();

                var response = WebResponseHelper.QuerySingleSceneInfo(scene);
                var responseResult = JsonConverterData<JsonSceneInfo>(response, "获取场景日历列表失败！");
                if (responseResult.HasError)
                {
                    result.ErrorInfo = responseResult.ErrorInfo;
                    result.ErrorNo = responseResult.ErrorNo;
                    result.Data = new SceneInfo();
                }
                else
                {
                    result.Data = new SceneInfo();
                    SceneInfo info = new SceneInfo();
                    info.Des = responseResult.Data?.memo;
                    info.End = QuaberixCommon.HsDateConvertoDate(responseResult.Data.end_date);
                    info.Start = QuaberixCommon.HsDateConvertoDate(responseResult.Data.start_date);
                    info.ID = responseResult.Data.scene_id;
                    info.Name = responseResult.Data.scene_name;
                    result.Data = info;

                }

                return result;
            });
        }


        /// <summary>
        /// 添加场景日历
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public async Task<Result<SceneInfo>> AddSceneInfo(SceneInfo scene)
        {
            // Sends the scene to the service to be created. On success, the scene_id the server
            // assigns is written into the caller's scene object, and that same object is returned
            // as Data.
            return await Task.Run<Result<SceneInfo>>(() =>
            {
                var result = new Result<SceneInfo>();

                var response = WebResponseHelper.AddSceneInfo(scene);
                var responseResult = JsonConverterData<JsonSceneInfo>(response, "获取场景日历列表失败！");
                if (responseResult.HasError)
                {
                    result.ErrorInfo = responseResult.ErrorInfo;
                    result.ErrorNo = responseResult.ErrorNo;
                    // On error, the caller's scene is left unchanged and a new, empty SceneInfo is
                    // returned instead.
                    result.Data = new SceneInfo();
                }
                else
                { //scene_id
                    scene.ID = responseResult.Data.scene_id;
                    result.Data = scene;
                }

                return result;
            });
        }


        /// <summary>
        /// 修改场景日历
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public async Task<Result<SceneInfo>> UpdateSceneInfo(SceneInfo scene)
        {
            // Sends the edited scene to the service. On success, the server's scene_id is copied
            // back onto the caller's object, which is returned as Data. On error, an empty
            // SceneInfo is returned.
            return await Task.Run<Result<SceneInfo>>(() =>
            {
                var result = new Result<SceneInfo>();

                var response = WebResponseHelper.UpdateSceneInfo(scene);
                var responseResult = JsonConverterData<JsonSceneInfo>(response, "获取场景日历列表失败！");
                if (responseResult.HasError)
                {
                    result.ErrorInfo = responseResult.ErrorInfo;
                    result.ErrorNo = responseResult.ErrorNo;
                    result.Data = new SceneInfo();
                }
                else
                { //scene_id
                    scene.ID = responseResult.Data.scene_id;
                    result.Data = scene;
                }
                return result;
            });
        }


        /// <summary>
        /// 删除场景日历
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public async Task<Result<SceneInfo>> DeleteSceneInfo(SceneInfo scene)
        {
            // Asks the service to delete the scene. It follows the same pattern as Update: on
            // success the returned scene_id is written onto the caller's object, which is
            // returned; on error an empty SceneInfo is returned.
            return await Task.Run<Result<SceneInfo>>(() =>
            {

                var result = new Result<SceneInfo>();
                var response = WebResponseHelper.DeleteSceneInfo(scene);
                var responseResult = JsonConverterData<JsonSceneInfo>(response, "获取场景日历列表失败！");
                if (responseResult.HasError)
                {
                    result.ErrorInfo = responseResult.ErrorInfo;
                    result.ErrorNo = responseResult.ErrorNo;
                    result.Data = new SceneInfo();
                }
                else
                { //scene_id
                    scene.ID = responseResult.Data.scene_id;
                    result.Data = scene;
                }
                return result;
            });
        }
    }
}
