/*
 * Edits the fast-entrust shortcut list as a settings plugin. When the page opens, saved shortcuts
 * are read through ShortcutService, copied and shown with PositionRate multiplied by 100.
 * SaveConfig first drops rows whose Value is empty, divides PositionRate by 100 again and saves
 * copies under the same shortcut type. The add and delete commands all change the one bound
 * FastEntrustShortcuts collection, and Handicaps and EntrustBSList are fixed option lists built
 * once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import, so no list state is shared
    /// between settings pages.
    /// </summary>
    [Export("FastEntrustShortcutsViewModel", typeof(IConfigPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class FastEntrustShortcutsViewModel : ConfigPlugin
    {
        /// <summary>
        /// Items are anonymous objects whose Value is the char '1' or '2' stored in
        /// FastEntrustShortcut.EntrustBS.
        /// </summary>
        public ObservableCollection<object> EntrustBSList { get { return GetValue<ObservableCollection<object>>(() => EntrustBSList); } set { SetValue(() => EntrustBSList, value); } }

        public ObservableCollection<object> Handicaps { get { return GetValue<ObservableCollection<object>>(() => Handicaps); } set { SetValue(() => Handicaps, value); } }

        /// <summary>
        /// 快捷方式key下快捷方式数据
        /// </summary>
        public ObservableCollection<FastEntrustShortcut> FastEntrustShortcuts { get { return GetValue<ObservableCollection<FastEntrustShortcut>>(() => FastEntrustShortcuts); } set { SetValue(() => FastEntrustShortcuts, value); } }

        
        /// <summary>
        /// Only the option lists are filled here; shortcuts stay empty until OnOpened loads them.
        /// </summary>
        public FastEntrustShortcutsViewModel()
        {
            this.FastEntrustShortcuts = new ObservableCollection<FastEntrustShortcut>();
            InitializeHandicaps();
            InitializeEntrustBSList();
        }

        public override void OnOpened()
        {
            InitializeData();
        }

        public override void SaveConfig()
        {
            // Runs before the copy loop, so rows with a null or empty Value are also removed from
            // the bound list, not just left out of the save.
            RemoveEmptySortcut();

            List<IShortcut> list = new List<IShortcut>();
            foreach (var sortcut in this.FastEntrustShortcuts)
            {
                // Working on a copy keeps the displayed percentage in the bound row unchanged;
                // e.g. a shown 50 is saved as 0.5, and a null rate stays null.
                var shortcut = (FastEntrustShortcut)sortcut.Copy();
                //下单比例 绑定前0.xxx  绑定后的值：0.xx*100   对应的注意：读取和保存的逻辑要一致
                shortcut.PositionRate = shortcut.PositionRate / 100;
                list.Add(shortcut.Copy());
            }
            ShortcutService.ShortcutsSave(Constant.SHORTCUT_TYPE_FAST_ENTRUST, list);
        }

        public DelegateCommand AddCommand
        {
            // Each read of the property builds a new DelegateCommand.
            get { return new DelegateCommand(AddCommandAction); }
        }

        public DelegateCommand DeleteCheckedCommand
        {
            get { return new DelegateCommand(DeleteCheckedCommandAction); }
        }

        public DelegateCommand DeleteAllCommand
        {
            get { return new DelegateCommand(DeleteAllCommandAction); }
        }

        private void AddCommandAction()
        {
            // The new Id is one above the current maximum, or 1 when the list is empty; e.g. ids
            // 1, 2, 5 give 6.
            int maxid = FastEntrustShortcuts.Count() > 0 ? FastEntrustShortcuts.Max(s => s.Id) + 1 : 1;
            // A new row starts as a buy ('1') with no rate and an empty Value, so it is dropped on
            // save unless a Value is entered.
            var shortcut = new FastEntrustShortcut()
            {
                Type = Constant.SHORTCUT_TYPE_FAST_ENTRUST,
                Id = maxid,
                Value = string.Empty,
                EntrustBS = '1',
                PositionRate = null,
                Handicap = Handicap.None,
                IsChecked = false,
            };
            FastEntrustShortcuts.Add(shortcut);
        }

        private void DeleteCheckedCommandAction()
        {
            if (FastEntrustShortcuts.Count(s => s.IsChecked) > 0)
            {
                // i tracks how many items are still unchecked and j is the index; after a removal
                // both go back by one, so the item that moved into slot j is tested next. E.g.
                // with checked items at 0 and 1 of three, index 0 is tested twice, then the last
                // item.
                for (int i = FastEntrustShortcuts.Count, j = 0; j < i; j++)
                {
                    if (FastEntrustShortcuts[j].IsChecked)
                    {
                        //内容置为空
                        FastEntrustShortcuts[j].Value = string.Empty;
                        FastEntrustShortcuts.Remove(FastEntrustShortcuts[j]);
                        i--;
                        j--;
                    }
                }
            }
        }

        /// <summary>
        /// 删除全部
        /// </summary>
        private void DeleteAllCommandAction()
        {
            // The j-- and j++ cancel out, so j stays 0 and the first item is removed i times;
            // three rows take three passes, each removing index 0.
            for (int i = FastEntrustShortcuts.Count, j = 0; j < i; i--, j--, j++)
            {
                FastEntrustShortcuts[j].Value = string.Empty;
                FastEntrustShortcuts.Remove(FastEntrustShortcuts[j]);
            }
        }

        private void InitializeHandicaps()
        {
            // Only the None entry has a literal description; the others come from
            // EnumHelper.GetDescription.
            this.Handicaps = new ObservableCollection<object>
            {
                new { Value = Handicap.None, Description = "完全跟随"},
                new { Value = Handicap.Self, Description = EnumHelper.GetDescription(Handicap.Self)},
                new { Value = Handicap.BidPrice6, Description = EnumHelper.GetDescription(Handicap.BidPrice6)},
                new { Value = Handicap.BidPrice7, Description = EnumHelper.GetDescription(Handicap.BidPrice7)},
                new { Value = Handicap.BidPrice8, Description = EnumHelper.GetDescription(Handicap.BidPrice8)},
                new { Value = Handicap.BidPrice9, Description = EnumHelper.GetDescription(Handicap.BidPrice9)},
                new { Value = Handicap.BidPrice10, Description = EnumHelper.GetDescription(Handicap.BidPrice10)},
                new { Value = Handicap.Af1, Description = EnumHelper.GetDescription(Handicap.Af1)},
                new { Value = Handicap.Af2, Description = EnumHelper.GetDescription(Handicap.Af2)},
                new { Value = Handicap.Af3, Description = EnumHelper.GetDescription(Handicap.Af3)},
                new { Value = Handicap.Af4, Description = EnumHelper.GetDescription(Handicap.Af4)},
                new { Value = Handicap.Af5, Description = EnumHelper.GetDescription(Handicap.Af5)},
                new { Value = Handicap.UpPrice, Description = EnumHelper.GetDescription(Handicap.UpPrice)},
                new { Value = Handicap.DownPrice, Description = EnumHelper.GetDescription(Handicap.DownPrice)},
            };
        }

        private void InitializeEntrustBSList()
        {
            EntrustBSList = new ObservableCollection<object>
            {
                new { Value = '1', Description = "买入"},
                new { Value = '2', Description = "卖出"}
            };
        }

        private void InitializeData()
        {
            // Clearing first keeps a reopened page from showing the saved list twice.
            FastEntrustShortcuts.Clear();
            //获取此次登录中所登录账户相关的所有快捷方式
            var shortcuts = ShortcutService.ShortcutListRead(Constant.SHORTCUT_TYPE_FAST_ENTRUST);
            foreach (var shortcut in shortcuts)
            {
                var Shortcutitem = (FastEntrustShortcut)shortcut.Copy();
                //下单比例 绑定前的值*100   绑定后的值：0.xx   对应的注意：读取和保存的逻辑要一致
                Shortcutitem.PositionRate = Shortcutitem.PositionRate * 100;
                FastEntrustShortcuts.Add((FastEntrustShortcut)Shortcutitem.Copy());
            }
        }

        private void RemoveEmptySortcut()
        {
            // Same index handling as DeleteCheckedCommandAction, testing for a null or empty Value
            // instead of IsChecked.
            for (int i = FastEntrustShortcuts.Count, j = 0; j < i; j++)
            {
                if (string.IsNullOrEmpty(this.FastEntrustShortcuts[j].Value))
                {
                    FastEntrustShortcuts.Remove(FastEntrustShortcuts[j]);
                    i--;
                    j--;
                }
            }
        }
    }
}
