/*
 * Holds one reverse repo entry for display, with nothing computed, checked or converted. Every
 * property stores and reads its value through the BindableBase GetValue and SetValue helpers,
 * keyed by a lambda that names the property itself. Storage and any change handling therefore live
 * in the base class, not in fields declared here.
 */
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class ReverseRepoInfo : BindableBase
    {
        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set
            {
                SetValue(() => ExchangeType, value);
            }
        }

        /// <summary>
        /// 逆回购代码
        /// </summary>
        public string RepoCode
        {
            get { return GetValue(() => RepoCode); }
            set
            {
                SetValue(() => RepoCode, value);
            }
        }

        /// <summary>
        /// 逆回购名称
        /// </summary>
        public string RepoName
        {
            get { return GetValue(() => RepoName); }
            set
            {
                SetValue(() => RepoName, value);
            }
        }

        /// <summary>
        /// 余额
        /// </summary>
        public long RepoBalance
        {
            // A whole-number long, so any fractional amount has to be scaled or rounded by whoever
            // fills it.
            get { return GetValue(() => RepoBalance); }
            set
            {
                SetValue(() => RepoBalance, value);
            }
        }

        /// <summary>
        /// 月利
        /// </summary>
        public double MPercent
        {
            // Stored as a raw double with no range check, and nothing here shows whether it holds
            // a fraction or a percentage figure.
            get { return GetValue(() => MPercent); }
            set
            {
                SetValue(() => MPercent, value);
            }
        }

        /// <summary>
        /// 余额最大占用天数
        /// </summary>
        public int BalanceOccupyDays
        {
            // A plain int with no bound, so zero or negative day counts are accepted as given.
            get { return GetValue(() => BalanceOccupyDays); }
            set
            {
                SetValue(() => BalanceOccupyDays, value);
            }
        }

        /// <summary>
        /// 最近可用日期
        /// </summary>
        public DateTime BalanceAvailableDate
        {
            // A DateTime set by the caller; this class never derives it from BalanceOccupyDays.
            get { return GetValue(() => BalanceAvailableDate); }
            set
            {
                SetValue(() => BalanceAvailableDate, value);
            }
        }
    }
}
