/*
 * Keeps a symbol of type T together with a multicast NotifyEventHandler list. Observers are added
 * and removed from the list, and Publish passes an operation and a message to every one of them.
 */
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Bribebex.PTrade.SmartInvest
{
    public class OperationAggregate<T>
    {
        /// <summary>
        /// 通知事件
        /// </summary>
        public NotifyEventHandler NotifyEvent;
        T _symbol;

        /// <summary>
        /// 证券代码
        /// </summary>
        public T Symbol
        {
            get { return _symbol; }
            set { _symbol = value; }
        }
  
        /// <summary>
        /// 构造函数
        /// </summary>
        public OperationAggregate(T symbol)
        {

            this.Symbol = symbol;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public OperationAggregate(T symbol, AIRobotOperation o)
        {
            this.Symbol = symbol;
        }

        /// <summary>
        /// 添加观察者
        /// </summary>
        public void AddObserver(NotifyEventHandler ob)
        {
            // Adding the same handler twice makes it run twice per Publish; each removal takes
            // away one instance.
            this.NotifyEvent += ob;
        }

        /// <summary>
        /// 移除观察者
        /// </summary>
        public void RemoveObserver(NotifyEventHandler ob)
        {
            this.NotifyEvent -= ob;
        }

        /// <summary>
        /// 向观察者发布消息
        /// </summary>
        public void Publish(AIRobotOperation o, object message)
        {
            if (NotifyEvent != null)
            {
                NotifyEvent(o, message);
            }
        }
    }
}
