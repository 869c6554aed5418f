/*
 * Groups the data for one custom stock-selection factor: owner and factor ids, factor name, chosen
 * model ids, and a custom strategy id and name. It also holds three nested setting objects for
 * strategy, risk and entrust. The constructor creates an empty model id list and fresh nested
 * objects, so a new instance can be filled in without null checks. Setters accept null and replace
 * these objects outright.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 扩展投资详细信息
    /// </summary>
    public class StrategyFactorDetailInfo
    {
        public StrategyFactorDetailInfo()
        {
            // The list starts empty rather than null so callers can add model ids directly;
            // duplicates are not filtered.
            this.model_id_list = new List<string>();
            this.strategy = new StrategyStrategyDetailInfo();
            this.risk = new StrategyRiskDetailInfo();
            // The new StrategyEntrustDetailInfo brings its own starting reference prices and
            // ratios from its constructor.
            this.entrust = new StrategyEntrustDetailInfo();
        }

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

        private List<string> modelIdList;

        /// <summary>
        /// 模型编号
        /// </summary>
        public List<string> model_id_list
        {
            // The getter returns the stored list itself, so adding to it changes this object.
            get { return this.modelIdList; }
            set { this.modelIdList = value; }
        }

        private string customStrategyId;

        /// <summary>
        /// 自定义策略编号
        /// </summary>
        public string custom_strategy_id
        {
            get { return this.customStrategyId; }
            set { this.customStrategyId = value; }
        }

        private string customStrategyName;

        /// <summary>
        /// 自定义策略名称
        /// </summary>
        public string custom_strategy_name
        {
            get { return this.customStrategyName; }
            set { this.customStrategyName = value; }
        }

        private StrategyStrategyDetailInfo strategyDetail;

        /// <summary>
        /// 策略
        /// </summary>
        public StrategyStrategyDetailInfo strategy
        {
            // Assigning null here drops the constructor-made object, and later reads return null.
            get { return this.strategyDetail; }
            set { this.strategyDetail = value; }
        }

        private StrategyRiskDetailInfo riskDetail;

        /// <summary>
        /// 风险
        /// </summary>
        public StrategyRiskDetailInfo risk
        {
            get { return this.riskDetail; }
            set { this.riskDetail = value; }
        }

        private StrategyEntrustDetailInfo entrustDetail;

        /// <summary>
        /// 委托
        /// </summary>
        public StrategyEntrustDetailInfo entrust
        {
            get { return this.entrustDetail; }
            set { this.entrustDetail = value; }
        }
    }
}
