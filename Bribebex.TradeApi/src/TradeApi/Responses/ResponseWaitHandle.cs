/*
 * Pairs an auto-reset wait event with the state of one synchronous request: its id, several result
 * values, a pending flag and a Reply. One thread blocks in WaitOne while another fills in the
 * fields and signals. If the wait times out, the current Reply is marked with a timeout error.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;
using Bribebex.TradeApi;

namespace TradeApi.Responses
{
    /// <summary>
    /// 请求同步事件类
    /// 
    /// 请求返回值在此类内
    /// 
    /// </summary>
    /// <seealso cref="System.Threading.EventWaitHandle" />
    internal class ResponseWaitHandle : EventWaitHandle
    {
        /// <summary>
        /// Starts unsignaled in auto-reset mode, so each Set releases one waiter and then clears. A
        /// Set that comes before anyone waits stays latched until the next WaitOne.
        /// </summary>
        public ResponseWaitHandle() : base(false, EventResetMode.AutoReset)
        {
            SetIsPending(false);
            // Ensures a Reply exists from the start, so WaitOne can record a timeout even if no
            // response was ever set.
            SetResponse(new Reply());
        }

        /**
         * 与此请求关联的请求ID
         */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResponseWaitHandle(int i) : this()
        {
            SetRequestId(i);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Boolean WaitOne(Int32 i)
        {
            Boolean o = base.WaitOne(i);
            if (!o)
            {//超时了
                // The error goes on whichever Reply is current at that moment. A later Set after
                // this timeout stays latched and satisfies the next wait at once.
                reply.SetError(ReplyDetail.API_SYNC_REPLY_TIMEOUT);
            }
            return o;

        }

        public int GetRequestId()
        {
            return requestId;
        }

        private void SetRequestId(int i)
        {
            this.requestId = i;
        }

        public int GetResultCode()
        {
            return serialNo;
        }

        public void SetResultCode(int i)
        {
            this.serialNo = i;
        }

        public int GetSequence()
        {
            return orderRef;
        }

        public void SetSequence(int i)
        {
            this.orderRef = i;
        }

        public string GetLabel()
        {
            return orderId;
        }

        public void SetLabel(string i)
        {
            this.orderId = i;
        }

        public Boolean GetIsPending()
        {
            return wait;
        }

        /**
         * @see GetIsPending
         */
        public void SetIsPending(Boolean i)
        {
            this.wait = i;
        }

        public Reply GetResponse()
        {
            return reply;
        }

        public void SetResponse(Reply i)
        {
            this.reply = i;
        }

        private int requestId;

        private int serialNo;

        private int orderRef;

        private string orderId;

        private Boolean wait;
        private Reply reply;
    }
}
