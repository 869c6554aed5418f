/*
 * Holds one futures leg of an arbitrage order: contract, quote choice, contract specs, order
 * direction and price, target and dealt quantities, and the order responses collected for it.
 * Update rebuilds DealAmount from those responses, so the dealt figure reflects whatever responses
 * are in the dictionary when Update is called. Every property except WithdrawInfo is stored
 * through the Setting base's GetValue/SetValue.
 */
using SELLAFEN.Common;
using SELLAFEN.DataCenter;
using System.Collections.Generic;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class CF_DealTargetFutu : Setting
    {
        /// <summary>
        /// 要撤销的通道
        /// </summary>
        public WithdrawInfo WithdrawInfo { get; set; }
        /// <summary>
        /// 期货合约
        /// </summary>
        public string FutuContract
        {
            get
            {
                return GetValue(() => FutuContract);
            }
            set
            {
                SetValue(() => FutuContract, value);
            }
        }
        
        /// <summary>
        /// 现货市场
        /// </summary>
        public string Market
        {
            get
            {
                return GetValue(() => Market);
            }
            set
            {
                SetValue(() => Market, value);
            }
        }
        /// <summary>
        /// 盘口名称
        /// </summary>
        public FutureHandicap Handicap
        {
            get
            {
                return GetValue(() => Handicap);
            }
            set
            {
                SetValue(() => Handicap, value);
            }
        }
        /// <summary>
        /// 盘口偏移量
        /// </summary>
        public int HandicapOffset
        {
            get
            {
                return GetValue(() => HandicapOffset);
            }
            set
            {
                SetValue(() => HandicapOffset, value);
            }
        }
        /// <summary>
        /// 最小报价单位
        /// </summary>
        public double PriceTick
        {
            get
            {
                return GetValue(() => PriceTick);
            }
            set
            {
                SetValue(() => PriceTick, value);
            }
        }
        /// <summary>
        /// 标的乘数
        /// </summary>
        public int Multiplier
        {
            get
            {
                return GetValue(() => Multiplier);
            }
            set
            {
                SetValue(() => Multiplier, value);
            }
        }
        /// <summary>
        /// 委托方向
        /// </summary>
        public FutureDirections EntrustDirection
        {
            get
            {
                return GetValue(() => EntrustDirection);
            }
            set
            {
                SetValue(() => EntrustDirection, value);
            }
        }
        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice
        {
            get
            {
                return GetValue(() => EntrustPrice);
            }
            set
            {
                SetValue(() => EntrustPrice, value);
            }
        }
        /// <summary>
        /// 目标成交数量
        /// </summary>
        public int TargetDealAmount
        {
            // The target quantity is only stored here; this class never compares it with
            // DealAmount.
            get
            {
                return GetValue(() => TargetDealAmount);
            }
            set
            {
                SetValue(() => TargetDealAmount, value);
            }
        }
        /// <summary>
        /// 账户编号
        /// </summary>
        public string AccountID
        {
            get
            {
                return GetValue(() => AccountID);
            }
            set
            {
                SetValue(() => AccountID, value);
            }
        }
        /// <summary>
        /// 成交数量
        /// </summary>
        public int DealAmount
        {
            get
            {
                return GetValue(() => DealAmount);
            }
            set
            {
                SetValue(() => DealAmount, value);
            }
        }
        /// <summary>
        /// 委托响应，主要用于查询该委托份数
        /// </summary>
        public Dictionary<string, CF_FutureEntrustInfo> Responses
        {
            // The constructor creates an empty dictionary, but the setter accepts any replacement,
            // and Update reads whichever dictionary is current.
            get
            {
                return GetValue(() => Responses);
            }
            set
            {
                SetValue(() => Responses, value);
            }
        }
        /// <summary>
        /// 更新成交数量
        /// </summary>
        public void Update()
        {
            // The total is reset to zero first so it is rebuilt from scratch rather than added
            // onto the previous sum. With responses whose business amounts are 3 and 5, DealAmount
            // ends at 8; an empty dictionary leaves it at 0.
            DealAmount = 0;
            foreach (var value in Responses.Values)
            {
                // Each response's BusinessAmount is added in turn, so DealAmount is written once
                // per entry. An entry whose response is null throws here.
                DealAmount += value.response.BusinessAmount;
            }
        }
        public CF_DealTargetFutu()
        {
            // Responses starts empty so that Update can run before any response is recorded.
            Responses = new Dictionary<string, CF_FutureEntrustInfo>();
        }
    }
}
