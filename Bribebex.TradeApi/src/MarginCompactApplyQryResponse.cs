/*
 * Holds one row of a margin compact query result as a bindable object, so a view can show and
 * update it. Each property stores and reads its value through the GetValue and SetValue methods
 * inherited from BindableBase, passing a lambda that names the property itself. Quantities are
 * int, money and interest are double, dates are plain int, and the compact type and extension
 * status are single chars. IsChecked and PositionStr sit alongside the trade fields.
 */
namespace Bribebex.TradeApi
{
    using Bribebex.WPF.Core;

    /// <summary>
    /// Inheriting BindableBase supplies the value storage used by every property below.
    /// Implementing IResponse lets this row be handed to any code that takes an IResponse.
    /// </summary>
    public class MarginCompactApplyQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// IsChecked has no field comment and no counterpart among the other trade fields. It is a
        /// plain bool that a bound view can read and write like any other property here.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                // The lambda reads this same property. So the getter depends on GetValue using the
                // lambda only to identify the property, because evaluating it would call this
                // getter again. A copied property must have both lambdas renamed, or it will keep
                // addressing the old property.
                return this.GetValue(() => this.IsChecked);
            }
            set
            {
                this.SetValue(() => this.IsChecked, value);
            }
        }

        /// <summary>
        /// The opening date and the agreed return date below are int, not DateTime. This class does
        /// not check their encoding, so any comparison or formatting must follow whatever layout
        /// the values arrive in.
        /// </summary>
        public int OpenDate // 开仓日期
        {
            get
            {
                return this.GetValue(() => this.OpenDate);
            }
            set
            {
                this.SetValue(() => this.OpenDate, value);
            }
        }

        public int RetEndDate // 约定归还日期
        {
            get
            {
                return this.GetValue(() => this.RetEndDate);
            }
            set
            {
                this.SetValue(() => this.RetEndDate, value);
            }
        }

        /// <summary>
        /// The compact type is stored as a single char. A code longer than one character cannot be
        /// held here, and the meaning of each char value is not defined in this class.
        /// </summary>
        public char CompactType // 合约类型
        {
            get
            {
                return this.GetValue(() => this.CompactType);
            }
            set
            {
                this.SetValue(() => this.CompactType, value);
            }
        }

        public string StockCode // 证券代码
        {
            get
            {
                return this.GetValue(() => this.StockCode);
            }
            set
            {
                this.SetValue(() => this.StockCode, value);
            }
        }

        public string StockName // 证券名称
        {
            get
            {
                return this.GetValue(() => this.StockName);
            }
            set
            {
                this.SetValue(() => this.StockName, value);
            }
        }

        /// <summary>
        /// Money fields are double, so sums can pick up binary rounding; for example, 0.1 + 0.2
        /// gives 0.30000000000000004. Round before comparing or displaying totals such as the
        /// repaid or today-repaid balances.
        /// </summary>
        public double EntrustBalance // 委托金额
        {
            get
            {
                return this.GetValue(() => this.EntrustBalance);
            }
            set
            {
                this.SetValue(() => this.EntrustBalance, value);
            }
        }

        /// <summary>
        /// Executed and repaid quantities are int while their matching amounts are double.
        /// Arithmetic that mixes the two, such as 100 * 10.5, is promoted to double and yields
        /// 1050.0.
        /// </summary>
        public int BusinessAmount // 成交数量
        {
            get
            {
                return this.GetValue(() => this.BusinessAmount);
            }
            set
            {
                this.SetValue(() => this.BusinessAmount, value);
            }
        }

        public double BusinessBalance // 成交金额
        {
            get
            {
                return this.GetValue(() => this.BusinessBalance);
            }
            set
            {
                this.SetValue(() => this.BusinessBalance, value);
            }
        }

        public int RepaidAmount // 已还数量
        {
            get
            {
                return this.GetValue(() => this.RepaidAmount);
            }
            set
            {
                this.SetValue(() => this.RepaidAmount, value);
            }
        }

        public double RepaidBalance // 已还金额
        {
            get
            {
                return this.GetValue(() => this.RepaidBalance);
            }
            set
            {
                this.SetValue(() => this.RepaidBalance, value);
            }
        }

        public double RepaidInterest // 已还利息
        {
            get
            {
                return this.GetValue(() => this.RepaidInterest);
            }
            set
            {
                this.SetValue(() => this.RepaidInterest, value);
            }
        }

        public double TodayRepaidBalance // 当日已还金额
        {
            get
            {
                return this.GetValue(() => this.TodayRepaidBalance);
            }
            set
            {
                this.SetValue(() => this.TodayRepaidBalance, value);
            }
        }

        public double RealCompactBalance // 实际合约金额
        {
            get
            {
                return this.GetValue(() => this.RealCompactBalance);
            }
            set
            {
                this.SetValue(() => this.RealCompactBalance, value);
            }
        }

        public double RealCompactInterest // 实际合约利息
        {
            get
            {
                return this.GetValue(() => this.RealCompactInterest);
            }
            set
            {
                this.SetValue(() => this.RealCompactInterest, value);
            }
        }

        public string ExchangeType // 交易市场
        {
            get
            {
                return this.GetValue(() => this.ExchangeType);
            }
            set
            {
                this.SetValue(() => this.ExchangeType, value);
            }
        }

        public string CompactId // 合约编号
        {
            get
            {
                return this.GetValue(() => this.CompactId);
            }
            set
            {
                this.SetValue(() => this.CompactId, value);
            }
        }

        public string StockAccount // 证券账户
        {
            get
            {
                return this.GetValue(() => this.StockAccount);
            }
            set
            {
                this.SetValue(() => this.StockAccount, value);
            }
        }

        /// <summary>
        /// The extension status is also a single char, kept separate from CompactType even though
        /// both use the same storage scheme.
        /// </summary>
        public char CompactPostponeStatus // 合约展期状态
        {
            get
            {
                return this.GetValue(() => this.CompactPostponeStatus);
            }
            set
            {
                this.SetValue(() => this.CompactPostponeStatus, value);
            }
        }

        /// <summary>
        /// PositionStr is a string with no field comment. The same property appears in all three
        /// response classes here.
        /// </summary>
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
