/*
 * Query response bundling the account, stock and exchange identifiers, an EntrustBS char, three
 * integer quantities, an integer date pair and a PositionStr string. No property has a backing
 * field in this class: each one is read and written through BindableBase's GetValue and SetValue,
 * passing a lambda that names the property itself. Nothing here validates values or relates one
 * property to another. Callers must decide whether PlanAmount, OrderAmount and BusinessAmount
 * agree.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class MajorShareholderQryResponse : BindableBase, IResponse
    {
        // Properties
        public string FundAccount
        {
            get { return base.GetValue<string>(() => this.FundAccount); }
            set { base.SetValue<string>(() => this.FundAccount, value); }
        }

        public string StockCode
        {
            get { return base.GetValue<string>(() => this.StockCode); }
            set { base.SetValue<string>(() => this.StockCode, value); }
        }

        public string ExchangeType
        {
            get { return base.GetValue<string>(() => this.ExchangeType); }
            set { base.SetValue<string>(() => this.ExchangeType, value); }
        }

        /// <summary>
        /// EntrustBS is a single char, so a code longer than one character cannot be stored in it.
        /// </summary>
        public char EntrustBS
        {
            get { return base.GetValue<char>(() => this.EntrustBS); }
            set { base.SetValue<char>(() => this.EntrustBS, value); }
        }

        public int PlanAmount
        {
            get { return base.GetValue<int>(() => this.PlanAmount); }
            set { base.SetValue<int>(() => this.PlanAmount, value); }
        }

        public int OrderAmount
        {
            get { return base.GetValue<int>(() => this.OrderAmount); }
            set { base.SetValue<int>(() => this.OrderAmount, value); }
        }

        public int BusinessAmount
        {
            get { return base.GetValue<int>(() => this.BusinessAmount); }
            set { base.SetValue<int>(() => this.BusinessAmount, value); }
        }

        /// <summary>
        /// BeginDate and EndDate are plain ints with no format check. This class does not enforce
        /// that BeginDate comes before EndDate.
        /// </summary>
        public int BeginDate
        {
            get { return base.GetValue<int>(() => this.BeginDate); }
            set { base.SetValue<int>(() => this.BeginDate, value); }
        }

        public int EndDate
        {
            get { return base.GetValue<int>(() => this.EndDate); }
            set { base.SetValue<int>(() => this.EndDate, value); }
        }

        /// <summary>
        /// PositionStr is kept as an opaque string and is never parsed or checked here.
        /// </summary>
        public string PositionStr
        {
            get { return base.GetValue<string>(() => this.PositionStr); }
            set { base.SetValue<string>(() => this.PositionStr, value); }
        }
    }
}
