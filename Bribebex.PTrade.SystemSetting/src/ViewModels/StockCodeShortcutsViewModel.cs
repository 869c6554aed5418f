/*
 * Edits the list of stock code shortcuts, where each row pairs a key Value with a quote code, a
 * Handicap price choice and an amount. OnOpened fills StockCodeShortcuts from ShortcutService.
 * While the page is open, the commands add rows, remove checked rows or remove all rows, and
 * QuoteCodeSelectedCommand rejects a code already used by another row. Validate first drops rows
 * left with neither code text nor key, then fails while any row lacks a QuoteCode or a key.
 * SaveConfig writes the rows back under Constant.SHORTCUT_TYPE_STOCK_CODE.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// NonShared under MEF, so each import gets a fresh instance with its own StockCodeShortcuts
    /// list.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("StockCodeShortcutsViewModel", typeof(IConfigPlugin))]
    public class StockCodeShortcutsViewModel : ConfigPlugin
    {
        /// <summary>
        /// 行情显示价格枚举
        /// </summary>
        public ObservableCollection<dynamic> Handicaps
        {
            // Same anonymous Id/Name items as the clearing settings page, offered as the price
            // choice for each row.
            get { return GetValue(() => Handicaps); }
            set { SetValue(() => Handicaps, value); }
        }

        /// <summary>
        /// 股票行情监控快捷键项列表
        /// </summary>
        public ObservableCollection<StockCodeShortcut> StockCodeShortcuts
        {
            // Working list for the page. Rows are added and removed here and reach ShortcutService
            // only in SaveConfig.
            get { return GetValue(() => StockCodeShortcuts); }
            set { SetValue(() => StockCodeShortcuts, value); }
        }

        public StockCodeShortcutsViewModel()
        {
            // Created in the constructor, so the commands and OnOpened always find a list to work
            // on.
            StockCodeShortcuts = new ObservableCollection<StockCodeShortcut>();
            Handicaps = new ObservableCollection<dynamic>()
            {
                 new 
                 {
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
                        // The extra braces are the single-argument Add form of a collection
                        // initializer, so this still adds one item.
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

        public DelegateCommand<StockCodeShortcut> QuoteCodeSelectedCommand
        {
            get
            {
                // A new command object is created each time this property is read. The duplicate
                // check runs only when the row has a QuoteCode, so clearing a row's code never
                // raises the warning.
                return new DelegateCommand<StockCodeShortcut>((a) =>
                {
                    if (a != null && a.QuoteCode != null)
                    {
                        CheckExistsCodes(a);
                    }
                });
            }
        }

        public DelegateCommand AddCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The next Id is one more than the largest existing Id, not the row count.
                    // With rows 1 and 3 the new row gets 4, so Ids stay unique after deletions,
                    // and an empty list starts at 1.
                    int id = StockCodeShortcuts.Count > 0 ? StockCodeShortcuts.Select(s => s.Id).Max() + 1 : 1;

                    // A new row starts with no key and no quote code, so Validate rejects it until
                    // both are filled in or the row is deleted.
                    var model = new StockCodeShortcut
                    {
                        Type = Constant.SHORTCUT_TYPE_STOCK_CODE,
                        Id = id,
                        Value = string.Empty,
                        QuoteCode = null,
                        Handicap = 0,
                        Amount = null,
                        IsChecked = false
                    };

                    StockCodeShortcuts.Add(model);
                });
            }
        }

        public DelegateCommand DeleteCheckedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Nothing happens unless at least one row is checked.
                    if (StockCodeShortcuts.Count(a => a.IsChecked) > 0)
                    {
                        // After a removal the next row slides into slot i, so both i and index
                        // step back. With rows A (checked), B (checked) and C, A is removed and i
                        // returns to 0. B is then found at 0 and removed, and C is kept.
                        for (int index = StockCodeShortcuts.Count, i = 0; i < index; i++)
                        {
                            if (StockCodeShortcuts[i].IsChecked)
                            {
                                StockCodeShortcuts[i].Value = string.Empty;
                                StockCodeShortcuts.Remove(StockCodeShortcuts[i]);
                                index--;
                                i--;
                            }
                        }
                    }
                });
            }
        }

        public DelegateCommand DeleteAllCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The update index--, i--, i++ keeps i at 0 and lowers index by one on each
                    // pass, so every pass removes the current first row. With 3 rows it removes
                    // slot 0 three times and the list ends empty.
                    for (int index = StockCodeShortcuts.Count, i = 0; i < index; index--, i--, i++)
                    {
                        StockCodeShortcuts[i].Value = string.Empty;

                        StockCodeShortcuts.Remove(StockCodeShortcuts[i]);
                    }
                });
            }
        }
        public override void OnOpened()
        {
            // The list is cleared first so that reopening the page replaces the rows instead of
            // appending a second set.
            StockCodeShortcuts.Clear();
            foreach (var v in ShortcutService.ShortcutListRead(Constant.SHORTCUT_TYPE_STOCK_CODE))
            {
                // Each row works on the result of Copy(). The row is added with QuoteCode set to
                // null, and the code is restored only after it is in the list. StockCode then
                // takes the product code text.
                var a = (StockCodeShortcut)v.Copy();
                var quoteCode = a.QuoteCode;
                a.QuoteCode = null;
                StockCodeShortcuts.Add(a);
                a.QuoteCode = quoteCode;
                a.StockCode = quoteCode.ProdCode;
            }
        }

        public override bool Validate()
        {
            // Rows with neither code text nor key are removed first, so they are dropped rather
            // than reported as incomplete.
            CheckNullItems();
            // Code text without a QuoteCode is reported as a wrong stock code. This check runs
            // before the general one, so that case gets its own message.
            if (StockCodeShortcuts.Where(s => s.QuoteCode == null && !string.IsNullOrEmpty(s.StockCode)).Count() > 0)
            {
                MessageBox.Info("股票代码错误，请重新设置", "注意");
                return false;
            }

            // Any remaining row missing its QuoteCode or its key fails as incomplete. Validate
            // stops at the first failing check.
            if (StockCodeShortcuts.Where(s => s.QuoteCode == null || string.IsNullOrEmpty(s.Value)).Count() > 0)
            {
                MessageBox.Info("快捷键设置不完整，请添加或删除不完整项。", "注意");
                return false;
            }

            return true;
        }

        public override void SaveConfig()
        {
            // Builds a new IShortcut list from Copy() of each row and passes the whole list to
            // ShortcutService under the stock code type.
            var shortcut = new List<IShortcut>();
            foreach (var s in StockCodeShortcuts)
            {
                shortcut.Add(s.Copy());
            }
            ShortcutService.ShortcutsSave(Constant.SHORTCUT_TYPE_STOCK_CODE, shortcut);
        }

        /// <summary>
        /// 检测重复代码
        /// </summary>
        /// <param name="shortcut"></param>
        private void CheckExistsCodes(StockCodeShortcut shortcut)
        {
            // The count includes the row just selected, because it matches itself, so a count
            // above 1 means another row already has the same code. For example, two rows set to
            // the same code give 2, and the newly selected row is cleared. A match needs both
            // ProdCode and MarketCode to agree, so the same product code in two markets is
            // allowed.
            if (StockCodeShortcuts.Where(s => s.QuoteCode != null && s.QuoteCode.ProdCode == shortcut.QuoteCode.ProdCode && s.QuoteCode.MarketCode == shortcut.QuoteCode.MarketCode).Count() > 1)
            {
                MessageBox.Warn("重复设置的项已改为无效，请重新设置！", "重复代码");
                // Both QuoteCode and the StockCode text are cleared. If the key is also empty,
                // CheckNullItems later removes the row; otherwise Validate reports it as
                // incomplete.
                shortcut.QuoteCode = null;
                shortcut.StockCode = null;
            }
        }

        /// <summary>
        /// 检测空项，删除
        /// </summary>
        private void CheckNullItems()
        {
            // Uses the same step-back loop as DeleteCheckedCommand: after each removal, i and
            // index both drop by one, so the row that moved into slot i is also checked.
            for (int index = StockCodeShortcuts.Count, i = 0; i < index; i++)
            {
                if (string.IsNullOrEmpty(StockCodeShortcuts[i].StockCode) && string.IsNullOrEmpty(StockCodeShortcuts[i].Value))
                {
                    StockCodeShortcuts.Remove(StockCodeShortcuts[i]);
                    index--;
                    i--;
                }
            }
        }
    }
}
