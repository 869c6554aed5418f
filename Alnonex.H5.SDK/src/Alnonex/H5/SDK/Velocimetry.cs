/*
 * Runs a native CH5Velocimetry probe over a list of endpoints and passes its results on as managed
 * events. Start copies each Endpoint into a native CH5Endpoint array and creates a new callback
 * adapter wired to three private forwarders. It then hands the array, its count, the adapter and
 * the timeout to native Start. When the native side reports through the adapter, the adapter
 * converts the endpoint and calls the forwarders, which raise OnSucceedEvent, OnFailEvent or
 * OnCompleteEvent. Stop only forwards to native code; the native object comes from the internal
 * constructor.
 */
using System;
using System.Collections.Generic;

namespace Alnonex.H5.SDK
{
    /// <summary>
    /// 侦测工具
    /// </summary>
    public class Velocimetry : IVelocimetry
    {
        #region 方法定义

        /// <summary>
        /// 提供从一组IP和Port中竞争出网速最快的IP和Port
        /// </summary>
        /// <param name="endpoints">地址集合</param>
        /// <param name="timeout">超时时间</param>
        public void Start(System.Collections.Generic.List<Endpoint> endpoints, int timeout)
        {
            // A null or empty list is rejected with a NullReferenceException before any native
            // object is created.
            if (endpoints == null || endpoints.Count == 0)
            {
                throw new System.NullReferenceException(("H5初始化参数serverAuthInfos 不能为空"));
            }

            int nCount = endpoints.Count;
            h5sdkCSharp.CH5Endpoint[] arrayEndpoint = new h5sdkCSharp.CH5Endpoint[nCount];
            // Endpoint order is kept, so native slot i corresponds to endpoints[i].
            for (int i = 0; i < nCount; i++)
            {
                arrayEndpoint[i] = new h5sdkCSharp.CH5Endpoint();
                arrayEndpoint[i].ip = endpoints[i].IP;
                arrayEndpoint[i].port = endpoints[i].Port;
                arrayEndpoint[i].userData = endpoints[i].UserData;
            }
            // Each Start creates a new adapter and overwrites the field. The field keeps the
            // current adapter referenced from this object for as long as native code may call it.
            callbackInterfaceProxy = new VelocimetryAdapters.VelocimetryCallbackAdapter(this);
            callbackInterfaceProxy.AddSucceedHandler(new OnVelocimetrySucceedEventHandler(mgrCallBackProxy_OnSucceedEvent));
            callbackInterfaceProxy.AddFailHandler(new OnVelocimetryFailEventHandler(mgrCallBackProxy_OnFailEvent));
            callbackInterfaceProxy.AddCompleteHandler(new OnVelocimetryCompleteEventHandler(mgrCallBackProxy_OnCompleteEvent));
            mgrVelocimetry.Start(arrayEndpoint, nCount, callbackInterfaceProxy, timeout);
        }


        /// <summary>
        /// 停止侦测
        /// </summary>
        public void Stop()
        {
            mgrVelocimetry.Stop();
        }


        /// <summary>
        /// Whatever the success subscribers return is passed back to the native probe, and 0 is
        /// returned when there are none; with several subscribers, C# returns the last one's
        /// result.
        /// </summary>
        private int mgrCallBackProxy_OnSucceedEvent(Endpoint endpoint, int useTime, int index)
        {
            var handler = OnSucceedEvent;
            if (handler != null)
            {
                return handler(endpoint, useTime, index);
            }
            return 0;
        }

        /// <summary>
        /// Fail subscribers are called without using their result, and this method always returns
        /// 0.
        /// </summary>
        private int mgrCallBackProxy_OnFailEvent(Endpoint endpoint, VelocimetryErrorNo errorNo)
        {
            if (OnFailEvent != null)
            {
                OnFailEvent(endpoint, errorNo);
            }
            return 0;
        }

        /// <summary>
        /// Like the fail forwarder, this always returns 0 whether or not anyone is subscribed.
        /// </summary>
        private int mgrCallBackProxy_OnCompleteEvent()
        {
            if (OnCompleteEvent != null)
            {
                OnCompleteEvent();
            }
            return 0;
        }
        
        #endregion

        #region 事件定义

        /// <summary>
        /// 侦测成功事件
        /// </summary>
        public event OnVelocimetrySucceedEventHandler OnSucceedEvent;

        /// <summary>
        /// 侦测失败事件
        /// </summary>
        public event OnVelocimetryFailEventHandler OnFailEvent;

        /// <summary>
        /// 侦测完成事件
        /// </summary>
        public event OnVelocimetryCompleteEventHandler OnCompleteEvent;

        #endregion

        #region 成员变量

        private VelocimetryAdapters.VelocimetryCallbackAdapter callbackInterfaceProxy;

        private h5sdkCSharp.CH5Velocimetry mgrVelocimetry;

        #endregion

        #region 构造和析构函数

        /// <summary>
        /// 初始化Velocimetry
        /// </summary>
        /// <param name="mgrVelocimetry"></param>
        internal Velocimetry(h5sdkCSharp.CH5Velocimetry mgrVelocimetry)
        {
            this.mgrVelocimetry = mgrVelocimetry;
        }

        #endregion
    }

}
