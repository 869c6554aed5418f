using System;
using System.Collections.Generic;
using System.Linq;

namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 行情快照：一个证券在某一时刻的行情，由行情适配器填写并推送给订阅者。
    /// </summary>
    public class QuoteSnapshot : QuoteCode
    {
        public QuoteSnapshot()
        {
            BidInfos = new List<BidOfferInfo>();
            OfferInfos = new List<BidOfferInfo>();
        }

        public string MarketName { get; set; }
        public string DisplayProdCode { get; set; }
        public string PrdType { get; set; }
        public string PrdMarket { get; set; }
        public MarketInfo MarketInfo { get; set; }

        public TradeStatus TradeStatus { get; set; }
        public char StockStatus { get; set; }
        public string SpecialMarker { get; set; }
        public long SecurityStatusFlag { get; set; }
        public DateTime DataTime { get; set; }
        public long TimeStamp { get; set; }
        public int MarketDate { get; set; }
        public int TradeMinutes { get; set; }

        public decimal LastPrice { get; set; }
        public decimal PreClose { get; set; }
        public decimal OpenPrice { get; set; }
        public decimal HighPrice { get; set; }
        public decimal LowPrice { get; set; }
        public decimal UpPrice { get; set; }
        public decimal DownPrice { get; set; }
        public decimal AvgPrice { get; set; }
        public decimal WAvgPrice { get; set; }
        public decimal AuctionPrice { get; set; }
        public decimal Change { get; set; }
        public decimal ChangePct { get; set; }
        public decimal ChangePctMin5 { get; set; }
        public decimal TickSize { get; set; }
        public decimal PriceBase { get { return TickSize; } }
        public decimal IOPV { get; set; }
        public decimal PreSettlementPrice { get; set; }
        public decimal SettlementPrice { get; set; }

        public decimal TotalAmount { get; set; }
        public decimal TotalBalance { get; set; }
        public decimal CurrentAmount { get; set; }
        public decimal InAmount { get; set; }
        public decimal OutAmount { get; set; }
        public decimal TotalBid { get; set; }
        public decimal TotalOffer { get; set; }
        public decimal EntrustRate { get; set; }
        public decimal EntrustDiff { get; set; }
        public decimal VolRatio { get; set; }
        public decimal TurnoverRatio { get; set; }
        public long BusinessCount { get; set; }
        public long Position { get; set; }
        public int SharesPerHand { get; set; }
        public decimal TotalShares { get; set; }
        public decimal CirculationShares { get; set; }
        public decimal MarketValue { get; set; }
        public decimal CirculationValue { get; set; }
        public decimal PE { get; set; }
        public decimal PB { get; set; }
        public int RiseCount { get; set; }
        public int FallCount { get; set; }
        public int MemberCount { get; set; }
        public RiseFallLeaders RiseFallLeaders { get; set; }

        // 期权、期货合约信息
        public string ContractCode { get; set; }
        public string Underlying { get; set; }
        public string CallPut { get; set; }
        public string ExerciseType { get; set; }
        public decimal ExercisePrice { get; set; }
        public int ExerciseDate { get; set; }
        public int ExpireDate { get; set; }
        public int StartTradeDate { get; set; }
        public int EndTradeDate { get; set; }
        public int ContractUnit { get; set; }

        /// <summary>买盘，按档位从一档起</summary>
        public List<BidOfferInfo> BidInfos { get; set; }
        /// <summary>卖盘，按档位从一档起</summary>
        public List<BidOfferInfo> OfferInfos { get; set; }

        // 其他版本的调用方用到的名称，与上面的值相同
        public string SecurityCode { get { return ProdCode; } }
        public decimal Latest { get { return LastPrice; } }
        public double Open { get { return (double)OpenPrice; } }
        public double High { get { return (double)HighPrice; } }
        public double Low { get { return (double)LowPrice; } }
        public new double LastClose { get { return (double)PreClose; } }
        public double PledgeMortgageRate { get; set; }
        public List<BidOfferInfo> BuyOrders { get { return BidInfos; } }
        public List<BidOfferInfo> SellOrders { get { return OfferInfos; } }
        public decimal BuyPrice { get { return Level(BidInfos, 1); } }
        public decimal SellPrice { get { return Level(OfferInfos, 1); } }
        public decimal BidPrice1 { get { return Level(BidInfos, 1); } }
        public decimal AskPrice1 { get { return Level(OfferInfos, 1); } }
        public decimal BuyPrice1 { get { return Level(BidInfos, 1); } }
        public decimal BuyPrice2 { get { return Level(BidInfos, 2); } }
        public decimal BuyPrice3 { get { return Level(BidInfos, 3); } }
        public decimal BuyPrice4 { get { return Level(BidInfos, 4); } }
        public decimal BuyPrice5 { get { return Level(BidInfos, 5); } }
        public decimal SellPrice1 { get { return Level(OfferInfos, 1); } }
        public decimal SellPrice2 { get { return Level(OfferInfos, 2); } }
        public decimal SellPrice3 { get { return Level(OfferInfos, 3); } }
        public decimal SellPrice4 { get { return Level(OfferInfos, 4); } }
        public decimal SellPrice5 { get { return Level(OfferInfos, 5); } }

        private static decimal Level(List<BidOfferInfo> infos, int index)
        {
            return infos != null && infos.Count >= index ? infos[index - 1].Price : 0M;
        }

        /// <summary>
        /// 复制快照，盘口档位另行复制，之后的推送不改动副本。
        /// </summary>
        public static QuoteSnapshot Clone(QuoteSnapshot snapshot)
        {
            if (snapshot == null) return null;
            var copy = (QuoteSnapshot)snapshot.MemberwiseClone();
            copy.BidInfos = snapshot.BidInfos?.Select(i => i.Clone()).ToList();
            copy.OfferInfos = snapshot.OfferInfos?.Select(i => i.Clone()).ToList();
            return copy;
        }

        // Looked up once: CopyTo runs on every quote pushed; the book levels are cloned apart.
        private static readonly System.Reflection.PropertyInfo[] CopiedProperties = typeof(QuoteSnapshot).GetProperties()
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.Name != nameof(BidInfos) && p.Name != nameof(OfferInfos))
            .ToArray();

        /// <summary>
        /// 把快照的值复制到已有的快照上（盘口档位另行复制），绑定在目标上的界面随之更新。
        /// </summary>
        public static void CopyTo(QuoteSnapshot target, QuoteSnapshot source)
        {
            if (target == null || source == null) return;
            foreach (var property in CopiedProperties)
            {
                property.SetValue(target, property.GetValue(source));
            }
            target.BidInfos = source.BidInfos?.Select(i => i.Clone()).ToList();
            target.OfferInfos = source.OfferInfos?.Select(i => i.Clone()).ToList();
        }
    }
}
