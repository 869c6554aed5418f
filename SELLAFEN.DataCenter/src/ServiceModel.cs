using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace SELLAFEN.DataCenter.ServiceModel
{
    /// <summary>
    /// A query that a module routes up to its host: the host adds the answers to Result and sets
    /// QueryEvent, on which the module waits.
    /// </summary>
    public class QueryEventArgs<TRequest, TResponse> : RoutedEventArgs
    {
        public QueryEventArgs(RoutedEvent routedEvent, TRequest request)
            : base(routedEvent)
        {
            Request = request;
            Result = new List<TResponse>();
            QueryEvent = new ManualResetEvent(false);
        }

        public TRequest Request { get; private set; }

        public List<TResponse> Result { get; private set; }

        public ManualResetEvent QueryEvent { get; private set; }
    }
}
