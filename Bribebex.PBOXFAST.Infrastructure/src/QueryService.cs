/*
 * Shared base for user queries that folds overlapping Query calls into one running request. A call
 * made while a request runs only flags a refresh and, if asked to wait, blocks on the event until
 * that request ends. The running call then runs AsyncQuery a second time before it records the
 * outcome and releases the waiters.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public abstract class QueryService : IQueryService
    {
        public QueryService(IUser user)
        {
            this.User = user;
        }
        public async Task<Reply> Query(bool wait = true)
        {
            if (_started)
            {
                _refreshed = true;
                if (wait)
                    await Task.Run(new Action(WaitForResult));
                // Callers that join get _result, which holds only the error number and text of the
                // last finished run, not its position data.
                return _result;
            }
            _started = true;
            _resetEvent.Reset();
            var reply = await AsyncQuery();
            _started = false;
            if (_refreshed)
            {
                reply = await AsyncQuery();
                _refreshed = false;
            }
            _result.SetError(reply.ErrorNo, reply.ErrorInfo);
            _resetEvent.Set();
            return reply;
        }
        protected abstract Func<Task<Reply>> AsyncQuery { get; }
        private void WaitForResult()
        {
            // The running query resets the event as it starts, so a waiter that joins it is released
            // when it finishes, however late the waiter gets here.
            _resetEvent.WaitOne();
        }
        protected IUser User { get; private set; }
        private bool _started;
        private bool _refreshed;
        private Reply _result = new Reply();
        private ManualResetEvent _resetEvent = new ManualResetEvent(false);
    }
}
