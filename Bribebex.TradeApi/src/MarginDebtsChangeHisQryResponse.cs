/*
 * Holds one row of a margin debt change history query as a bindable object, with no field comments
 * of its own. Each property keeps its value through BindableBase's GetValue and SetValue, passing
 * a lambda that names the property. Counts and serial numbers are int, money, price, fee and
 * interest values are double, and ids, accounts, codes and free text are strings. Entry date and
 * time arrive as separate ints rather than one timestamp.
 */
namespace Bribebex.TradeApi
{
    using Bribebex.WPF.Core;

    /// <summary>
    /// Like the other response rows, it implements IResponse and inherits BindableBase. Views bound
    /// to it are therefore driven by the same SetValue path used for every field.
    /// </summary>
    public class MarginDebtsChangeHisQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// CompactId and ContractNo are two separate string properties. Nothing in this class links
        /// them, so a value set on one does not change the other.
        /// </summary>
        public string CompactId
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

        public string FundAccount
        {
            get
            {
                return this.GetValue(() => this.FundAccount);
            }
            set
            {
                this.SetValue(() => this.FundAccount, value);
            }
        }

        public string StockAccount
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

        public string ExchangeType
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

        public string StockCode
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

        /// <summary>
        /// EntrustDate and EntrustTime are two independent ints. Ordering records by time needs
        /// both fields compared together, because this class never combines them.
        /// </summary>
        public int EntrustDate
        {
            get
            {
                return this.GetValue(() => this.EntrustDate);
            }
            set
            {
                this.SetValue(() => this.EntrustDate, value);
            }
        }

        public int EntrustTime
        {
            get
            {
                return this.GetValue(() => this.EntrustTime);
            }
            set
            {
                this.SetValue(() => this.EntrustTime, value);
            }
        }

        /// <summary>
        /// EntrustNo is a string, not a number, so comparing two values orders them as text; for
        /// example, "10" sorts before "9".
        /// </summary>
        public string EntrustNo
        {
            get
            {
                return this.GetValue(() => this.EntrustNo);
            }
            set
            {
                this.SetValue(() => this.EntrustNo, value);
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

        /// <summary>
        /// Remark and Memo are separate free-text strings. Neither is derived from the other, so
        /// each must be set on its own.
        /// </summary>
        public string Remark
        {
            get
            {
                return this.GetValue(() => this.Remark);
            }
            set
            {
                this.SetValue(() => this.Remark, value);
            }
        }

        public double ReserveBalance
        {
            get
            {
                return this.GetValue(() => this.ReserveBalance);
            }
            set
            {
                this.SetValue(() => this.ReserveBalance, value);
            }
        }

        /// <summary>
        /// RecordCount is an int field stored on the row itself, like any other property. This
        /// class does not compute it from a collection.
        /// </summary>
        public int RecordCount
        {
            get
            {
                return this.GetValue(() => this.RecordCount);
            }
            set
            {
                this.SetValue(() => this.RecordCount, value);
            }
        }

        public double InterestAmount
        {
            get
            {
                return this.GetValue(() => this.InterestAmount);
            }
            set
            {
                this.SetValue(() => this.InterestAmount, value);
            }
        }

        public string Memo
        {
            get
            {
                return this.GetValue(() => this.Memo);
            }
            set
            {
                this.SetValue(() => this.Memo, value);
            }
        }

        public string OperatorCode
        {
            get
            {
                return this.GetValue(() => this.OperatorCode);
            }
            set
            {
                this.SetValue(() => this.OperatorCode, value);
            }
        }

        public string Channel
        {
            get
            {
                return this.GetValue(() => this.Channel);
            }
            set
            {
                this.SetValue(() => this.Channel, value);
            }
        }

        /// <summary>
        /// Quantity is int and Price is double, so a product such as 200 * 3.25 becomes the double
        /// 650.0. This class does not store such a product or check it against the amount fields.
        /// </summary>
        public int Quantity
        {
            get
            {
                return this.GetValue(() => this.Quantity);
            }
            set
            {
                this.SetValue(() => this.Quantity, value);
            }
        }

        public double Price
        {
            get
            {
                return this.GetValue(() => this.Price);
            }
            set
            {
                this.SetValue(() => this.Price, value);
            }
        }

        /// <summary>
        /// DebtAmount and DebtInterest are independent doubles. No property here totals them, so
        /// any sum has to be computed by the caller and carries double rounding.
        /// </summary>
        public double DebtAmount
        {
            get
            {
                return this.GetValue(() => this.DebtAmount);
            }
            set
            {
                this.SetValue(() => this.DebtAmount, value);
            }
        }

        public double DebtInterest
        {
            get
            {
                return this.GetValue(() => this.DebtInterest);
            }
            set
            {
                this.SetValue(() => this.DebtInterest, value);
            }
        }

        public string ContractNo
        {
            get
            {
                return this.GetValue(() => this.ContractNo);
            }
            set
            {
                this.SetValue(() => this.ContractNo, value);
            }
        }

        public string BranchNo
        {
            get
            {
                return this.GetValue(() => this.BranchNo);
            }
            set
            {
                this.SetValue(() => this.BranchNo, value);
            }
        }

        /// <summary>
        /// Fee is a double set directly, not derived from Quantity, Price or any other field in
        /// this class.
        /// </summary>
        public double Fee
        {
            get
            {
                return this.GetValue(() => this.Fee);
            }
            set
            {
                this.SetValue(() => this.Fee, value);
            }
        }

        /// <summary>
        /// SerialNo is an int, unlike EntrustNo, which is a string. The two identifiers are
        /// therefore compared in different ways.
        /// </summary>
        public int SerialNo
        {
            get
            {
                return this.GetValue(() => this.SerialNo);
            }
            set
            {
                this.SetValue(() => this.SerialNo, value);
            }
        }

        /// <summary>
        /// PrincipalBalance and RemainingBalance are both stored as given. This class keeps no
        /// relation between them, such as a subtraction, so one can change without the other.
        /// </summary>
        public double PrincipalBalance
        {
            get
            {
                return this.GetValue(() => this.PrincipalBalance);
            }
            set
            {
                this.SetValue(() => this.PrincipalBalance, value);
            }
        }

        public double RemainingBalance
        {
            get
            {
                return this.GetValue(() => this.RemainingBalance);
            }
            set
            {
                this.SetValue(() => this.RemainingBalance, value);
            }
        }

        /// <summary>
        /// AccruedInterest and OutstandingInterest are separate doubles, set independently of
        /// DebtInterest and InterestAmount above.
        /// </summary>
        public double AccruedInterest
        {
            get
            {
                return this.GetValue(() => this.AccruedInterest);
            }
            set
            {
                this.SetValue(() => this.AccruedInterest, value);
            }
        }

        /// <summary>
        /// As the last field, OutstandingInterest follows the same GetValue and SetValue pattern.
        /// The lambda must name this property and no other.
        /// </summary>
        public double OutstandingInterest
        {
            get
            {
                return this.GetValue(() => this.OutstandingInterest);
            }
            set
            {
                this.SetValue(() => this.OutstandingInterest, value);
            }
        }
    }
}
