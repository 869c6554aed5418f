/*
 * Holds one row of a bond pledge query result as a bindable object that implements IResponse. The
 * getter of each property reads from the store inherited from BindableBase through GetValue, and
 * each setter writes through SetValue, with a lambda that names the property as the key.
 * PositionStr is the exception and uses a plain auto-property field. The class only carries data:
 * none of the quantities, ratios or values is computed from another or checked against another.
 */
using System.Runtime.CompilerServices;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// The class declares no fields of its own. Until a setter is called, each store-backed
    /// property returns whatever BindableBase.GetValue yields for a key that has never been set.
    /// </summary>
    public class BondImpawnQryResponse:BindableBase, IResponse
    {
        /// <summary>
        /// NoInlining stops the JIT from inlining this constructor, and likewise each accessor
        /// marked with it, so every one stays a separate method call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BondImpawnQryResponse()
        {
        }

        ///<summary>
        ///交易市场
        ///<summary>
        public string ExchangeType {
            // GetValue and SetValue infer their type from the lambda's property type, here string.
            // Each lambda must name its own property, or two properties would read and write one
            // slot.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>ExchangeType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => ExchangeType, value); }}

        ///<summary>
        ///股东代码
        ///<summary>
        public string StockAccount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>StockAccount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => StockAccount, value); }}

        ///<summary>
        ///证券代码
        ///<summary>
        public string StockCode {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>StockCode); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => StockCode, value); }}

        ///<summary>
        ///库存数量
        ///<summary>
        public int StoreAmount {
            // The share quantities here are int, so they cannot hold fractions, and their largest
            // value is 2,147,483,647. A value beyond that range has to be handled before it is
            // assigned.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>StoreAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => StoreAmount, value); }}

        ///<summary>
        ///预出库数量
        ///<summary>
        public int PreOutAmount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>PreOutAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => PreOutAmount, value); }}

        ///<summary>
        ///预入库数量
        ///<summary>
        public int PreInAmount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>PreInAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => PreInAmount, value); }}

        ///<summary>
        ///交易市场名称
        ///<summary>
        public string ExchangeName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>ExchangeName); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => ExchangeName, value); }}

        ///<summary>
        ///证券名称
        ///<summary>
        public string StockName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>StockName); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => StockName, value); }}

        ///<summary>
        ///持有数量
        ///<summary>
        public int HoldAmount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>HoldAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => HoldAmount, value); }}

        ///<summary>
        ///当前数量
        ///<summary>
        public int CurrentAmount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>CurrentAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => CurrentAmount, value); }}

        ///<summary>
        ///可用数量
        ///<summary>
        public int EnableAmount {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>EnableAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => EnableAmount, value); }}

        ///<summary>
        ///标的物充抵比例
        ///<summary>
        public double CsfcAssureRatio {
            // The ratio is stored as a plain double. This class does not enforce any range, such
            // as 0 to 1, and does not apply the ratio to MarketValue or to any amount.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>CsfcAssureRatio); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => CsfcAssureRatio, value); }}

        ///<summary>
        ///库存质押可用
        ///<summary>
        public int StkStdAvl {
            // This available amount and ShareOtdAvl are set independently of the totals they sit
            // beside. Nothing here keeps an available amount at or below StoreAmount or ShareOtd.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>StkStdAvl); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => StkStdAvl, value); }}

        ///<summary>
        ///交易席位
        ///<summary>
        public string SeatNo {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>SeatNo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => SeatNo, value); }}

        ///<summary>
        ///正式股数
        ///<summary>
        public int ShareOtd {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>ShareOtd); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => ShareOtd, value); }}

        ///<summary>
        ///正式股数可用
        ///<summary>
        public int ShareOtdAvl {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>ShareOtdAvl); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => ShareOtdAvl, value); }}

        ///<summary>
        ///证券市值
        ///<summary>
        public double MarketValue {
            // The market value is a double, so it is an approximation of a decimal sum. Round it
            // before display or any equality comparison.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(()=>MarketValue); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => MarketValue, value); }}

        ///<summary>
        ///头寸串
        ///<summary>
        public string PositionStr {
            // This auto-property stores its value in a compiler-generated field instead of calling
            // SetValue. It is therefore unlike every other property here, and it shares nothing
            // with the PositionStr of other response classes.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// These two lack NoInlining but use the same inherited store. PossibleImpawnAmount is set
        /// directly and is not computed from EnableAmount or StkStdAvl in this class.
        /// </summary>
        public int HighAmount { get { return GetValue(() => HighAmount); } set { SetValue(() => HighAmount, value); } }
        public int PossibleImpawnAmount { get { return GetValue(() => PossibleImpawnAmount); } set { SetValue(() => PossibleImpawnAmount, value); } }
    }
}
