using TORREBEX.Log;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 事件类
    /// </summary>
    public class BatchEvent
    {
        /// <summary>
        /// 事件
        /// </summary>
        public System.Threading.AutoResetEvent EventHandle { get; set; }

        /// <summary>
        /// 等待计数
        /// </summary>
        public int WaitCount = 1;
    }

 }
