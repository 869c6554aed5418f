/*
 * Builds and edits a factor selection for a trading strategy template and saves it back through
 * the quantization API. Initialize fetches a factor catalogue and sorts it into three trees by
 * factor type ("value", "vol", "tech"). If that fetch fails it reads a local JSON file instead; on
 * success it also restores saved choices into OptionalFactorSource. Tree check commands and the
 * delete command keep tree check states and that list in step. SaveCommand serialises the list
 * with the save fields. UpdateParam fills the fields that the later Initialize call reads.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported to MEF under a contract name as an IPlugin. NonShared gives each import its own
    /// instance, so every field and collection below belongs to one wizard only.
    /// </summary>
    [Export("ZALBELIXWizardFactorViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXWizardFactorViewModel : Plugin
    {
        /// <summary>
        /// The template fields pick which factor catalogue Initialize asks TradeTemplateParamsQuery
        /// for.
        /// </summary>
        private string _TemplateStrategyID = "";
        private string _TemplateTradeType = "";
        private string _TemplateSimMark = "";
        private string _TemplateStockPoolID = "";

        /// <summary>
        /// The fields from here through _HierarchicalAlgo feed ZALBELIXOptionFactorQuery in
        /// LoadOptionFactors, which returns the saved selection to show again. _TradeType also
        /// decides IsShowButton.
        /// </summary>
        private string _OptionStrategyID = "";
        /// <summary>
        /// 交易类型
        /// </summary>
        private string _TradeType = "";
        private string _SimMark = "";
        private string _OptionStockPoolID = "";
        /// <summary>
        /// When left empty, LoadOptionFactors sends _StrategyCode as the option code instead of
        /// this value.
        /// </summary>
        private string _OptionStockIndex = "";
        private string _StrategyCode = "";
        private string _FactorMainParam = "";
        private string _HierarchicalAlgo = "";

        /// <summary>
        /// The fields from here on are read only by SaveCommand, as the target of
        /// TradeTemplateParamsAdd and its request pairs.
        /// </summary>
        private string _SaveStrategyID = "";
        private string _FactorWizardCode = "";
        private string _StockPoolID = "";
        private string _StockIndex = "";
        private string _TradeCycle = "";
        private string _TradeDay = "";


        /// <summary>
        /// Fixed defaults go into the template fields and the option strategy ID, so Initialize can
        /// query a catalogue before UpdateParam runs. Every other field starts empty.
        /// </summary>
        public ZALBELIXWizardFactorViewModel()
        {
            this._TemplateStrategyID = "20220107_DEMO_防守型（砖头产品）";
            this._TemplateTradeType = "";
            this._TemplateSimMark = "6";
            this._TemplateStockPoolID = "全市场";
            this._OptionStrategyID = "20220107_DEMO_防守型（砖头产品）";
            this._TradeType = "";
            this._SimMark = "";
            this._OptionStockPoolID = "";
            this._OptionStockIndex = "";
            this._StrategyCode = "";
            this._FactorMainParam = "";
            this._HierarchicalAlgo = "";
            this._SaveStrategyID = "";
            this._FactorWizardCode = "";
            this._StockPoolID = "";
            this._StockIndex = "";
            this._TradeCycle = "";
            this._TradeDay = "";
        }

        /// <summary>
        /// Each open rebuilds all trees and the selected list from the API, so in-memory checks
        /// from an earlier open are replaced.
        /// </summary>
        public override void OnOpened()
        {
            // 初始化
            Initialize();
        }

        /// <summary>
        /// param is read as a string array. A one-element array sets only the strategy code and
        /// reloads at once. Any other length must hold at least 18 entries, which are read by
        /// position. That branch does not reload, so the new values take effect at the next
        /// Initialize call.
        /// </summary>
        public override void UpdateParam(object param)
        {
            string[] paramArray = param as string[];
            if (paramArray.Length == 1)
            {
                // 跳转到从因子向导编辑界面
                _StrategyCode = paramArray[0];
                // A single-element call sets only the strategy code. The template fields keep
                // their previous or default values.

                Initialize();
            }
            else
            {
                // Positions 0 to 3 are template fields, 4 to 11 option fields and 12 to 17 save
                // fields. Adding or reordering a field shifts every later index, so caller and
                // this list must change together.
                this._TemplateStrategyID = paramArray[0];
                this._TemplateTradeType = paramArray[1];
                this._TemplateSimMark = paramArray[2];
                this._TemplateStockPoolID = paramArray[3];
                this._OptionStrategyID = paramArray[4];
                this._TradeType = paramArray[5];
                this._SimMark = paramArray[6];
                this._OptionStockPoolID = paramArray[7];
                this._OptionStockIndex = paramArray[8];
                this._StrategyCode = paramArray[9];
                this._FactorMainParam = paramArray[10];
                this._HierarchicalAlgo = paramArray[11];
                this._SaveStrategyID = paramArray[12];
                this._FactorWizardCode = paramArray[13];
                this._StockPoolID = paramArray[14];
                this._StockIndex = paramArray[15];
                this._TradeCycle = paramArray[16];
                this._TradeDay = paramArray[17];

                // The comparison is exact and case-sensitive: only "sim" and "SIMULATION" hide the
                // button. Any other value, including empty, shows it. The one-element branch
                // leaves IsShowButton as it was.
                if (_TradeType == "sim" || _TradeType == "SIMULATION")
                {
                    IsShowButton = false;
                }
                else
                {
                    IsShowButton = true;
                }
            }

        }

        /// <summary>
        /// Roots of each tree are either first-layer factors, where FactorID equals FactorMain, or
        /// synthetic parents with FactorID "" that group children sharing a FactorMain.
        /// GetFactorSource maps a factor type to one of these three trees.
        /// </summary>
        public ObservableCollection<ZALBELIXFactorTree> ValuationTreeSource
        {
            get { return GetValue(() => ValuationTreeSource); }
            set { SetValue(() => ValuationTreeSource, value); }
        }

        public ObservableCollection<ZALBELIXFactorTree> QuoteTreeSource
        {
            get { return GetValue(() => QuoteTreeSource); }
            set { SetValue(() => QuoteTreeSource, value); }
        }

        public ObservableCollection<ZALBELIXFactorTree> TechTreeSource
        {
            get { return GetValue(() => TechTreeSource); }
            set { SetValue(() => TechTreeSource, value); }
        }

        /// <summary>
        /// The chosen factors with their current option, thresholds and algorithm. SaveCommand
        /// serialises exactly this list. Entries are copies, so editing them does not change the
        /// tree nodes.
        /// </summary>
        public ObservableCollection<ZALBELIXFactorData> OptionalFactorSource
        {
            get { return GetValue(() => OptionalFactorSource); }
            set { SetValue(() => OptionalFactorSource, value); }
        }

        /// <summary>
        /// Status text. A failed catalogue or file load sets it, and a successful restore of saved
        /// factors clears it.
        /// </summary>
        public string InfoPrompt
        {
            get { return GetValue(() => InfoPrompt); }
            set { SetValue(() => InfoPrompt, value); }
        }

        /// <summary>
        /// Set only by the 18-value UpdateParam branch.
        /// </summary>
        public bool IsShowButton
        {
            get { return GetValue(() => IsShowButton); }
            set { SetValue(() => IsShowButton, value); }
        }

        /// <summary>
        /// The getter builds a new DelegateCommand each time it is read.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Stays null only until Initialize first runs. After that it is at least an
                    // empty collection, and an empty list still saves an empty JSON array.
                    if (OptionalFactorSource == null)
                    {
                        return;
                    }

                    // One save record per selected factor, in list order.
                    List<ZALBELIXFactorSaveInfo> factors = new List<ZALBELIXFactorSaveInfo>();

                    foreach (var item in OptionalFactorSource)
                    {
                        ZALBELIXFactorSaveInfo temp = new ZALBELIXFactorSaveInfo();
                        temp.factor = item.FactorID;
                        temp.factor_main = item.FactorMain;
                        temp.factor_type = item.FactorType;
                        temp.algo_params = "";
                        // Parameters become "key=value" pairs joined by commas. For example, keys
                        // a and b with values 1 and 2 build "a=1,b=2," and the trim leaves
                        // "a=1,b=2", the shape FactorChoosedCheck parses back.
                        if (item.AlgoParams != null && item.AlgoParams.Count > 0)
                        {
                            foreach (var childItem in item.AlgoParams)
                            {
                                temp.algo_params += $"{childItem.key}={childItem.value},";
                            }
                            temp.algo_params = temp.algo_params.Substring(0, temp.algo_params.Length - 1); //去掉最后参数
                        }

                        // A factor with no chosen algorithm is saved with an empty algo_type.
                        if (item.CurrentAlgoType == null)
                        {
                            temp.algo_type = "";
                        }
                        else
                        {
                            temp.algo_type = item.CurrentAlgoType.key;
                        }
                        // Built as option key, "=", then threshold. With key k, a single value 5
                        // gives "k=5" and values 1 and 3 give "k=1,3". When IsSingleValue is null
                        // nothing is appended ("k="). A null option gives just "=", since C#
                        // concatenates null as empty.
                        temp.selection_type = item.CurrentSelectionType?.key + "=";
                        if (item.IsSingleValue == true)
                        {
                            temp.selection_type += item.FactorValue;
                        }
                        else if (item.IsSingleValue == false)
                        {
                            temp.selection_type += item.FactorValue + "," + item.FactorValue2;
                        }

                        factors.Add(temp);
                    }

                    // The whole JSON array goes to the server as the single StockFilter value.
                    string factorString = JsonConvert.SerializeObject(factors);

                    IList<KeyValuePair<string, string>> keyValuePairs = new List<KeyValuePair<string, string>>();
                    keyValuePairs.Add(new KeyValuePair<string, string>("StockPoolID", _StockPoolID));
                    keyValuePairs.Add(new KeyValuePair<string, string>("StockIndex", _StockIndex));
                    keyValuePairs.Add(new KeyValuePair<string, string>("StockFilter", factorString));
                    keyValuePairs.Add(new KeyValuePair<string, string>("TradeCycle", _TradeCycle));
                    keyValuePairs.Add(new KeyValuePair<string, string>("TradeDay", _TradeDay));

                    // A non-zero ErrorNo shows the server's ErrorInfo and skips the success
                    // message. The selected list is kept in both cases.
                    var api = QuantizationStatic.GetApi();
                    var result = api.TradeTemplateParamsAdd(_SaveStrategyID, _FactorWizardCode, keyValuePairs);
                    if (result.ErrorNo != 0)
                    {
                        MessageBox.Error(result.ErrorInfo, "错误");
                        return;
                    }

                    MessageBox.Success("保存成功", "提示");
                });
            }
        }

        /// <summary>
        /// Only an explicit No cancels. Any other dialog result reloads from the API, discarding
        /// unsaved choices.
        /// </summary>
        public ICommand ResetCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    var result = MessageBox.Confirm("重置将丢失未保存的因子数据，确定重置吗？", "确认");
                    if (result == MessageBoxResult.No)
                    {
                        return;
                    }

                    Initialize();
                });
            }
        }

        /// <summary>
        /// Runs for a tree checkbox and treats data.IsChecked as the state to spread. A synthetic
        /// parent passes its state to each child. Any other node adds itself to or removes itself
        /// from the list, then updates its parent.
        /// </summary>
        public ICommand IsCheckedCommand
        {
            get
            {
                return new DelegateCommand<ZALBELIXFactorTree>((data) =>
                {
                    // FactorID "" marks a synthetic parent. It never enters the selected list
                    // itself; only its children do.
                    if (data.FactorID == "")
                    {
                        // Tree无子项 直接退出
                        if (data.Children.Count <= 0)
                        {
                            return;
                        }

                        foreach (var item in data.Children)
                        {
                            // Children already in the target state are skipped, so a child checked
                            // earlier is not added to the list twice.
                            if (item.IsChecked == data.IsChecked)// 已做判断，则直接退出
                            {
                                continue;
                            }

                            item.IsChecked = data.IsChecked;
                            if (data.IsChecked)
                            {
                                AddToOptionalList(item);
                            }
                            else
                            {
                                RemoveFromOptionalList(item);
                            }
                        }
                    }
                    else
                    {
                        if (data.IsChecked)
                        {
                            // 添加右侧数据
                            AddToOptionalList(data);
                        }
                        else
                        {
                            // 删除右侧数据
                            RemoveFromOptionalList(data);
                        }

                        // A first-layer factor has no parent to update.
                        if (data.FactorID == data.FactorMain)// 第一层因子
                        {
                            return;
                        }

                        // The parent is the first root with the same FactorMain. If none exists,
                        // for example for an unknown factor type whose GetFactorSource result is
                        // empty, nothing more happens.
                        var parent = GetFactorSource(data.FactorType).FirstOrDefault(s => s.FactorMain == data.FactorMain);
                        if (parent == null)
                        {
                            return;
                        }

                        // Nothing to change when the parent already matches.
                        if (parent.IsChecked == data.IsChecked)// 已做判断，则直接退出
                        {
                            return;
                        }

                        // Checking a child checks the parent only once every child is checked.
                        // Unchecking any child unchecks the parent at once. With three children,
                        // two checked, checking the third checks the parent; unchecking one of the
                        // three unchecks it.
                        if (data.IsChecked)
                        {
                            //子因子全部选中时，才选中父因子
                            foreach (var item in parent.Children)
                            {
                                if (item.IsChecked != data.IsChecked)
                                {
                                    return;
                                }
                            }
                        }
                        parent.IsChecked = data.IsChecked;
                    }
                });
            }
        }

        /// <summary>
        /// Removes a factor from the list first, then clears the matching tree checkbox so the tree
        /// agrees with the list.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand<ZALBELIXFactorData>((data) =>
                {
                    //移除已选因子
                    OptionalFactorSource.Remove(data);

                    // An unknown factor type yields a fresh empty collection, so every lookup
                    // below finds nothing and only the list removal takes effect.
                    var sourceTree = GetFactorSource(data.FactorType);

                    // 判断删除的是否为主因子，主因子需要特殊处理
                    // 判断该因子是否为第一层因子
                    if (data.FactorMain == data.FactorID)
                    {
                        // 设置第一层因子前端的选中状态
                        var tree = sourceTree.FirstOrDefault(s => s.FactorID == data.FactorID);
                        // A first-layer factor missing from the tree leaves only the list removal
                        // in effect.
                        if (tree != null)
                        {
                            tree.IsChecked = false;
                        }

                        return;
                    }
                    else
                    {
                        // Children are found through the first root with the same FactorMain, then
                        // by FactorID.
                        var mainTree = sourceTree.FirstOrDefault(s => s.FactorMain == data.FactorMain);
                        if (mainTree == null || mainTree.Children.Count <= 0)
                        {
                            return;
                        }

                        // 设置非第一层因子前端的选中状态
                        var findingfactor = mainTree.Children.FirstOrDefault(s => s.FactorID == data.FactorID);
                        // Unchecking one child also unchecks the parent, since not all of its
                        // children are chosen any more.
                        if (findingfactor != null)
                        {
                            // 取消勾选状态
                            findingfactor.IsChecked = false;
                            // 如果主因子是选中状态，那么需要取消选中
                            if (mainTree.IsChecked)
                            {
                                mainTree.IsChecked = false;
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 选择类型change
        /// </summary>
        public ICommand SelectionTypeChangedCommand
        {
            // Reads CurrentSelectionType and sets the unit and the default threshold values from
            // that option's value string. AddToOptionalList also calls it directly to apply the
            // first option's defaults.
            get
            {
                return new DelegateCommand<ZALBELIXFactorData>((data) =>
                {
                    try
                    {
                        if (data == null)
                        {
                            return;
                        }

                        // CurrentSelectionKey holds the last option key applied, so picking the
                        // same option again keeps any thresholds the user typed.
                        if (data.CurrentSelectionKey == data.CurrentSelectionType.key)// 没有改变，说明没有操作，直接返回
                        {
                            return;
                        }
                        data.CurrentSelectionKey = data.CurrentSelectionType.key;// 记录选中项的key
                        data.FactorUnit = data.CurrentSelectionType.unit;// 设置单位

                        //因子阈值value为空，不设置默认值，默认设置为null。null：不设置 true：单值 false：双值
                        if (string.IsNullOrEmpty(data.CurrentSelectionType.value))
                        {
                            data.IsSingleValue = null;
                        }
                        else
                        {
                            // A value with exactly two comma parts gives a range: "1,3" sets
                            // FactorValue 1 and FactorValue2 3. Any other part count goes to the
                            // single branch, which parses the whole string: "5" sets FactorValue
                            // 5.
                            var arr = data.CurrentSelectionType.value.Split(',');
                            if (arr.Length == 2)//双值
                            {
                                data.IsSingleValue = false;
                                data.FactorValue = decimal.Parse(arr[0]);
                                data.FactorValue2 = decimal.Parse(arr[1]);
                            }
                            else //默认设置为单值
                            {
                                data.IsSingleValue = true;
                                data.FactorValue = decimal.Parse(data.CurrentSelectionType.value);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // decimal.Parse failures land here. CurrentSelectionKey and FactorUnit are
                        // set before parsing, so they keep the new option even when the thresholds
                        // fail to parse.
                        MessageBox.Error("计算方式变化时出错，" + ex.Message, "错误");
                    }
                });
            }
        }

        /// <summary>
        /// Opens a parameter dialog with one row per algorithm parameter. On confirmation it writes
        /// the edited values back into the factor.
        /// </summary>
        public ICommand UpdateFactorParamsCommand
        {
            get
            {
                return new DelegateCommand<ZALBELIXFactorData>((data) =>
                {
                    var view = IoC.Get<ZALBELIXFactorParamsSettingViewModel>("ZALBELIXFactorParamsSettingViewModel");
                    view.TitleName = $"{data.FactorName} - 设置算法参数";

                    if (data.AlgoParams != null && data.AlgoParams.Count > 0)
                    {
                        foreach (var item in data.AlgoParams)
                        {
                            view.FactorParamsSource.Add(new ZALBELIXFactorParamsData()
                            {
                                ParamKey = item.key,
                                ParamName = item.name,
                                ParamValue = item.value,
                            });
                        }
                    }

                    // ShowDialog returns a nullable bool. Only true applies the edits; false or
                    // null leaves the factor unchanged.
                    var result = WindowManager.ShowDialog(view, null);
                    if (result == true)
                    {
                        if (view.FactorParamsSource.Count > 0)
                        {
                            int count = view.FactorParamsSource.Count;
                            string paramString = "";
                            // Rows are copied back by position, matching the order they were added
                            // in above. The summary keeps only values: edits to 5 and 10 give
                            // CurrentAlgoParams "5,10", while the save format adds keys.
                            for (int i = 0; i < count; i++)
                            {
                                data.AlgoParams[i].value = view.FactorParamsSource[i].ParamValue;
                                paramString += $"{view.FactorParamsSource[i].ParamValue},";
                            }
                            paramString = paramString.Substring(0, paramString.Length - 1);//去掉最后参数
                            data.CurrentAlgoParams = paramString;// 算法参数
                        }
                    }
                });
            }
        }

        #region Private Method
        /// <summary>
        /// Maps the three known type strings to their trees. Any other type gets a new collection
        /// bound to nothing, so items added to it are dropped.
        /// </summary>
        private ObservableCollection<ZALBELIXFactorTree> GetFactorSource(string factorType)
        {
            if (factorType == "value")
            {
                return ValuationTreeSource;
            }
            else if (factorType == "vol")
            {
                return QuoteTreeSource;
            }
            else if (factorType == "tech")
            {
                return TechTreeSource;
            }

            return new ObservableCollection<ZALBELIXFactorTree>();
        }

        /// <summary>
        /// New collections are created before the query, so earlier checks and selections are
        /// dropped and the trees fill from empty.
        /// </summary>
        private void Initialize()
        {
            ValuationTreeSource = new ObservableCollection<ZALBELIXFactorTree>();
            QuoteTreeSource = new ObservableCollection<ZALBELIXFactorTree>();
            TechTreeSource = new ObservableCollection<ZALBELIXFactorTree>();
            OptionalFactorSource = new ObservableCollection<ZALBELIXFactorData>();

            // The catalogue query sends only the template stock pool as an extra parameter.
            IList<KeyValuePair<string, string>> keyValuePairs = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("StockPoolID", this._TemplateStockPoolID)
            };
            var result = QuantizationStatic.GetApi().TradeTemplateParamsQuery(this._TemplateStrategyID, this._TemplateTradeType, this._TemplateSimMark, keyValuePairs, null);
            // Success needs ErrorNo 0, a result and a non-null init list. Only this path restores
            // saved selections; the local fallback shows a bare catalogue.
            if (result.ErrorNo == 0 && result.Result != null && result.Result.zalbelix_wizard_factor_init != null)
            {
                foreach (var item in result.Result.zalbelix_wizard_factor_init)
                {
                    var sourceTree = GetFactorSource(item.factor_type);

                    // Items whose factor equals factor_main become first-layer roots.
                    if (item.factor == item.factor_main)
                    {
                        sourceTree.Add(new ZALBELIXFactorTree()
                        {
                            FactorID = item.factor,
                            FactorMain = item.factor_main,
                            FactorType = item.factor_type,
                            AlgoParams = item.algo_params,
                            AlgoType = item.algo_type,
                            SelectionType = item.selection_type,
                            FactorName = item.name,
                            IsChecked = false,
                        });
                    }
                    else
                    {
                        // A child joins the first root with its FactorMain, either a real
                        // first-layer factor or a synthetic parent. Order matters: a child that
                        // arrives before its main factor creates a synthetic parent, and the later
                        // main factor becomes a separate root.
                        var tree = sourceTree.FirstOrDefault(s => s.FactorMain == item.factor_main);
                        if (tree == null)
                        {
                            // 如果不存在，则虚拟一个公共父级
                            var parentTree = new ZALBELIXFactorTree()
                            {
                                FactorID = "",
                                FactorMain = item.factor_main,
                                FactorType = item.factor_type,
                                AlgoParams = null,
                                AlgoType = null,
                                SelectionType = null,
                                FactorName = item.factor_main,
                                IsChecked = false,
                            };
                            // The synthetic parent takes factor_main as its display name, and its
                            // empty FactorID routes IsCheckedCommand to the parent branch.
                            parentTree.Children.Add(new ZALBELIXFactorTree()
                            {
                                FactorID = item.factor,
                                FactorMain = item.factor_main,
                                FactorType = item.factor_type,
                                AlgoParams = item.algo_params,
                                AlgoType = item.algo_type,
                                SelectionType = item.selection_type,
                                FactorName = item.name,
                                IsChecked = false,
                            });
                            sourceTree.Add(parentTree);
                        }
                        else
                        {
                            tree.Children.Add(new ZALBELIXFactorTree()
                            {
                                FactorID = item.factor,
                                FactorMain = item.factor_main,
                                FactorType = item.factor_type,
                                AlgoParams = item.algo_params,
                                AlgoType = item.algo_type,
                                SelectionType = item.selection_type,
                                FactorName = item.name,
                                IsChecked = false,
                            });
                        }
                    }
                }

                // 回显已保存的因子
                LoadOptionFactors();
            }
            else
            {
                // LoadLocalFactorInit may replace this message with a file error.
                InfoPrompt = "获取因子数据失败，将加载本地因子数据";
                LoadLocalFactorInit();
            }
        }

        /// <summary>
        /// Fills the same three trees from a JSON list of ZALBELIXWizardFactorInit entries, using
        /// the same root, child and synthetic-parent rules as Initialize.
        /// </summary>
        private void LoadLocalFactorInit()
        {
            // Only IOException and UnauthorizedAccessException are handled here. Other exceptions,
            // such as a JSON parse error, go to the caller.
            try
            {
                // The relative path is resolved against the process's current directory, not the
                // assembly folder.
                string filePath = "Config\\ZALBELIXWizardFactorInit.json";
                if (File.Exists(filePath))
                {
                    using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        using (StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                        {
                            var factorInits = JsonConvert.DeserializeObject<List<ZALBELIXWizardFactorInit>>(reader.ReadToEnd());
                            foreach (var item in factorInits)
                            {
                                var sourceTree = GetFactorSource(item.factor_type);

                                // Same rule as Initialize: factor equal to factor_main makes a
                                // root.
                                if (item.factor == item.factor_main)
                                {
                                    sourceTree.Add(new ZALBELIXFactorTree()
                                    {
                                        FactorID = item.factor,
                                        FactorMain = item.factor_main,
                                        FactorType = item.factor_type,
                                        AlgoParams = item.algo_params,
                                        AlgoType = item.algo_type,
                                        SelectionType = item.selection_type,
                                        FactorName = item.name,
                                        IsChecked = false,
                                    });
                                }
                                else
                                {
                                    // Same order rule as Initialize: a child seen before its main
                                    // factor creates a synthetic parent.
                                    var tree = sourceTree.FirstOrDefault(s => s.FactorMain == item.factor_main);
                                    if (tree == null)
                                    {
                                        // 如果不存在，则虚拟一个公共父级
                                        var parentTree = new ZALBELIXFactorTree()
                                        {
                                            FactorID = "",
                                            FactorMain = item.factor_main,
                                            FactorType = item.factor_type,
                                            AlgoParams = null,
                                            AlgoType = null,
                                            SelectionType = null,
                                            FactorName = item.factor_main,
                                            IsChecked = false,
                                        };
                                        parentTree.Children.Add(new ZALBELIXFactorTree()
                                        {
                                            FactorID = item.factor,
                                            FactorMain = item.factor_main,
                                            FactorType = item.factor_type,
                                            AlgoParams = item.algo_params,
                                            AlgoType = item.algo_type,
                                            SelectionType = item.selection_type,
                                            FactorName = item.name,
                                            IsChecked = false,
                                        });
                                        sourceTree.Add(parentTree);
                                    }
                                    else
                                    {
                                        tree.Children.Add(new ZALBELIXFactorTree()
                                        {
                                            FactorID = item.factor,
                                            FactorMain = item.factor_main,
                                            FactorType = item.factor_type,
                                            AlgoParams = item.algo_params,
                                            AlgoType = item.algo_type,
                                            SelectionType = item.selection_type,
                                            FactorName = item.name,
                                            IsChecked = false,
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Leaves all trees empty and the selected list empty.
                    InfoPrompt = "本地因子数据文件不存在";
                }
            }
            catch (IOException ex)
            {
                InfoPrompt = "读取本地因子数据出错，" + ex.Message;
            }
            catch (UnauthorizedAccessException ex)
            {
                InfoPrompt = "无权限读取本地因子数据，" + ex.Message;
            }
        }

        /// <summary>
        /// Fetches the saved selection and, for each record found in the trees, checks its node and
        /// rebuilds its list entry through FactorChoosedCheck. Saved factors missing from the trees
        /// are skipped.
        /// </summary>
        private void LoadOptionFactors()
        {
            IList<KeyValuePair<string, string>> keyValuePairs = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("StockPoolID", this._OptionStockPoolID),
                new KeyValuePair<string, string>("StockIndex", this._OptionStockIndex),
                new KeyValuePair<string, string>("StrategyCode", this._StrategyCode),
                new KeyValuePair<string, string>("FactorMainParam", this._FactorMainParam),
                new KeyValuePair<string, string>("HierarchicalAlgo", this._HierarchicalAlgo)
            };
            // An empty option stock index falls back to the strategy code. For example, stock
            // index "" and strategy code S1 send S1.
            string optionCode = this._OptionStockIndex == "" ? this._StrategyCode : this._OptionStockIndex;
            var saveResult = QuantizationStatic.GetApi().ZALBELIXOptionFactorQuery(this._OptionStrategyID, this._TradeType, this._SimMark, optionCode, keyValuePairs);
            // At least one saved record is needed to clear the prompt. An empty result shows
            // whatever ErrorInfo the API returned, even with ErrorNo 0.
            if (saveResult.ErrorNo == 0 && saveResult.Result != null && saveResult.Result.Count > 0)
            {
                InfoPrompt = "";
                foreach (var saveInfo in saveResult.Result)
                {
                    var sourceTree = GetFactorSource(saveInfo.factor_type);
                    // 若为第一层因子
                    if (saveInfo.factor_main == saveInfo.factor)
                    {
                        // First-layer records are matched by FactorID among the roots only.
                        var factorChoose = sourceTree.FirstOrDefault(s => s.FactorID == saveInfo.factor);
                        if (factorChoose != null)
                        {
                            FactorChoosedCheck(saveInfo, factorChoose);// 回显选择因子逻辑
                        }
                    }
                    else
                    {
                        // Child records are found through the first root with the same FactorMain,
                        // then by FactorID among its children.
                        var parentTree = sourceTree.FirstOrDefault(s => s.FactorMain == saveInfo.factor_main);
                        if (parentTree != null)
                        {
                            var factorChoose = parentTree.Children.FirstOrDefault(s => s.FactorID == saveInfo.factor);
                            if (factorChoose != null)
                            {
                                FactorChoosedCheck(saveInfo, factorChoose);// 回显选择因子逻辑

                                // The parent is checked once no child is left unchecked. Records
                                // arrive one at a time, so this happens at the last child of a
                                // fully saved group.
                                if (parentTree.Children.FirstOrDefault(s => s.IsChecked == false) == null)
                                {
                                    // 如果已选因子为第二层
                                    parentTree.IsChecked = true;// 第一层因子设置成已选状态
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // On failure the trees stay as loaded, with nothing checked.
                InfoPrompt = saveResult.ErrorInfo;
            }
        }


        /// <summary>
        /// Marks a tree node checked and adds a list entry restored from saved strings. It sets
        /// CurrentSelectionKey itself instead of running SelectionTypeChangedCommand, so the
        /// restored thresholds are not overwritten by the option's defaults.
        /// </summary>
        private void FactorChoosedCheck(ZALBELIXFactorSaveInfo saveInfo, ZALBELIXFactorTree factorChoose)
        {
            factorChoose.IsChecked = true;

            ZALBELIXFactorData saveFactor = new ZALBELIXFactorData()
            {
                FactorID = factorChoose.FactorID,
                FactorMain = factorChoose.FactorMain,
                FactorType = factorChoose.FactorType,
                FactorName = factorChoose.FactorName,
            };
            // 判断入选选项
            if (factorChoose.SelectionType != null && factorChoose.SelectionType.Count > 0)
            {
                // Options are copied so the list entry's option objects are separate from the
                // tree's.
                saveFactor.SelectionType = new List<ZALBELIXKeyValueInfo>();
                foreach (var type in factorChoose.SelectionType)
                {
                    saveFactor.SelectionType.Add(new ZALBELIXKeyValueInfo()
                    {
                        key = type.key,
                        name = type.name,
                        value = type.value,
                        unit = type.unit,
                    });
                }

                // The saved selection is read as "key=threshold" or "key:threshold", for example
                // "gt=5" or "between=1,3". Any other shape leaves the current selection unset.
                var arrayStr = saveInfo.selection_type.Split(':', '=');
                // "k=1,3" splits into ["k", "1,3"], and "k=" into ["k", ""], which sets
                // IsSingleValue to null. A string with more than one separator gives more than two
                // parts and restores nothing.
                if (arrayStr.Length == 2)
                {
                    //入选选项，阈值2级目录
                    var acs = saveFactor.SelectionType.FirstOrDefault(s => s.key == arrayStr[0]);
                    // A key missing from the options leaves CurrentSelectionType unset, but the
                    // threshold below is still restored.
                    if (acs != null)
                    {
                        saveFactor.CurrentSelectionType = acs;
                        saveFactor.CurrentSelectionKey = acs.key;
                        saveFactor.FactorUnit = saveFactor.CurrentSelectionType.unit;// 单位
                    }

                    // 选择阈值 是否单值操作
                    if (string.IsNullOrEmpty(arrayStr[1]))
                    {
                        saveFactor.IsSingleValue = null;
                    }
                    else
                    {
                        var valueStr = arrayStr[1].Split(',');
                        // One part restores a single threshold and two parts a range. Three or
                        // more parts leave IsSingleValue and the values unset.
                        if (valueStr.Length == 1)
                        {
                            saveFactor.IsSingleValue = true;
                            saveFactor.FactorValue = decimal.Parse(valueStr[0]);
                        }
                        else if (valueStr.Length == 2)
                        {
                            saveFactor.IsSingleValue = false;
                            saveFactor.FactorValue = decimal.Parse(valueStr[0]);
                            saveFactor.FactorValue2 = decimal.Parse(valueStr[1]);
                        }
                    }
                }
            }

            // 判断算法
            if (factorChoose.AlgoType != null && factorChoose.AlgoType.Count > 0)
            {
                // 算法
                saveFactor.AlgoType = new List<ZALBELIXKeyValueInfo>();
                // Algorithms are copied, then the saved algo_type picks the current one by key. An
                // unmatched or empty key leaves it null, so a later save writes "".
                foreach (var item in factorChoose.AlgoType)
                {
                    saveFactor.AlgoType.Add(new ZALBELIXKeyValueInfo()
                    {
                        key = item.key,
                        name = item.name,
                        value = item.value,
                        unit = item.unit,
                    });
                }

                // 回显已保存的算法
                saveFactor.CurrentAlgoType = saveFactor.AlgoType.FirstOrDefault(s => s.key == saveInfo.algo_type);
            }

            // 算法参数
            if (factorChoose.AlgoParams != null && factorChoose.AlgoParams.Count > 0)
            {
                // The parameter list starts empty and is filled only when the saved string has
                // exactly as many entries as the catalogue. Otherwise both the list and
                // CurrentAlgoParams stay unset.
                string paramString = "";
                saveFactor.AlgoParams = new List<ZALBELIXKeyValueInfo>();

                //算法参数
                if (!string.IsNullOrEmpty(saveInfo.algo_params))
                {
                    var algoParams = saveInfo.algo_params.Split(',');
                    // With two catalogue parameters, "a=1,b=2" restores both and sets
                    // CurrentAlgoParams to "1,2". A saved string with three entries restores none.
                    if (algoParams.Length == factorChoose.AlgoParams.Count)
                    {
                        foreach (var tempItem in algoParams)
                        {
                            // Each saved parameter is read as "key=value" or "key:value". The name
                            // and unit come from the catalogue entry with the same key.
                            var tempKey = tempItem.Split(':', '=')[0];
                            // Each entry must contain ':' or '='. Without one, index 1 is outside
                            // the split result.
                            var tempValue = tempItem.Split(':', '=')[1];

                            // A saved key missing from the catalogue keeps its value but gets a
                            // null name and unit.
                            var tempFatorParams = factorChoose.AlgoParams.FirstOrDefault(s => s.key == tempKey);
                            saveFactor.AlgoParams.Add(new ZALBELIXKeyValueInfo()
                            {
                                key = tempKey,
                                name = tempFatorParams?.name,
                                value = tempValue,
                                unit = tempFatorParams?.unit,
                            });

                            paramString += $"{tempValue},";
                        }
                        // Trims the trailing comma. The count check above ensures at least one
                        // entry was appended.
                        paramString = paramString.Substring(0, paramString.Length - 1);//去掉最后参数
                        saveFactor.CurrentAlgoParams = paramString;// 算法参数
                    }
                }
            }

            // 添加要选择的因子
            OptionalFactorSource.Add(saveFactor);
        }

        /// <summary>
        /// Adds a checked tree node to the list with defaults: first option, first algorithm and
        /// the catalogue's parameter values. It appends without looking for an existing entry with
        /// the same FactorID.
        /// </summary>
        private void AddToOptionalList(ZALBELIXFactorTree data)
        {
            ZALBELIXFactorData factor = new ZALBELIXFactorData()
            {
                FactorID = data.FactorID,
                FactorMain = data.FactorMain,
                FactorType = data.FactorType,
                FactorName = data.FactorName,
            };
            // 判断入选选项
            if (data.SelectionType != null && data.SelectionType.Count > 0)
            {
                // 选项
                factor.SelectionType = new List<ZALBELIXKeyValueInfo>();
                foreach (var item in data.SelectionType)
                {
                    factor.SelectionType.Add(new ZALBELIXKeyValueInfo()
                    {
                        key = item.key,
                        name = item.name,
                        value = item.value,
                        unit = item.unit,
                    });
                }

                // 默认选中第一个选项
                factor.CurrentSelectionType = factor.SelectionType[0];

                // Applies the first option's defaults now. A first-option value "1,3" gives
                // IsSingleValue false, FactorValue 1 and FactorValue2 3. Parse errors are shown by
                // the command, and the factor is still added.
                SelectionTypeChangedCommand.Execute(factor);
            }

            // 判断算法
            if (data.AlgoType != null && data.AlgoType.Count > 0)
            {
                // 算法
                factor.AlgoType = new List<ZALBELIXKeyValueInfo>();
                // Copies each algorithm; the first one becomes current.
                foreach (var item in data.AlgoType)
                {
                    factor.AlgoType.Add(new ZALBELIXKeyValueInfo()
                    {
                        key = item.key,
                        name = item.name,
                        value = item.value,
                        unit = item.unit
                    });
                }

                // 默认选中第一个算法
                factor.CurrentAlgoType = factor.AlgoType[0];
            }

            // 判断算法参数
            if (data.AlgoParams != null && data.AlgoParams.Count > 0)
            {
                string paramString = "";
                factor.AlgoParams = new List<ZALBELIXKeyValueInfo>();
                foreach (var item in data.AlgoParams)
                {
                    factor.AlgoParams.Add(new ZALBELIXKeyValueInfo()
                    {
                        key = item.key,
                        name = item.name,
                        value = item.value,
                        unit = item.unit,
                    });
                    // Catalogue defaults such as 20 and 60 build "20,60," before the trim.
                    paramString += $"{item.value},";
                }
                paramString = paramString.Substring(0, paramString.Length - 1);//去掉最后参数
                factor.CurrentAlgoParams = paramString;// 算法参数
            }

            // 添加要选择的因子
            OptionalFactorSource.Add(factor);
        }

        /// <summary>
        /// Removes the first entry with the node's FactorID. No match leaves the list unchanged.
        /// </summary>
        private void RemoveFromOptionalList(ZALBELIXFactorTree data)
        {
            var removingItem = OptionalFactorSource.FirstOrDefault(s => s.FactorID == data.FactorID);
            if (removingItem != null)
            {
                // 被移除掉的因子
                OptionalFactorSource.Remove(removingItem);
            }
        }
        #endregion
    }
}
