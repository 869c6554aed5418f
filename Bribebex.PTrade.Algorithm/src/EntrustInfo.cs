/*
 * Describes one entrust as a bindable object whose properties are all stored through the base
 * class's GetValue and SetValue, each keyed by a lambda that names the property. UpdateBy
 * refreshes an existing instance in place from another instance with the same EntrustNo, so an
 * object already held elsewhere keeps its identity while its values are replaced.
 */
using System;
using Bribebex.WPF.Core;
using System.Linq.Expressions;

namespace Bribebex.PTrade.Algorithm
{
    /// <summary>
    /// 委托信息。
    /// </summary>
    public class EntrustInfo : BindableBase
    {
        /// <summary>
        /// 获取或设置委托标识。
        /// </summary>
        public string EntrustNo
        {
            // EntrustNo is the key that UpdateBy compares, and UpdateBy never assigns it, so
            // setting it here is the only way to give an instance a different identifier.
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }

        /// <summary>
        /// 获取或设置市场代码。
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 获取或设置证券代码。
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 获取或设置委托数量。
        /// </summary>
        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 获取或设置委托价格。
        /// </summary>
        public double EntrustPrice
        {
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 获取或设置委托状态。
        /// </summary>
        public char EntrustStatus
        {
            // The status is kept as a single char and stored exactly as set; no code here maps or
            // checks its values.
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); }
        }

        /// <summary>
        /// 获取或设置成交数量。
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 获取或设置撤单数量。
        /// </summary>
        public int WithdrawAmount
        {
            // The withdraw amount is stored independently; nothing here ties it to EntrustAmount
            // or BusinessAmount.
            get { return GetValue(() => WithdrawAmount); }
            set { SetValue(() => WithdrawAmount, value); }
        }

        /// <summary>
        /// 获取或设置撤单时间。
        /// </summary>
        public int WithdrawTime
        {
            // UpdateBy does not copy WithdrawTime, so it keeps whatever value was last set
            // directly on this instance.
            get { return GetValue(() => WithdrawTime); }
            set { SetValue(() => WithdrawTime, value); }
        }

        /// <summary>
        /// 获取或设置资金账号。
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            set { SetValue(() => FundAccount, value); }
        }

        /// <summary>
        /// 获取或设置委托时间。
        /// </summary>
        public int EntrustTime
        {
            // EntrustTime is an int, like WithdrawTime, and this class does not interpret its
            // encoding.
            get { return GetValue(() => EntrustTime); }
            set { SetValue(() => EntrustTime, value); }
        }

        /// <summary>
        /// 获取或设置错误号。
        /// </summary>
        public int ErrorNo
        {
            // UpdateBy also leaves ErrorNo untouched.
            get { return GetValue(() => ErrorNo); }
            set { SetValue(() => ErrorNo, value); }
        }

        /// <summary>
        /// 获取或设置证券名称。
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 获取或设置买卖标识。
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// 获取或设置成交价格。
        /// </summary>
        public double BusinessPrice
        {
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        /// <summary>
        /// 获取或设置成交金额。
        /// </summary>
        public double BusinessBalance
        {
            // BusinessBalance is stored as given and is not derived here from BusinessPrice and
            // BusinessAmount.
            get { return GetValue(() => BusinessBalance); }
            set { SetValue(() => BusinessBalance, value); }
        }

        /// <summary>
        /// 获取或设置委托属性。
        /// </summary>
        /// <remarks>用逗号分隔的属性值组成的字符串。</remarks>
        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value); }
        }

        /// <summary>
        /// 获取或设置撤单信息。
        /// </summary>
        public string CancelInfo
        {
            get { return GetValue(() => CancelInfo); }
            set { SetValue(() => CancelInfo, value); }
        }

        /// <summary>
        /// 使用同一委托标识的新的委托信息更新委托信息。
        /// </summary>
        /// <param name="entrust">新的委托信息。</param>
        /// <exception cref="InvalidOperationException">委托标识不一致。</exception>
        public void UpdateBy(EntrustInfo entrust)
        {
            // The identifiers are compared as string values, so two instances whose EntrustNo are
            // both null pass this check. A null entrust argument fails here with
            // NullReferenceException before anything is copied.
            if(EntrustNo != entrust.EntrustNo)
            {
                // Because this throws before any assignment, the instance is left unchanged when
                // the identifiers differ.
                throw new InvalidOperationException("无法用不同的委托标识相互更新委托信息。 ");
            }

            // Each copy goes through this instance's own setter and so through SetValue, one
            // property at a time in the order listed.
            ExchangeType = entrust.ExchangeType;
            StockCode = entrust.StockCode;
            EntrustAmount = entrust.EntrustAmount;
            EntrustPrice = entrust.EntrustPrice;
            EntrustStatus = entrust.EntrustStatus;
            BusinessAmount =  entrust.BusinessAmount;
            WithdrawAmount = entrust.WithdrawAmount;
            FundAccount = entrust.FundAccount;
            EntrustTime = entrust.EntrustTime;
            StockName = entrust.StockName;
            EntrustBS = entrust.EntrustBS;
            BusinessPrice = entrust.BusinessPrice;
            BusinessBalance = entrust.BusinessBalance;
            EntrustProp = entrust.EntrustProp;
            CancelInfo = entrust.CancelInfo;
        }
    }
}
