/*
 * Holds the values a confirmation prompt shows (a flag, an initial date, a code number and a
 * remark) as bindable properties kept in the base class's GetValue/SetValue store, and offers two
 * commands that close the view. The commands differ only in the bool they pass to TryClose, and
 * none of the properties carry logic of their own.
 */
using System;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// 穿透式审批提示
    /// </summary>
    public class DirectAuditNoticeViewModel : Plugin
    {
        /// <summary>
        /// 确认标识
        /// </summary>
        public char OpFlag
        {
            get { return GetValue(() => OpFlag); }
            set { SetValue(() => OpFlag, value); }
        }

        /// <summary>
        /// 初始日期
        /// </summary>
        public int InitDate
        {
            get { return GetValue(() => InitDate); }
            set { SetValue(() => InitDate, value); }
        }

        /// <summary>
        /// 穿透码
        /// </summary>
        public int DirectNo
        {
            get { return GetValue(() => DirectNo); }
            set { SetValue(() => DirectNo, value); }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DirectAuditNoticeViewModel()
        {
            // Remark starts as an empty string, so reading it before any caller assigns it gives
            // empty text; the other three properties are left to whatever the base store returns
            // when never set.
            Remark = String.Empty;
        }

        /// <summary>
        /// 是
        /// </summary>
        public DelegateCommand YesCommand
        {
            get
            {
                // The getter builds a new command on every read, so each binding that asks for
                // YesCommand gets its own instance; its action only closes with true.
                return new DelegateCommand(() =>
                {
                    TryClose(true);
                });
            }
        }

        /// <summary>
        /// 否
        /// </summary>
        public DelegateCommand NoCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Same shape as YesCommand, but it passes false, which is the only thing
                    // telling the two answers apart.
                    TryClose(false);
                });
            }
        }
    }
}
