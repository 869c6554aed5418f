/*
 * ApiService implements IApiService by passing every add, delete, query and update call to
 * WebResponseHelper. Each call forwards the request entity, a result holder, a new Result<string>
 * for messages, and the calling method's own name from MethodBase.GetCurrentMethod().Name.
 * Synchronous methods hand result and message to the helper by ref and return its bool;
 * asynchronous ones return the helper's Task of a success flag and a result.
 * FactorStockCacheService holds static state for the whole process: a string-keyed BackTestDetails
 * cache and a default SysSettingModel built once by its static constructor.
 */
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Session;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    class ApiService : IApiService
    {
        /// <summary>
        /// 同步新增
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="entity">待新增实体对象</param>
        /// <param name="result">输出结果</param>
        /// <param name="message"></param>
        /// <returns>成功返回TRUE,失败返回FALSE.</returns>
        public bool Add<T>(T entity, out T result, out Result<string> message) where T :ApiModelBase
        {
            // C# requires out parameters to be assigned before they are passed by ref, so result
            // starts as default (null for a class) and message as an empty Result.
            result = default(T);
            message = new Result<string>();
            // The helper receives the method name as text, here "Add" without generic arguments,
            // so renaming any of these methods changes what is sent.
            return WebResponseHelper.SendHttpData<T>(entity, ref result, MethodBase.GetCurrentMethod().Name,ref message);
        }

        /// <summary>
        /// 异步新增
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="entity">待新增实体对象</param>
        /// <param name="result">输出结果</param>
        /// <param name="message"></param>
        /// <returns>成功返回TRUE,失败返回FALSE.</returns>
        public Task<System.Tuple<bool, T>> AddAsync<T>(T entity, T result, out Result<string> message) where T : ApiModelBase
        {
            // result is a value parameter here, so this line overwrites the caller's argument
            // locally and the helper always receives default(T); the outcome comes back in the
            // returned tuple.
            result = default(T);
            // A ref argument cannot be captured by an async method or lambda, so the helper can
            // write message only before it returns the Task. message therefore shows the state
            // when the call starts, not when it completes.
            message = new Result<string>();
            return WebResponseHelper.SendHttpDataAsync<T>(entity, result, MethodBase.GetCurrentMethod().Name,ref message);
        }

        /// <summary>
        /// 同步删除
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="entity">待删除实体对象</param>
        /// <param name="result">输出结果</param>
        /// <param name="message"></param>
        /// <returns>成功返回TRUE,失败返回FALSE.</returns>
        public bool Delete<T>(T entity, out T result, out Result<string> message) where T :ApiModelBase
        {
            // Same pattern as Add; the only difference is the forwarded name, "Delete".
            result = default(T);
            message = new Result<string>();
            return WebResponseHelper.SendHttpData<T>(entity, ref result, MethodBase.GetCurrentMethod().Name,ref message);
        }

        /// <summary>
        /// 异步删除
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="entity">待删除实体对象</param>
        /// <param name="result">输出结果</param>
        /// <param name="message"></param>
        /// <returns>成功返回TRUE,失败返回FALSE.</returns>
        public Task<System.Tuple<bool, T>> DeleteAsync<T>(T entity, T result, out Result<string> message) where T : ApiModelBase
        {
            result = default(T);
            message = new Result<string>();
            return WebResponseHelper.SendHttpDataAsync<T>(entity, result, MethodBase.GetCurrentMethod().Name,ref message);
        }

        /// <summary>
        /// 同步单个查询
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="entity">待查询实体对象</param>
        /// <param name="result">输出结果</param>
        /// <param name="message"></param>
        /// <returns>成功返回TRUE,失败返回FALSE.</returns>
        public bool Query<T>(T entity, out T result, out Result<string> message) where T :ApiModelBase
        {
            result = default(T);
            message = new Result<string>();
            return WebResponseHelper.SendHttpData<T>(entity, ref result, MethodBase.GetCurrentMethod().Name,ref message);
        }

        /// <summary>
        /// 同步批量查询
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="entity">待查询实体对象</param>
        /// <param name="result">输出结果</param>
        /// <param name="message"></param>
        /// <returns>成功返回TRUE,失败返回FALSE.</returns>
        public bool Query<T>(T entity, out IEnumerable<T> result, out Result<string> message) where T : ApiModelBase
        {
            // The batch query starts result as an empty List rather than null, so callers get an
            // empty sequence if the helper does not replace it.
            result = new List<T>();
            message = new Result<string>();
            return WebResponseHelper.SendHttpData<T>(entity, ref result, MethodBase.GetCurrentMethod().Name, ref message);
        }

        /// <summary>
        /// Request and response types differ: T1 is the constrained request model and T2 is the
        /// unconstrained element type of the returned sequence.
        /// </summary>
        public bool Query<T1, T2>(T1 entity, out IEnumerable<T2> result, out Result<string> message) where T1 : ApiModelBase
        {
            result = new List<T2>();
            message = new Result<string>();
            // All three synchronous Query overloads forward the name "Query"; only the helper
            // overload chosen by the type arguments tells them apart.
            return WebResponseHelper.SendHttpData<T1, T2>(entity, ref result, MethodBase.GetCurrentMethod().Name, ref message);
        }

        /// <summary>
        /// 异步单个查询
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="entity">待查询实体对象</param>
        /// <param name="result">输出结果</param>
        /// <param name="message"></param>
        /// <returns>成功返回TRUE,失败返回FALSE.</returns>
        public Task<System.Tuple<bool, T>> QueryAsync<T>(T entity, T result, out Result<string> message) where T : ApiModelBase
        {
            result = default(T);
            message = new Result<string>();
            return WebResponseHelper.SendHttpDataAsync<T>(entity, result, MethodBase.GetCurrentMethod().Name,ref message);
        }

        /// <summary>
        /// 异步批量查询
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="entity">待查询实体对象</param>
        /// <param name="result">输出结果</param>
        /// <param name="message"></param>
        public Task<System.Tuple<bool, IEnumerable<T>>> QueryAsync<T>(T entity, IEnumerable<T> result, out Result<string> message) where T : ApiModelBase
        {
            // Unlike the single-item async query, this passes the caller's result collection
            // through unchanged.
            message = new Result<string>();
            return WebResponseHelper.SendHttpDataAsync<T>(entity, result, MethodBase.GetCurrentMethod().Name, ref message);
        }

        public Task<System.Tuple<bool, IEnumerable<T2>>> QueryAsync<T1, T2>(T1 entity, IEnumerable<T2> result, out Result<string> message) where T1 : ApiModelBase
        {
            message = new Result<string>();
            return WebResponseHelper.SendHttpDataAsync<T1, T2>(entity, result, MethodBase.GetCurrentMethod().Name, ref message);
        }

        /// <summary>
        /// 同步修改
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="entity">带修改实体对象</param>
        /// <param name="result">输出结果</param>
        /// <param name="message"></param>
        /// <returns>成功返回TRUE,失败返回FALSE.</returns>
        public bool Update<T>(T entity, out T result, out Result<string> message) where T :ApiModelBase
        {
            result = default(T);
            message = new Result<string>();
            return WebResponseHelper.SendHttpData<T>(entity, ref result, MethodBase.GetCurrentMethod().Name,ref message);
        }

        /// <summary>
        /// 异步修改
        /// </summary>
        /// <typeparam name="T">泛型类型</typeparam>
        /// <param name="entity">带修改实体对象</param>
        /// <param name="result">输出结果</param>
        /// <param name="message"></param>
        /// <returns>成功返回TRUE,失败返回FALSE.</returns>
        public Task<System.Tuple<bool, T>> UpdateAsync<T>(T entity, T result, out Result<string> message) where T : ApiModelBase
        {
            // As in AddAsync, the caller's result argument is discarded and default(T) is sent.
            result = default(T);
            message = new Result<string>();
            return WebResponseHelper.SendHttpDataAsync<T>(entity, result, MethodBase.GetCurrentMethod().Name,ref message);
        }
    }

    /// <summary>
    /// 因子交易接口-缓存服务
    /// </summary>
    class FactorStockCacheService
    {
        /// <summary>
        /// 缓存服务
        /// </summary>
        internal static ICacheService<string, BackTestDetails> Cache = new CacheService<string, BackTestDetails>();

        /// <summary>
        /// 系统配置加载
        /// </summary>
        static FactorStockCacheService()
        {
            // The static constructor runs once, before the first use of any static member, so
            // DefaultSysSettingModel is already built when any code reads it.
            CreateDefaultSysSettingModel();
        }
        /// <summary>
        /// Every read returns the same instance and only this class can replace it, but its
        /// properties can be set, so a change made through one reference is seen by all callers.
        /// </summary>
        public static SysSettingModel DefaultSysSettingModel { get;private set; }

        /// <summary>
        /// 创建默认的系统配置
        /// </summary>
        private static void CreateDefaultSysSettingModel()
        {
            // The defaults are fixed literals; nothing here reads a stored configuration.
            DefaultSysSettingModel = new SysSettingModel();
            DefaultSysSettingModel.EvaluatePeriod = 1;
            DefaultSysSettingModel.Exception = 0.5;
            DefaultSysSettingModel.FactorMethod = 0;
            DefaultSysSettingModel.Gear = 50;
            DefaultSysSettingModel.Index = "000016.XSHG";
            DefaultSysSettingModel.StockWeightType = 0;
            DefaultSysSettingModel.TWareHousePeriod = 4;
            DefaultSysSettingModel.TWareHouseRate = 20;
            DefaultSysSettingModel.UpDownRate = 10;
        }  
    }
}
