/*
 * Holds one row of an agreed-return rule query result as a bindable object: a numeric rule id, its
 * name, a one-char status, ChkValue and PositionStr. Every property reads and writes through
 * BindableBase's GetValue and SetValue, passing a lambda that names the property itself.
 */
namespace Bribebex.TradeApi
{
    using Bribebex.WPF.Core;

    public class MarginCompactRuleQryResponse : BindableBase, IResponse
    {
        public int RuleId // 约定归还规则编号
        {
            get
            {
                return this.GetValue(() => this.RuleId);
            }
            set
            {
                this.SetValue(() => this.RuleId, value);
            }
        }

        public string RuleName // 约定归还规则名称
        {
            get
            {
                return this.GetValue(() => this.RuleName);
            }
            set
            {
                this.SetValue(() => this.RuleName, value);
            }
        }

        /// <summary>
        /// The rule status is one char, so it holds a single-character code; this class assigns no
        /// meaning to any particular value.
        /// </summary>
        public char Status // 规则状态
        {
            get
            {
                return this.GetValue(() => this.Status);
            }
            set
            {
                this.SetValue(() => this.Status, value);
            }
        }

        /// <summary>
        /// ChkValue is an int with no field comment, stored and read the same way as the other
        /// fields.
        /// </summary>
        public int ChkValue
        {
            get
            {
                return this.GetValue(() => this.ChkValue);
            }
            set
            {
                this.SetValue(() => this.ChkValue, value);
            }
        }

        public string PositionStr
        {
            get
            {
                return this.GetValue(() => this.PositionStr);
            }
            set
            {
                this.SetValue(() => this.PositionStr, value);
            }
        }
    }
}
