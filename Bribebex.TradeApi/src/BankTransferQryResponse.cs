/*
 * Holds one row of a bank transfer query result as a bindable object that implements IResponse.
 * Almost every property keeps its value in the store inherited from BindableBase: the getter calls
 * GetValue and the setter calls SetValue, each given a lambda that names the property. PositionStr
 * is the only exception and lives in an ordinary compiler-generated field. The class computes
 * nothing and checks nothing, so callers fill in and read each value on its own, in any order.
 */
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// The class declares no fields of its own. Before any setter runs, every store-backed property
    /// reads back whatever BindableBase.GetValue gives for an unset key.
    /// </summary>
    public class BankTransferQryResponse:BindableBase, IResponse
    {
        /// <summary>
        /// NoInlining makes the JIT keep this constructor, and every accessor that carries the same
        /// attribute, as a real call rather than copying its body into the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BankTransferQryResponse()
        {
        }

        ///<summary>
        ///委托时间
        ///<summary>
        public int EntrustTime {
            // The generic type of GetValue and SetValue is inferred from the lambda, so this pair
            // works with int. A setter added by copying this pattern must keep its lambda naming
            // its own property, or two properties will share one stored value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>EntrustTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => EntrustTime, value); }}

        ///<summary>
        ///银行名称
        ///<summary>
        public string BankName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>BankName); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => BankName, value); }}

        ///<summary>
        ///银行账号
        ///<summary>
        public string BankNo {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>BankNo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => BankNo, value); }}

        ///<summary>
        ///委托编号
        ///<summary>
        public string EntrustNo {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>EntrustNo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => EntrustNo, value); }}

        ///<summary>
        ///货币类型
        ///<summary>
        public string MoneyType {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>MoneyType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => MoneyType, value); }}

        ///<summary>
        ///转账业务名
        ///<summary>
        public string TransName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>TransName); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => TransName, value); }}

        ///<summary>
        ///发生金额
        ///<summary>
        public double OccurBalance {
            // Money amounts in this class are double, so decimal values such as 0.1 are stored
            // only approximately. Callers must round before showing or comparing them.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>OccurBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => OccurBalance, value); }}

        ///<summary>
        ///委托状态
        ///<summary>
        public char BktransStatus {
            // The status is a single char code, and this class neither checks nor maps it, so any
            // char is accepted.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>BktransStatus); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => BktransStatus, value); }}

        ///<summary>
        ///撤销原因
        ///<summary>
        public string CancelInfo {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>CancelInfo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => CancelInfo, value); }}

        ///<summary>
        ///出错原因
        ///<summary>
        public string BankErrorInfo {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>BankErrorInfo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => BankErrorInfo, value); }}

        ///<summary>
        ///资金后余额
        ///<summary>
        public double PostBalance {
            // PostBalance and BankBalance are separate stored values. Nothing here derives one
            // from OccurBalance or keeps them consistent with it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>PostBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => PostBalance, value); }}

        ///<summary>
        ///头寸串
        ///<summary>
        public string PositionStr {
            // This auto-property does not go through SetValue, so its value sits apart from the
            // BindableBase store. It also has no link to Position, which is stored separately
            // further down.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        ///<summary>
        ///委托日期
        ///<summary>
        public int EntrustDate {
            // Date and time are kept as two independent ints. Nothing here joins them or checks
            // their format.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>EntrustDate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => EntrustDate, value); }}

        ///<summary>
        ///委托附言
        ///<summary>
        public string Remark {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>Remark); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => Remark, value); }}

        ///<summary>
        ///客户代码
        ///<summary>
        public string ClientId {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>ClientId); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => ClientId, value); }}

        ///<summary>
        ///客户名称
        ///<summary>
        public string ClientName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>ClientName); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => ClientName, value); }}

        ///<summary>
        ///资金帐号
        ///<summary>
        public string BankAccount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>BankAccount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => BankAccount, value); }}

        ///<summary>
        ///拓展交易类型
        ///<summary>
        public string ExtTransType {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>ExtTransType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => ExtTransType, value); }}

        ///<summary>
        ///余额
        ///<summary>
        public double BankBalance {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>BankBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => BankBalance, value); }}
        /// <summary>
        /// These two properties omit the NoInlining attribute and the explicit "this." qualifier.
        /// They still read and write the same inherited store as the properties above.
        /// </summary>
        public int AvailableRows { get { return GetValue(() => AvailableRows); } set { SetValue(() => AvailableRows, value); } }
        public string Position { get { return GetValue(() => Position); } set { SetValue(() => Position, value); } }
    }
}
