/*
 * Holds one grid level of a grid-trading setup: its upper and lower price, its planned amount and
 * its order, fill, balance and profit tallies. Most values go through the BindableBase
 * GetValue/SetValue store keyed by a property lambda. Newtonsoft writes only UpPrice, DownPrice,
 * PlanAmount and HisHoldAmount to JSON; every other member carries JsonIgnore.
 */
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class GridTradeGrid : BindableBase
    {
        //结果数据相关属性
        double _upPrice;
        /// <summary>
        /// UpPrice and DownPrice use plain backing fields, so setting them bypasses SetValue,
        /// unlike every other property here.
        /// </summary>
        public double UpPrice
        {
            get { return _upPrice; }
            set { _upPrice = value; }
        }

        double _downPrice;
        public double DownPrice
        {
            get { return _downPrice; }
            set { _downPrice = value; }
        }

        /*  网格运算参数    */

	    public int PlanAmount
	    {
		    get { return GetValue<int>(() => PlanAmount); }
		    set { SetValue(() => PlanAmount, value); }
	    }

	    /// <summary>
	    /// The order, fill, balance and profit members are neither written to nor read from JSON,
	    /// so a deserialized grid holds none of them.
	    /// </summary>
	    [JsonIgnore]
	    public int BuyOrderAmount
	    {
		    get { return GetValue<int>(() => BuyOrderAmount); }
		    set { SetValue(() => BuyOrderAmount, value); }
	    }

	    [JsonIgnore]
	    public int SellOrderAmount
	    {
		    get { return GetValue<int>(() => SellOrderAmount); }
		    set { SetValue(() => SellOrderAmount, value); }
	    }

	    [JsonIgnore]
	    public int BuyBusinessAmount
	    {
		    get { return GetValue<int>(() => BuyBusinessAmount); }
		    set { SetValue(() => BuyBusinessAmount, value); }
	    }

	    [JsonIgnore]
	    public int SellBusinessAmount
	    {
		    get { return GetValue<int>(() => SellBusinessAmount); }
		    set { SetValue(() => SellBusinessAmount, value); }
	    }

	    [JsonIgnore]
	    public double BuyBusinessBalance
	    {
		    get { return GetValue<double>(() => BuyBusinessBalance); }
		    set { SetValue(() => BuyBusinessBalance, value); }
	    }

	    [JsonIgnore]
	    public double SellBusinessBalance
	    {
		    get { return GetValue<double>(() => SellBusinessBalance); }
		    set { SetValue(() => SellBusinessBalance, value); }
	    }

	    [JsonIgnore]
	    public double Profit
	    {
		    get { return GetValue<double>(() => Profit); }
		    set { SetValue(() => Profit, value); }
	    }

	    /// <summary>
	    /// HisHoldAmount has no JsonIgnore, so it is saved and restored along with PlanAmount.
	    /// </summary>
	    public int HisHoldAmount
	    {
		    get { return GetValue<int>(() => HisHoldAmount); }
		    set { SetValue(() => HisHoldAmount, value); }
	    }


		/// <summary>
		/// Newtonsoft serializes public fields by default, so this field needs JsonIgnore to stay
		/// out of JSON; it starts as false.
		/// </summary>
		[JsonIgnore]
		public bool WithdrawFlag = false;
    }
}
