/*
 * Drives a factor-picking panel in which three trees (valuation, quote, technical) are filled from
 * a JSON catalogue query, and checking a tree node adds an editable entry to OptionalFactorSource
 * while unchecking or deleting removes it. Each entry holds its own copies of the factor's
 * selection, algorithm-type, algorithm-object and parameter options, plus the chosen ones and
 * typed values. InitInterface runs QueryData, which builds the trees once and, given a saved id,
 * replays saved records by checking nodes and rebuilding entries. SaveInterface writes entries
 * back in the same string formats through WQuantModify. UpdateParam supplies the license ids the
 * queries and save use, so it comes first.
 */
using DevExpress.Xpf.Editors.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization.Models;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported by name as an IPlugin with NonShared creation, so MEF builds a separate instance
    /// for each import and every tree, entry list and flag here belongs to that one instance.
    /// </summary>
    [Export("WQuantTemplateViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WQuantTemplateViewModel : Plugin
    {
        /// <summary>
        /// 估值因子处理
        /// </summary>
        public ObservableCollection<WQuantFactorTree> ValuationTreeSource
        {
            // Holds top-level nodes only; a group root created in QueryData keeps the child
            // factors that share its factor_main in its Children list.
            get { return GetValue(() => ValuationTreeSource); }
            set { SetValue(() => ValuationTreeSource, value); }
        }

        /// <summary>
        /// 行情因子处理
        /// </summary>
        public ObservableCollection<WQuantFactorTree> QuoteTreeSource
        {
            get { return GetValue(() => QuoteTreeSource); }
            set { SetValue(() => QuoteTreeSource, value); }
        }

        /// <summary>
        /// 技术因子处理
        /// </summary>
        public ObservableCollection<WQuantFactorTree> TechTreeSource
        {
            get { return GetValue(() => TechTreeSource); }
            set { SetValue(() => TechTreeSource, value); }
        }

        /// <summary>
        /// 可选因子处理
        /// </summary>
        public ObservableCollection<WQuantFactorData> OptionalFactorSource
        {
            // One entry per checked factor node; DeleteOptionalData and DeleteCommand locate
            // entries and nodes again by FactorID and FactorMain, so these identifiers are what
            // ties the list back to the trees.
            get { return GetValue(() => OptionalFactorSource); }
            set { SetValue(() => OptionalFactorSource, value); }
        }

        /// <summary>
        /// 是否显示估值因子
        /// </summary>
        public bool IsShowValuation
        {
            // Starts true in the constructor; QueryData turns it off and moves SelectedIndex from
            // 0 to 1 when the loaded catalogue has no valuation factors.
            get { return GetValue(() => IsShowValuation); }
            set { SetValue(() => IsShowValuation, value); }
        }

        /// <summary>
        /// IsCheckedCommand
        /// </summary>
        public ICommand IsCheckedCommand
        {
            // Runs after a node's IsChecked has already changed, so the node's current state is
            // the new one; it keeps OptionalFactorSource and the parent and child checks
            // consistent with that state.
            get { return new DelegateCommand<WQuantFactorTree>(a =>
            {
                // A non-empty FactorID is a real factor with its own entry; an empty one is a
                // group root that QueryData synthesised to hold children sharing one factor_main,
                // and it has no entry of its own.
                if (a.FactorID != "")
                {
                    if (a.IsChecked)
                    {
                        //添加可选项数据集
                        AddOptionalData(a);
                    }
                    else
                    {
                        //删除可选项数据集
                        DeleteOptionalData(a);
                    }

                    // Only children differ from their FactorMain; standalone main factors have
                    // FactorID equal to FactorMain and no parent whose check needs syncing.
                    if (a.FactorID != a.FactorMain)
                    {
                        // The parent is searched among the top-level nodes of the tree picked by
                        // the child's FactorType.
                        var factorRoot = BindingFactorTreeSource(a.FactorType).FirstOrDefault(s => s.FactorMain == a.FactorMain);
                        if (factorRoot != null && factorRoot.IsChecked != a.IsChecked)
                        {
                            // When checking, the root is switched on only if every child is now
                            // checked; the loop also sees the clicked node, which is already true.
                            // Example: with three children, checking the second leaves the third
                            // false, so the command returns and the root stays unchecked; checking
                            // the third lets the loop finish and the root is set.
                            if (a.IsChecked)
                            {
                                foreach(var tmp in factorRoot.Children)
                                {
                                    if (tmp.IsChecked != a.IsChecked)
                                        return;
                                }
                            }

                            // Reached either on uncheck, where one unchecked child is enough to
                            // clear the root, or on check once all children agree.
                            factorRoot.IsChecked = a.IsChecked;
                        }
                    }
                }
                else
                {
                    // A group root was clicked: its new state is pushed to each child that
                    // differs, and that child's entry is added or removed; children already in the
                    // target state are skipped so no duplicate entry is added and no missing one
                    // is removed.
                    if (a.Children.Count > 0)
                    {
                        foreach (var tmp in a.Children)
                        {
                            if (tmp.IsChecked != a.IsChecked)
                            {
                                tmp.IsChecked = a.IsChecked;
                                if (a.IsChecked)
                                {
                                    //添加可选项数据集
                                    AddOptionalData(tmp);
                                }
                                else
                                {
                                    //删除可选项数据集
                                    DeleteOptionalData(tmp);
                                }
                            }
                        }
                    }
                }
            }); }
        }

        /// <summary>
        /// 删除因子
        /// </summary>
        public ICommand DeleteCommand
        {
            // Removes the entry first, then clears the matching tree check so the tree shows the
            // same selection as the list.
            get { return new DelegateCommand<WQuantFactorData>(a => 
            {
                OptionalFactorSource.Remove(a);

                var sourceTree = BindingFactorTreeSource(a.FactorType);
                // Main factors sit at the top level and are found by FactorID; a child is reached
                // through the root sharing its FactorMain, and that root is also cleared because
                // its children are no longer all checked.
                if (a.FactorMain == a.FactorID)
                {
                    var factorRoot = sourceTree.FirstOrDefault(s => s.FactorID == a.FactorID);
                    if (factorRoot != null)
                        factorRoot.IsChecked = false;
                }
                else
                {
                    var factorRoot = sourceTree.FirstOrDefault(s => s.FactorMain == a.FactorMain);
                    if (factorRoot != null && factorRoot.Children.Count > 0)
                    {
                        var factorChild = factorRoot.Children.FirstOrDefault(s => s.FactorID == a.FactorID);
                        if (factorChild != null)
                        {
                            factorChild.IsChecked = false;
                            if (factorRoot.IsChecked)
                                factorRoot.IsChecked = false;
                        }
                    }
                }
            }); }
        }

        /// <summary>
        /// SelectionTypeChanged
        /// </summary>
        public ICommand SelectionTypeChangedCommand
        {
            get
            {
                return new DelegateCommand<WQuantFactorData>(a => 
                {
                    // A null CurrentSelectionType or a number decimal.Parse cannot read ends in
                    // the catch, which shows the message instead of letting the exception leave
                    // the command; key and unit are written before parsing, so a failing parse
                    // keeps the new key with the earlier values.
                    try
                    {
                        if (a == null)
                            return;

                        // Nothing happens when the chosen key is already current, so rebinding the
                        // same option keeps the values the user typed.
                        if (a.CurrentSelectionKey == a.CurrentSelectionType.key)
                            return;

                        a.CurrentSelectionKey = a.CurrentSelectionType.key;
                        a.FactorUnit = a.CurrentSelectionType.unit;

                        // The option's value string decides the input form: empty means no value
                        // (IsSingleValue null), two comma-separated numbers mean a range, anything
                        // else is one number. Example: "10,20" gives FactorValue 10, FactorValue2
                        // 20 and IsSingleValue false; "15" gives FactorValue 15 and IsSingleValue
                        // true.
                        if (string.IsNullOrEmpty(a.CurrentSelectionType.value))
                            a.IsSingleValue = null;
                        else
                        {
                            var sArray = a.CurrentSelectionType.value.Split(',');
                            if (sArray.Length == 2)
                            {
                                a.IsSingleValue = false;
                                a.FactorValue = decimal.Parse(sArray[0]);
                                a.FactorValue2 = decimal.Parse(sArray[1]);
                            }
                            else
                            {
                                a.IsSingleValue = true;
                                a.FactorValue = decimal.Parse(a.CurrentSelectionType.value);
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        MessageBox.Error("执行异常！异常信息：" + ex.Message, "提示");
                    }
                }); 
            }
        }        

        /// <summary>
        /// UpdateFactorParamsCommand
        /// </summary>
        public ICommand UpdateFactorParamsCommand
        {
            get
            {
                return new DelegateCommand<WQuantFactorData>(a =>
                {
                    // Dialog rows are created in AlgoParams order, and the write-back below pairs
                    // rows with AlgoParams by index, so that order has to be kept.
                    WQuantFactorParamsViewModel ptvm = IoC.Get<WQuantFactorParamsViewModel>("WQuantFactorParamsViewModel");
                    ptvm.TitleName = a.FactorName + "参数设置";

                    if(a.AlgoParams != null && a.AlgoParams.Count > 0)
                    {
                        foreach(var tmp in a.AlgoParams)
                        {
                            ptvm.FactorParamsSource.Add(new WQuantFactorParamsData { ParamKey = tmp.key, ParamName = tmp.name, ParamValue = tmp.value });
                        }
                    }

                    // Values are copied back only when the dialog returns true and has rows; any
                    // other result leaves the entry untouched.
                    var result = base.WindowManager.ShowDialog(ptvm);
                    if (result == true && ptvm.FactorParamsSource.Count > 0)
                    {
                        string AlgoParams = "";
                        for (int i = ptvm.FactorParamsSource.Count, j = 0; j < i; j++)
                        {
                            a.AlgoParams[j].value = ptvm.FactorParamsSource[j].ParamValue;

                            AlgoParams += ptvm.FactorParamsSource[j].ParamValue + ",";
                        }

                        // Cuts the trailing comma. Example: row values 5 and 20 build "5,20," and
                        // end up as "5,20" in CurrentAlgoParams.
                        AlgoParams = AlgoParams.Substring(0, AlgoParams.Length - 1);

                        a.CurrentAlgoParams = AlgoParams;
                    }
                });
            }
        }

        /// <summary>
        /// 绑定因子树源
        /// </summary>
        private ObservableCollection<WQuantFactorTree> BindingFactorTreeSource(string type)
        {
            // Accepts either the Chinese or the English type name; an unknown type returns a fresh
            // empty collection bound to nothing, so nodes added to it are lost and lookups in it
            // return null.
            if (type == "估值" || type == "Valuation")
                return ValuationTreeSource;
            else if (type == "行情" || type == "Quote")
                return QuoteTreeSource;
            else if (type == "技术" || type == "Tech")
                return TechTreeSource;

            return new ObservableCollection<WQuantFactorTree>();
        }

        public WQuantTemplateViewModel()
        {
            // type matches the default of InitInterface; modelName stays empty until UpdateParam
            // supplies one.
            type = "notebook";
            modelName = "";

            // All collections exist from construction, because the commands and QueryData use them
            // without checking for null.
            ValuationTreeSource = new ObservableCollection<WQuantFactorTree>();
            QuoteTreeSource = new ObservableCollection<WQuantFactorTree>();
            TechTreeSource = new ObservableCollection<WQuantFactorTree>();
            OptionalFactorSource = new ObservableCollection<WQuantFactorData>();
            IsShowValuation = true;
            SelectedIndex = 0;
        }

        /// <summary>
        /// 查询初始化数据
        /// </summary>
        private void QueryData()
        {
            // IsIdle serves as a reentry guard: it is cleared here and set back only at the end of
            // the UI-thread callback, so a call made while a load is still pending returns at
            // once.
            if (!IsIdle)
                return;

            IsIdle = false;

            // Both API calls run on the calling thread; their results are applied later inside
            // Execute.OnUIThread, where the observable collections are changed.
            QuantizationApiResult<string> initResult = null;
            QuantizationApiResult<string> backResult = null;
            // The catalogue is fetched until it has been parsed once; on later calls the existing
            // trees are kept, and only the checks and entries are reset before saved data is
            // replayed on top.
            if (!isInitData)
            {
                //查询所有因子信息
                initResult = QuantizationStatic.GetApi().WQuantQuery(type, licenseId, strBackInfo);
            }
            else
            {
                //在重新加载数据前，将估值、行情、技术等TreeView选中数据清空
                ValuationTreeSource.ForEach(a => a.Children.ForEach(s => s.IsChecked = false));
                ValuationTreeSource.ForEach(a => a.IsChecked = false);
                QuoteTreeSource.ForEach(a => a.Children.ForEach(s => s.IsChecked = false));
                QuoteTreeSource.ForEach(a => a.IsChecked = false);
                TechTreeSource.ForEach(a => a.Children.ForEach(s => s.IsChecked = false));
                TechTreeSource.ForEach(a => a.IsChecked = false);

                //清空可选项数据集合中的数据
                OptionalFactorSource.Clear();
            }

            // Saved data is queried only when InitInterface received an id; this call passes
            // strLicenseId, while the catalogue query passes licenseId.
            if(!string.IsNullOrEmpty(strBackInfo))
                backResult = QuantizationStatic.GetApi().WQuantQuery(type, strLicenseId, strBackInfo);

            Execute.OnUIThread(() =>
            {
                // isInitData becomes true only after a successful catalogue result, so a failed
                // first query leaves it false and the next call asks again.
                if (!isInitData && initResult != null && initResult.ErrorNo == 0)
                {
                    isInitData = true;

                    //加载因子信息
                    var jsonInitResult = initResult.Result;
                    IEnumerable<WQuantFactorInit> enumInitInfo = JsonConvert.DeserializeObject<List<WQuantFactorInit>>(jsonInitResult);

                    foreach (var tmpInitInfo in enumInitInfo)
                    {
                        //绑定因子树源用于Tree展示
                        var factorTreeSource = BindingFactorTreeSource(tmpInitInfo.factor_type);
                        // Records whose factor equals factor_main become top-level nodes; the rest
                        // are grouped under a root for their factor_main, created the first time
                        // one appears. Example: records A (main A), B1 (main B), B2 (main B) yield
                        // top-level A and a root named B holding B1 and B2.
                        if (tmpInitInfo.factor == tmpInitInfo.factor_main)
                        {
                            //此处表示为主节点数据
                            factorTreeSource.Add(new WQuantFactorTree()
                            {
                                FactorID = tmpInitInfo.factor,
                                FactorMain = tmpInitInfo.factor_main,
                                FactorType = tmpInitInfo.factor_type,
                                AlgoParams = tmpInitInfo.algo_params,
                                AlgoType = tmpInitInfo.algo_type,
                                AlgoObject = tmpInitInfo.algo_object,
                                SelectionType = tmpInitInfo.selection_type,
                                FactorName = tmpInitInfo.name,
                                IsChecked = false
                            });
                        }
                        else
                        {
                            //查询当前树源集合中是否包含此数据
                            var factorTree = factorTreeSource.FirstOrDefault(a => a.FactorMain == tmpInitInfo.factor_main);
                            // The synthetic root gets an empty FactorID, no option lists and
                            // factor_main as its display name; IsCheckedCommand relies on that
                            // empty ID to treat it as a group.
                            if (factorTree == null)
                            {
                                //此处为子节点数据，构建数据格式，创建父节点，添加子节点
                                var factorRoot = new WQuantFactorTree()
                                {
                                    FactorID = "",
                                    FactorMain = tmpInitInfo.factor_main,
                                    FactorType = tmpInitInfo.factor_type,
                                    AlgoParams = null,
                                    AlgoType = null,
                                    AlgoObject = null,
                                    SelectionType = null,
                                    FactorName = tmpInitInfo.factor_main,
                                    IsChecked = false
                                };
                                factorRoot.Children.Add(new WQuantFactorTree()
                                {
                                    FactorID = tmpInitInfo.factor,
                                    FactorMain = tmpInitInfo.factor_main,
                                    FactorType = tmpInitInfo.factor_type,
                                    AlgoParams = tmpInitInfo.algo_params,
                                    AlgoType = tmpInitInfo.algo_type,
                                    AlgoObject = tmpInitInfo.algo_object,
                                    SelectionType = tmpInitInfo.selection_type,
                                    FactorName = tmpInitInfo.name,
                                    IsChecked = false
                                });

                                factorTreeSource.Add(factorRoot);
                            }
                            else
                            {
                                //直接添加到相应的父节点下面
                                factorTree.Children.Add(new WQuantFactorTree()
                                {
                                    FactorID = tmpInitInfo.factor,
                                    FactorMain = tmpInitInfo.factor_main,
                                    FactorType = tmpInitInfo.factor_type,
                                    AlgoParams = tmpInitInfo.algo_params,
                                    AlgoType = tmpInitInfo.algo_type,
                                    AlgoObject = tmpInitInfo.algo_object,
                                    SelectionType = tmpInitInfo.selection_type,
                                    FactorName = tmpInitInfo.name,
                                    IsChecked = false
                                });
                            }
                        }
                    }

                    //如果没有估值因子，则不显示估值因子，显示行情因子
                    if (ValuationTreeSource.Count <= 0)
                    {
                        // Without valuation factors the valuation tree is hidden and SelectedIndex
                        // points at 1 instead of 0.
                        IsShowValuation = false;
                        SelectedIndex = 1;
                    }
                }

                // Saved records are matched against existing nodes by the same main-or-child rule
                // used to build the trees; a record with no matching node is skipped.
                if(!string.IsNullOrEmpty(strBackInfo) && backResult != null && backResult.ErrorNo == 0)
                {
                    var jsonBackInfoResult = backResult.Result;
                    IEnumerable<WQuantFactorSaveInfo> enumSaveInfo = JsonConvert.DeserializeObject<List<WQuantFactorSaveInfo>>(jsonBackInfoResult);

                    foreach(var tmpSaveInfo in enumSaveInfo)
                    {
                        var factorTreeSource = BindingFactorTreeSource(tmpSaveInfo.factor_type);
                        if(tmpSaveInfo.factor_main == tmpSaveInfo.factor)
                        {
                            var factorTree = factorTreeSource.FirstOrDefault(a => a.FactorID == tmpSaveInfo.factor);
                            if(factorTree != null)
                                AddWQuantFactorBackInfo(tmpSaveInfo, factorTree);
                        }
                        else
                        {
                            var factorRoot = factorTreeSource.FirstOrDefault(a => a.FactorMain == tmpSaveInfo.factor_main);
                            if(factorRoot != null)
                            {
                                var factorTree = factorRoot.Children.FirstOrDefault(a => a.FactorID == tmpSaveInfo.factor);
                                if(factorTree != null)
                                {
                                    AddWQuantFactorBackInfo(tmpSaveInfo, factorTree);

                                    //如果子节点都选中
                                    if(factorRoot.Children.FirstOrDefault(a => a.IsChecked == false) == null)
                                        factorRoot.IsChecked = true;
                                }
                            }
                        }
                    }
                }

                IsIdle = true;
            });
        }

        /// <summary>
        /// 增加因子回显数据
        /// </summary>
        private void AddWQuantFactorBackInfo(WQuantFactorSaveInfo save, WQuantFactorTree init)
        {
            //回显数据按照Checkbox被选中同样规则添加到可选项数据中
            init.IsChecked = true;

            // Builds the entry the way AddOptionalData does, but the current options and values
            // come from the saved record instead of the first options; the node is checked
            // beforehand so the tree shows the restored selection.
            var temp = new WQuantFactorData()
            {
                FactorID = init.FactorID,
                FactorMain = init.FactorMain,
                FactorType = init.FactorType,
                FactorName = init.FactorName
            };

            if(init.SelectionType != null && init.SelectionType.Count > 0)
            {
                temp.SelectionType = new List<WQuantKeyValueInfo>();
                foreach(var tmp in init.SelectionType)
                {
                    temp.SelectionType.Add(new WQuantKeyValueInfo()
                    {
                        key = tmp.key,
                        name = tmp.name,
                        value = tmp.value,
                        unit = tmp.unit
                    });
                }

                // selection_type is stored as key:values, as SaveInterface writes it. Example:
                // "k1:10,20" selects option k1 and restores the range 10 to 20; "k1:" leaves
                // IsSingleValue null; a string that does not split into exactly two parts leaves
                // no current selection and no values.
                var arrayStr = save.selection_type.Split(':');
                if(arrayStr.Length == 2)
                {
                    // An unknown saved key leaves the current selection unset, but the values
                    // after the colon are still applied.
                    var selectionType = temp.SelectionType.FirstOrDefault(s => s.key == arrayStr[0]);
                    if(selectionType != null)
                    {
                        temp.CurrentSelectionType = selectionType;
                        temp.CurrentSelectionKey = selectionType.key;
                        temp.FactorUnit = temp.CurrentSelectionType.unit;
                    }

                    if(string.IsNullOrEmpty(arrayStr[1]))
                        temp.IsSingleValue = null;
                    else
                    {
                        var valueArray = arrayStr[1].Split(',');
                        if(valueArray.Length == 1)
                        {
                            temp.IsSingleValue = true;
                            temp.FactorValue = decimal.Parse(valueArray[0]);
                        }
                        else if(valueArray.Length == 2)
                        {
                            temp.IsSingleValue = false;
                            temp.FactorValue = decimal.Parse(valueArray[0]);
                            temp.FactorValue2 = decimal.Parse(valueArray[1]);
                        }
                    }
                }                    
            }

            if(init.AlgoType != null && init.AlgoType.Count > 0)
            {
                temp.AlgoType = new List<WQuantKeyValueInfo>();
                foreach(var tmp in init.AlgoType)
                {
                    temp.AlgoType.Add(new WQuantKeyValueInfo()
                    {
                        key = tmp.key,
                        name = tmp.name,
                        value = tmp.value,
                        unit = tmp.unit
                    });
                }

                // A saved key not among the options leaves CurrentAlgoType null, and SaveInterface
                // then writes an empty algo_type.
                temp.CurrentAlgoType = temp.AlgoType.FirstOrDefault(s => s.key == save.algo_type);
            }

            if(init.AlgoObject != null &&init.AlgoObject.Count > 0)
            {
                temp.AlgoObject = new List<WQuantKeyValueInfo>();
                foreach(var tmp in init.AlgoObject)
                {
                    temp.AlgoObject.Add(new WQuantKeyValueInfo()
                    {
                        key = tmp.key,
                        name = tmp.name,
                        value = tmp.value,
                        unit = tmp.unit
                    });
                }

                // Same matching as the algorithm type; no match leaves CurrentAlgoObject null.
                temp.CurrentAlgoObject = temp.AlgoObject.FirstOrDefault(s => s.key == save.algo_object);
            }

            if(init.AlgoParams != null && init.AlgoParams.Count > 0)
            {
                var currentAlgoParams = "";
                temp.AlgoParams = new List<WQuantKeyValueInfo>();
                // Saved parameters are used only when their count equals the catalogue's count;
                // otherwise AlgoParams stays an empty list and CurrentAlgoParams is not set. Each
                // item is key:value, and name and unit are taken from the catalogue entry with
                // that key. Example: "n:5,m:20" gives values 5 and 20 and CurrentAlgoParams
                // "5,20".
                if (!string.IsNullOrEmpty(save.algo_params))
                {
                    var tempArray = save.algo_params.Split(',');
                    if (tempArray.Length == init.AlgoParams.Count)
                    {
                        foreach (var temps in tempArray)
                        {
                            var tempKey = temps.Split(':')[0];
                            var tempValue = temps.Split(':')[1];
                            var tempIn = init.AlgoParams.FirstOrDefault(s => s.key == tempKey);
                            temp.AlgoParams.Add(new WQuantKeyValueInfo
                            {
                                key = tempKey,
                                name = tempIn.name,
                                value = tempValue,
                                unit = tempIn.unit
                            });
                            currentAlgoParams += tempValue + ",";
                        }

                        currentAlgoParams = currentAlgoParams.Substring(0, currentAlgoParams.Length - 1);

                        temp.CurrentAlgoParams = currentAlgoParams;
                    }
                }
            }

            OptionalFactorSource.Add(temp);
        }

        /// <summary>
        /// 添加可选项数据
        /// </summary>
        private void AddOptionalData(WQuantFactorTree data)
        {
            // Each option list is rebuilt from new WQuantKeyValueInfo objects, so editing the
            // entry's values does not change the tree node's lists; the first option of each list
            // becomes the current one.
            var temp = new WQuantFactorData()
            {
                FactorID = data.FactorID,
                FactorMain = data.FactorMain,
                FactorType = data.FactorType,
                FactorName = data.FactorName
            };

            if (data.SelectionType != null && data.SelectionType.Count > 0)
            {
                temp.SelectionType = new List<WQuantKeyValueInfo>();
                foreach (var tmp in data.SelectionType)
                {
                    temp.SelectionType.Add(new WQuantKeyValueInfo()
                    {
                        key = tmp.key,
                        name = tmp.name,
                        value = tmp.value,
                        unit = tmp.unit
                    });
                }

                // Runs the same command the view uses on a selection change, so key, unit and
                // value form are derived from the first option exactly as when a user picks it.
                temp.CurrentSelectionType = temp.SelectionType[0];
                SelectionTypeChangedCommand.Execute(temp);
            }

            if (data.AlgoType != null && data.AlgoType.Count > 0)
            {
                temp.AlgoType = new List<WQuantKeyValueInfo>();
                foreach (var tmp in data.AlgoType)
                {
                    temp.AlgoType.Add(new WQuantKeyValueInfo()
                    {
                        key = tmp.key,
                        name = tmp.name,
                        value = tmp.value,
                        unit = tmp.unit
                    });
                }

                temp.CurrentAlgoType = temp.AlgoType[0];
            }

            if (data.AlgoObject != null && data.AlgoObject.Count > 0)
            {
                temp.AlgoObject = new List<WQuantKeyValueInfo>();
                foreach (var tmp in data.AlgoObject)
                {
                    temp.AlgoObject.Add(new WQuantKeyValueInfo()
                    {
                        key = tmp.key,
                        name = tmp.name,
                        value = tmp.value,
                        unit = tmp.unit
                    });
                }

                temp.CurrentAlgoObject = temp.AlgoObject[0];
            }

            if (data.AlgoParams != null && data.AlgoParams.Count > 0)
            {
                var currentAlgoParams = "";
                temp.AlgoParams = new List<WQuantKeyValueInfo>();
                foreach (var tmp in data.AlgoParams)
                {
                    temp.AlgoParams.Add(new WQuantKeyValueInfo()
                    {
                        key = tmp.key,
                        name = tmp.name,
                        value = tmp.value,
                        unit = tmp.unit
                    });
                    // CurrentAlgoParams is the comma-joined default values; example: defaults 5
                    // and 20 give "5,20," trimmed below to "5,20".
                    currentAlgoParams += tmp.value + ",";
                }

                currentAlgoParams = currentAlgoParams.Substring(0, currentAlgoParams.Length - 1);

                temp.CurrentAlgoParams = currentAlgoParams;
            }

            OptionalFactorSource.Add(temp);
        }

        /// <summary>
        /// 删除可选项数据
        /// </summary>
        private void DeleteOptionalData(WQuantFactorTree data)
        {
            // Matches by FactorID only and removes the first hit; when no entry exists nothing
            // changes.
            var optionalData = OptionalFactorSource.FirstOrDefault(s => s.FactorID == data.FactorID);
            if (optionalData != null)
                OptionalFactorSource.Remove(optionalData);
        }

        public override void OnOpened()
        {
        }

        /// <summary>
        /// 接收传入参数
        /// </summary>
        public override void UpdateParam(object param)
        {
            // Expects a string array of license id, second license id and model name; any other
            // length keeps the values set earlier.
            string[] array = param as string[];
            if (array.Count() == 3)
            {
                licenseId = array[0];
                strLicenseId = array[1];
                modelName = array[2];
            }

            // A license id containing "sampleclient" switches the tree titles to bilingual names
            // with explanation text; otherwise Chinese titles are used and the explanations are
            // set to null.
            if (licenseId.Contains("sampleclient"))
            {
                ValuationTreeName = "估值因子(Valuation)";
                ValuationTreeExplain = "市盈率(PE)；市账率(PB)；市销率(PS)；市现率(PC)；市赎率(PR)；股息率(Dyr)；股价/净利润增长比(PEG)";
                QuoteTreeName = "行情因子(Quote)";
                QuoteTreeExplain = strCommExplain;
                TechTreeName = "技术因子(Tech)";
                TechTreeExplain = strCommExplain;
            }
            else
            {
                ValuationTreeName = "估值因子";
                ValuationTreeExplain = null;
                QuoteTreeName = "行情因子";
                QuoteTreeExplain = null;
                TechTreeName = "技术因子";
                TechTreeExplain = null;
            }
        }

        /// <summary>
        /// Set after the first successful catalogue load; decides whether QueryData fetches the
        /// catalogue or only resets checks and entries.
        /// </summary>
        private bool isInitData;
        /// <summary>
        /// Passed to the saved-data query and to WQuantModify in SaveInterface.
        /// </summary>
        private string strLicenseId;
        /// <summary>
        /// Passed to the catalogue query and tested in UpdateParam to choose the tree titles.
        /// </summary>
        private string licenseId;
        private string type;
        /// <summary>
        /// Id of the saved data to replay, set by InitInterface; when null or empty no saved-data
        /// query runs.
        /// </summary>
        private string strBackInfo;
        /// <summary>
        /// Named in the error text SaveInterface returns.
        /// </summary>
        private string modelName;
        /// <summary>
        /// Explanation text shared by the quote and tech trees.
        /// </summary>
        private const string strCommExplain = "年化收益(AnnRet)；年化波动(AnnVol)；夏普比率(SR)；下行偏差(DDavg)；最大回撤(MaxDD)；贝塔系数(Beta)";

        /// <summary>
        /// 估值树名称
        /// </summary>
        public string ValuationTreeName
        {
            get { return GetValue(() => ValuationTreeName); }
            set { SetValue(() => ValuationTreeName, value); }
        }

        /// <summary>
        /// 行情树名称
        /// </summary>
        public string QuoteTreeName
        {
            get { return GetValue(() => QuoteTreeName); }
            set { SetValue(() => QuoteTreeName, value); }
        }

        /// <summary>
        /// 技术树名称
        /// </summary>
        public string TechTreeName
        {
            get { return GetValue(() => TechTreeName); }
            set { SetValue(() => TechTreeName, value); }
        }

        /// <summary>
        /// 估值树备注
        /// </summary>
        public string ValuationTreeExplain
        {
            get { return GetValue(() => ValuationTreeExplain); }
            set { SetValue(() => ValuationTreeExplain, value); }
        }

        /// <summary>
        /// 行情树备注
        /// </summary>
        public string QuoteTreeExplain
        {
            get { return GetValue(() => QuoteTreeExplain); }
            set { SetValue(() => QuoteTreeExplain, value); }
        }

        /// <summary>
        /// 技术树备注
        /// </summary>
        public string TechTreeExplain
        {
            get { return GetValue(() => TechTreeExplain); }
            set { SetValue(() => TechTreeExplain, value); }
        }

        /// <summary>
        /// 选中项序列号
        /// </summary>
        public int SelectedIndex 
        {
            get { return GetValue(() => SelectedIndex); }
            set { SetValue(() => SelectedIndex, value); }
        }

        /// <summary>
        /// 初始化积木
        /// </summary>
        public void InitInterface(string id = null, string type = "notebook")
        {
            // Stores the saved-data id and query type before QueryData reads them; calling it
            // again reuses the catalogue already loaded and only replays saved data.
            strBackInfo = id;
            this.type = type;

            QueryData();
        }

        /// <summary>
        /// 保存积木
        /// </summary>
        public string SaveInterface()
        {
            // Each entry becomes one record in the formats AddWQuantFactorBackInfo reads back:
            // algo_params as key:value pairs joined by commas, selection_type as key:value or
            // key:low,high, and empty strings for a missing algorithm type or object.
            List<WQuantFactorSaveInfo> enumSaveInfo = new List<WQuantFactorSaveInfo>();
            foreach (var tmp in OptionalFactorSource)
            {
                var saveInfo = new WQuantFactorSaveInfo();
                saveInfo.factor = tmp.FactorID;
                saveInfo.factor_main = tmp.FactorMain;
                saveInfo.factor_type = tmp.FactorType;
                saveInfo.algo_params = "";
                if(tmp.AlgoParams != null && tmp.AlgoParams.Count > 0)
                {
                    foreach(var aTmp in tmp.AlgoParams)
                    {
                        saveInfo.algo_params += aTmp.key + ":" + aTmp.value + ",";
                    }
                    // Removes the trailing comma; example: parameters n=5 and m=20 build
                    // "n:5,m:20," and are stored as "n:5,m:20".
                    saveInfo.algo_params = saveInfo.algo_params.Substring(0, saveInfo.algo_params.Length - 1);
                }

                if(tmp.CurrentAlgoType == null)
                    saveInfo.algo_type = "";
                else saveInfo.algo_type = tmp.CurrentAlgoType.key;

                if(tmp.CurrentAlgoObject == null)
                    saveInfo.algo_object = "";
                else saveInfo.algo_object = tmp.CurrentAlgoObject.key;

                // The selection key and colon are always written; with IsSingleValue null nothing
                // follows. Example: key k1 with range 10 and 20 gives "k1:10,20", and a single
                // value 15 gives "k1:15".
                saveInfo.selection_type = tmp.CurrentSelectionType.key + ":";
                if (tmp.IsSingleValue == true)
                    saveInfo.selection_type += tmp.FactorValue;
                else if (tmp.IsSingleValue == false)
                    saveInfo.selection_type += tmp.FactorValue + "," + tmp.FactorValue2;

                enumSaveInfo.Add(saveInfo);
            }

            // All entries go out as one JSON array; with no entries an empty array is sent.
            string stringBackInfo = JsonConvert.SerializeObject(enumSaveInfo);
            var quantResult = QuantizationStatic.GetApi().WQuantModify(strLicenseId, stringBackInfo);
            // Returns an empty string on success, otherwise a message naming modelName and the
            // API's error text.
            if (quantResult.ErrorNo != 0)
                return string.Format("<WQuant>=》<{0}>执行保存失败！错误描述：{1}", modelName, quantResult.ErrorInfo);

            return "";
        }
    }
}
