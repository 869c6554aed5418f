/*
 * Holds two portfolio trading options, a limit handling mode and an entrust interval, with
 * defaults set in the constructor and a Clone that copies both into a new instance.
 */
using System;

namespace SELLAFEN.AlphaTrade
{
    /// <summary>
    /// 组合交易其它设置
    /// </summary>
    public class ATPortfolioOtherSetting : Setting, ICloneable
    {
        public ATPortfolioOtherSetting()
            : base()
        {
            // Every new instance, including one made by Clone, starts from these defaults before
            // any assignment overwrites them.
            LimitHandleMode = LimitHandleMode.指令不处理;
            EntrustInterval = 5;
        }

        public LimitHandleMode LimitHandleMode
        {
            get { return GetValue(() => LimitHandleMode); }
            set { SetValue(() => LimitHandleMode, value); }
        }

        public int EntrustInterval
        {
            get { return GetValue(() => EntrustInterval); }
            set { SetValue(() => EntrustInterval, value); }
        }

        public object Clone()
        {
            ATPortfolioOtherSetting other = new ATPortfolioOtherSetting();
            other.LimitHandleMode = LimitHandleMode;
            other.EntrustInterval = EntrustInterval;
            return other;
        }
    }
}
