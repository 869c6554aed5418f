using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using QUABERIX.Common.Models;
using SELLAFEN.Common;

namespace SELLAFEN
{
    /// <summary>
    /// Order and quote rules shared by the arbitrage modules: order keys, the conversion of order
    /// answers into order reports, whether an order still works, and prices and amounts read from
    /// the order book.
    /// </summary>
    public static class ArbitrageHelper
    {
        /// <summary>Key of a futures order, known from its answer before the exchange numbers it.</summary>
        public static string GetFutureKey(FutureEntrustResponse response)
        {
            return FutureKey(response.FrontId, response.SessionId, response.OrderRef);
        }

        public static string GetFutureKey(this FutureEntrustQueryResponse response)
        {
            return response.GetEntrustKey();
        }

        internal static string FutureKey(int frontId, int sessionId, string orderRef)
        {
            return frontId + "_" + sessionId + "_" + orderRef;
        }

        public static void AddOrPeplace<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }

        /// <summary>A deep copy made through JSON.</summary>
        public static T Clone<T>(T value)
        {
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, typeof(T), settings), settings);
        }

        /// <summary>Copies the values of the source report into the target report.</summary>
        public static void CloneStockResponse(QueryResponse target, QueryResponse source)
        {
            foreach (PropertyInfo property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0 && property.DeclaringType.IsInstanceOfType(target))
                {
                    property.SetValue(target, property.GetValue(source));
                }
            }
        }

        /// <summary>The first report of a stock order, made from the order's answer.</summary>
        public static StockEntrustQueryResponse ConvertStockResponse(StockEntrustResponse response)
        {
            return new StockEntrustQueryResponse
            {
                AccountID = response.AccountID,
                EntrustNo = response.EntrustNo,
                StockCode = response.StockCode,
                EntrustBS = response.EntrustBS,
                EntrustAmount = response.EntrustAmount,
                BatchNo = response.BatchNo,
                EntrustTime = response.EntrustTime,
                EntrustDate = response.EntrustDate,
                HasError = response.HasError,
                ErrorInfo = response.ErrorInfo,
                EntrustStatus = response.HasError ? EntrustStatus.EntrustState_nt_invalid : EntrustStatus.EntrustState_nt_waitreport,
            };
        }

        /// <summary>The first report of a futures order, made from the order and its answer.</summary>
        public static FutureEntrustQueryResponse ConvertFutureResponse(FutureEntrustResponse response, FutureEntrustRequest request)
        {
            return new FutureEntrustQueryResponse
            {
                AccountID = response.AccountID ?? request.Account,
                FrontId = response.FrontId,
                SessionId = response.SessionId,
                OrderRef = response.OrderRef,
                EntrustNo = response.EntrustNo,
                ContractCode = request.ContractCode,
                ExchangeType = request.ExchangeType,
                EntrustBS = request.EntrustBS,
                FuturesDirection = request.FuturesDirection,
                EntrustAmount = request.EntrustAmount,
                EntrustPrice = request.EntrustPrice,
                HasError = response.HasError,
                ErrorInfo = response.ErrorInfo,
                EntrustStatus = response.HasError ? EntrustStatus.EntrustState_nt_invalid : EntrustStatus.EntrustState_nt_waitreport,
            };
        }

        /// <summary>The first report of an option order, made from the order and its answer.</summary>
        public static OptionEntrustItem ConvertStockOptionResponse(StockOptionEntrustResponse response, StockOptionEntrustRequest request)
        {
            return new OptionEntrustItem
            {
                AccountID = response.AccountID ?? request.AccountID,
                EntrustNo = response.EntrustNo,
                BatchNo = response.BatchNo,
                OptionCode = request.OptionCode,
                ContractCode = request.ContractCode,
                ExchangeType = request.ExchangeType,
                EntrustBS = request.EntrustBS,
                EntrustOC = request.EntrustOC,
                CoveredFlag = request.CoveredFlag,
                EntrustAmount = request.EntrustAmount,
                EntrustPrice = request.EntrustPrice,
                HasError = response.HasError,
                ErrorInfo = response.ErrorInfo,
                EntrustStatus = response.HasError ? EntrustStatus.EntrustState_nt_invalid : EntrustStatus.EntrustState_nt_waitreport,
            };
        }

        /// <summary>Whether an order in this state can still be dealt or withdrawn.</summary>
        public static bool IsStockOnTrading(EntrustStatus status)
        {
            switch (status)
            {
                case EntrustStatus.EntrustState_nt_cancel:
                case EntrustStatus.EntrustState_nt_part_cancel:
                case EntrustStatus.EntrustState_nt_success:
                case EntrustStatus.EntrustState_nt_invalid:
                    return false;
                default:
                    return true;
            }
        }

        public static bool IsStockOnTrading(QueryResponse response)
        {
            return IsStockOnTrading(response.EntrustStatus);
        }

        public static bool IsFutuEntrustFinished(QueryResponse response)
        {
            return !IsStockOnTrading(response.EntrustStatus);
        }

        /// <summary>Whether a later report may replace an earlier one: never with fewer deals, nor a working state after a final one.</summary>
        public static bool CanResponseReplace(QueryResponse before, QueryResponse after)
        {
            if (before == null)
            {
                return true;
            }
            if (after == null || after.BusinessAmount < before.BusinessAmount)
            {
                return false;
            }
            return !(IsFutuEntrustFinished(before) && !IsFutuEntrustFinished(after));
        }

        /// <summary>
        /// Whether an order may be placed: with BeyondLimitNoEntrust no buy at the upper limit and
        /// no sell at the lower limit; never without a quote.
        /// </summary>
        public static bool CanEntrust(LimitHandleMode mode, EntrustBS bs, QuoteSnapshot snapshot)
        {
            if (snapshot == null)
            {
                return false;
            }
            if (mode != LimitHandleMode.BeyondLimitNoEntrust)
            {
                return true;
            }
            if (bs == EntrustBS.Buy)
            {
                return !(snapshot.UpPrice > 0 && snapshot.LastPrice >= snapshot.UpPrice);
            }
            return !(snapshot.DownPrice > 0 && snapshot.LastPrice > 0 && snapshot.LastPrice <= snapshot.DownPrice);
        }

        /// <summary>The trading state of a security: suspended, at its upper or lower limit, or normal.</summary>
        public static SecurityStatusEnum SnapshotState(QuoteSnapshot snapshot)
        {
            switch (QuoteHelper.GetStockStatus(snapshot))
            {
                case StockStatus.Halt:
                case StockStatus.NonTradeability:
                    return SecurityStatusEnum.Suspended;
                case StockStatus.YetBuy:
                    return SecurityStatusEnum.涨停;
                case StockStatus.YetSold:
                    return SecurityStatusEnum.跌停;
                default:
                    return SecurityStatusEnum.Normal;
            }
        }

        /// <summary>The price step of the security.</summary>
        public static double GetMinOffset(QuoteSnapshot snapshot)
        {
            if (snapshot == null)
            {
                return 0.01;
            }
            return snapshot.TickSize > 0 ? (double)snapshot.TickSize : QuoteHelper.GetPriceTick(snapshot.MarketCode);
        }

        /// <summary>Whether the market closes today's positions before earlier ones (Shanghai futures and energy exchanges).</summary>
        public static bool GetMarketIsCloseTodayFirst(string market)
        {
            return market == "SHFE" || market == "INE";
        }

        /// <summary>Milliseconds to wait before an order may be placed: up to the morning open or the end of the midday break, else none.</summary>
        public static double EntrustSleepTime(DateTime now)
        {
            TimeSpan time = now.TimeOfDay;
            TimeSpan open = new TimeSpan(9, 30, 0), breakStart = new TimeSpan(11, 30, 0), breakEnd = new TimeSpan(13, 0, 0);
            if (time < open && time >= new TimeSpan(9, 25, 0))
            {
                return (open - time).TotalMilliseconds;
            }
            if (time >= breakStart && time < breakEnd)
            {
                return (breakEnd - time).TotalMilliseconds;
            }
            return 0;
        }

        /// <summary>
        /// Money needed to buy (or got by selling) the amount through the order book, level after
        /// level; what the book does not hold is valued at the last level reached.
        /// </summary>
        public static double GetBalanceByHandicap(EntrustBS bs, int amount, QuoteSnapshot snapshot)
        {
            if (snapshot == null)
            {
                return 0;
            }
            double balance = 0;
            int left = amount;
            double price = (double)(snapshot.LastPrice != 0 ? snapshot.LastPrice : snapshot.PreClose);
            foreach (var level in Book(bs, snapshot))
            {
                if (left <= 0)
                {
                    break;
                }
                int take = (int)Math.Min(left, level.Amount);
                price = (double)level.Price;
                balance += take * price;
                left -= take;
            }
            return balance + left * price;
        }

        /// <summary>The price of the deepest order-book level that the amount reaches.</summary>
        public static double GetHandicapPrice(EntrustBS bs, int amount, QuoteSnapshot snapshot, object ignored)
        {
            if (snapshot == null)
            {
                return 0;
            }
            double price = (double)(snapshot.LastPrice != 0 ? snapshot.LastPrice : snapshot.PreClose);
            long left = amount;
            foreach (var level in Book(bs, snapshot))
            {
                price = (double)level.Price;
                left -= level.Amount;
                if (left <= 0)
                {
                    break;
                }
            }
            return price;
        }

        /// <summary>
        /// Money needed to buy (or got by selling) the amount through the five order-book levels,
        /// each level counting only its ratio (ratios[i]) of its amount, rounded down to the lot;
        /// what the levels do not hold is valued at the last level reached moved by otherOffset
        /// percent against the order (up for a buy, down for a sell).
        /// </summary>
        public static double GetBalanceByHandicap(EntrustBS bs, int amount, QuoteSnapshot snapshot, IList<double> ratios, double otherOffset, int lot)
        {
            if (snapshot == null)
            {
                return 0;
            }
            double balance = 0;
            int left = amount;
            double price = (double)(snapshot.LastPrice != 0 ? snapshot.LastPrice : snapshot.PreClose);
            int i = 0;
            foreach (var level in Book(bs, snapshot).Take(5))
            {
                if (left <= 0)
                {
                    break;
                }
                double ratio = ratios != null && i < ratios.Count ? ratios[i] : 1;
                long usable = (long)(level.Amount * ratio);
                if (lot > 0)
                {
                    usable = usable / lot * lot;
                }
                int take = (int)Math.Min(left, usable);
                price = (double)level.Price;
                balance += take * price;
                left -= take;
                i++;
            }
            double restPrice = price * (1 + (bs == EntrustBS.Buy ? otherOffset : -otherOffset) / 100);
            return balance + left * restPrice;
        }

        /// <summary>The stock order-book level that a futures level stands for.</summary>
        public static Handicap ConvertFutureHandicap(FutureHandicap handicap)
        {
            switch (handicap)
            {
                case FutureHandicap.BuyPrice:
                case FutureHandicap.PassiveBuy:
                    return Handicap.Buy1;
                case FutureHandicap.SellPrice:
                case FutureHandicap.ActiveBuy:
                    return Handicap.Sell1;
                case FutureHandicap.SingFivePlus:
                    return Handicap.Handicap1;
                case FutureHandicap.Manual:
                    return Handicap.Manual;
                default:
                    return Handicap.LastPrice;
            }
        }

        /// <summary>The price of a futures contract at the level: the first offer for ActiveBuy, the first bid for PassiveBuy, else the last price.</summary>
        public static double Futu_GetPrice(QuoteSnapshot snapshot, FutureHandicap handicap)
        {
            if (snapshot == null)
            {
                return 0;
            }
            double price = 0;
            switch (handicap)
            {
                case FutureHandicap.BuyPrice:
                case FutureHandicap.PassiveBuy:
                    price = LevelPrice(snapshot.BidInfos, 0);
                    break;
                case FutureHandicap.SellPrice:
                case FutureHandicap.ActiveBuy:
                    price = LevelPrice(snapshot.OfferInfos, 0);
                    break;
            }
            return price > 0 ? price : (double)(snapshot.LastPrice != 0 ? snapshot.LastPrice : snapshot.PreClose);
        }

        /// <summary>
        /// The price of an order at the level, moved by offset price ticks against the order (up
        /// for a buy, down for a sell) and kept inside the day's limits; 0 without a quote.
        /// </summary>
        public static double GetEntrustPrice(QuoteSnapshot snapshot, EntrustBS bs, Handicap handicap, int offset)
        {
            return GetEntrustPrice(snapshot, bs, handicap, offset, OffsetType.Value);
        }

        /// <summary>The price of an order at the level, moved by the offset as ticks (Value) or whole percent (Percent, 5 is 5%).</summary>
        public static double GetEntrustPrice(QuoteSnapshot snapshot, EntrustBS bs, Handicap handicap, double offset, OffsetType offsetType)
        {
            if (snapshot == null)
            {
                return 0;
            }
            double price = QuoteHelper.GetHandicapPrice(snapshot, handicap, bs);
            if (price <= 0)
            {
                price = (double)(snapshot.LastPrice != 0 ? snapshot.LastPrice : snapshot.PreClose);
            }
            QuoteHelper.OffsetPrice(ref price, bs, offsetType, offsetType == OffsetType.Percent ? offset / 100 : offset, GetMinOffset(snapshot));
            QuoteHelper.CorrectPrice(snapshot, ref price);
            return price;
        }

        /// <summary>
        /// The price of an algorithm's order by its placement style: the other side's best price
        /// for CounterPrice, Counterparty and AheadTheNumber, the own side's for SelfOwned and
        /// PrioritySide, the other side's third level for Down3, else the last price; moved by
        /// offset ticks against the order and kept inside the day's limits.
        /// </summary>
        public static double GetEntrustPrice(QuoteSnapshot snapshot, EntrustBS bs, CommissionType type, int offset = 0)
        {
            return GetEntrustPrice(snapshot, bs, GetHandicpByEntrustBs(type, bs), offset);
        }

        public static double GetEntrustPrice(QuoteSnapshot snapshot, EntrustBS bs, CommissionType type, double offset, OffsetType offsetType)
        {
            return GetEntrustPrice(snapshot, bs, GetHandicpByEntrustBs(type, bs), offset, offsetType);
        }

        /// <summary>The order-book level that a placement style gives an order of the side.</summary>
        public static Handicap GetHandicpByEntrustBs(CommissionType type, EntrustBS bs)
        {
            bool buy = bs == EntrustBS.Buy;
            switch (type)
            {
                case CommissionType.CounterPrice:
                case CommissionType.Counterparty:
                case CommissionType.AheadTheNumber:
                    return buy ? Handicap.Sell1 : Handicap.Buy1;
                case CommissionType.SelfOwned:
                case CommissionType.PrioritySide:
                    return buy ? Handicap.Buy1 : Handicap.Sell1;
                case CommissionType.Down3:
                    return buy ? Handicap.Sell3 : Handicap.Buy3;
                default:
                    return Handicap.LastPrice;
            }
        }

        /// <summary>The amount waiting at the order-book level that the placement style gives an order of the side.</summary>
        public static double GetTotalHandicapAmout(CommissionType type, QuoteSnapshot snapshot, EntrustBS bs)
        {
            if (snapshot == null)
            {
                return 0;
            }
            Handicap handicap = GetHandicpByEntrustBs(type, bs);
            if (handicap == Handicap.LastPrice)
            {
                return Book(bs, snapshot).Select(l => (double)l.Amount).FirstOrDefault();
            }
            var levels = handicap >= Handicap.Sell1 ? snapshot.OfferInfos : snapshot.BidInfos;
            int index = handicap >= Handicap.Sell1 ? handicap - Handicap.Sell1 : handicap - Handicap.Buy1;
            return levels != null && index < levels.Count ? levels[index].Amount : 0;
        }

        private static double LevelPrice(List<BidOfferInfo> levels, int index)
        {
            return levels != null && index < levels.Count ? (double)levels[index].Price : 0;
        }

        /// <summary>The levels an order of the side trades against: the offers for a buy, the bids for a sell.</summary>
        private static IEnumerable<BidOfferInfo> Book(EntrustBS bs, QuoteSnapshot snapshot)
        {
            var levels = bs == EntrustBS.Buy ? snapshot.OfferInfos : snapshot.BidInfos;
            return (levels ?? new List<BidOfferInfo>()).Where(l => l.Price > 0 && l.Amount > 0).OrderBy(l => l.No);
        }
    }
}
