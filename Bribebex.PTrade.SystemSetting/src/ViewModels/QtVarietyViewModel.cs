/*
 * Runs a dialog for choosing which products to subscribe to, with three browse paths: exchange
 * groups, block types narrowed to block groups, and custom groups. Each path's group list is read
 * from system configuration when the view opens. Picking a group queries product codes through
 * QuoteHelper.GetProductList and builds a fresh list of MarketInfo rows whose check marks mirror
 * CodeSourceList. CodeSourceList is seeded in the constructor from the caller's current selection
 * and is the shared record of what is chosen. Row toggles, the select-all switches and the OK
 * command all read or write it under the key ProdCode/MarketCode. OK copies its values into
 * newCodeInfos and sets DialogResult to true, while Cancel only sets DialogResult to false and
 * does not touch newCodeInfos.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// NonShared creation makes the MEF container build a new instance for each import, so every
    /// dialog starts with its own CodeSourceList and lists rather than sharing a selection with
    /// another open dialog.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QtVarietyViewModel", typeof(IPlugin))]
    public class QtVarietyViewModel : Plugin
    {
        #region 全局变量
        /// <summary>
        /// Supplies the SystemConfig that LoadMarketGroupInfo, LoadBlockTypeInfo and
        /// LoadMarketRegionInfo read when the view opens.
        /// </summary>
        private IGlobal globalInstance;
        /// <summary>
        /// 订阅地址
        /// </summary>
        private ConcurrentDictionary<string, MarketInfo> CodeSourceList;

        /// <summary>
        /// 选中的订阅地址
        /// </summary>
        public List<MarketInfo> newCodeInfos;
        #endregion

        #region 属性

        /// <summary>
        /// 对话框结果
        /// </summary>
        public bool? DialogResult
        {
            // Null until OK or Cancel runs; OnOk sets it to true and OnCancel sets it to false.
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        /// <summary>
        /// 交易所列表
        /// </summary>
        public ObservableCollection<MarketInfo> MarketGroupInfos
        {
            get { return GetValue(() => MarketGroupInfos); }
            set { SetValue(() => MarketGroupInfos, value); }
        }

        /// <summary>
        /// 选择交易所
        /// </summary>
        public MarketInfo MarketGroupSelectInfo
        {
            get { return GetValue(() => MarketGroupSelectInfo); }
            set
            {
                // The callback handed to SetValue calls OnGroupSelect, which rebuilds
                // MarketCodeInfos for the new exchange group; a null group returns early and
                // leaves the old rows in place.
                SetValue(() => MarketGroupSelectInfo, value, () =>
                {
                    OnGroupSelect(value);
                });
            }
        }

        /// <summary>
        /// 品种代码是否全选
        /// </summary>
        public bool IsMarketSelectedAll
        {
            get { return GetValue(() => IsMarketSelectedAll); }
            set
            {
                SetValue(() => IsMarketSelectedAll, value, () =>
                {
                    // Select-all acts only on the rows currently in MarketCodeInfos, adding or
                    // removing their keys in CodeSourceList; rows of other groups keep their
                    // state.
                    SelectedMarketCodes(value);
                });
            }
        }

        /// <summary>
        /// 品种代码列表
        /// </summary>
        public ObservableCollection<MarketInfo> MarketCodeInfos
        {
            get { return GetValue(() => MarketCodeInfos); }
            set { SetValue(() => MarketCodeInfos, value); }
        }

        /// <summary>
        /// 板块类型列表
        /// </summary>
        public ObservableCollection<MarketInfo> BlockTypeInfos
        {
            get { return GetValue(() => BlockTypeInfos); }
            set { SetValue(() => BlockTypeInfos, value); }
        }

        /// <summary>
        /// 选择板块类型
        /// </summary>
        public MarketInfo BlockTypeSelectInfo
        {
            get { return GetValue(() => BlockTypeSelectInfo); }
            set
            {
                // Choosing a block type rebuilds BlockGroupInfos and selects its first entry,
                // which in turn reloads BlockCodeInfos through the BlockGroupSelectInfo setter.
                SetValue(() => BlockTypeSelectInfo, value, () =>
                {
                    OnBlockTypeSelect(value);
                });
            }
        }

        /// <summary>
        /// 板块代码大类列表
        /// </summary>
        public ObservableCollection<MarketInfo> BlockGroupInfos
        {
            get { return GetValue(() => BlockGroupInfos); }
            set { SetValue(() => BlockGroupInfos, value); }
        }

        /// <summary>
        /// 选择板块代码大类
        /// </summary>
        public MarketInfo BlockGroupSelectInfo
        {
            get { return GetValue(() => BlockGroupSelectInfo); }
            set
            {
                // The callback calls OnBlockGroupSelect, which queries products for this one group
                // and rebuilds BlockCodeInfos.
                SetValue(() => BlockGroupSelectInfo, value, () =>
                {
                    OnBlockGroupSelect(value);
                });
            }
        }

        /// <summary>
        /// 板块代码是否全选
        /// </summary>
        public bool IsBlockSelectedAll
        {
            get { return GetValue(() => IsBlockSelectedAll); }
            set
            {
                SetValue(() => IsBlockSelectedAll, value, () =>
                {
                    // Applies the chosen state to every row in BlockCodeInfos and mirrors it into
                    // CodeSourceList.
                    SelectedBlockCodes(value);
                });
            }
        }

        /// <summary>
        /// 板块代码列表
        /// </summary>
        public ObservableCollection<MarketInfo> BlockCodeInfos
        {
            get { return GetValue(() => BlockCodeInfos); }
            set { SetValue(() => BlockCodeInfos, value); }
        }

        /// <summary>
        /// 自定义类型列表
        /// </summary>
        public ObservableCollection<MarketInfo> MRIGroupInfos
        {
            get { return GetValue(() => MRIGroupInfos); }
            set { SetValue(() => MRIGroupInfos, value); }
        }

        /// <summary>
        /// 选择自定义类型列表
        /// </summary>
        public MarketInfo MRIGroupSelectInfo
        {
            get { return GetValue(() => MRIGroupSelectInfo); }
            set
            {
                SetValue(() => MRIGroupSelectInfo, value, () =>
                {
                    // The callback calls OnMRIGroupSelect, which splits the group's MarketCode and
                    // rebuilds MRICodeInfos.
                    OnMRIGroupSelect(value);
                });
            }
        }

        /// <summary>
        /// 自定义代码是否全选
        /// </summary>
        public bool IsMRISelectedAll
        {
            get { return GetValue(() => IsMRISelectedAll); }
            set
            {
                SetValue(() => IsMRISelectedAll, value, () =>
                {
                    // Applies the chosen state to every row in MRICodeInfos and mirrors it into
                    // CodeSourceList.
                    SelectedMRICodes(value);
                });
            }
        }

        /// <summary>
        /// 自定义代码列表
        /// </summary>
        public ObservableCollection<MarketInfo> MRICodeInfos
        {
            get { return GetValue(() => MRICodeInfos); }
            set { SetValue(() => MRICodeInfos, value); }
        }


        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="codeTreeSource"></param>
        public QtVarietyViewModel(List<QuantizationVarietyInfo> codeTreeSource)
        {
            // The resolved instance is kept for the loaders that OnOpened runs later.
            globalInstance = (Global)IoC.Get<IGlobal>();
            // CodeSourceList is the store of chosen products, keyed by ProdCode/MarketCode. Every
            // list rebuild reads it to set check marks, and OnOk copies its values out.
            CodeSourceList = new ConcurrentDictionary<string, MarketInfo>();

            //订阅源选中数据
            foreach (var item in codeTreeSource)
            {
                // The key format must match the one built in OnSelect, the rebuild methods and the
                // select-all methods, or lookups miss. For example, ProdCode A1 and MarketCode M2
                // give A1/M2.
                var Key = string.Format("{0}/{1}", item.ProdCode, item.MarketCode);
                var codeInfo = new MarketInfo()
                {
                    IsChecked = true,
                    Name = FilterTagetStr(item.Name),
                    ProdCode = item.ProdCode,
                    MarketCode = item.MarketCode,
                };

                // TryAdd keeps the first entry when the source holds the same ProdCode/MarketCode
                // pair twice, so duplicates in codeTreeSource collapse to one selection.
                CodeSourceList.TryAdd(Key, codeInfo);
            }

            // Every list starts empty, so bindings have a collection before OnOpened fills them.
            // Block groups and block codes stay empty until a block type is chosen.
            MarketGroupInfos = new ObservableCollection<MarketInfo>();
            MarketCodeInfos = new ObservableCollection<MarketInfo>();
            BlockTypeInfos = new ObservableCollection<MarketInfo>();
            BlockGroupInfos = new ObservableCollection<MarketInfo>();
            BlockCodeInfos = new ObservableCollection<MarketInfo>();
            MRIGroupInfos = new ObservableCollection<MarketInfo>();
            MRICodeInfos = new ObservableCollection<MarketInfo>();
        }

        #endregion

        #region 函数

        /// <summary>
        /// 加载
        /// </summary>
        public override void OnOpened()
        {
            //加载交易所
            LoadMarketGroupInfo();
             
            //加载板块类型
            LoadBlockTypeInfo();

            //加载自定义类型
            LoadMarketRegionInfo();
        }

        #region 命令

        /// <summary>
        /// 订阅源多选命令
        /// </summary>
        public DelegateCommand<MarketInfo> StockCodeCheckedCommand
        {
            // Passes the row whose check box was toggled to OnSelect; a new command object is
            // created on each read of the property.
            get { return new DelegateCommand<MarketInfo>(OnSelect); }
        }
        /// <summary>
        /// 确定
        /// </summary>
        public ICommand OKCommand
        {
            get { return new DelegateCommand(OnOk); }
        }
        /// <summary>
        /// 取消
        /// </summary>
        public ICommand CancelCommand
        {
            get { return new DelegateCommand(OnCancel); }
        }

        #endregion

        #region 多对多命令来源
        /// <summary>
        /// 订阅源选择命令
        /// </summary>
        /// <param name="item"></param>
        private void OnSelect(MarketInfo item)
        {
            if (item == null)
            {
                return;
            }

            // A checked row is added under its key and an unchecked row is removed. TryAdd leaves
            // an existing entry unchanged, so a key chosen earlier keeps the MarketInfo object
            // first stored for it.
            var modifyItemKey = string.Format("{0}/{1}", item.ProdCode, item.MarketCode);
            //存储新选中的订阅
            if (item.IsChecked)
            {
                CodeSourceList.TryAdd(modifyItemKey, item);
            }
            else
            {
                MarketInfo delItem = null;
                CodeSourceList.TryRemove(modifyItemKey, out delItem);
            }
        }

        /// <summary>
        /// 确定
        /// </summary>
        private void OnOk()
        {
            // Takes a snapshot of the chosen products. ConcurrentDictionary enumeration order is
            // unspecified, so the list need not follow the order in which rows were checked.
            newCodeInfos = new List<MarketInfo>(CodeSourceList.Values);
            DialogResult = true;
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void OnCancel()
        {
            // Leaves CodeSourceList and newCodeInfos as they are; only DialogResult signals the
            // cancel.
            DialogResult = false;
        }
        #endregion

        #region 切换数据（多对多命令来源）
        #region 切换交易所
        /// <summary>
        /// 交易所切换
        /// </summary>
        /// <param name="market"></param>
        private void OnGroupSelect(MarketInfo market)
        {
            if (market == null)
            {
                return;
            }

            var codeList = new List<QuoteCode>();

            //根据市场ID查询产品代码
            var quoteCodeIDArray = market.MarketCode.Split(',');

            // A group's MarketCode may list several market IDs separated by commas. For example,
            // "1,2" yields two QuoteCode queries that carry only a MarketCode and no ProdCode.
            for (int i = 0; i < quoteCodeIDArray.Length; i++)
            {
                codeList.Add(new QuoteCode
                {
                    MarketCode = quoteCodeIDArray[i],
                });
            }

            // Rows are gathered into codeInfos inside the callback, and this same list is wrapped
            // into MarketCodeInfos after the call.
            var codeInfos = new List<MarketInfo>();
            //获取行情接口实例
            QuoteHelper.GetProductList(codeList,
                (list) =>
                {
                    if (list.Count > 0)
                    {
                        // Removes entries that the QuoteCodeDistinctProvince comparer treats as
                        // equal before any rows are built.
                        var codeInfo = list.Distinct(new QuoteCodeDistinctProvince()).ToList();
                        foreach (var item in codeInfo)
                        {
                            var codeItem = new MarketInfo()
                            {
                                IsChecked = false,
                                ProdCode = item.ProdCode,
                                Name = item.Name,
                                MarketCode = item.MarketCode
                            };
                            var itemKey = string.Format("{0}/{1}", codeItem.ProdCode, codeItem.MarketCode);
                            // A row starts checked only if its key is already in CodeSourceList,
                            // so check marks carry over when the user switches groups and comes
                            // back.
                            if (CodeSourceList.ContainsKey(itemKey))
                            {
                                codeItem.IsChecked = true;
                            }
                            codeInfos.Add(codeItem);
                        }
                    }
                }, null);

            // When the query returns nothing, this assigns an empty collection and clears the
            // previous exchange's rows.
            MarketCodeInfos = new ObservableCollection<MarketInfo>(codeInfos);
        }
        #endregion

        #region 切换板块大类
        /// <summary>
        /// 切换板块大类
        /// </summary>
        /// <param name="item"></param>
        private void OnBlockGroupSelect(MarketInfo item)
        {
            if (item == null)
            {
                return;
            }
            var codeList = new List<QuoteCode>();
            // Unlike the other switches, a block group is queried by its own ProdCode and
            // MarketCode as one QuoteCode, with no comma split.
            codeList.Add(new QuoteCode()
            {
                ProdCode = item.ProdCode,
                MarketCode = item.MarketCode
            });

            var codeInfos = new List<MarketInfo>();

            //获取行情实例
            QuoteHelper.GetProductList(codeList,
                (list) =>
                {
                    if (list.Count > 0)
                    {
                        foreach (var quoteCode in list.Distinct(new QuoteCodeDistinctProvince()))
                        {
                            var codeItem = new MarketInfo()
                            {
                                IsChecked = false,
                                ProdCode = quoteCode.ProdCode,
                                Name = quoteCode.Name,
                                MarketCode = quoteCode.MarketCode
                            };
                            var itemKey = string.Format("{0}/{1}", codeItem.ProdCode, codeItem.MarketCode);
                            // The same key lookup as in OnGroupSelect restores check marks for
                            // products already chosen.
                            if (CodeSourceList.ContainsKey(itemKey))
                            {
                                codeItem.IsChecked = true;
                            }
                            codeInfos.Add(codeItem);
                        }
                    }
                }, null);

            // Rebuilds the bound list; an empty query result clears it.
            BlockCodeInfos = new ObservableCollection<MarketInfo>(codeInfos);
        }
        #endregion

        #region 切换自定义类型
        /// <summary>
        /// 切换自定义类型
        /// </summary>
        /// <param name="item"></param>
        private void OnMRIGroupSelect(MarketInfo item)
        {
            if (item == null)
            {
                return;
            }

            var codeList = new List<QuoteCode>();

            //根据MarketCode ID查询产品代码
            var quoteCodeIDArray = item.MarketCode.Split(',');

            for (int i = 0; i < quoteCodeIDArray.Length; i++)
            {
                codeList.Add(new QuoteCode
                {
                    MarketCode = quoteCodeIDArray[i],
                });
            }

            var codeInfos = new List<MarketInfo>();

            //获取行情实例
            QuoteHelper.GetProductList(codeList,
                (list) =>
                {
                    if (list.Count > 0)
                    {
                        // Duplicates are removed with the same comparer used by the exchange and
                        // block switches.
                        foreach (var quoteCode in list.Distinct(new QuoteCodeDistinctProvince()).ToList())
                        {
                            var codeItem = new MarketInfo()
                            {
                                IsChecked = false,
                                ProdCode = quoteCode.ProdCode,
                                Name = quoteCode.Name,
                                MarketCode = quoteCode.MarketCode
                            };
                            var itemKey = string.Format("{0}/{1}", codeItem.ProdCode, codeItem.MarketCode);
                            // A custom-group row is checked when its key already sits in
                            // CodeSourceList.
                            if (CodeSourceList.ContainsKey(itemKey))
                            {
                                codeItem.IsChecked = true;
                            }
                            codeInfos.Add(codeItem);
                        }
                    }
                }, null);

            // Replaces the custom code rows that were shown for the previous custom group.
            MRICodeInfos = new ObservableCollection<MarketInfo>(codeInfos);
        }
        #endregion

        #region 切换板块类型
        /// <summary>
        /// 切换板块类型
        /// </summary>
        /// <param name="item"></param>
        private void OnBlockTypeSelect(MarketInfo item)
        {
            if (item == null)
            {
                return;
            }

            // Clearing block codes first keeps rows of the previous block type from showing when
            // the new type yields no groups and nothing gets selected.
            BlockCodeInfos = new ObservableCollection<MarketInfo>();

            var codeList = new List<QuoteCode>();
            //根据MarketCode ID查询产品代码
            var quoteCodeIDArray = item.MarketCode.Split(',');

            for (int i = 0; i < quoteCodeIDArray.Length; i++)
            {
                codeList.Add(new QuoteCode
                {
                    MarketCode = quoteCodeIDArray[i],
                });
            }

            var blockGroupInfos = new List<MarketInfo>();

            //获取行情实例
            QuoteHelper.GetProductList(codeList,
                (list) =>
                {
                    if (list.Count > 0)
                    {
                        var codeInfo = list.Distinct(new QuoteCodeDistinctProvince()).ToList();

                        foreach (var quoteCode in codeInfo)
                        {
                            // Group rows get no check state from CodeSourceList. They only serve
                            // to pick a block group, and nothing here adds them to the selection.
                            var codeItem = new MarketInfo()
                            {
                                ProdCode = quoteCode.ProdCode,
                                Name = quoteCode.Name,
                                MarketCode = quoteCode.MarketCode
                            };
                            blockGroupInfos.Add(codeItem);
                        }
                    }
                }, null);

            BlockGroupInfos = new ObservableCollection<MarketInfo>(blockGroupInfos);

            // When the type has no groups, BlockGroupSelectInfo keeps its old value and
            // BlockCodeInfos stays as cleared above.
            if (blockGroupInfos.Count > 0)
            {
                // Selecting the first group hands it to the BlockGroupSelectInfo setter, whose
                // callback runs OnBlockGroupSelect.
                BlockGroupSelectInfo = blockGroupInfos[0];
            }
        }
        #endregion

        #region 切换是否全选
        /// <summary>
        /// 切换是否全选品种代码
        /// </summary>
        /// <param name="isSelected"></param>
        private void SelectedMarketCodes(bool isSelected)
        {
            // Each row's IsChecked is overwritten and CodeSourceList is updated to match, so the
            // dictionary and the visible rows agree afterwards.
            foreach (var item in MarketCodeInfos)
            {
                item.IsChecked = isSelected;
                // Uses the same ProdCode/MarketCode key format as every other lookup.
                var itemKey = string.Format("{0}/{1}", item.ProdCode, item.MarketCode);
                //存储新选中的订阅
                if (item.IsChecked)
                {
                    // TryAdd keeps an already stored entry for this key.
                    CodeSourceList.TryAdd(itemKey, item);
                }
                else
                {
                    MarketInfo delItem = null;
                    // Removal uses only the key, so an entry stored from another list under the
                    // same key is removed as well.
                    CodeSourceList.TryRemove(itemKey, out delItem);
                }
            }
        }

        /// <summary>
        /// 切换是否全选板块代码
        /// </summary>
        /// <param name="isSelected"></param>
        private void SelectedBlockCodes(bool isSelected)
        {
            // Same add-or-remove rule as SelectedMarketCodes, applied to the block code rows.
            foreach (var item in BlockCodeInfos)
            {
                item.IsChecked = isSelected;
                var itemKey = string.Format("{0}/{1}", item.ProdCode, item.MarketCode);
                //存储新选中的订阅
                if (item.IsChecked)
                {
                    CodeSourceList.TryAdd(itemKey, item);
                }
                else
                {
                    MarketInfo delItem = null;
                    CodeSourceList.TryRemove(itemKey, out delItem);
                }
            }
        }

        /// <summary>
        /// 切换是否全选自定义代码
        /// </summary>
        /// <param name="isSelected"></param>
        private void SelectedMRICodes(bool isSelected)
        {
            // Same add-or-remove rule as SelectedMarketCodes, applied to the custom code rows.
            foreach (var item in MRICodeInfos)
            {
                item.IsChecked = isSelected;
                var itemKey = string.Format("{0}/{1}", item.ProdCode, item.MarketCode);
                //存储新选中的订阅
                if (item.IsChecked)
                {
                    CodeSourceList.TryAdd(itemKey, item);
                }
                else
                {
                    MarketInfo delItem = null;
                    CodeSourceList.TryRemove(itemKey, out delItem);
                }
            }
        }
        #endregion
        #endregion

        #region 加载数据源
        #region 加载交易所
        /// <summary>
        /// 加载交易所
        /// </summary>
        private void LoadMarketGroupInfo()
        {
            var listMarketGroups = new List<MarketInfo>();

            // The same formatted key is passed to HasItem and GetItem. When the entry is absent,
            // the list stays empty and no exchange gets selected.
            if (globalInstance.SystemConfig.HasItem(string.Format(pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(22240), pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(496))))
            {
                foreach (var item in globalInstance.SystemConfig.GetItem(string.Format(pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(22240), pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(496))).Items)
                {
                    // Each config item gives a display name and a MarketCode attribute, which
                    // OnGroupSelect later splits on commas.
                    var v = new MarketInfo()
                    {
                        Name = item.Name,
                        MarketCode = item.GetAttribute(pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(594))
                    };
                    listMarketGroups.Add(v);

                }
            }


            MarketGroupInfos = new ObservableCollection<MarketInfo>(listMarketGroups);

            if (listMarketGroups.Count > 0)
            {
                // Choosing the first exchange runs OnGroupSelect through the setter, so product
                // rows appear as soon as the dialog opens.
                MarketGroupSelectInfo = listMarketGroups[0];
            }
        }
        #endregion

        #region 加载板块类型
        /// <summary>
        /// 加载板块类型
        /// </summary>
        private void LoadBlockTypeInfo()
        {
            var listMarketGroups = new List<MarketInfo>();

            // HasItem guards GetItem here as well; a missing entry leaves the block type list
            // empty.
            if (globalInstance.SystemConfig.HasItem(string.Format(pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(22274), pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(496))))
            {
                foreach (var item in globalInstance.SystemConfig.GetItem(string.Format(pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(22274), pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(496))).Items)
                {
                    var v = new MarketInfo()
                    {
                        Name = item.Name,
                        MarketCode = item.GetAttribute(pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(594))
                    };
                    listMarketGroups.Add(v);

                }
            }
            // Unlike the exchange and custom lists, no block type is preselected, so block groups
            // and block codes stay empty until BlockTypeSelectInfo is set.
            BlockTypeInfos = new ObservableCollection<MarketInfo>(listMarketGroups);
        }
        #endregion

        #region 加载自定义类型
        /// <summary>
        /// 加载自定义类型
        /// </summary>
        private void LoadMarketRegionInfo()
        {
            var listMarketGroups = new List<MarketInfo>();

            // A missing entry for this formatted key leaves the custom group list empty.
            if (globalInstance.SystemConfig.HasItem(string.Format(pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(22306), pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(496))))
            {
                foreach (var item in globalInstance.SystemConfig.GetItem(string.Format(pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(22306), pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(496))).Items)
                {
                    var v = new MarketInfo()
                    {
                        Name = item.Name,
                        MarketCode = item.GetAttribute(pUePJHPdrWbcaXXgRS.Gg50bIQ7R4YH4tcx1W.HD8liCxi4Q(594))
                    };
                    listMarketGroups.Add(v);

                }
            }
            MRIGroupInfos = new ObservableCollection<MarketInfo>(listMarketGroups);

            if (listMarketGroups.Count > 0)
            {
                // Selecting the first custom group runs OnMRIGroupSelect, so its code rows load on
                // open.
                MRIGroupSelectInfo = listMarketGroups[0];
            }
        }
        #endregion
        #endregion

        #region 过滤
        /// <summary>
        /// 过滤品种名称
        /// </summary>
        /// <param name="sourceCodeStr"></param>
        /// <returns></returns>
        private string FilterTagetStr(string sourceCodeStr)
        {
            var resultStr = "";

            // The pattern drops leading and trailing digits and keeps the middle. For example,
            // "12AB3C45" gives "AB3C", and a name made only of digits gives the empty string.
            const string pattern = @"^\d*(.*?)\d*$";

            var matchStr = Regex.Match(sourceCodeStr, pattern);

            // When the match fails, the empty string is returned rather than the original name.
            if (matchStr.Success)
            {
                resultStr = matchStr.Groups[1].Value;
            }
            return resultStr;
        }
        #endregion
        #endregion
    }
}
