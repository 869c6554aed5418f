/*
 * Holds one row of a new-stock query reply as a bindable object: each property reads and writes
 * through GetValue and SetValue inherited from BindableBase, keyed by a lambda naming that same
 * property, so there are no backing fields here.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public class NewStockQryResponse : BindableBase, IResponse
    {
        /// <summary>
        /// IsChecked is a bool row flag stored the same way as the reply fields, so a binding can
        /// set it on each row.
        /// </summary>
        public bool IsChecked
        {
            // The getter and setter must name the same property in their lambdas, otherwise they
            // would address different stored values.
            get { return GetValue<bool>(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        } //鏃犱綔鐢紝鏁版嵁缁戝畾鏇存柊

        public string StockCode
        {
            get { return GetValue<string>(() => StockCode); }
            set
            {

                SetValue(() => StockCode, value);
            }
        } //鑲＄エ浠ｇ爜

        public string StockName
        {
            get { return GetValue<string>(() => StockName); }
            set { SetValue(() => StockName, value); }
        } //鑲＄エ鍚嶇О
        public int BuyUnit
        {
            get { return GetValue<int>(() => BuyUnit); }
            set { SetValue(() => BuyUnit, value); }
        } //涔板叆涓€妗ｄ唬琛ㄧ殑閲戦棰濆害
        public int PriceStep
        {
            get { return GetValue<int>(() => PriceStep); }
            set { SetValue(() => PriceStep, value); }
        } //鎶ヤ环鍙樺姩鍗曚綅
        public int StoreUnit
        {
            get { return GetValue<int>(() => StoreUnit); }
            set { SetValue(() => StoreUnit, value); }
        } //褰掔墿鍗曚綅
        public double ParValue
        {
            get { return GetValue<double>(() => ParValue); }
            set { SetValue(() => ParValue, value); }
        } //娑ㄥ仠浠?
        /// <summary>
        /// HighAmount and LowAmount are independent ints; this class does not check that LowAmount
        /// stays at or below HighAmount.
        /// </summary>
        public int HighAmount
        {
            get { return GetValue<int>(() => HighAmount); }
            set { SetValue(() => HighAmount, value); }
        } //涓嬪崟閲忎笂闄?
        public int LowAmount
        {
            get { return GetValue<int>(() => LowAmount); }
            set { SetValue(() => LowAmount, value); }
        }  //涓嬪崟閲忎笅闄?
        public double LastPrice
        {
            get { return GetValue<double>(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        } //鏈€鏂颁环
        /// <summary>
        /// ExchangeType is kept as a string code, so callers compare it as text rather than as a
        /// number.
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue<string>(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        } //浜ゆ槗甯傚満,"1024" 涓婃捣 "2048" 娣卞湷
        public string StockType
        {
            get { return GetValue<string>(() => StockType); }
            set { SetValue(() => StockType, value); }
        } //鑲＄エ绫诲埆銆傛洿澶氬弬鑰冭偂绁ㄦ墿灞曞埄濂戒功閮ㄥ垎閲嶇偣
        public int EntrustAmount
        {
            get { return GetValue<int>(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        } //姣忔濯碗濡傚簲浠樻暟
        /// <summary>
        /// PositionStr and StkcodeCtrlStr are stored as opaque strings; nothing here parses or
        /// splits them.
        /// </summary>
        public string PositionStr
        {
            get { return GetValue<string>(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }  //鑲＄エ鍩虹灞炴€?
        public string StkcodeCtrlStr
        {
            get { return GetValue<string>(() => StkcodeCtrlStr); }
            set { SetValue(() => StkcodeCtrlStr, value); }
        } //鑲＄エ鍩虹鎺у埗灞炴€?
    }
}
