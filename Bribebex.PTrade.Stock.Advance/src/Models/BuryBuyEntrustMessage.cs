/*
 * Wraps one BuryBuyEntrustInfo in a MessageBase-derived message together with a flag, so the order
 * row and that switch travel as one object.
 */
using Bribebex.PBOXFAST.Infrastructure;
using System;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class BuryBuyEntrustMessage : MessageBase
    {
        #region 变量定义
        private BuryBuyEntrustInfo mBuryBuyEntrustInfo = null;
        private Boolean mSign;
        #endregion

        #region Property

        /// <summary>
        /// 埋伏买入委托信息
        /// </summary>
        public BuryBuyEntrustInfo BuryBuyEntrustInfo
        {
            get { return mBuryBuyEntrustInfo; }
            set { mBuryBuyEntrustInfo = value; }
        }

        /// <summary>
        /// 主界面刷新信息的开关
        /// </summary>
        public Boolean IsOpened
        {
            // Reads and writes the field mSign; the name differs, but there is no other state
            // behind it.
            get { return mSign; }
            set { mSign = value; }
        }

        #endregion
    }
}
