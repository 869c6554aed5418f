/*
 * Static helpers that sit between trading screens and the quote adapter reached through
 * QuaberixContext.QuoteAdapter: they fetch snapshots, K-lines, ticks, trends and sorted lists, and
 * they manage snapshot subscriptions. Every adapter call is wrapped the same way. An exception is
 * logged through UcfContext.LogException, an optional exceptionHandler is invoked, and a null,
 * empty or default result is returned instead of rethrowing. On top of the fetched snapshots sit
 * pure calculations: picking an order price from a book level with fallbacks, shifting and
 * clamping that price, limit-up and limit-down and halt checks, and daily moving or
 * volume-weighted averages. The string-keyed price lookups all end in the snapshot overload of
 * GetHandicapPrice.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using QUABERIX.QuoteDataProcess;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Core
{
	/// <summary>
	/// 行情助手
	/// </summary>
	public static class QuoteHelper
	{
		#region Common

		/// <summary>
		/// 判断是否是同一个证券
		/// </summary>
		/// <param name="quoteCode"></param>
		/// <param name="anotherQuoteCode"></param>
		/// <returns></returns>
		public static bool IsSameCode(this QuoteCode quoteCode, QuoteCode anotherQuoteCode)
		{
			// Null on either side gives false, so two null codes are never "the same"; a match
			// needs both ProdCode and MarketCode equal.
			if (quoteCode == null || anotherQuoteCode == null) return false;
			return (quoteCode.ProdCode == anotherQuoteCode.ProdCode &&
					quoteCode.MarketCode == anotherQuoteCode.MarketCode);
		}
		/// <summary>
		/// 获取指定商品的快照最新价
		/// </summary>
		/// <param name="stockCode"></param>
		/// <param name="marketCode"></param>
		/// <returns></returns>
		public static double GetLastPrice(string stockCode, string marketCode)
		{
			// Goes through the exception-swallowing GetSnapshot, so a failed fetch and a product
			// with no snapshot both end in 0 here.
			var snapshot = GetSnapshot(stockCode, marketCode);
			if (snapshot == null) return 0;
			// In the three halt states the previous close stands in for the last price;
			// WaitListing is not among them, unlike IsStopt.
			if (snapshot.TradeStatus == TradeStatus.StaticHalt || snapshot.TradeStatus == TradeStatus.UntradableHalt || snapshot.TradeStatus == TradeStatus.TradableHalt)
			{
				return (double)snapshot.PreClose;
			}
			return (double)snapshot.LastPrice;
		}

		/// <summary>
		/// 获取指定商品的快照对应盘口的委托价格
		/// </summary>
		/// <param name="stockCode"></param>
		/// <param name="marketCode"></param>
		/// <param name="handicap"></param>
		/// <returns></returns>
		public static double GetHandicapPrice(string stockCode, string marketCode, Handicap handicap)
		{
			// Stays 0 when no snapshot is available, so callers cannot tell "no data" from a zero
			// price.
			double price = 0;

			var snapshot = GetSnapshot(stockCode, marketCode);
			if (snapshot != null)
			{
				price = GetHandicapPrice(snapshot, handicap);
			}
			return price;
		}

		/// <summary>
		/// The default price of a side's order: the snapshot's level that the system settings name
		/// for the side, the previous close where that level is empty; 0 without a snapshot.
		/// </summary>
		public static double GetDefaultEntrustPrice(string stockCode, string marketCode, char entrustBs)
		{
			// entrustBs '1' reads the buy-side default level from settings; any other character
			// reads the sell-side setting.
			var price = GetHandicapPrice(stockCode, marketCode, SettingService.Read<Handicap>(entrustBs == '1' ? Constant.DEFAULT_BUY_PRICE : Constant.DEFAULT_SELL_PRICE));
			// A 0 result, from no snapshot or from a level that resolved to 0, is retried with the
			// previous close. Without a snapshot that retry is also 0, so the method still returns
			// 0.
			return price == 0 ? GetHandicapPrice(stockCode, marketCode, Handicap.PreClose) : price;
		}

		/// <summary>
		/// 获取指定快照对应盘口的委托价格
		/// </summary>
		/// <param name="snapshot"></param>
		/// <param name="handicap"></param>
		/// <returns></returns>
		public static double GetHandicapPrice(this QuoteSnapshot snapshot, Handicap handicap)
		{
			// Snapshot must not be null: it is dereferenced without a check. Handicap values with
			// no case below return 0.
			double price = 0;
			// Depth level N reads index N-1 of OfferInfos or BidInfos. If that entry is missing or
			// priced 0, the method recurses to level N-1 and so walks toward the best price.
			// Example: OfferPrice5 with only three offer entries finds indexes 4 and 3 missing, so
			// it settles on OfferPrice3, index 2. The walk ends at level 1, which falls back to
			// the last price.
			switch (handicap)
			{
				case Handicap.OfferPrice10:
					if (snapshot.OfferInfos.Count > 9)
					{
						price = (double)snapshot.OfferInfos[9].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.OfferPrice9);
					}
					break;
				case Handicap.OfferPrice9:
					if (snapshot.OfferInfos.Count > 8)
					{
						price = (double)snapshot.OfferInfos[8].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.OfferPrice8);
					}
					break;
				case Handicap.OfferPrice8:
					if (snapshot.OfferInfos.Count > 7)
					{
						price = (double)snapshot.OfferInfos[7].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.OfferPrice7);
					}
					break;
				case Handicap.OfferPrice7:
					if (snapshot.OfferInfos.Count > 6)
					{
						price = (double)snapshot.OfferInfos[6].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.OfferPrice6);
					}
					break;
				case Handicap.OfferPrice6:
					if (snapshot.OfferInfos.Count > 5)
					{
						price = (double)snapshot.OfferInfos[5].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.OfferPrice5);
					}
					break;
				case Handicap.OfferPrice5:
					if (snapshot.OfferInfos.Count > 4)
					{
						price = (double)snapshot.OfferInfos[4].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.OfferPrice4);
					}
					break;
				case Handicap.OfferPrice4:
					if (snapshot.OfferInfos.Count > 3)
					{
						price = (double)snapshot.OfferInfos[3].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.OfferPrice3);
					}
					break;
				case Handicap.OfferPrice3:
					if (snapshot.OfferInfos.Count > 2)
					{
						price = (double)snapshot.OfferInfos[2].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.OfferPrice2);
					}
					break;
				case Handicap.OfferPrice2:
					if (snapshot.OfferInfos.Count > 1)
					{
						price = (double)snapshot.OfferInfos[1].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.OfferPrice1);
					}
					break;
				case Handicap.OfferPrice1:
					if (snapshot.OfferInfos.Count > 0)
					{
						price = (double)snapshot.OfferInfos[0].Price;
					}
					// Level 1 on this side is empty or zero, so a non-book price is used instead.
					if (price == 0)
					{
						// For market codes starting with these two prefixes, a non-zero
						// AuctionPrice wins over LastPrice. The value is returned at once rather
						// than through the break.
						if (snapshot.MarketCode.StartsWith("XSHG.D") || snapshot.MarketCode.StartsWith("XSHE.D"))
						{
							if (snapshot.AuctionPrice != decimal.Zero)
							{
								return (double)snapshot.AuctionPrice;
							}
							return (double)snapshot.LastPrice;
						}
						price = (double)snapshot.LastPrice;
					}
					break;
				// Uses the same auction-then-last rule as the level-1 fallbacks, but without
				// looking at the book first.
				case Handicap.LastPrice:
					if (snapshot.MarketCode.StartsWith("XSHG.D") || snapshot.MarketCode.StartsWith("XSHE.D"))
					{
						if (snapshot.AuctionPrice != decimal.Zero)
						{
							return (double)snapshot.AuctionPrice;
						}
						return (double)snapshot.LastPrice;
					}
					price = (double)snapshot.LastPrice;
					break;
				// Mirrors OfferPrice1 on the bid side; it is where every BidPrice2..10 fallback
				// ends.
				case Handicap.BidPrice1:
					if (snapshot.BidInfos.Count > 0)
					{
						price = (double)snapshot.BidInfos[0].Price;
					}
					if (price == 0)
					{
						if (snapshot.MarketCode.StartsWith("XSHG.D") || snapshot.MarketCode.StartsWith("XSHE.D"))
						{
							if (snapshot.AuctionPrice != decimal.Zero)
							{
								return (double)snapshot.AuctionPrice;
							}
							return (double)snapshot.LastPrice;
						}
						price = (double)snapshot.LastPrice;
					}
					break;
				// Bid levels 2..10 fall back one level at a time toward BidPrice1, the same way
				// the offer levels do.
				case Handicap.BidPrice2:
					if (snapshot.BidInfos.Count > 1)
					{
						price = (double)snapshot.BidInfos[1].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.BidPrice1);
					}
					break;
				case Handicap.BidPrice3:
					if (snapshot.BidInfos.Count > 2)
					{
						price = (double)snapshot.BidInfos[2].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.BidPrice2);
					}
					break;
				case Handicap.BidPrice4:
					if (snapshot.BidInfos.Count > 3)
					{
						price = (double)snapshot.BidInfos[3].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.BidPrice3);
					}
					break;
				case Handicap.BidPrice5:
					if (snapshot.BidInfos.Count > 4)
					{
						price = (double)snapshot.BidInfos[4].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.BidPrice4);
					}
					break;
				case Handicap.BidPrice6:
					if (snapshot.BidInfos.Count > 5)
					{
						price = (double)snapshot.BidInfos[5].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.BidPrice5);
					}
					break;
				case Handicap.BidPrice7:
					if (snapshot.BidInfos.Count > 6)
					{
						price = (double)snapshot.BidInfos[6].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.BidPrice6);
					}
					break;
				case Handicap.BidPrice8:
					if (snapshot.BidInfos.Count > 7)
					{
						price = (double)snapshot.BidInfos[7].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.BidPrice7);
					}
					break;
				case Handicap.BidPrice9:
					if (snapshot.BidInfos.Count > 8)
					{
						price = (double)snapshot.BidInfos[8].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.BidPrice8);
					}
					break;
				case Handicap.BidPrice10:
					if (snapshot.BidInfos.Count > 9)
					{
						price = (double)snapshot.BidInfos[9].Price;
					}
					if (price == 0)
					{
						price = GetHandicapPrice(snapshot, Handicap.BidPrice9);
					}
					break;
				// UpPrice, DownPrice and PreClose are read directly with no fallback, so a zero
				// field gives 0.
				case Handicap.UpPrice:
					price = (double)snapshot.UpPrice;
					break;
				case Handicap.DownPrice:
					price = (double)snapshot.DownPrice;
					break;
				case Handicap.PreClose:
					price = (double)snapshot.PreClose;
					break;
			}
			return price;
		}

		/// <summary>
		/// 获取指定快照对应盘口的委托价格
		/// </summary>
		/// <param name="snapshot"></param>
		/// <param name="handicap"></param>
		/// <param name="bs"></param>
		/// <param name="type"></param>
		/// <param name="offset"></param>
		/// <param name="tick"></param>
		/// <returns></returns>
		public static double GetHandicapPrice(QuoteSnapshot snapshot, Handicap handicap, EntrustBS bs, OffsetType type, double offset, double tick = 0.01)
		{
			// Resolves the level price first and then shifts it by the offset. The result is not
			// clamped to the limit prices; CorrectPrice does that separately.
			double price = GetHandicapPrice(snapshot, handicap);
			OffsetPrice(ref price, bs, type, offset, tick);
			return price;
		}

		/// <summary>
		/// 调整价格
		/// </summary>
		/// <param name="price"></param>
		/// <param name="bs"></param>
		/// <param name="type"></param>
		/// <param name="offset"></param>
		/// <param name="tick"></param>
		public static void OffsetPrice(ref double price, EntrustBS bs, OffsetType type, double offset, double tick = 0.01)
		{
			// Any OffsetType other than Value leaves the shift at zero, so the price is then only
			// rounded.
			var offSetPrice = 0.0000;
			if (type == OffsetType.Value)
			{
				// The cast truncates offset toward zero before scaling by tick. Example: offset
				// 2.7 and tick 0.01 give 2 × 0.01 = 0.02.
				offSetPrice = (int)offset * tick;
			}
			// Buy adds the shift and every other side subtracts it. Example: 10.00 buy with a 0.02
			// shift becomes 10.02; as a sell it becomes 9.98.
			if (bs == EntrustBS.Buy)
			{
				// Rounding to 4 decimals trims binary floating-point residue such as 10.0199999999
				// from the addition.
				price = Math.Round(price + offSetPrice, 4);
			}
			else
			{
				price = Math.Round(price - offSetPrice, 4);
			}
		}

		/// <summary>
		/// 修正价格
		/// </summary>
		/// <param name="snapshot"></param>
		/// <param name="price"></param>
		public static void CorrectPrice(QuoteSnapshot snapshot, ref double price)
		{
			// Clamps price into [DownPrice, UpPrice]. A bound that is 0 or negative is ignored.
			// Example: with UpPrice 11.00, a price of 11.05 becomes 11.00.
			var upPrice = (double)snapshot.UpPrice;
			var downPrice = (double)snapshot.DownPrice;
			// The else-if applies at most one bound; a price above a positive UpPrice is never
			// compared with DownPrice.
			if (upPrice > 0 && price > upPrice)
			{
				price = upPrice;
			}
			else if (downPrice > 0 && price < downPrice)
			{
				price = downPrice;
			}
		}

		/// <summary>
		/// 是否涨停
		/// </summary>
		/// <param name="snapshot"></param>
		/// <param name="enableST">"false"-ST股票排除该筛选条件，"true"- ST股票不排除该筛选条件</param>
		/// <returns></returns>
		public static bool IsLimitUp(this QuoteSnapshot snapshot, bool enableST = false)
		{
			// Any name containing "ST" anywhere, with case-sensitive matching, is excluded unless
			// enableST is true.
			if (!enableST && !string.IsNullOrEmpty(snapshot.Name) && snapshot.Name.Contains("ST"))
			{
				return false;
			}
			// TradableHalt is not excluded here, so a tradable halt can still report limit-up.
			if (snapshot.TradeStatus == TradeStatus.StaticHalt ||
				snapshot.TradeStatus == TradeStatus.UntradableHalt)
			{
				return false;
			}
			// An empty name together with zero open and zero previous close is treated as a
			// snapshot with no data.
			if (string.IsNullOrEmpty(snapshot.Name) && snapshot.OpenPrice == decimal.Zero && snapshot.PreClose == decimal.Zero)
			{
				return false;
			}
			// Limit-up needs LastPrice equal to a non-zero UpPrice and an offer side with no live
			// order. The loop stops at the first entry with a non-zero amount or price. An empty
			// OfferInfos keeps the result true.
			var isLimit = (snapshot.LastPrice == snapshot.UpPrice && snapshot.UpPrice != decimal.Zero);
			if (isLimit)
			{
				foreach (var item in snapshot.OfferInfos)
				{
					isLimit = (item.Amount == 0 && item.Price == decimal.Zero);
					if (!isLimit)
					{
						break;
					}
				}
			}
			return isLimit;
		}

		/// <summary>
		/// 是否跌停
		/// </summary>
		/// <param name="snapshot"></param>
		/// <param name="enableST">"false"-ST股票排除该筛选条件，"true"- ST股票不排除该筛选条件</param>
		/// <returns></returns>
		public static bool IsLimitDown(this QuoteSnapshot snapshot, bool enableST = false)
		{
			// Same ST exclusion as IsLimitUp.
			if (!enableST && !string.IsNullOrEmpty(snapshot.Name) && snapshot.Name.Contains("ST"))
			{
				return false;
			}
			// As in IsLimitUp, TradableHalt does not block the result.
			if (snapshot.TradeStatus == TradeStatus.StaticHalt ||
				snapshot.TradeStatus == TradeStatus.UntradableHalt)
			{
				return false;
			}
			if (string.IsNullOrEmpty(snapshot.Name) && snapshot.OpenPrice == decimal.Zero && snapshot.PreClose == decimal.Zero)
			{
				return false;
			}

			// Mirror of IsLimitUp: LastPrice must equal a non-zero DownPrice, and every bid entry
			// must be empty (zero amount and zero price).
			var isLimit = (snapshot.LastPrice == snapshot.DownPrice && snapshot.DownPrice != decimal.Zero);
			if (isLimit)
			{
				foreach (var item in snapshot.BidInfos)
				{
					isLimit = (item.Amount == 0 && item.Price == decimal.Zero);
					if (!isLimit)
					{
						break;
					}
				}
			}
			return isLimit;
		}
		#region 判断除权证券
		/// <summary>
		/// 判断该代码是否是除权类证券
		/// </summary>
		/// <param name="stockname"></param>
		/// <returns></returns>
		public static bool IsDR(string stockname)
		{
			bool InCr = false;
			// Checks a case-sensitive prefix of the name; a null stockname throws at StartsWith.
			if (stockname.StartsWith("XR") || stockname.StartsWith("XD") || stockname.StartsWith("DR"))
			{
				InCr = true;
			}
			return InCr;
		}
		#endregion
		/// <summary>
		/// 是否停牌
		/// </summary>
		/// <param name="snapshot"></param>
		/// <returns></returns>
		public static bool IsStopt(this QuoteSnapshot snapshot)
		{
			// Covers all three halt states plus WaitListing, a wider set than GetLastPrice and the
			// limit checks use.
			if (snapshot.TradeStatus == TradeStatus.TradableHalt || snapshot.TradeStatus == TradeStatus.StaticHalt || snapshot.TradeStatus == TradeStatus.UntradableHalt || snapshot.TradeStatus == TradeStatus.WaitListing)
			{
				return true;
			}
			// A snapshot carrying no name, open or previous close also counts as stopped.
			if (string.IsNullOrEmpty(snapshot.Name) && snapshot.OpenPrice == decimal.Zero && snapshot.PreClose == decimal.Zero)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// 是否触及涨跌幅
		/// </summary>
		/// <param name="snapshot"></param>
		/// <param name="limit">大于零</param>
		/// <param name="triggerOperator"></param>
		/// <returns></returns>
		public static bool IsReachedLimit(this QuoteSnapshot snapshot, decimal limit, TriggerOperator triggerOperator)
		{
			// The threshold is PreClose × (1 + limit), rounded up to the cent, with limit as a
			// fraction. Example: PreClose 9.87 and limit 0.1 give 10.857, so Ceiling(1085.7) / 100
			// = 10.86. The comparisons below are in decimal, so Equal means an exact match.
			var priceLimit = Math.Ceiling(snapshot.PreClose * (1 + limit) * 100) / 100;
			switch (triggerOperator)
			{
				case TriggerOperator.Great:
					return snapshot.LastPrice > priceLimit;
				case TriggerOperator.GreatEqual:
					return snapshot.LastPrice >= priceLimit;
				case TriggerOperator.Equal:
					return snapshot.LastPrice == priceLimit;
				case TriggerOperator.LessEqual:
					return snapshot.LastPrice <= priceLimit;
				case TriggerOperator.Less:
					return snapshot.LastPrice < priceLimit;
			}
			// A TriggerOperator with no case here yields false.
			return false;
		}

		/// <summary>
		/// 获取指定快照对应盘口的委托数量
		/// </summary>
		/// <param name="snapshot"></param>
		/// <param name="handicap"></param>
		/// <param name="total"></param>
		/// <returns></returns>
		public static long GetHandicapAmount(this QuoteSnapshot snapshot, Handicap handicap, bool total = false)
		{
			// Price-only handicaps such as LastPrice or UpPrice have no case and return 0.
			long amount = 0;
			switch (handicap)
			{
				case Handicap.OfferPrice10:
					if (snapshot.OfferInfos.Count > 9)
					{
						amount = snapshot.OfferInfos[9].Amount;
					}
					// With total set, amounts accumulate from this level down to level 1, and
					// missing entries count as 0. Example: OfferPrice3 totals offer[2] + offer[1]
					// + offer[0].
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.OfferPrice9, total);
					}
					break;
				case Handicap.OfferPrice9:
					if (snapshot.OfferInfos.Count > 8)
					{
						amount = snapshot.OfferInfos[8].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.OfferPrice8, total);
					}
					break;
				case Handicap.OfferPrice8:
					if (snapshot.OfferInfos.Count > 7)
					{
						amount = snapshot.OfferInfos[7].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.OfferPrice7, total);
					}
					break;
				case Handicap.OfferPrice7:
					if (snapshot.OfferInfos.Count > 6)
					{
						amount = snapshot.OfferInfos[6].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.OfferPrice6, total);
					}
					break;
				case Handicap.OfferPrice6:
					if (snapshot.OfferInfos.Count > 5)
					{
						amount = snapshot.OfferInfos[5].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.OfferPrice5, total);
					}
					break;
				case Handicap.OfferPrice5:
					if (snapshot.OfferInfos.Count > 4)
					{
						amount = snapshot.OfferInfos[4].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.OfferPrice4, total);
					}
					break;
				case Handicap.OfferPrice4:
					if (snapshot.OfferInfos.Count > 3)
					{
						amount = snapshot.OfferInfos[3].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.OfferPrice3, total);
					}
					break;
				case Handicap.OfferPrice3:
					if (snapshot.OfferInfos.Count > 2)
					{
						amount = snapshot.OfferInfos[2].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.OfferPrice2, total);
					}
					break;
				case Handicap.OfferPrice2:
					if (snapshot.OfferInfos.Count > 1)
					{
						amount = snapshot.OfferInfos[1].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.OfferPrice1, total);
					}
					break;
				// Level 1 ends the accumulation on both sides, so it has no total branch.
				case Handicap.OfferPrice1:
					if (snapshot.OfferInfos.Count > 0)
					{
						amount = snapshot.OfferInfos[0].Amount;
					}
					break;
				case Handicap.BidPrice1:
					if (snapshot.BidInfos.Count > 0)
					{
						amount = snapshot.BidInfos[0].Amount;
					}
					break;
				case Handicap.BidPrice2:
					if (snapshot.BidInfos.Count > 1)
					{
						amount = snapshot.BidInfos[1].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.BidPrice1, total);
					}
					break;
				case Handicap.BidPrice3:
					if (snapshot.BidInfos.Count > 2)
					{
						amount = snapshot.BidInfos[2].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.BidPrice2, total);
					}
					break;
				case Handicap.BidPrice4:
					if (snapshot.BidInfos.Count > 3)
					{
						amount = snapshot.BidInfos[3].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.BidPrice3, total);
					}
					break;
				case Handicap.BidPrice5:
					if (snapshot.BidInfos.Count > 4)
					{
						amount = snapshot.BidInfos[4].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.BidPrice4, total);
					}
					break;
				case Handicap.BidPrice6:
					if (snapshot.BidInfos.Count > 5)
					{
						amount = snapshot.BidInfos[5].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.BidPrice5, total);
					}
					break;
				case Handicap.BidPrice7:
					if (snapshot.BidInfos.Count > 6)
					{
						amount = snapshot.BidInfos[6].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.BidPrice6, total);
					}
					break;
				case Handicap.BidPrice8:
					if (snapshot.BidInfos.Count > 7)
					{
						amount = snapshot.BidInfos[7].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.BidPrice7, total);
					}
					break;
				case Handicap.BidPrice9:
					if (snapshot.BidInfos.Count > 8)
					{
						amount = snapshot.BidInfos[8].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.BidPrice8, total);
					}
					break;
				case Handicap.BidPrice10:
					if (snapshot.BidInfos.Count > 9)
					{
						amount = snapshot.BidInfos[9].Amount;
					}
					if (total)
					{
						amount += GetHandicapAmount(snapshot, Handicap.BidPrice9, total);
					}
					break;
			}
			return amount;
		}

		/// <summary>
		/// 获取PriceKey的价格
		/// </summary>
		/// <param name="stockCode"></param>
		/// <param name="marketCode"></param>
		/// <param name="priceKeyStr"></param>
		/// <returns></returns>
		public static object GetSettingPrice(string stockCode, string marketCode, string priceKeyStr)
		{
			// Returns an object so that three outcomes differ. No snapshot gives a boxed int 0,
			// not a double. "NullPrice" gives null. Any other key gives a boxed double. Callers
			// that unbox must allow for both numeric types.
			object settingPrice = null;
			var snapshot = GetSnapshot(stockCode, marketCode);
			if (snapshot == null)
			{
				settingPrice = 0;
			}
			else
			{
				if (priceKeyStr == "NullPrice")
				{
					settingPrice = null;
				}
				else
				{
					// GetHandicapKey is called with its default entrustBs of '1', so here
					// WaitPrice maps to BidPrice1 and RivalPrice to OfferPrice1.
					var key = GetHandicapKey(priceKeyStr);
					settingPrice = GetHandicapPrice(snapshot, key);
				}
			}
			return settingPrice;
		}

		/// <summary>
		/// 获取指定PriceKey对应Handicap的key(从委买还是委卖，可以设置)
		/// </summary>
		/// <param name="priceKeyStr"></param>
		/// <returns></returns>
		public static Handicap GetHandicapKey(string priceKeyStr, char entrustBs = '1')
		{
			// Keys are compared case-sensitively. Any unknown key, null included, falls through to
			// LastPrice. Only five levels per side have keys.
			if (priceKeyStr == "WaitPrice")
			{
				// WaitPrice takes the side's own best level: for '1' that is the best bid.
				// RivalPrice takes the opposite side's best level.
				return entrustBs == '1' ? Handicap.BidPrice1 : Handicap.OfferPrice1;
			}
			else if (priceKeyStr == "RivalPrice")
			{
				return entrustBs == '1' ? Handicap.OfferPrice1 : Handicap.BidPrice1;
			}
			else if (priceKeyStr == "BuyOnePrice")
			{
				return Handicap.BidPrice1;
			}
			else if (priceKeyStr == "BuyTwoPrice")
			{
				return Handicap.BidPrice2;
			}
			else if (priceKeyStr == "BuyThreePrice")
			{
				return Handicap.BidPrice3;
			}
			else if (priceKeyStr == "BuyFourPrice")
			{
				return Handicap.BidPrice4;
			}
			else if (priceKeyStr == "BuyFivePrice")
			{
				return Handicap.BidPrice5;
			}
			else if (priceKeyStr == "SellOnePrice")
			{
				return Handicap.OfferPrice1;
			}
			else if (priceKeyStr == "SellTwoPrice")
			{
				return Handicap.OfferPrice2;
			}
			else if (priceKeyStr == "SellThreePrice")
			{
				return Handicap.OfferPrice3;
			}
			else if (priceKeyStr == "SellFourPrice")
			{
				return Handicap.OfferPrice4;
			}
			else if (priceKeyStr == "SellFivePrice")
			{
				return Handicap.OfferPrice5;
			}
			else if (priceKeyStr == "UpPrice")
			{
				return Handicap.UpPrice;
			}
			else if (priceKeyStr == "DownPrice")
			{
				return Handicap.DownPrice;
			}
			else if (priceKeyStr == "PreClose")
			{
				return Handicap.PreClose;
			}
			return Handicap.LastPrice;
		}

		/// <summary>
		/// 初始化期权数据处理
		/// </summary>
		public static void InitOptionDataProcess()
		{
			// The IoC result is cast to the concrete Global type, and a different implementation
			// would throw InvalidCastException here.
			var global = (Global)IoC.Get<IGlobal>();
			// IsOptionDataProcessLoaded keeps repeated calls from starting a second processor.
			if (!global.IsOptionDataProcessLoaded)
			{
				// The processor is built from two QuoteCodes that carry only a market code and no
				// product code, and it is started straight away.
				Main movq = new Main(new List<QuoteCode> { new QuoteCode { MarketCode = "XSHO" }, new QuoteCode { MarketCode = "XSZO" } });
				movq.Start();
				global.IsOptionDataProcessLoaded = true;
			}
		}
		#endregion

		#region 快照

		#region 快照订阅

		/// <summary>
		/// 订阅快照
		/// </summary>
		/// <param name="prodCode">商品代码</param>
		/// <param name="marketCode">市场代码</param>
		/// <param name="targetObj">目标对象</param>
		/// <param name="subType"></param>
		/// <param name="exceptionHandler"></param>
		public static void SubscribeSnapshot(string prodCode, string marketCode, object targetObj, SubscribeType subType = SubscribeType.NoTick, Action exceptionHandler = null)
		{
			try
			{
				// Failures are logged and reported only through exceptionHandler, never rethrown,
				// so a caller without a handler cannot see that the subscription failed.
				QuaberixContext.QuoteAdapter.Subscribe(prodCode, marketCode, targetObj, subType);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
		}
		/// <summary>
		/// 订阅快照
		/// </summary>
		/// <param name="productKey">商品代码</param>
		/// <param name="targetObj">目标对象</param>
		/// <param name="subType"></param>
		/// <param name="exceptionHandler"></param>
		public static void SubscribeSnapshot(QuoteCode productKey, object targetObj, SubscribeType subType = SubscribeType.NoTick, Action exceptionHandler = null)
		{
			try
			{
				// Same swallow-log-notify pattern as the string overload, keyed by a QuoteCode.
				QuaberixContext.QuoteAdapter.Subscribe(productKey, targetObj, subType);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
		}
		/// <summary>
		/// 订阅快照
		/// </summary>
		/// <param name="productKeys">商品代码集合</param>
		/// <param name="targetObj">目标对象</param>
		/// <param name="subType"></param>
		/// <param name="exceptionHandler"></param>
		public static void SubscribeSnapshot(IList<QuoteCode> productKeys, object targetObj, SubscribeType subType = SubscribeType.NoTick, Action exceptionHandler = null)
		{
			try
			{
				// Passes the whole list to the adapter in one call, so one exception fails the
				// batch as a whole.
				QuaberixContext.QuoteAdapter.Subscribe(productKeys, targetObj, subType);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
		}
		#endregion

		#region 快照取消订阅
		/// <summary>
		/// 取消订阅快照
		/// </summary>
		/// <param name="prodCode">商品代码</param>
		/// <param name="marketCode">市场代码</param>
		/// <param name="targetObj">目标对象</param>
		/// <param name="exceptionHandler"></param>
		public static void CancelSubscribeSnapshot(string prodCode, string marketCode, object targetObj, Action exceptionHandler = null)
		{
			try
			{
				// Cancel must receive the same targetObj that was used to subscribe.
				QuaberixContext.QuoteAdapter.CancelSubscribe(prodCode, marketCode, targetObj);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
		}
		/// <summary>
		/// 取消订阅快照
		/// </summary>
		/// <param name="productKey">商品代码</param>
		/// <param name="targetObj">目标对象</param>
		/// <param name="exceptionHandler"></param>
		public static void CancelSubscribeSnapshot(QuoteCode productKey, object targetObj, Action exceptionHandler = null)
		{
			try
			{
				// Same error handling as the subscribe overloads.
				QuaberixContext.QuoteAdapter.CancelSubscribe(productKey, targetObj);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
		}
		/// <summary>
		/// 取消订阅快照
		/// </summary>
		/// <param name="productKeys">商品代码集合</param>
		/// <param name="targetObj">目标对象</param>
		/// <param name="exceptionHandler"></param>
		public static void CancelSubscribeSnapshot(IList<QuoteCode> productKeys, object targetObj, Action exceptionHandler = null)
		{
			try
			{
				// As with batch subscribe, one exception abandons the whole list.
				QuaberixContext.QuoteAdapter.CancelSubscribe(productKeys, targetObj);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
		}
		#endregion

		#region 快照获取
		/// <summary>
		/// 获取快照
		/// </summary>
		/// <param name="prodCode">商品代码</param>
		/// <param name="marketCode">市场代码</param>
		/// <param name="callback"></param>
		/// <param name="exceptionHandler"></param>
		public static void GetSnapshot(string prodCode, string marketCode, Action<QuoteSnapshot> callback, Action exceptionHandler = null)
		{
			try
			{
				// The callback runs only for a non-null snapshot. Because it runs inside the try,
				// an exception thrown by the callback is also logged and routed to
				// exceptionHandler.
				var snapshot = QuaberixContext.QuoteAdapter.GetSnapshot(prodCode, marketCode);
				if (snapshot != null && callback != null)
				{
					callback(snapshot);
				}
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
		}
		/// <summary>
		/// 获取快照
		/// </summary>
		/// <param name="prodCode">商品代码</param>
		/// <param name="marketCode">市场代码</param>
		/// <param name="exceptionHandler"></param>
		/// <returns></returns>
		public static QuoteSnapshot GetSnapshot(string prodCode, string marketCode, Action exceptionHandler = null)
		{
			// Returns null on failure; GetLastPrice, GetHandicapPrice and the MA helpers rely on
			// this to return 0 or null instead of throwing.
			QuoteSnapshot snapshot = null;
			try
			{
				snapshot = QuaberixContext.QuoteAdapter.GetSnapshot(prodCode, marketCode);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
			return snapshot;
		}

		/// <summary>
		/// 范围K线
		/// </summary>
		/// <param name="prodCode">商品代码</param>
		/// <param name="marketCode">市场代码</param>
		/// <param name="startDateTime">起始时间</param>
		/// <param name="endDateTime">结束时间</param>
		/// <param name="period">k线周期</param>
		/// <param name="mode">复权模式</param>
		/// <param name="exceptionHandler"></param>
		/// <returns></returns>
		public static IList<KLineInfo> GetKlineByRange(string prodCode, string marketCode, long startDateTime, long endDateTime, KLinePeriod period = KLinePeriod.Day1, RightRecoveryMode mode = RightRecoveryMode.Off, Action exceptionHandler = null)
		{
			IList<KLineInfo> kLineInfos = null;
			try
			{
				// Yields null when the adapter throws.
				kLineInfos = QuaberixContext.QuoteAdapter.GetKLineByRange(prodCode, marketCode, startDateTime, endDateTime, period, mode);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
			return kLineInfos;
		}
		#endregion

		#region 异步
		/// <summary>
		/// 获取快照异步
		/// </summary>
		/// <param name="prodCode">商品代码</param>
		/// <param name="marketCode">市场代码</param>
		/// <param name="exceptionHandler"></param>
		/// <returns></returns>
		public static async Task<QuoteSnapshot> GetSnapshotAsync(string prodCode, string marketCode, Action exceptionHandler = null)
		{
			// The waiting flag is set on the calling thread before the task starts. It is cleared
			// in the finally inside Task.Run, so it is reset whether or not the fetch throws.
			WaitingHelper.ChangeWaitStatus(true);
			return await Task.Run(() =>
			{
				QuoteSnapshot snapshot = null;
				try
				{
					snapshot = QuaberixContext.QuoteAdapter.GetSnapshot(prodCode, marketCode);
				}
				catch (Exception ex)
				{
					UcfContext.LogException(ex);
					// exceptionHandler runs on the thread-pool thread, not on the caller's thread.
					exceptionHandler?.Invoke();
				}
				finally
				{
					WaitingHelper.ChangeWaitStatus(false);
				}
				return snapshot;
			});
		}
		/// <summary>
		/// 获取 K 线 按位置
		/// </summary>
		/// <param name="prodCode">商品代码</param>
		/// <param name="marketCode">市场代码</param>
		/// <param name="period">k线周期</param>
		/// <param name="date">位置</param>
		/// <param name="time"></param>
		/// <param name="count">检索数量</param>
		/// <param name="direction">检索方向</param>
		/// <param name="mode">复权模式</param>
		/// <param name="exceptionHandler"></param>
		/// <returns></returns>
		public static IList<KLineInfo> GetKLineByOffset(string prodCode, string marketCode, KLinePeriod period = KLinePeriod.Day1, int date = 0, int time = -1, int count = 200, SearchDirection direction = SearchDirection.Backward, RightRecoveryMode mode = RightRecoveryMode.Off,
			Action exceptionHandler = null)
		{
			IList<KLineInfo> infos = null;
			try
			{
				// Arguments pass through unchanged. The MA helpers below use this method with time
				// -1 and the Backward direction.
				infos = QuaberixContext.QuoteAdapter.GetKLineByOffset(prodCode, marketCode, period, date, time, count, direction, mode);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
			return infos;
		}
		#endregion

		#endregion

		/// <summary>
		/// 获取快照集合
		/// </summary>
		/// <param name="quoteCodes"></param>
		/// <param name="callback"></param>
		/// <param name="exceptionHandler"></param>
		/// <returns></returns>
		public static void GetSnapshotList(List<QuoteCode> quoteCodes, Action<List<QuoteSnapshot>> callback, Action exceptionHandler = null)
		{
			try
			{
				// The adapter result is copied into a new List. A null result makes that
				// constructor throw ArgumentNullException, which the catch logs. Exceptions thrown
				// by the callback are caught the same way.
				var snapshots = new List<QuoteSnapshot>(QuaberixContext.QuoteAdapter.GetSnapshot(quoteCodes));
				if (callback != null)
				{
					callback(snapshots);
				}
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
		}

		/// <summary>
		/// 是否静态集合竞价
		/// </summary>
		/// <param name="snapshot"></param>
		/// <returns></returns>
		public static bool IsCallAuction(this QuoteSnapshot snapshot)
		{
			// True only when both sides have a level 1 and their prices are equal; an empty side
			// gives false.
			if (snapshot.BidInfos.Count > 0 && snapshot.OfferInfos.Count > 0)
			{
				var bidPrice1 = snapshot.BidInfos[0].Price;
				var offerPrice1 = snapshot.OfferInfos[0].Price;
				if (bidPrice1 == offerPrice1)
				{
					return true;
				}
			}
			return false;
		}

		#region 计算

		/// <summary>
		/// 获取MA均价
		/// </summary>
		/// <param name="prodCode"></param>
		/// <param name="marketCode"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public static double? GetMAAvgPrice(string prodCode, string marketCode, int count)
		{
			// Null means no snapshot, while the inner overload's 0 means the K-line fetch failed.
			var snapshot = GetSnapshot(prodCode, marketCode);
			if (snapshot == null)
			{
				return null;
			}
			return GetMAAvgPrice(snapshot, count);
		}
		/// <summary>
		/// 获取MA均价
		/// </summary>
		/// <param name="snapshot"></param>
		/// <param name="count">除当前时间外的K线根数</param>
		/// <returns></returns>
		public static double GetMAAvgPrice(this QuoteSnapshot snapshot, int count)
		{
			var period = KLinePeriod.Day1;//日线
			var direction = SearchDirection.Backward;
			var mode = RightRecoveryMode.Off;
			// Requests count - 1 daily bars backward from the snapshot's MarketDate; the current
			// LastPrice then serves as the count-th value.
			var infos = GetKLineByOffset(snapshot.ProdCode, snapshot.MarketCode, period, snapshot.MarketDate, -1, count - 1, direction, mode);
			// A null result (fetch failed) gives 0, while an empty result falls back to the
			// snapshot's WAvgPrice.
			if (infos == null)
			{
				return 0;
			}
			if (infos.Count == 0)
			{
				return (double)snapshot.WAvgPrice;
			}
			else
			{
				// Example: count 5 with closes 10, 11, 12, 13 and LastPrice 14 gives (46 + 14) / 5
				// = 12. The sum is formed in decimal and cast to double before the division.
				return (double)(infos.Sum(i => i.ClosePrice) + snapshot.LastPrice) / (infos.Count + 1);
			}
		}


		/// <summary>
		/// 获取前MA均价
		/// </summary>
		/// <param name="prodCode"></param>
		/// <param name="marketCode"></param>
		/// <param name="count"></param>
		/// <param name="date"></param>
		/// <returns></returns>
		public static double? GetPreMAAvgPrice(string prodCode, string marketCode, int count, int date = 0)
		{
			var snapshot = GetSnapshot(prodCode, marketCode);
			if (snapshot == null)
			{
				return null;
			}
			return GetPreMAAvgPrice(snapshot, count, date);
		}
		/// <summary>
		/// 获取前MA均价
		/// </summary>
		/// <param name="snapshot"></param>
		/// <param name="count">除当前时间外的K线根数</param>
		/// <param name="date">查询日期,为0表示当前日期</param>
		/// <returns></returns>
		public static double GetPreMAAvgPrice(this QuoteSnapshot snapshot, int count, int date = 0)
		{
			// Date 0 means the snapshot's own MarketDate.
			if (date == 0)
			{
				date = snapshot.MarketDate;
			}
			var period = KLinePeriod.Day1;//日线
			var direction = SearchDirection.Backward;
			var mode = RightRecoveryMode.Off;
			// Unlike GetMAAvgPrice, this takes count bars and leaves out the current LastPrice.
			var infos = GetKLineByOffset(snapshot.ProdCode, snapshot.MarketCode, period, date, -1, count, direction, mode);
			if (infos == null)
			{
				return 0;
			}
			if (infos.Count == 0)
			{
				return (double)snapshot.WAvgPrice;
			}
			else
			{
				// Plain mean of the fetched closes. Example: closes 10, 12, 14 give 36 / 3 = 12.
				return (double)infos.Sum(i => i.ClosePrice) / infos.Count;
			}
		}


		/// <summary>
		/// 获取前均价(总额/总量)
		/// </summary>
		/// <param name="prodCode"></param>
		/// <param name="marketCode"></param>
		/// <param name="count"></param>
		/// <param name="date"></param>
		/// <returns></returns>
		public static double? GetPreAvgPrice(string prodCode, string marketCode, int count, int date = 0)
		{
			var snapshot = GetSnapshot(prodCode, marketCode);
			if (snapshot == null)
			{
				return null;
			}
			return GetPreAvgPrice(snapshot, count, date);
		}
		/// <summary>
		/// 获取前均价(总额/总量)
		/// </summary>
		/// <param name="snapshot"></param>
		/// <param name="count">除当前时间外的K线根数</param>
		/// <param name="date">查询日期,为0表示当前日期</param>
		/// <returns></returns>
		public static double GetPreAvgPrice(this QuoteSnapshot snapshot, int count, int date = 0)
		{
			if (date == 0)
			{
				date = snapshot.MarketDate;
			}
			var period = KLinePeriod.Day1;//日线
			var direction = SearchDirection.Backward;
			var mode = RightRecoveryMode.Off;
			var infos = GetKLineByOffset(snapshot.ProdCode, snapshot.MarketCode, period, date, -1, count, direction, mode);
			if (infos == null)
			{
				return 0;
			}
			if (infos.Count == 0)
			{
				return (double)snapshot.WAvgPrice;
			}
			else
			{
				// Total balance divided by total Amount × SharesPerHand. Example: a balance of
				// 1,000,000 over Amount 1,000 at 100 per hand gives 1,000,000 / 100,000 = 10.
				double totalBalance = infos.Sum(i => i.Balance);
				double totalAmount = infos.Sum(i => i.Amount) * snapshot.SharesPerHand;
				// A zero amount total, from zero volume or zero SharesPerHand, returns 0 instead
				// of dividing by zero.
				return totalAmount == 0 ? 0 : totalBalance / totalAmount;
			}
		}

		#endregion

		/// <summary>
		/// 获取静态快照
		/// </summary>
		/// <param name="prodCode"></param>
		/// <param name="marketCode"></param>
		/// <returns></returns>
		public static StaticSnapshot GetStaticSnapshot(string prodCode, string marketCode, Action exceptionHandler = null)
		{
			StaticSnapshot info = null;
			try
			{
				// Yields null when the adapter throws.
				info = QuaberixContext.QuoteAdapter.GetStaticSnapshot(prodCode, marketCode);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
			return info;
		}

		/// <summary>
		/// 获取产品列表
		/// </summary>
		/// <param name="quoteCodes"></param>
		/// <param name="callback"></param>
		/// <param name="exceptionHandler"></param>
		/// <returns></returns>
		public static void GetProductList(List<QuoteCode> quoteCodes, Action<List<QuoteSnapshot>> callback, Action exceptionHandler = null)
		{
			try
			{
				// Same copy-then-callback pattern as GetSnapshotList; a null adapter result ends
				// in the catch.
				var  snapshots = new List<QuoteSnapshot>(QuaberixContext.QuoteAdapter.GetProductList(quoteCodes));
				if (callback != null)
				{
					callback(snapshots);
				}
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
		}

		/// <summary>
		/// 排序
		/// </summary>
		/// <param name="prodCode"></param>
		/// <param name="marketCode"></param>
		/// <param name="callback"></param>
		/// <param name="exceptionHandler"></param>
		/// <param name="sortFieldName"></param>
		public static void Sort(string prodCode, string marketCode, Action<List<QuoteSnapshot>> callback, Action exceptionHandler = null, string sortFieldName = "")
		{
			try
			{
				// Always asks for positions 0 to 100 of the sorted list; an empty sortFieldName is
				// passed through as it is.
				var snapshots = new List<QuoteSnapshot>(QuaberixContext.QuoteAdapter.Sort(prodCode, marketCode, sortFieldName, 0, 100));
				if (callback != null)
				{
					callback(snapshots);
				}
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
		}


		/// <summary>
		/// 板块股票查询
		/// </summary>
		/// <param name="prodGrp"></param>
		/// <param name="typeGrp"></param>
		/// <param name="sortFieldName"></param>
		/// <param name="returnFieldNames"></param>
		/// <param name="callback"></param>
		/// <param name="exceptionHandler"></param>
		/// <param name="sortType"></param>
		/// <param name="count"></param>
		public static void GetSortGroup(IList<QuoteCode> prodGrp, IList<string> typeGrp, string sortFieldName, IList<string> returnFieldNames, Action<List<QuoteSnapshot>> callback, Action exceptionHandler = null,
			SortType sortType = SortType.Descending, int count = 100)
		{
			try
			{
				// The window starts at 0 and spans count entries, in descending order by default.
				var snapshots = new List<QuoteSnapshot>(QuaberixContext.QuoteAdapter.GetSortGroup(prodGrp, typeGrp, sortFieldName, returnFieldNames, 0, count, sortType));
				if (callback != null)
				{
					callback(snapshots);
				}
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
		}

		/// <summary>
		/// 逐笔快照
		/// </summary>
		/// <param name="prodCode"></param>
		/// <param name="marketCode"></param>
		/// <param name="date"></param>
		/// <param name="startIndex"></param>
		/// <param name="direction"></param>
		/// <param name="count"></param>
		/// <param name="callback"></param>
		/// <param name="exceptionHandler"></param>
		public static void GetTickList(string prodCode, string marketCode, int date = 0, int startIndex = 0, SearchDirection direction = SearchDirection.Backward, int count = 0, Action<List<TickInfo>> callback = null, Action exceptionHandler = null)
		{
			try
			{
				// Defaults are passed through unchanged, with date 0, startIndex 0 and count 0.
				var snapshots = new List<TickInfo>(QuaberixContext.QuoteAdapter.GetTick(prodCode, marketCode, date, startIndex, direction, count));
				if (callback != null)
				{
					callback(snapshots);
				}
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				if (exceptionHandler != null)
				{
					exceptionHandler();
				}
			}
		}

		/// <summary>
		/// 根据MIC号查询行情级别
		/// </summary>
		/// <param name="mic"></param>
		/// <returns></returns>
		public static int GetQuoteLevel(string mic)
		{
			// Falls back to level 1 when the adapter throws; this method takes no
			// exceptionHandler.
			var level = 1;
			try
			{
				level = QuaberixContext.QuoteAdapter.GetQuoteLevel(mic);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
			}
			return level;
		}

		/// <summary>
		/// 获取标的列表
		/// </summary>
		/// <param name="quoteCodes"></param>
		/// <returns></returns>
		public static List<UnderlyingCodeGroup> GetUnderlyingCode(List<QuoteCode> quoteCodes)
		{
			try
			{
				// On failure it returns an empty list rather than null, so callers can enumerate
				// the result directly.
				return QuaberixContext.QuoteAdapter.GetUnderlyingCode(quoteCodes).ToList();
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
				return new List<UnderlyingCodeGroup>();
			}
		}


		/// <summary>
		/// 获取指定商品的历史分时
		/// </summary>
		/// <param name="prodCode"></param>
		/// <param name="marketCode"></param>
		/// <param name="minTime"></param>
		public static IList<TrendInfo> GetTrend(string prodCode, string marketCode, int minTime = 930)
		{
			IList<TrendInfo> list = null;
			try
			{
				// The two zero arguments and minTime, 930 by default, are passed to the adapter as
				// given; null is returned if it throws.
				list = QuaberixContext.QuoteAdapter.GetTrend(prodCode, marketCode, 0, 0, minTime);
			}
			catch (Exception ex)
			{
				UcfContext.LogException(ex);
			}

			return list;
		}


	}
}
