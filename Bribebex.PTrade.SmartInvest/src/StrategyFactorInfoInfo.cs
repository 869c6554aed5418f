/*
 * Defines a list wrapper and the per-factor summary it holds: user and factor ids, factor name,
 * and creation and update times. Neither class has a constructor, so factor_list and every string
 * start null. The times are kept as raw strings with no parsing.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 扩展选股属性
    /// </summary>
    public class StrategyFactorInfoList
    {
        private List<StrategyFactorInfo> factorList;

        /// <summary>
        /// 策略列表
        /// </summary>
        public List<StrategyFactorInfo> factor_list
        {
            // The getter returns the stored list itself, so changes made through it show up in
            // this object.
            get { return this.factorList; }
            set { this.factorList = value; }
        }
    }

    /// <summary>
    /// 扩展选股属性
    /// </summary>
    public class StrategyFactorInfo
    {
        private string userId;

        /// <summary>
        /// 用户编号
        /// </summary>
        public string user_id
        {
            get { return this.userId; }
            set { this.userId = value; }
        }

        private string factorId;

        /// <summary>
        /// 扩展选股因子编号
        /// </summary>
        public string factor_id
        {
            get { return this.factorId; }
            set { this.factorId = value; }
        }

        private string factorName;

        /// <summary>
        /// 扩展选股因子名称
        /// </summary>
        public string factor_name
        {
            get { return this.factorName; }
            set { this.factorName = value; }
        }

        private string createTime;

        /// <summary>
        /// 创建时间
        /// </summary>
        public string create_time
        {
            // No date format is checked; any text, empty included, is stored as given.
            get { return this.createTime; }
            set { this.createTime = value; }
        }

        private string updateTime;

        /// <summary>
        /// 最近更新时间
        /// </summary>
        public string update_time
        {
            get { return this.updateTime; }
            set { this.updateTime = value; }
        }
    }
}
