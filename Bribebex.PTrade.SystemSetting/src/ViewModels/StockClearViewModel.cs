/*
 * Backs the one-click position clearing settings page. The constructor builds a fixed list of
 * price choices, each with an Id and a Name. OnOpened loads four settings from SettingService: the
 * clearing price, the clearing balance, the balance percentage and the default amount index.
 * SaveConfig writes the same four keys back as strings. The two methods share those key names, so
 * renaming a key in one method but not the other means a saved value is no longer read back.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// Exported to MEF as an IConfigPlugin under the contract name "StockClearViewModel". The
    /// NonShared policy gives each import its own instance, so the values loaded in OnOpened belong
    /// to that instance alone.
    /// </summary>
    [Export("StockClearViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockClearViewModel : ConfigPlugin
    {
        /// <summary>
        /// 行情显示价格枚举
        /// </summary>
        public ObservableCollection<dynamic> Handicaps
        {
            // Each item is an anonymous object exposing Id (the Handicap value) and Name (the
            // label), so anything displaying or selecting items must use those two property names.
            get { return GetValue(() => Handicaps); }
            set { SetValue(() => Handicaps, value); }
        }

        /// <summary>
        /// 清仓价的枚举类型
        /// </summary>
        public Handicap ClearPositionPrice
        {
            get { return GetValue(() => ClearPositionPrice); }
            set { SetValue(() => ClearPositionPrice, value); }
        }

        /// <summary>
        /// 一键清仓金额
        /// </summary>
        public double ClearPositionBalance
        {
            get { return GetValue(() => ClearPositionBalance); }
            set { SetValue(() => ClearPositionBalance, value); }
        }
        /// <summary>
        /// 一键清仓占余额
        /// </summary>
        public double ClearPositionPrecent
        {
            get { return GetValue(() => ClearPositionPrecent); }
            set { SetValue(() => ClearPositionPrecent, value); }
        }

        /// <summary>
        /// 默认数量索引
        /// </summary>
        public int DefaultAmountIndex
        {
            // Saved and loaded as a plain int, and nothing in this class limits its range.
            get { return GetValue(() => DefaultAmountIndex); }
            set { SetValue(() => DefaultAmountIndex, value); }
        }

        public StockClearViewModel()
        {
            // Builds 14 choices in a fixed order: latest price, BidAskPrice, bid levels 1 to 5,
            // offer levels 1 to 5, then UpPrice and DownPrice.
            Handicaps = new ObservableCollection<dynamic>()
            {
                new 
                {
                    // The latest price uses a literal display name instead of its enum description.
                    Id=Handicap.LastPrice,
                    Name="现"
                },
                new
                {
                  Id=Handicap.BidAskPrice,
                  Name=EnumHelper.GetDescription(Handicap.BidAskPrice)
                },
                new
                {
                       Id=Handicap.BidPrice1,
                       Name=EnumHelper.GetDescription( Handicap.BidPrice1)
                },
                {
                    new
                    {
                        // The extra braces around this entry are the collection-initializer form
                        // of a single Add call, so it adds exactly one item like the entries
                        // around it.
                        Id= Handicap.BidPrice2,
                        Name=EnumHelper.GetDescription( Handicap.BidPrice2)
                    }
                },
                new
                {
                    Id=Handicap.BidPrice3,
                Name=EnumHelper.GetDescription( Handicap.BidPrice3)
                },
                new
                {
                    Id=Handicap.BidPrice4,
                Name=EnumHelper.GetDescription( Handicap.BidPrice4)
                },
                new
                {
                    Id=Handicap.BidPrice5,
                Name=EnumHelper.GetDescription( Handicap.BidPrice5)
                },
                new
                {
                    Id=Handicap.OfferPrice1,
                Name=EnumHelper.GetDescription( Handicap.OfferPrice1)
                },
                new
                {
                    Id=Handicap.OfferPrice2,
                Name=EnumHelper.GetDescription( Handicap.OfferPrice2)
                },
                new
                {
                    Id=Handicap.OfferPrice3,
                Name=EnumHelper.GetDescription( Handicap.OfferPrice3)
                },
                new
                {
                    Id=Handicap.OfferPrice4,
                Name=EnumHelper.GetDescription( Handicap.OfferPrice4)
                },
                new
                {
                    Id=Handicap.OfferPrice5,
                Name=EnumHelper.GetDescription( Handicap.OfferPrice5)
                },
                new
                {
                    Id=Handicap.UpPrice,
                Name=EnumHelper.GetDescription( Handicap.UpPrice)
                },
                new
                {
                    Id=Handicap.DownPrice,
                Name=EnumHelper.GetDescription( Handicap.DownPrice)
                }
            };

        }

        public override void OnOpened()
        {
            // Each setting is read with the type its property holds, and none of the four reads
            // depends on another, so their order does not matter.
            ClearPositionPrice = SettingService.Read<Handicap>("ClearPositionPrice");
            ClearPositionPrecent = SettingService.Read<double>("ClearPositionPrecent");
            ClearPositionBalance = SettingService.Read<double>("ClearPositionBalance");
            DefaultAmountIndex = SettingService.Read<int>("DefaultAmountIndex");
        }

        public override void SaveConfig()
        {
            // Every value is stored as its ToString() text, so an enum is kept by member name (for
            // example Handicap.BidPrice1 becomes "BidPrice1"). OnOpened must turn that text back
            // into the same type through Read<T>.
            SettingService.Save("ClearPositionPrice", ClearPositionPrice.ToString());
            SettingService.Save("ClearPositionBalance", ClearPositionBalance.ToString());
            SettingService.Save("ClearPositionPrecent", ClearPositionPrecent.ToString());
            SettingService.Save("DefaultAmountIndex", DefaultAmountIndex.ToString());
        }
    }
}
