using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    /// <summary>
    /// Generic gateway for remote records of types derived from ApiModelBase. Each synchronous
    /// method returns true on success and hands back the record or records through out parameters,
    /// with a Result&lt;string&gt; message for the caller to show. Query has three forms: a single
    /// record of the request type, a sequence of the request type, and a sequence of a different
    /// type T2 whose request type is T1. Only T1 is constrained, so T2 may be any type the response
    /// maps to. Add, Update and Delete return the server's copy of the entity in result. The Async
    /// variants take result as an ordinary input parameter and return the success flag and data
    /// together as a Tuple, so read the data from Item2 rather than from the argument passed in.
    /// The message is still an out parameter and is assigned before the method returns, not when
    /// the task completes.
    /// </summary>
    public interface IApiService
    {
        /// <summary>
        /// 查询记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="result"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        bool Query<T>(T entity, out T result, out Result<string> message)
            where T : ApiModelBase;

        /// <summary>
        /// 查询记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="result"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        bool Query<T>(T entity, out IEnumerable<T> result, out Result<string> message)
            where T : ApiModelBase;

        /// <summary>
        /// 查询记录
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <param name="entity"></param>
        /// <param name="result"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        bool Query<T1, T2>(T1 entity, out IEnumerable<T2> result, out Result<string> message)
            where T1 : ApiModelBase;

        /// <summary>
        /// 添加记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        bool Add<T>(T entity, out T result, out Result<string> message)
            where T : ApiModelBase;

        /// <summary>
        /// 更新记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        bool Update<T>(T entity, out T result, out Result<string> message)
            where T : ApiModelBase;

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        bool Delete<T>(T entity, out T result, out Result<string> message)
            where T : ApiModelBase;



        /// <summary>
        /// 查询记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="result"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        Task<System.Tuple<bool, T>> QueryAsync<T>(T entity, T result, out Result<string> message)
            where T : ApiModelBase;

        /// <summary>
        /// 查询记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="result"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        Task<System.Tuple<bool, IEnumerable<T>>> QueryAsync<T>(T entity, IEnumerable<T> result, out Result<string> message)
            where T : ApiModelBase;

        /// <summary>
        /// 查询记录
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <param name="entity"></param>
        /// <param name="result"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        Task<System.Tuple<bool, IEnumerable<T2>>> QueryAsync<T1, T2>(T1 entity, IEnumerable<T2> result, out Result<string> message)
            where T1 : ApiModelBase;

        /// <summary>
        /// 添加记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        Task<System.Tuple<bool, T>> AddAsync<T>(T entity, T result, out Result<string> message)
            where T : ApiModelBase;

        /// <summary>
        /// 更新记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        Task<System.Tuple<bool, T>> UpdateAsync<T>(T entity, T result, out Result<string> message)
            where T : ApiModelBase;

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        Task<System.Tuple<bool, T>> DeleteAsync<T>(T entity, T result, out Result<string> message)
            where T : ApiModelBase;
    }
}
