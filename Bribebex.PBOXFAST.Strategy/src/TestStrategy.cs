/*
 * A placeholder strategy that shows two numeric parameters and a switch for the second in the
 * settings UI but never triggers. Verify returns false for any snapshot, even within trading time,
 * and only buy actions are permitted.
 */
using System.ComponentModel;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>
    /// 测试策略
    /// </summary>
    public class TestStrategy : Strategy
    {
        /// <summary>
        /// 字段1
        /// </summary>
        private double param_1;

        /// <summary>
        /// 参数1
        /// </summary>
        [DisplayName("参数一")]
        public double Param1
        {
            get { return param_1; }
            set { param_1 = value; }
        }

        /// <summary>
        /// 是否启用参数2
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// 是否启用参数2
        /// </summary>
        [DisplayName("是否启用参数二")]
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        /// <summary>
        /// 字段2
        /// </summary>
        private double param_2;

        /// <summary>
        /// 参数2
        /// </summary>
        [DisplayName("参数二"), Category("IsEnabled")]
        public double Param2
        {
            // Param2 carries the category IsEnabled, the name of the bool property above; Verify
            // reads neither value.
            get { return param_2; }
            set { param_2 = value; }
        }

        /// <summary>
        /// 初始化(尽量在该函数里初始化变量,而不是构造函数)
        /// </summary>
        protected override void Initialize()
        {
            AllowActionType = ActionType.Buy;
        }

        /// <summary>
        /// 数据校验
        /// </summary>
        /// <param name="snapshot">股票行情：系统实时传递</param>
        /// <returns>true：触发策略；false：不触发策略</returns>
        public override bool Verify(QuoteSnapshot snapshot, NodeType nodeType)
        {
            // No quote, node or time check is made, so ProvideValue on this strategy always yields
            // false.
            return false;
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <returns>新的实例</returns>
        public override object Clone()
        {
            // The copy is built through the constructor only, so Initialize sets its
            // AllowActionType to Buy and no property is carried over from this instance.
            return new TestStrategy();
        }

    }
}
