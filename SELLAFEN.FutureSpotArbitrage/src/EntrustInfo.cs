/*
 * Holds per-order records for arbitrage trading. A base record carries the batch, instrument,
 * offset and withdraw/redeem state, and stock and futures subclasses add a quote and a query
 * response. Each Clone builds a new record of the same type that keeps the order's identity and
 * withdraw span but starts with every redeem and withdraw flag cleared.
 */
using SELLAFEN.Common;
using System;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class EntrustInfo : ICloneable
    {
        public int BatchNo { get; set; }
        public ArbitrageTradeCategoriesEnum OrderType { get; set; }
        public bool IsReedemed { get; set; }
        public bool IsNeedReedem { get; set; }
        public bool IsWithdrawed { get; set; }
        public int WithdrawSpanTime { get; set; }     
        public DateTime WithdrwaTime { get; set; }
        public string Code { get; set; }
        public string Market { get; set; }
        public int Offset { get; set; }
        public string Key { get; set; }

        /// <summary>
        /// Starts every new order as not redeemed, not needing redemption and not withdrawn, with
        /// OrderType SPTFRLong until a caller sets another category.
        /// </summary>
        public EntrustInfo()
        {
            this.IsReedemed = false;
            this.OrderType = ArbitrageTradeCategoriesEnum.SPTFRLong;
            this.IsNeedReedem = false;
            this.IsWithdrawed = false;
        }

        /// <summary>
        /// The three flags are reset to false rather than copied. Key and WithdrwaTime are not
        /// carried over, so the copy holds their type defaults: null and DateTime.MinValue.
        /// </summary>
        public virtual object Clone()
        {
            EntrustInfo entrustInfo = new EntrustInfo();
            entrustInfo.BatchNo = this.BatchNo;
            entrustInfo.Code = this.Code;
            entrustInfo.IsNeedReedem = false;
            entrustInfo.IsReedemed = false;
            entrustInfo.IsWithdrawed = false;
            entrustInfo.Market = this.Market;
            entrustInfo.Offset = this.Offset;
            entrustInfo.OrderType = this.OrderType;
            entrustInfo.WithdrawSpanTime = this.WithdrawSpanTime;
            return entrustInfo;
        }
    }

    public class StockEntrustInfo : EntrustInfo, ICloneable
    {
        /// <summary>
        /// 证券委托返回值
        /// </summary>
        public StockEntrustQueryResponse response { get; set; }
        /// <summary>
        /// 交易商品的报价
        /// </summary>
        public Handicap handicap { get; set; }


        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Repeats the base copy field by field instead of calling base.Clone, because that
            // method returns a plain EntrustInfo. response is not copied and stays null.
            var obj = new StockEntrustInfo();
            obj.BatchNo = this.BatchNo;
            obj.Code = this.Code;
            obj.IsNeedReedem = false;
            obj.IsReedemed = false;
            obj.IsWithdrawed = false;
            obj.Market = this.Market;
            obj.Offset = this.Offset;
            obj.OrderType = this.OrderType;
            obj.WithdrawSpanTime = this.WithdrawSpanTime;
            // The quote is assigned as is, so the copy refers to the same handicap value as the
            // source.
            obj.handicap = handicap;
            return obj;
        }
        
    }

    public class FutureEntrustInfo : EntrustInfo, ICloneable
    {
        /// <summary>
        /// 期货报价
        /// </summary>
        public FutureHandicap futurehandicap { get; set; }

        public FutureEntrustQueryResponse response { get; set; }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // Follows the same pattern as the stock copy: response stays null, and only the
            // futures quote is carried over from the source.
            var obj = new FutureEntrustInfo();
            obj.BatchNo = this.BatchNo;
            obj.Code = this.Code;
            obj.IsNeedReedem = false;
            obj.IsReedemed = false;
            obj.IsWithdrawed = false;
            obj.Market = this.Market;
            obj.Offset = this.Offset;
            obj.OrderType = this.OrderType;
            obj.WithdrawSpanTime = this.WithdrawSpanTime;
            obj.futurehandicap = futurehandicap;
            return obj;
        }
    }

}
