/*
 * Packs a request through caller-supplied handlers, sends it under FunctionNo and routes the
 * reply. Call sends through SyncSend on a pool thread and hands the unpacked reply or an exception
 * to UnPackerHandler or ExceptionHandler; CallAsyncAwait wraps Call to collect either into a
 * UfxResult. CallAsync records the body in UfxCallback.Requests, then sends under requestId
 * through AsyncSend. Its default callback, OnWritePack, reports errors through
 * UfxCallback.HandleErrorResponse and queues good replies. One static consumer task drains that
 * queue for all instances, calling UfxCallback.HandleReply.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 通用处理函数
    /// </summary>
    public class UfxFunction
    {
        /// <summary>
        /// Every message is built, sent and released through T2; systemNo is copied into each
        /// message's SystemNo and stays 0 when no constructor sets it.
        /// </summary>
        private IT2DataHandler T2;
        private int systemNo;
        /// <summary>
        /// Shared by all instances: OnWritePack adds good replies and the one consumer loop started
        /// below takes them in order, so HandleReply calls from this queue never overlap.
        /// </summary>
        private static BlockingCollection<CallBackInfo> _callbackInfos;
        /// <summary>
        /// Send timeout for Call only; CallAsync passes 60000 instead.
        /// </summary>
        public static uint Timeout { get; set; }

        static UfxFunction()
        {
            _callbackInfos = new BlockingCollection<CallBackInfo>();
            Task.Run(() =>
            {
                var items = _callbackInfos.GetConsumingEnumerable();
                foreach (var info in items)
                {
                    // Catching here keeps the loop alive: an exception escaping would end the
                    // consumer task, and later replies would never be handled.
                    try
                    {
                        UfxCallback.HandleReply(info.Buffer, info.FunctionNo, info.RequestId, info.EntrustKey);
                    }
                    catch (Exception ex)
                    {
                        UcfContext.LogException(ex, $"回调函数处理{info.RequestId}-{info.FunctionNo}异常");
                    }
                }
            });
        }

        public UfxFunction()
        {
            T2 = UcfContext.T2;
        }

        public UfxFunction(int systemNo) : this()
        {
            this.systemNo = systemNo;
        }

        public UfxFunction(IT2DataHandler t2)
        {
            T2 = t2;
        }

        public UfxFunction(IT2DataHandler t2, int systemNo)
        {
            T2 = t2;
            this.systemNo = systemNo;
        }

        /// <summary>
        /// 业务功能号
        /// </summary>
        public int FunctionNo { get; set; }

        /// <summary>
        /// 打包报文处理函数
        /// </summary>
        public Action<IT2Packer> PackerHandler { get; set; }

        /// <summary>
        /// 解包报文处理函数
        /// </summary>
        public Action<IT2UnPacker> UnPackerHandler { get; set; }

        /// <summary>
        /// 报文数据流处理函数
        /// </summary>
        public Action<IT2ESBMessage> ESBHandler
        {
            get;
            set;
        }

        public Action<Exception> ExceptionHandler { get; set; }

        /// <summary>
        /// The key that an asynchronous call's order reply gives the order, from the counter's
        /// number and the exchange type, as the calling API's order queries key their rows; unset,
        /// the counter's number alone.
        /// </summary>
        public Func<string, string, string> EntrustKey { get; set; }

        /// <summary>
        /// 调用此函数
        /// </summary>
        /// <returns></returns>
        public async Task Call()
        {
            var pack = T2.GetT2Packer(2);

            try
            {
                // Only T2PackerException is caught; anything else thrown by PackerHandler
                // propagates to the caller of Call.
                pack.BeginPack();
                PackerHandler?.Invoke(pack);
                pack.EndPack();
            }
            catch (T2PackerException ex)
            {
                UcfContext.LogException(ex);
                T2.ReleaseT2Packer(pack);
                ExceptionHandler?.Invoke(ex);
                return;
            }

            var esbmsg = T2.GetT2Esbmsg(FunctionNo);
            esbmsg.MsgBody = pack.PackerBuffer;
            esbmsg.SystemNo = systemNo;
            // ESBHandler runs after MsgBody and SystemNo are set, so it can change them before the
            // send.
            ESBHandler?.Invoke(esbmsg);
            T2.ReleaseT2Packer(pack);

            // Awaiting this chain means Call completes only after the send, the handlers and the
            // continuation have all run.
            await Task.Run(() =>
            {
                // Ticks since midnight serve as the id that ties one call's debug messages and log
                // lines together.
                var time = DateTime.Now.TimeOfDay.Ticks;
                IT2UnPacker unpack;

                try
                {
                    DebugHelper.SendT2Message(esbmsg, time);
                    ApiLogHelper.Log(time, FunctionNo, esbmsg.MsgBody, "日志");
                    // Passed by ref, so the reply can come back in esbmsg; every later read and
                    // release uses this variable.
                    T2.SyncSend(ref esbmsg, Timeout);
                    DebugHelper.SendT2Message(esbmsg, time);
                }
                catch (T2CommunicationException ex)
                {
                    var funcno = ex.FunctionNo;
                    UcfContext.LogError($"{time}-{funcno}-{ex.ErrorNo}-{ex.ErrorInfo}", ApiLogHelper.T2LogName);
                    T2.ReleaseT2Esbmsg(esbmsg);
                    ExceptionHandler?.Invoke(ex);
                    return;
                }

                // A missing body, or one under 20 bytes, is reported as a T2CommunicationException
                // built from the message's own error fields.
                if (esbmsg.MsgBody == null || esbmsg.MsgBody.Length < 20)
                {
                    var funcno = FunctionNo;
                    UcfContext.LogError($"{time}-{funcno}-{esbmsg.ErrorNo}-{esbmsg.ErrorInfo}", ApiLogHelper.T2LogName);
                    var tex = new T2CommunicationException(FunctionNo, esbmsg.ReturnCode, esbmsg.ErrorNo, esbmsg.ErrorInfo);
                    T2.ReleaseT2Esbmsg(esbmsg);
                    ExceptionHandler?.Invoke(tex);
                    return;
                }

                unpack = T2.GetT2UnPacker(esbmsg.MsgBody);

                if (esbmsg.ReturnCode != 0)
                {
                    // Columns in the reply win over the message fields: with no F_RETURN_CODE
                    // column and ReturnCode -1, code is -1.
                    var code = unpack.FindColIndex("F_RETURN_CODE") == -1 ? esbmsg.ReturnCode : unpack.GetInt("F_RETURN_CODE");
                    var msg = unpack.FindColIndex("F_RETURN_MSG") == -1 ? esbmsg.ErrorInfo : unpack.GetStr("F_RETURN_MSG");

                    var funcno = FunctionNo;
                    UcfContext.LogError($"{time}-{funcno}-{code}-{msg}", ApiLogHelper.T2LogName);

                    // Only the text changes; UfxException.Message still looks up the code, so for
                    // 750821 a configured entry replaces "WPF0001".
                    if (code == 750821 || code == 514105)
                    {
                        msg = "WPF0001";
                    }

                    var ex = new UfxException(code, msg);
                    ex.Buffer = unpack.PackerBuffer;

                    try
                    {
                        // For this function number, UnPackerHandler also receives the error reply,
                        // before ExceptionHandler.
                        if (FunctionNo == 362805)
                        {
                            UnPackerHandler?.Invoke(unpack);
                        }

                        ExceptionHandler?.Invoke(ex);
                    }
                    finally
                    {
                        // Release happens even if a handler throws; that exception then faults the
                        // task and reaches the continuation below.
                        T2.ReleaseT2UnPacker(unpack);
                        T2.ReleaseT2Esbmsg(esbmsg);
                    }
                    
                    return;
                }

                try
                {
                    // unpack is released straight after, so a handler that needs the data later
                    // takes it during the call, as CallAsyncAwait does with PackerBuffer.
                    UnPackerHandler?.Invoke(unpack);
                    ApiLogHelper.Log(time, FunctionNo, esbmsg.MsgBody, ApiLogHelper.T2LogName);
                }
                finally
                {
                    T2.ReleaseT2UnPacker(unpack);
                    T2.ReleaseT2Esbmsg(esbmsg);
                }

            }).ContinueWith(task =>
            {
                // Faults come from handler exceptions or from send errors other than
                // T2CommunicationException. ExceptionHandler then gets the AggregateException, and
                // if it throws here, the awaiting caller sees that exception.
                if (task.Status == TaskStatus.Faulted)
                {
                    UcfContext.LogException(task.Exception);
                    ExceptionHandler?.Invoke(task.Exception);
                }
            });
        }

        /// <summary>
        /// Calls the function and waits for it; the reply's result sets, or its error, come back
        /// in the result instead of through the handlers.
        /// </summary>
        public async Task<UfxResult> CallAsyncAwait()
        {
            var result = new UfxResult();
            // Both assignments replace any handlers already set on this instance.
            UnPackerHandler = unpacker => result.ResponseData = new UfxResponseData(unpacker.PackerBuffer);
            ExceptionHandler = ex =>
            {
                // The AggregateException passed from the continuation is neither type, so it gets
                // Reply.S_ERROR; for a UfxException, the message is the configured text when one
                // exists.
                result.ErrorCode = ex is UfxException ufx ? ufx.ExceptionCode : ex is T2CommunicationException t2 ? t2.ErrorNo : Reply.S_ERROR;
                result.ErrorMessage = ex.Message;
            };
            // result is filled once this returns, because the handlers run inside Call's awaited
            // work.
            await Call();
            return result;
        }

        /// <summary>
        /// 异步调用
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public int CallAsync(int requestId, OnReceivedEventHandler callback = null)
        {
            var pack = T2.GetT2Packer(2);

            try
            {
                pack.BeginPack();
                PackerHandler?.Invoke(pack);
                pack.EndPack();
            }
            catch (T2PackerException ex)
            {
                UcfContext.LogException(ex);
                T2.ReleaseT2Packer(pack);
                // Packing failures go to the shared error path with code -101, and the request id
                // is still returned.
                UfxCallback.HandleErrorResponse(-101, ex.Message, FunctionNo, requestId);
                return requestId;
            }

            var esbmsg = T2.GetT2Esbmsg(FunctionNo);
            esbmsg.MsgBody = pack.PackerBuffer;
            esbmsg.SystemNo = systemNo;
            // PacketID carries requestId so OnWritePack can read it back from the reply.
            esbmsg.PacketID = requestId;
            ESBHandler?.Invoke(esbmsg);
            var buffer = pack.PackerBuffer;
            T2.ReleaseT2Packer(pack);

            try
            {
                // The body is recorded under requestId before sending, so it is present before any
                // reply can be handled.
                UfxCallback.Requests.TryAdd(requestId, buffer);
                ApiLogHelper.Log(requestId, FunctionNo, buffer, "日志");
                // Without a caller callback, the reply goes to OnWritePack on this instance; the
                // timeout is fixed at 60000.
                T2.AsyncSend(esbmsg, callback ?? OnWritePack, 60000);
                DebugHelper.SendT2Message(esbmsg, requestId);
            }
            // 发送异常
            catch (T2CommunicationException ex)
            {
                UcfContext.LogException(ex, "日志");
                UfxCallback.HandleErrorResponse(-100, ex.Message, FunctionNo, requestId);
            }
            finally
            {
                T2.ReleaseT2Esbmsg(esbmsg);
            }

            return requestId;
        }

        private void OnWritePack(object sender, IT2ESBMessage esbmsg)
        {
            var requestId = esbmsg.PacketID;

            DebugHelper.SendT2Message(esbmsg, esbmsg.PacketID);

            var t2 = sender as IT2DataHandler;

            // Same short-body rule as Call, but reported through HandleErrorResponse with the
            // message's error number and text.
            if (esbmsg.MsgBody == null || esbmsg.MsgBody.Length < 20)
            {
                UcfContext.LogError($"{requestId}-{FunctionNo}-{esbmsg.ErrorNo}-{esbmsg.ErrorInfo}", ApiLogHelper.T2LogName);
                UfxCallback.HandleErrorResponse(esbmsg.ErrorNo, esbmsg.ErrorInfo, FunctionNo, requestId);
                return;
            }

            if (esbmsg.ReturnCode != 0)
            {
                var unpack = t2.GetT2UnPacker(esbmsg.MsgBody);

                // Missing columns fall back to -99 and a default text.
                var code = unpack.GetInt("F_RETURN_CODE", -99);
                var msg = unpack.GetStr("F_RETURN_MSG", "网络异常,请退出重登!");
                var type = unpack.GetStr("F_ERROR_TYPE", "");

                UcfContext.LogError($"{requestId}-{FunctionNo}-{code}-{msg}-{type}", ApiLogHelper.T2LogName);

                if (code == 750821 || code == 514105)
                {
                    msg = "WPF0001";
                }

                UfxCallback.HandleErrorResponse(code, msg, FunctionNo, requestId);
                t2.ReleaseT2UnPacker(unpack);
                return;
            }

            // Good replies are not unpacked here; the raw body is queued with this instance's
            // FunctionNo and EntrustKey for the consumer task.
            _callbackInfos.Add(new CallBackInfo()
            {
                FunctionNo = FunctionNo,
                RequestId = requestId,
                Buffer = esbmsg.MsgBody,
                EntrustKey = EntrustKey,
                DataHandler = t2
            });

            ApiLogHelper.Log(requestId, FunctionNo, esbmsg.MsgBody, ApiLogHelper.T2LogName);
        }
    }
}
