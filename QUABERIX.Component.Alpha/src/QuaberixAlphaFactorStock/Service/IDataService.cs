/*
 * Declares data access for the factor-stock module. Generic query, add, update and delete members
 * work on any TBase type, so only entities with an integer ID pass through them. Async members
 * return Result-wrapped settings and scene records for the current user. The generic writes return
 * an int, whose meaning the contract does not state.
 */
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    public interface IDataService
    {
        IEnumerable<T> QueryGene<T>() where T : TBase;

        IEnumerable<T> Query<T>() where T : TBase;

        #region 账户信息

        /// <summary>
        /// 查询当前用户的系统设置
        /// </summary>
        /// <returns></returns>
        Task<Result<SysSettingModel>> QuerySystemSetting();

        /// <summary>
        /// 更新当前用户的系统设置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        Task<Result<SysSettingModel>> UpdateSystemSetting(SysSettingModel model);

        #endregion

        #region 评估场景CRUD操作

        /// <summary>
        /// 查询当前用户所有场景
        /// </summary>
        /// <returns></returns>
        Task<Result<List<SceneInfo>>> QuerySceneInfo();

        /// <summary>
        /// 查询当前用户单个场景 
        /// </summary>
        /// <returns></returns>
        Task<Result<SceneInfo>> QuerySingleSceneInfo(SceneInfo scene);

        /// <summary>
        /// 新增场景
        /// </summary>
        /// <param name="scene">新增的场景对象</param>
        /// <returns></returns>
        Task<Result<SceneInfo>> AddSceneInfo(SceneInfo scene);

        /// <summary>
        /// 更新场景
        /// </summary>
        /// <param name="scene">修改后的场景对象</param>
        /// <returns></returns>
        Task<Result<SceneInfo>> UpdateSceneInfo(SceneInfo scene);

        /// <summary>
        /// 删除场景
        /// </summary>
        /// <param name="scene">待删除的场景对象</param>
        /// <returns></returns>
        Task<Result<SceneInfo>> DeleteSceneInfo(SceneInfo scene);
        #endregion


        /// <summary>
        /// The filter is an expression tree rather than a plain delegate, so an implementation can
        /// inspect or translate it instead of only invoking it on each item.
        /// </summary>
        IEnumerable<T> Query<T>(Expression<Func<T, bool>> predicate) where  T : TBase;

        int Add<T>(T entity) where T : TBase;

        /// <summary>
        /// This batch overload takes any sequence of entities in one call, instead of requiring one
        /// call per entity.
        /// </summary>
        int Add<T>(IEnumerable<T> enumerable) where T : TBase;

        int Update<T>(T entity) where T : TBase;

        int Update<T>(IEnumerable<T> enumerable) where T : TBase;

        int Delete<T>(T entity) where T : TBase;

        /// <summary>
        /// This delete is driven by a predicate rather than by one entity, so a single call may
        /// match several entities.
        /// </summary>
        int Delete<T>(Expression<Func<T, bool>> predicate) where T : TBase;

        /// <summary>
        /// No entity is passed in, so any key this returns can depend only on the type argument T.
        /// </summary>
        int GetPrimaryKey<T>() where T : TBase;
    }
}
