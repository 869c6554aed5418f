/*
 * Drives a settings page that picks which varieties and K-line types to download, stored per fund
 * account under either a manual or an automatic download path chosen at construction. ReadConfig
 * loads three JSON lists (checked markets, user-defined codes, checked K-line types) into the
 * Saved fields. OnOpened then rebuilds the bindable lists from system config items keyed with SHFE
 * and marks entries checked when they match the saved ones, so the Saved fields must already be
 * filled. SaveConfig writes the current selections back to the same three files. A dialog command
 * lets the user edit the user-defined codes, which MergeVarietyInfos folds back into the list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.SystemSetting.ViewModels;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting
{
    public class QtDownloadBase : ConfigPlugin
    {
        private IGlobal _global;
        private bool _isManual;

        /// <summary>
        /// Filled only by ReadConfig and read when the page opens; each is an empty list, never
        /// null, after ReadConfig runs.
        /// </summary>
        protected List<QuantizationVarietyInfo> SavedMarketInfos; //账户保存的来自于市场的自选
        protected List<QuantizationVarietyInfo> SavedCodeInfos;   //账户保存的自定义代码
        protected List<QuantizationKlineType> SavedKlineInfos; //账户保存的k线类型

        /// <summary>
        /// Set by SaveConfig to exactly the lists it last wrote to disk.
        /// </summary>
        protected List<QuantizationVarietyInfo> SavingMarketInfos;
        protected List<QuantizationVarietyInfo> SavingCodeInfos;
        protected List<QuantizationKlineType> SavingKlineInfos;


        /// <summary>
        /// Holds two kinds of entry, told apart only by ProdCode: an empty ProdCode marks a market
        /// from system config, and a non-empty one marks a user-defined code. The list is replaced
        /// as a whole, never edited in place.
        /// </summary>
        public ObservableCollection<QuantizationVarietyInfo> VarietyInfos
        {
            get => GetValue(() => VarietyInfos);
            set => SetValue(() => VarietyInfos, value);
        }

        public bool IsVarietySelectedAll
        {
            get => GetValue(() => IsVarietySelectedAll);
            // Setting this pushes the new value into every entry's IsChecked, including the
            // user-defined codes.
            set => SetValue(() => IsVarietySelectedAll, value, () => { SelectVarieties(value); });
        }

        public bool IsKlineSelectedAll
        {
            get => GetValue(() => IsKlineSelectedAll);
            // SelectKlines reads the flag back from the property instead of taking the value as an
            // argument.
            set => SetValue(() => IsKlineSelectedAll, value, () => { SelectKlines(); });
        }

        public ObservableCollection<QuantizationKlineType> KlineTypes
        {
            get => GetValue(() => KlineTypes);
            set => SetValue(() => KlineTypes, value);
        }

        public QtDownloadBase(bool isManual)
        {
            _isManual = isManual;
            _global = (Global)IoC.Get<IGlobal>();
            VarietyInfos = new ObservableCollection<QuantizationVarietyInfo>();
            KlineTypes = new ObservableCollection<QuantizationKlineType>();
        }

        public override void OnOpened()
        {
            base.OnOpened();

            // Varieties and K-line types are built independently of each other, but both read the
            // Saved lists that ReadConfig fills.
            InitVarieties();

            InitKlineCheckBox();
        }

        #region 配置存取

        public override void ReadConfig()
        {
            // The account-specific folder path is built first; each of the three file names below
            // is then formatted with it, which gives three separate JSON files.
            var configPath = string.Format(_isManual ? Constant.QT_MANUAL_DOWNLOAD_PATH : Constant.QT_AUTO_DOWNLOAD_PATH,
                                 SecuUser.FundAccount);

            //市场
            SavedMarketInfos = new List<QuantizationVarietyInfo>();
            var savedMarketInfos = DataHelper.LoadUserJsonData<List<QuantizationVarietyInfo>>(string.Format(QtDownloadConstants.Varieties, configPath));
            // A missing or unreadable file leaves an empty list, so later lookups need no null
            // checks.
            if (savedMarketInfos != null)
            {
                SavedMarketInfos = new List<QuantizationVarietyInfo>(savedMarketInfos);
            }

            //自定义代码
            SavedCodeInfos = new List<QuantizationVarietyInfo>();
            var savedCodeInfos = DataHelper.LoadUserJsonData<List<QuantizationVarietyInfo>>(string.Format(QtDownloadConstants.UserDefinedCodes, configPath));
            if (savedCodeInfos != null)
            {
                SavedCodeInfos = new List<QuantizationVarietyInfo>(savedCodeInfos);
            }

            //K线类型
            SavedKlineInfos = new List<QuantizationKlineType>();
            var savedKlineInfos = DataHelper.LoadUserJsonData<List<QuantizationKlineType>>(string.Format(QtDownloadConstants.KlineTypes, configPath));
            if (savedKlineInfos != null)
            {
                SavedKlineInfos = new List<QuantizationKlineType>(savedKlineInfos);
            }
        }

        public override void SaveConfig()
        {
            // Uses the same path formula as ReadConfig, so a save followed by a read reads back
            // these same files.
            var configPath = string.Format(_isManual ? Constant.QT_MANUAL_DOWNLOAD_PATH : Constant.QT_AUTO_DOWNLOAD_PATH,
                                  SecuUser.FundAccount);
            //市场
            SavingMarketInfos = GetCheckedMarkets();
            // Only checked markets are stored, so on the next open an unchecked market is simply
            // absent from the saved set and comes back unchecked.
            DataHelper.SaveUserJsonData<List<QuantizationVarietyInfo>>(string.Format(QtDownloadConstants.Varieties, configPath), SavingMarketInfos);

            //自定义代码
            SavingCodeInfos = GetUserDefineCodes();
            // Every user-defined code is stored whatever its check state, with IsChecked
            // serialized along with it; GetUserDefinedInfos restores the codes as they were saved.
            DataHelper.SaveUserJsonData<List<QuantizationVarietyInfo>>(string.Format(QtDownloadConstants.UserDefinedCodes, configPath), SavingCodeInfos);

            //K线
            SavingKlineInfos = GetCheckedKlineTypes();
            DataHelper.SaveUserJsonData<List<QuantizationKlineType>>(string.Format(QtDownloadConstants.KlineTypes, configPath), SavingKlineInfos);
        }

        #endregion

        #region 命令

        /// <summary>
        /// Builds a fresh command on each read of the property.
        /// </summary>
        public ICommand OpenSelectCodeViewCommand => new DelegateCommand(OpenSelectCodeView);

        #endregion

        #region DelegateCommand

        private void OpenSelectCodeView()
        {
            // Market entries are kept aside and left untouched; only the user-defined codes go to
            // the dialog for editing.
            var currVarietyInfos = new List<QuantizationVarietyInfo>(VarietyInfos.Where(m => string.IsNullOrEmpty(m.ProdCode)));
            var userDefinedInfos = new List<QuantizationVarietyInfo>(VarietyInfos.Where(m => !string.IsNullOrEmpty(m.ProdCode)));

            var vm = new QtVarietyViewModel(userDefinedInfos);
            var result = WindowManager.ShowDialog(vm);
            // ShowDialog yields a nullable bool, so a closed or cancelled dialog (null or false)
            // leaves the list unchanged.
            if (result != null && result.Value)
            {
                //重新组织当前合约数据集/只更新旧数据
                List<QuantizationVarietyInfo> latestVarietyInfos = MergeVarietyInfos(userDefinedInfos, vm.newCodeInfos);
                // Market entries stay first and the merged codes follow; any old code the dialog
                // no longer returns is dropped.
                var newVarietyInfos = new List<QuantizationVarietyInfo>();
                newVarietyInfos.AddRange(currVarietyInfos);
                newVarietyInfos.AddRange(latestVarietyInfos);
                VarietyInfos = new ObservableCollectionRange<QuantizationVarietyInfo>(newVarietyInfos);
            }
        }

        #endregion

        #region 方法

        private void SelectVarieties(bool isSelected)
        {
            foreach (var item in VarietyInfos)
            {
                item.IsChecked = isSelected;
            }
        }

        private void SelectKlines()
        {
            foreach (var item in KlineTypes)
            {
                item.IsChecked = IsKlineSelectedAll;
            }
        }

        /// <summary>
        /// Returns only checked market entries, meaning those with an empty ProdCode; user-defined
        /// codes are never included here.
        /// </summary>
        protected List<QuantizationVarietyInfo> GetCheckedMarkets()
        {
            var markets = new List<QuantizationVarietyInfo>();
            var currVarietyInfos = VarietyInfos.Where(m => string.IsNullOrEmpty(m.ProdCode));
            foreach (var item in currVarietyInfos)
            {
                if (item.IsChecked)
                {
                    markets.Add(item);
                }
            }

            return markets;
        }

        protected List<QuantizationVarietyInfo> GetUserDefineCodes()
        {
            var codes = new List<QuantizationVarietyInfo>();
            // Check state is ignored here; every entry with a ProdCode is returned.
            var userDefinedInfos = VarietyInfos.Where(m => !string.IsNullOrEmpty(m.ProdCode));
            foreach (var item in userDefinedInfos)
            {
                codes.Add(item);
            }

            return codes;
        }

        protected List<QuantizationKlineType> GetCheckedKlineTypes()
        {
            var types = new List<QuantizationKlineType>();
            foreach (var item in KlineTypes)
            {
                if (item.IsChecked)
                {
                    types.Add(item);
                }
            }
            return types;
        }

        /// <summary>
        /// Markets come before user-defined codes, which is the same ordering that
        /// OpenSelectCodeView keeps.
        /// </summary>
        private void InitVarieties()
        {
            var latestMarketInfos = GetLatestMarketInfos();
            var latestCodeInfos = GetUserDefinedInfos();

            var latestVarietyInfos = new List<QuantizationVarietyInfo>();
            latestVarietyInfos.AddRange(latestMarketInfos);
            latestVarietyInfos.AddRange(latestCodeInfos);
            VarietyInfos = new ObservableCollection<QuantizationVarietyInfo>(latestVarietyInfos);
        }

        private void InitKlineCheckBox()
        {
            var latestTypes = new List<QuantizationKlineType>();
            // When the system config has no K-line item, the list ends up empty rather than
            // falling back to the saved types.
            if (_global.SystemConfig.HasItem(string.Format(QtDownloadConstants.KLineTypes, QtDownloadConstants.SHFE)))
            {
                var savedKlineKeys = new HashSet<string>();
                foreach (var savedItem in SavedKlineInfos)
                {
                    savedKlineKeys.Add(savedItem.KlineKey);
                }

                var items = _global.SystemConfig.GetItem(string.Format(QtDownloadConstants.KLineTypes, QtDownloadConstants.SHFE)).Items;
                foreach (var item in items)
                {
                    var type = new QuantizationKlineType
                    {
                        KlineKey = item.Key,
                        KlineName = item.Name
                    };
                    // Saved types are matched by key only, and the name always comes from the
                    // current config. For example, with saved keys {"A"}, config items "A" and "B"
                    // load as checked and unchecked respectively.
                    type.IsChecked = savedKlineKeys.Contains(type.KlineKey);
                    latestTypes.Add(type);
                }
            }
            KlineTypes = new ObservableCollection<QuantizationKlineType>(latestTypes);
        }

        private List<QuantizationVarietyInfo> GetLatestMarketInfos()
        {
            var latestInfos = new List<QuantizationVarietyInfo>();

            // Market names and codes always come from the current system config; a saved market
            // that no longer appears there is dropped.
            if (_global.SystemConfig.HasItem(string.Format(QtDownloadConstants.Varieties, QtDownloadConstants.SHFE)))
            {
                var savedCodes = new HashSet<string>();
                foreach (var info in SavedMarketInfos)
                {
                    // Matching uses MarketCode alone. A saved entry with market code "X" marks the
                    // config item whose marketCode attribute is "X" as checked, whatever its name.
                    savedCodes.Add(info.MarketCode);
                }

                var items = _global.SystemConfig.GetItem(string.Format(QtDownloadConstants.Varieties, QtDownloadConstants.SHFE)).Items;
                foreach (var item in items)
                {
                    //获取最新市场
                    var info = new QuantizationVarietyInfo
                    {
                        Name = item.Name,
                        MarketCode = item.GetAttribute("marketCode"),
                    };

                    //判断是否被选中
                    info.IsChecked = savedCodes.Contains(info.MarketCode);

                    latestInfos.Add(info);
                }
            }

            return latestInfos;
        }

        private List<QuantizationVarietyInfo> GetUserDefinedInfos()
        {
            // The list is new, but the entries are the same objects held in SavedCodeInfos.
            return new List<QuantizationVarietyInfo>(SavedCodeInfos);
        }

        /// <summary>
        /// Builds the new list of user-defined codes from the dialog result. Keys come only from
        /// the dialog, and the old list contributes nothing but each key's previous check state.
        /// </summary>
        private List<QuantizationVarietyInfo> MergeVarietyInfos(List<QuantizationVarietyInfo> varietyInfos, List<MarketInfo> selectedMarketInfos)
        {
            #region 数据准备

            var oldDict = new Dictionary<string, QuantizationVarietyInfo>();
            var oldKeys = new List<string>();

            foreach (var item in varietyInfos)
            {
                // The key joins product code and market code with a comma; on a duplicate key the
                // first item is kept.
                var key = $"{item.ProdCode},{item.MarketCode}";
                oldKeys.Add(key);
                if (!oldDict.ContainsKey(key))
                {
                    oldDict.Add(key, item);
                }
            }

            var newDict = new Dictionary<string, MarketInfo>();
            var newKeys = new List<string>();

            foreach (var item in selectedMarketInfos)
            {
                var key = $"{item.ProdCode},{item.MarketCode}";
                newKeys.Add(key);
                if (!newDict.ContainsKey(key))
                {
                    newDict.Add(key, item);
                }
            }

            #endregion

            #region 数据匹配/去重

            var oldKeysSet = new HashSet<string>(oldKeys);
            var newKeysSet = new HashSet<string>(newKeys);

            var both = new HashSet<string>(oldKeysSet);
            // For example, old keys {a,b} and new keys {b,c} give both = {b}.
            both.IntersectWith(newKeys);

            oldKeysSet.Clear();
            oldKeysSet.UnionWith(both);
            // The result equals the set of new keys: with old {a,b} and new {b,c}, this gives {b}
            // ∪ {c} = {b,c}, so a is discarded.
            oldKeysSet.UnionWith(newKeysSet.Except(oldKeysSet));

            #endregion

            #region 结果
            var keys = new List<string>(oldKeysSet);
            var results = new List<QuantizationVarietyInfo>();
            // Order follows HashSet enumeration, not the order of the dialog's list.
            foreach (var item in keys)
            {
                // A code new to the list starts checked, while a code already present keeps its
                // previous check state.
                var check = true;
                if (oldDict.TryGetValue(item, out QuantizationVarietyInfo oldItem))
                {
                    check = oldItem.IsChecked;
                }

                var name = string.Empty;
                // Every key came from the dialog's list, so this lookup finds the selected item's
                // name.
                if (newDict.TryGetValue(item, out MarketInfo newItem))
                {
                    name = newItem.Name;
                }

                // Splitting the key on the comma recovers the product code and market code it was
                // built from.
                var prodCode = item.Split(',')[0];
                var marketCode = item.Split(',')[1];

                var result = new QuantizationVarietyInfo
                {
                    IsChecked = check,
                    Name = $"{prodCode} {name}",
                    ProdCode = prodCode,
                    MarketCode = marketCode
                };
                results.Add(result);
            }

            #endregion

            return results;
        }

        #endregion
    }
}
