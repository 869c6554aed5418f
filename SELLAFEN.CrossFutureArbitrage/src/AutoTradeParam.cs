using System;
using System.Collections.Concurrent;
using Newtonsoft.Json;
namespace SELLAFEN.CrossFutureArbitrage
{
    /// <summary>
    /// 用于决定交易的通过条件，全部满足条件即自动交易
    /// </summary>
    [Serializable]
    public class AutoTradeParam:Setting
    {
        /// <summary>
        /// 描述
        /// </summary>
        public string BuildOrClose
        {
            get { return GetValue(() => BuildOrClose); }
            set { SetValue(() => BuildOrClose, value); }
        }
        
        /// <summary>
        /// 策略差开平小数
        /// </summary>
        public double Basis
        {
            get { return GetValue(() => Basis); }
            set { SetValue(() => Basis, value); }
        }

        /// <summary>
        /// 目标手数
        /// </summary>
        public int TargetNum
        {
            get { return GetValue(() => TargetNum); }
            set
            {
                SetValue(() => TargetNum, value);
                Refresh();
            }
        }

        /// <summary>
        /// 已委托手数
        /// </summary>
        public int EntrustedNum
        {
            get { return GetValue(() => EntrustedNum); }
            set
            {
                SetValue(() => EntrustedNum, value);
                Refresh();
            }
        }

        /// <summary>
        /// 交易倍数
        /// </summary>
        public int Multiplier
        {
            get { return GetValue(() => Multiplier); }
            set { SetValue(() => Multiplier, value); }
        }

        /// <summary>
        /// 待委托手数
        /// </summary>
        public int ToDoNum
        {
            get { return GetValue(() => ToDoNum); }
            set { SetValue(() => ToDoNum, value); }
        }
        
        /// <summary>
        /// 统一刷新未定委托量
        /// </summary>
        private void Refresh()
        {
            // Remaining lots are target minus placed: target 10 with 4 placed gives 6. There is no
            // lower bound, so placing more than the target gives a negative value.
            ToDoNum = TargetNum - EntrustedNum;
        }

    }
}
