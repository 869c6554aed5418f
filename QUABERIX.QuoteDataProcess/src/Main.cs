/*
 * Builds an option chain for the configured markets and hands it to an OptionIndexManage. Start
 * runs on a background task: it loads underlyings and option contracts from
 * QuaberixContext.QuoteAdapter, pairs calls and puts that share an exercise price, lot size and
 * expiry into OptionTCodeModel rows, and passes rows, underlyings and products to InitBasicData.
 * It then subscribes every underlying and contract. Snapshots the adapter publishes go to the
 * manager's queue through the handler registered in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System.Linq;

namespace QUABERIX.QuoteDataProcess {
    public class Main {
        /// <summary>
        /// Market codes whose underlyings and contracts Start loads; six exchange codes are used
        /// when the constructor receives null.
        /// </summary>
        List<QuoteCode> quotedCodes;
        //期权代码且包含了正股的所有合约
        private List<OptionTCodeModel> _OptionInfoList;
        /// <summary>
        /// Underlyings of all quoted markets, filled by Start.
        /// </summary>
        List<QuoteSnapshot> underlyingList;
        /// <summary>
        /// Option contracts gathered market by market in Start.
        /// </summary>
        List<QuoteSnapshot> productsList;

        /// <summary>
        /// Receives the built chain once through InitBasicData and every non-null published
        /// snapshot through AppendQueue.
        /// </summary>
        private OptionIndexManage ImOptionManange;

        public Main(List<QuoteCode> optionMarketCodes=null) {
            _OptionInfoList = new List<OptionTCodeModel>();
            // Attached at construction, so published snapshots reach the manager from this point
            // on, whether or not Start has run.
            QuaberixContext.QuoteAdapter.OnPublished += new QUABERIX.Adapter.Quote.OnQuotePublishedEventHandler(QuoteAdapter_OnPublished);
            if (optionMarketCodes==null)
            {
                quotedCodes = new List<QuoteCode>() {
                    new QuoteCode() { MarketCode = "DCE" },
                    new QuoteCode() { MarketCode = "CFFE" },
                    new QuoteCode() { MarketCode = "CZCE" },

                    new QuoteCode() { MarketCode="INE"},
                    new QuoteCode() { MarketCode = "SHFE" },
                    new QuoteCode() { MarketCode = "SSE" },

            };
            }
            else
            {
                quotedCodes=optionMarketCodes;
            }
            ImOptionManange = new OptionIndexManage();
        }

        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot args) {
            // Null snapshots are dropped before reaching the manager.
            if (args == null) return;
          
            
            ImOptionManange.AppendQueue(args);

        }


        public void Start() {
            // All loading and subscribing run on a pool task, so Start returns at once and the
            // lists fill asynchronously.
            Task.Factory.StartNew(() => {
                underlyingList = QuaberixContext.QuoteAdapter.GetUnderlyingList(quotedCodes.Select(d => d.MarketCode).ToList()).ToList();

                productsList = new List<QuoteSnapshot>();
                foreach (var item in quotedCodes) {
                    var subList = QuaberixContext.QuoteAdapter.GetMarketList(item.MarketCode);
                    // Markets that return no sub-market list add no products.
                    if (subList == null || subList.Count == 0) continue;
                    else {
                        productsList.AddRange(QuaberixContext.QuoteAdapter.GetProductList(subList.Select(d => new QuoteCode() { MarketCode = d.MarketCode }).ToList()));
                    }

                }


                if (underlyingList == null || productsList == null) return;
                foreach (var underlyingItem in underlyingList) {
                    // A contract belongs to an underlying when its Underlying equals that
                    // underlying's ProdCode.
                    var items = productsList.Where(d => d.Underlying == underlyingItem.ProdCode);

                    // Anonymous types compare by value, so Distinct yields one row per unique
                    // exercise price, lot size and expiry; only the first matching call and put
                    // are used for each row.
                    foreach (var exerciseItem in items.Select(model => new { model.ExercisePrice, model.SharesPerHand, model.ExpireDate}).Distinct()) {
                        var cItems = items.Where(d => d.CallPut == "C" && d.ExercisePrice == exerciseItem.ExercisePrice && d.SharesPerHand == exerciseItem.SharesPerHand && d.ExpireDate == exerciseItem.ExpireDate);
                        var pItems = items.Where(d => d.CallPut == "P" && d.ExercisePrice == exerciseItem.ExercisePrice && d.SharesPerHand == exerciseItem.SharesPerHand && d.ExpireDate == exerciseItem.ExpireDate);
                        DateTime expireDate = DateTime.MinValue;
                        OptionIndexModel cQCode = new OptionIndexModel();
                        if (cItems != null) {
                            var cItem = cItems.FirstOrDefault();
                            if (cItem == null) {
                                // A missing call side still gets a model wrapping an empty
                                // snapshot, so every row carries both sides.
                                cQCode = new OptionIndexModel() { Snapshot = new QuoteSnapshot() };
                            }
                            else {
                                cQCode = new OptionIndexModel() { Snapshot = cItem };
                                cQCode.OptionIndexSnapshot.MarketCode = cItem.MarketCode;
                                cQCode.OptionIndexSnapshot.ProdCode = cItem.ProdCode;
                                cQCode.OptionIndexSnapshot.CallPut = cItem.CallPut;
                                cQCode.OptionIndexSnapshot.Underlying = cItem.Underlying;
                                expireDate = GetDateTime(cItem.ExpireDate);
                            }
                        }


                        OptionIndexModel pQCode = new OptionIndexModel();
                        if (pItems != null) {
                            var pItem = pItems.FirstOrDefault();
                            if (pItem == null) {
                                pQCode = new OptionIndexModel() { Snapshot = new QuoteSnapshot() };

                            }
                            else {
                                pQCode = new OptionIndexModel() { Snapshot = pItem };
                                pQCode.OptionIndexSnapshot.MarketCode = pItem.MarketCode;
                                pQCode.OptionIndexSnapshot.ProdCode = pItem.ProdCode;
                                pQCode.OptionIndexSnapshot.CallPut = pItem.CallPut;
                                pQCode.OptionIndexSnapshot.Underlying = pItem.Underlying;
                                // When both sides exist, the put's expiry overwrites the call's;
                                // if neither exists, expireDate stays MinValue and ExpireMouth
                                // becomes "1/01".
                                expireDate = GetDateTime(pItem.ExpireDate);
                            }
                        }

                        // ExpireMouth is the year, a slash and a two-digit month; month 3 gives
                        // "03".
                        _OptionInfoList.Add(new OptionTCodeModel() {
                            ExercisePrice = exerciseItem.ExercisePrice,
                            COptionCode = cQCode,
                            POptionCode = pQCode,
                            UnderlyingSnapshot = underlyingItem,
                            ExpireMouth = string.Format("{0}/{1}", expireDate.Year, expireDate.Month.ToString().PadLeft(2, '0'))
                        });
                    }

                }
                ImOptionManange.InitBasicData(_OptionInfoList, underlyingList,productsList);
                //正股订阅
                foreach (QuoteSnapshot item in underlyingList) {
                    // Each subscription uses SubscribeType.StockOption with this instance as the
                    // subscriber.
                    QuaberixContext.QuoteAdapter.Subscribe(new QuoteCode(item.ProdCode, item.MarketCode), this, Common.Models.SubscribeType.StockOption);
                }

                //期权合约订阅
                foreach (QuoteSnapshot item in productsList) {
                    QuaberixContext.QuoteAdapter.Subscribe(new QuoteCode(item.ProdCode, item.MarketCode), this, Common.Models.SubscribeType.StockOption);
                }
            });
          


        }

        /// <summary>
        /// Reads an eight-digit yyyyMMdd integer: the first four digits are the year, the next two
        /// the month and the last two the day. Fewer digits make Substring throw, and an invalid
        /// month or day makes the DateTime constructor throw.
        /// </summary>
        private DateTime GetDateTime(int dateString) {
            return new DateTime(int.Parse(dateString.ToString().Substring(0, 4)), int.Parse(dateString.ToString().Substring(4, 2)), int.Parse(dateString.ToString().Substring(6, 2)));
        }
    }




}
