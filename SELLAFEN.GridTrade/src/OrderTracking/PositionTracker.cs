/*
 * Sorts fills for one trigger into a forward manager and a reverse manager according to trigger
 * type and order side, and records which fill keys it follows. From the two managers it derives
 * how many reverse lots to place and the net filled quantity. Initialize must run first, because
 * it creates the key set and both managers.
 */
using SELLAFEN;
using SELLAFEN.GridTrade;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OrderTracking
{
    /// <summary>
    /// 订阅成交会话数据
    /// </summary>
    class PositionTracker
    {
        /// <summary>
        /// 当前正在使用的成交回报数据
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private HashSet<string> RecordedKeys { get; set; }

        /// <summary>
        /// 顺向单委托集合
        /// </summary>
        private ResponseManger GetForwardManager() => forwardManager;
        /// <summary>
        /// These private getter and setter pairs wrap plain fields that are used only inside this
        /// class.
        /// </summary>
        private void SetForwardManager(ResponseManger value) => forwardManager = value;
        private ResponseManger forwardManager = default(ResponseManger);

        /// <summary>
        /// 反向单委托集合
        /// </summary>
        private ResponseManger GetReverseManager() => reverseManager;
        private void SetReverseManager(ResponseManger value) => reverseManager = value;
        private ResponseManger reverseManager = default(ResponseManger);

        /// <summary>
        /// 触发类型（High表示高线触发）
        /// </summary>
        private TriggersType GetTriggerType() => triggerType;
        private void SetTriggerType(TriggersType value) => triggerType = value;
        private TriggersType triggerType = default(TriggersType);

        /// <summary>
        /// 反向单总手数
        /// </summary>
        private double ReverseAmount { get; set; }

        /// <summary>
        /// 只创建成交回报实例
        /// </summary>
        public void Initialize(TriggersType type, double reverseAmount)
        {
            // Calling this again discards all recorded keys and fills.
            RecordedKeys = new HashSet<string>();
            SetTriggerType(type);
            ReverseAmount = reverseAmount;
            SetForwardManager(new ResponseManger());
            SetReverseManager(new ResponseManger());
        }

        /// <summary>
        /// 添加回报成交信息
        /// </summary>
        /// <param name="key"></param>
        public void RecordKey(string key)
        {
            // Because HashSet ignores duplicates, recording the same key twice has no effect.
            RecordedKeys.Add(key);
        }

        /// <summary>
        /// 成交处理
        /// </summary>
        /// <param name="response"></param>
        public void RouteResponse(QueryResponse response)
        {
            bool isForward = false;
            // Forward means a Buy on a High trigger or a Sell on a Low trigger. Any other
            // combination, including other trigger types, goes to the reverse manager.
            if (GetTriggerType() == TriggersType.High && response.EntrustBS == EntrustBS.Buy)
            {
                isForward = true;
            }
            else if (GetTriggerType() == TriggersType.Low && response.EntrustBS == EntrustBS.Sell)
            {
                isForward = true;
            }

            if (isForward)
                GetForwardManager().UpdateResponse(response);
            else
                GetReverseManager().UpdateResponse(response);
        }


        /// <summary>
        /// 是否订阅有此成交编号的数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool IsKeyRecorded(string key)
        {
            if (RecordedKeys.Contains(key))
                return true;
            return false;
        }

        /// <summary>
        /// 计算新下反向挂单手数 isOpen：true标识开平，false标识平仓
        /// </summary>
        public double CalculatePendingAmount(bool isOpen)
        {
            if (isOpen)
            {
                // Not clamped, so the result can be negative. For example, ReverseAmount 10,
                // forward entrusted 2, forward filled 3 and reverse filled 1 give 10 − 2 − 3 + 1 =
                // 6.
                return (ReverseAmount - GetForwardManager().ActualEntrustAmount) - GetForwardManager().BusinessAmount + (GetReverseManager().BusinessAmount);
            }
            else
            {
                // Forward fills minus reverse entrusted minus reverse filled, floored at zero. For
                // example, 5 − 2 − 1 = 2, while 1 − 2 − 0 = −1 returns 0.
                int pending = ((GetForwardManager().BusinessAmount - GetReverseManager().ActualEntrustAmount) - GetReverseManager().BusinessAmount);
                return pending > 0 ? Convert.ToDouble(pending) : 0;
            }
        }

        /// <summary>
        /// 反向成交差量
        /// </summary>
        public int GetNetBusinessAmount()
        {
            // Forward fills minus reverse fills; the result is negative when reverse fills exceed
            // forward fills.
            return GetForwardManager().BusinessAmount - GetReverseManager().BusinessAmount;
        }
    }
}
