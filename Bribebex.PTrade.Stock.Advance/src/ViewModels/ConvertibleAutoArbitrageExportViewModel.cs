/*
 * Writes a CSV with one row per convertible that the service returns with IsInTime set. Each row
 * holds the bond code, the bond name and a count of days on which the bond's premium over its
 * conversion value was below PremiumRate. The look-back starts at TradeDayCount and shrinks for
 * bonds whose ConvertDate is recent. Bonds left with no days in the window get no row. The message
 * shown afterwards depends on whether the export helper reports success or returns an exception.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using System;
using System.Data;
using System.Linq;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class ConvertibleAutoArbitrageExportViewModel : Plugin
    {
        public ConvertibleService ConvertibleService { get => GetValue(() => ConvertibleService); set => SetValue(() => ConvertibleService, value); }

        public int TradeDayCount { get => GetValue(() => TradeDayCount); set => SetValue(() => TradeDayCount, value); }

        public double PremiumRate { get => GetValue(() => PremiumRate); set => SetValue(() => PremiumRate, value); }

        public ConvertibleAutoArbitrageExportViewModel()
        {
            ConvertibleService = Singleton<ConvertibleService>.Instance;
            TradeDayCount = 10;
        }

        public override void OnOpened()
        {
            base.OnOpened();
            FocusedElement = FocusedElement.Button;
        }

        public ICommand ExportCommand => new DelegateCommand(() =>
        {
            // With zero, the window loop below ends at zero for every bond, so no rows would be
            // written.
            if (TradeDayCount == 0)
            {
                MessageBox.Warn("以0为基期的溢价合约个数恒为0，请修改！");
                return;
            }
            var dalaTable = CreatDataTable();
            foreach (var item in ConvertibleService.GetConvertibleInfos(a => a.IsInTime))
            {
                int dayCount = TradeDayCount;
                // Steps dayCount down from TradeDayCount until today minus dayCount falls on or
                // after ConvertDate. Example: with 10 and a ConvertDate four days ago, the loop
                // stops at 4. If ConvertDate is today or later, it runs down to 0.
                for (; dayCount > 0; dayCount--)
                {
                    if (DateTime.Compare(DateTime.Today.AddDays(-dayCount), Convert.ToDateTime(item.ConvertDate)) >= 0)
                    {
                        break;
                    }
                }
                int bjCount = 0;
                if (dayCount != 0)
                {
                    try
                    {
                        double convPrice = item.ConvertPrice;
                        // Today's date as an eight-digit year-month-day integer, used as the
                        // anchor for fetching bars.
                        int todayDate = DateTime.Today.ToString("yyyyMMdd").CastTo<int>(0);
                        // Fetches the underlying stock's daily bars before the anchor and reverses
                        // them. The bond bars below get the same treatment, so index i refers to
                        // the same position in both series.
                        var convKL =
                          QuoteHelper.GetKLineByOffset(item.StockCodeKey.ProdCode, item.StockCodeKey.MarketCode, KLinePeriod.DAY,
                          todayDate, -1, dayCount, SearchDirection.Before, RightRecoveryMode.HalfKeepClose).Reverse().ToList();
                        var bondKL =
                          QuoteHelper.GetKLineByOffset(item.BondCodeKey.ProdCode, item.BondCodeKey.MarketCode, KLinePeriod.DAY,
                          todayDate, -1, dayCount, SearchDirection.Before, RightRecoveryMode.HalfKeepClose).Reverse().ToList();
                        // Pairs bars only up to the shorter series, so a missing bar on either
                        // side cannot cause an out-of-range index.
                        int kLength = Math.Min(convKL.Count, bondKL.Count);
                        for (int i = 0; i < kLength; i++)
                        {
                            double stockClosePrice = (double)convKL[i].ClosePrice;
                            double bondClosePrice = (double)bondKL[i].ClosePrice;
                            // Example: ConvertPrice 10 and stock close 12 give a conversion value
                            // of 120. A bond close of 114 gives (114-120)/120 = -0.05. That day is
                            // counted when PremiumRate is 0.
                            if (DoubleHelper.DoubleLessThan(GetPercent2(convPrice, stockClosePrice, bondClosePrice), PremiumRate))
                            {
                                bjCount++;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the error and still adds the row, using whatever count was reached
                        // before the failure.
                        UcfContext.LogException(ex);
                    }
                    dalaTable.Rows.Add(item.BondCode, item.BondName, bjCount);
                }
            }
            string fileName = "转债K线分析.csv";
            Exception exception = null;
            // If the export fails without returning an exception, no message is shown.
            if (FileHelper.ExportCSVFile(dalaTable, fileName, out exception, false, true))
            {
                MessageBox.Success("导出成功！");
            }
            else if (exception != null)
            {
                MessageBox.Error($"导出失败；\r\n原因：{exception.Message}", "操作失败");
            }
        });

        /// <summary>
        /// 计算百分比
        /// </summary>
        private double GetPercent2(double convertPrice, double StockClosePrice, double BondClosePrice)
        {
            // 100/convertPrice is the number of shares one 100-face bond converts into, so
            // tmpPrice1 is the bond's conversion value at the stock close.
            double tmpPrice1 = 100 / convertPrice * StockClosePrice; //正股对应价格
            return (BondClosePrice - tmpPrice1) / tmpPrice1;
        }

        private DataTable CreatDataTable()
        {
            // Column order must match the values passed to Rows.Add: code, name, count.
            DataTable dataTable = new DataTable()
            {
                Columns =
                {
                  {"代码", typeof(string) },
                  { "名称",typeof(string) },
                  {"个数",typeof(int) },
                }
            };
            return dataTable;
        }
    }
}
