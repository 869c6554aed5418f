/*
 * Subclasses the native velocimetry callback interface so that probe results from native code
 * reach managed delegates. It holds three private delegate fields, which are changed only through
 * Add and Remove methods. Each override builds a new managed Endpoint from the native one and
 * casts the native error number to VelocimetryErrorNo. It then calls the delegate and returns the
 * delegate's int to native code, or 0 when nothing is attached. Velocimetry creates one of these
 * for each Start and attaches its own forwarders.
 */
using System.Runtime.CompilerServices;

namespace VelocimetryAdapters
{
    class VelocimetryCallbackAdapter : h5sdkCSharp.CH5VelocimetryCallbackInterface
    {
        #region 构造函数
        internal VelocimetryCallbackAdapter(Alnonex.H5.SDK.Velocimetry velocimetry)
        {
            velocimetryProxy = velocimetry;
        }
        private Alnonex.H5.SDK.Velocimetry velocimetryProxy;
        #endregion

        #region 事件处理

        private Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler OnSucceedEvent;
        private Alnonex.H5.SDK.OnVelocimetryFailEventHandler OnFailEvent;
        private Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler OnCompleteEvent;

        /// <summary>
        /// Synchronized makes each Add and Remove call lock on this instance, so concurrent changes
        /// to a delegate field are serialized; reads in the callback overrides take no lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddSucceedHandler(Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler handle)
        {
            OnSucceedEvent += handle;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveSucceedHandler(Alnonex.H5.SDK.OnVelocimetrySucceedEventHandler handle)
        {
            OnSucceedEvent -= handle;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddFailHandler(Alnonex.H5.SDK.OnVelocimetryFailEventHandler handle)
        {
            OnFailEvent += handle;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveFailHandler(Alnonex.H5.SDK.OnVelocimetryFailEventHandler handle)
        {
            OnFailEvent -= handle;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddCompleteHandler(Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler handle)
        {
            OnCompleteEvent += handle;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveCompleteHandler(Alnonex.H5.SDK.OnVelocimetryCompleteEventHandler handle)
        {
            OnCompleteEvent -= handle;
        }

        public override int OnVelocimetrySucceed(h5sdkCSharp.CH5Endpoint endpoint, int useTime, int index)
        {
            // The field is copied to a local, so a removal on another thread cannot leave it null.
            var handler = this.OnSucceedEvent;
            if (handler != null)
            {
                // The managed Endpoint is built only when a handler exists, and a new one is built
                // for every callback.
                Alnonex.H5.SDK.Endpoint tmpEndpoint = new Alnonex.H5.SDK.Endpoint(endpoint);
                // With several handlers attached, C# returns the result of the last one invoked.
                return handler(tmpEndpoint, useTime, index);
            }
            return 0;
        }

        public override int OnVelocimetryFail(h5sdkCSharp.CH5Endpoint endpoint, h5sdkCSharp.CH5VelocimetryErrorNo errorNo)
        {
            if (this.OnFailEvent != null)
            {
                Alnonex.H5.SDK.Endpoint tmpEndpoint = new Alnonex.H5.SDK.Endpoint(endpoint);
                // The cast keeps the numeric value, so each native error code becomes the managed
                // member with the same number.
                return OnFailEvent(tmpEndpoint, (Alnonex.H5.SDK.VelocimetryErrorNo)errorNo);
            }
            return 0;
        }

        public override int OnVelocimetryComplete()
        {
            if (this.OnCompleteEvent != null)
            {
                // The int the handler returns is passed back to native code; 0 is returned when no
                // handler is attached.
                return OnCompleteEvent();
            }
            return 0;
        }

        #endregion
    }
}
