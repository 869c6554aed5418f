/*
 * Exposes the backtest, scene, factor and system setting calls as static methods that forward to
 * one shared BacktestSession. That session is built lazily from the XML settings on first use,
 * through the locked Session property. The HTTP send methods forward instead to a single
 * ModelSession created with the class, and Login signs in through both sessions. ProgressTimeOut
 * and ProgressInterval are also read from the cached BacktestSession, so any of these members may
 * trigger the first settings load.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using System.Windows.Controls;
using TORREBEX.WPF.Controls;
using System.Threading.Tasks;
using System.Windows;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Session
{
    public class WebResponseHelper
    {
        #region  字段属性
        /// <summary>
        /// Guards the lazy creation of _session so that concurrent first callers load the settings
        /// only once.
        /// </summary>
        private static object _locker = new object();
        /// <summary>
        /// Created when the class is initialised and never reassigned here; it carries the HTTP
        /// traffic and the ModelSession half of Login.
        /// </summary>
        private static ModelSession s_ModelSession = new ModelSession();
        /// <summary>
        /// Stays null until GetSession succeeds; once set, it is kept for the life of the process,
        /// so later edits to the settings file are not read again.
        /// </summary>
        private static BacktestSession _session;

        /// <summary>
        /// 会话
        /// </summary>
        private static BacktestSession Session
        {
            get
            {
                lock (_locker)
                {
                    // A null result from GetSession leaves _session null, so the next access tries
                    // loading the file again instead of caching the failure; in that case this
                    // getter returns null to its caller.
                    if (_session == null)
                        _session = BacktestXML.GetSession();

                    return _session;
                }
            }
        }
        /// <summary>
        /// 获取系统进度超时时间
        /// </summary>
        internal static int ProgressTimeOut
        {
            // Both progress values come from the XML.
            get { return Session.GetProgressTimeOut; }
        }
        /// <summary>
        /// 获取系统进度间隔时间
        /// </summary>
        internal static int ProgressInterval
        {
            get { return Session.GetProgressInterval; }
        }
        #endregion
        #region  公共方法
        /// <summary>
        /// 用户登陆
        /// </summary>
        public static LoginInfo Login(string username, string password, string companyId)
        {
            if (username!=password)
                return new LoginInfo() { errorNo=-1,errorInfo="密码错误，请重新输入！"};

            // ModelSession is signed in first and its result is discarded; the LoginInfo returned
            // to the caller is the BacktestSession's.
            s_ModelSession?.Login(username, password, companyId);
            return Session.Login(username, password, companyId);
        }

        /// <summary>
        /// 回测查询
        /// </summary>
        /// <param name="backtestID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="offset"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        internal static Response GetBacktestDetails(string backtestID, DateTime startTime, DateTime endTime, int offset, int rowCount)
        {
            // Forwards unchanged; offset and rowCount pass through as given, so any paging rules
            // belong to BacktestSession.
            return Session.GetBacktestDetails(backtestID, startTime, endTime, offset, rowCount);
        }

        /// <summary>
        /// 回测风险查询
        /// </summary>
        /// <param name="backtestID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="offset"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        internal static Response GetBacktestRisk(string backtestID, DateTime startTime, DateTime endTime, int offset, int rowCount)
        {
            return Session.GetBacktestRisk(backtestID, startTime, endTime, offset, rowCount);
        }

        /// <summary>
        /// 用于查询调仓信息
        /// </summary>
        /// <param name="batchId"></param>
        /// <returns></returns>
        internal static Response GetPositionInfo(string batchId)
        {
            return Session.GetPositionInfo(batchId);
        }

        /// <summary>
        /// 用于多次回测查询
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        internal static Response Start(BackTestParameter param)
        {
            return Session.Start(param);
        }

        /// <summary>
        /// 停止操作
        /// </summary>
        /// <param name="batchId"></param>
        /// <returns></returns>
        internal static Response Stop(string batchId)
        {
            return Session.Stop(batchId);
        }

        /// <summary>
        /// 回测进度查询
        /// </summary>
        /// <param name="backtestID"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        internal static Response GetBacktestProgress(string backtestID, int offset)
        {
            return Session.GetBacktestProgressQuery(backtestID, offset);
        }

        /// <summary>
        /// 查询系统配置
        /// </summary>
        /// <returns></returns>
        internal static Response QuerySystemSetting()
        {
            return Session.QuerySystemSetting();
        }

        /// <summary>
        /// 修改系统配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        internal static Response UpdateSystemSetting(SysSettingModel model)
        {
            return Session.UpdateSystemSetting(model);
        }

        /// <summary>
        /// The scene methods each forward their SceneInfo unchanged to the shared BacktestSession.
        /// </summary>
        internal static Response QuerySceneInfo()
        {
            return Session.QuerySceneInfo();
        }

        internal static Response QuerySingleSceneInfo(SceneInfo scene)
        {
            return Session.QuerySingleSceneInfo(scene);
        }

        internal static Response UpdateSceneInfo(SceneInfo scene)
        {
            return Session.UpdateSceneInfo(scene);
        }

        internal static Response AddSceneInfo(SceneInfo scene)
        {
            return Session.AddSceneInfo(scene);
        }

        internal static Response DeleteSceneInfo(SceneInfo scene)
        {
            return Session.DeleteSceneInfo(scene);
        }

        internal static Response GetFactorList()
        {
            return Session.GetFactorList();
        }
        #endregion

        #region Http
        /// <summary>
        /// Unlike the methods above, the HTTP helpers go through ModelSession rather than
        /// BacktestSession, so they do not depend on the XML settings file. This overload sends
        /// data and writes the reply back into result of the same type; message is passed by
        /// reference for the session to fill.
        /// </summary>
        public static bool SendHttpData<T>(T data, ref T result, string method, ref QUABERIX.Component.Alpha.Common.Result<string> message)
        {
            return s_ModelSession.SendHttpData(data,ref result,method, ref message);
        }

        public static bool SendHttpData<T>(T data, ref IEnumerable<T> result, string method, ref Result<string> message)
        {
            return s_ModelSession.SendHttpData(data, ref result, method, ref message);
        }

        public static bool SendHttpData<T1, T2>(T1 data, ref IEnumerable<T2> result, string method, ref Result<string> message)
        {
            // T2 is widened to IEnumerable<T2> for the call, so the reply is read as a sequence of
            // a type different from the request type.
            return s_ModelSession.SendHttpData<T1,IEnumerable<T2>>(data, ref result, method, ref message);
        }


        /// <summary>
        /// The async forms take result by value and hand the outcome back in the task as a Tuple of
        /// a success flag and the reply, instead of through ref.
        /// </summary>
        public static Task<Tuple<bool, T>> SendHttpDataAsync<T>(T data, T result, string method, ref QUABERIX.Component.Alpha.Common.Result<string> message)
        {
            return s_ModelSession.SendHttpDataAsync(data,result,method, ref message);
        }

        public static Task<Tuple<bool, IEnumerable<T>>> SendHttpDataAsync<T>(T data, IEnumerable<T> result, string method, ref Result<string> message)
        {
            return s_ModelSession.SendHttpDataAsync(data, result, method, ref message);
        }

        /// <summary>
        /// This overload alone requires the request type to derive from ApiModelBase.
        /// </summary>
        public static Task<Tuple<bool, IEnumerable<T2>>> SendHttpDataAsync<T1, T2>(T1 data, IEnumerable<T2> result, string method, ref Result<string> message) where T1:ApiModelBase
        {
            return s_ModelSession.SendHttpDataAsync<T1, IEnumerable<T2>>(data, result, method, ref message);
        }

        #endregion
    }
}
