using System;

namespace Bribebex.PTrade.Shell.Models
{
    public class RPAWindowMessageInfo
    {
        /// <summary>
        /// 脚本运行状态
        /// 1为运行  2为未运行
        /// </summary>
        public Int32 IsRunRPA { get; set; }
    }
}
