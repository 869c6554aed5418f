/*
 * A view model for the stock-filter step of a quantization setup: it holds the ST, HALT and
 * DELISTING choices and the checkable index and market lists, and it loads and saves them through
 * the quantization API. UpdateParam must run first, because it resolves the three child plugins
 * (select template, sort template, quotation option) that InitInterface and SaveInterface go on to
 * use. InitInterface records the id and type, reads the stored JSON into the properties and then
 * initialises each child. SaveInterface turns the properties back into the same JSON shape, saves
 * it, and joins its own error text with the children's results. The checkbox commands keep each
 * "select all" flag in step with its list.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Newtonsoft.Json;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using Action = System.Action;
using ICommand = System.Windows.Input.ICommand;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported as an IPlugin under this contract name, with NonShared creation, so MEF builds a
    /// new instance for each request.
    /// </summary>
    [Export("WQuantFilterStockViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WQuantFilterStockViewModel : Plugin
    {
        /// <summary>
        /// Set by InitInterface and passed to the WQuantQuery call in DoInitInterface to pick the
        /// stored record; it stays null until InitInterface runs.
        /// </summary>
        private string WQuantId;
        private string WQuantTypeFlag;

        /// <summary>
        /// 构造函数
        /// </summary>
        public WQuantFilterStockViewModel()
        {
            // Matches the default type parameter of InitInterface, so the flag has the same value
            // before and after an InitInterface call that omits the type.
            WQuantTypeFlag = "notebook";

            // The current values start at the Value of the first combo entry, so each combo opens
            // on its "not selected" item.
            CurSTStatus = Consts.STR_NO_SELECTED;
            CurHALT = Consts.STR_NO_SELECTED;
            CurDELISTING = Consts.STR_NO_SELECTED;

            IndexSource = new ObservableCollection<WQuantKvnData>();
            MarketSource = new ObservableCollection<WQuantKvnData>();
        }

        public override void OnOpened()
        {

        }

        /// <summary>
        /// 更新插件
        /// </summary>
        /// <param name="param">参数</param>
        public override void UpdateParam(object param)
        {
            // The param argument is ignored. Each child gets a string array of constants through
            // its own UpdateParam, and the properties stay null until this method runs.
            WQuantSelectTemplatePlugin = IoC.Get<WQuantTemplateViewModel>(Consts.STR_PLUGIN_WQUANT_SELECT_TEMPLATE_EXPORT);
            string[] nameSelect = new string[] { Consts.STR_QUANT_TEMPLATE_SELECT_TITLE, Consts.STR_QUANT_TEMPLATE_SELECT_FILE_FORMAT, Consts.STR_QUANT_TEMPLATE_SELECT_DATA_PATH };
            WQuantSelectTemplatePlugin.UpdateParam(nameSelect);

            WQuantSortTemplatePlugin = IoC.Get<WQuantTemplateViewModel>(Consts.STR_PLUGIN_WQUANT_SELECT_TEMPLATE_EXPORT);
            string[] nameSort = new string[] { Consts.STR_QUANT_TEMPLATE_SORT_TITLE, Consts.STR_QUANT_TEMPLATE_SORT_FILE_FORMAT, Consts.STR_QUANT_TEMPLATE_SORT_DATA_PATH };
            WQuantSortTemplatePlugin.UpdateParam(nameSort);

            WQuantOptionStockPlugin = IoC.Get<WQuantOptionStockViewModel>(Consts.STR_PLUGIN_WQUANT_OPTIONSTOCK_EXPORT);
            string[] nameOption = new string[] { Consts.STR_QUANT_TEMPLATE_QUOTATION_SOURCE };
            WQuantOptionStockPlugin.UpdateParam(nameOption);
        }

        #region 属性

        /// <summary>
        /// 状态列表
        /// </summary>
        public List<QuantizationKeyValue> ComboxSTStatus
        {
            get
            {
                // A new list is built on every get, so bindings get fresh instances and nothing
                // here keeps the list between reads.
                return new List<QuantizationKeyValue>
                {
                    new QuantizationKeyValue
                    {
                        Key = Consts.STR_COMBOX_NO_SELECTED,
                        Value = Consts.STR_NO_SELECTED
                    },
                    new QuantizationKeyValue
                    {
                        Key = Consts.STR_COMBOX_NO,
                        Value = Consts.STR_COMBOX_YES
                    },
                    new QuantizationKeyValue
                    {
                        Key = Consts.STR_COMBOX_YES_KEY,
                        Value = Consts.STR_COMBOX_YES_VALUE
                    },
                };
            }
        }

        /// <summary>
        /// 当前状态
        /// </summary>
        public string CurSTStatus
        {
            get { return GetValue(() => CurSTStatus); }
            set { SetValue(() => CurSTStatus, value); }
        }

        /// <summary>
        /// 状态列表
        /// </summary>
        public List<QuantizationKeyValue> ComboxHALT
        {
            get
            {
                return new List<QuantizationKeyValue>
                {
                    new QuantizationKeyValue
                    {
                        Key = Consts.STR_COMBOX_NO_SELECTED,
                        Value = Consts.STR_NO_SELECTED
                    }
                };
            }
        }

        /// <summary>
        /// 当前状态
        /// </summary>
        public string CurHALT
        {
            get { return GetValue(() => CurHALT); }
            set { SetValue(() => CurHALT, value); }
        }

        /// <summary>
        /// 状态列表
        /// </summary>
        public List<QuantizationKeyValue> ComboxDELISTING
        {
            get
            {
                return new List<QuantizationKeyValue>
                {
                    new QuantizationKeyValue
                    {
                        Key = Consts.STR_COMBOX_NO_SELECTED,
                        Value = Consts.STR_NO_SELECTED
                    }
                };
            }
        }

        /// <summary>
        /// 当前状态
        /// </summary>
        public string CurDELISTING
        {
            get { return GetValue(() => CurDELISTING); }
            set { SetValue(() => CurDELISTING, value); }
        }

        /// <summary>
        /// 指数范围列表
        /// </summary>
        public ObservableCollection<WQuantKvnData> IndexSource
        {
            get { return GetValue(() => IndexSource); }
            set
            {
                SetValue(() => IndexSource, value);
            }
        }


        /// <summary>
        /// 市场范围范围列表
        /// </summary>
        public ObservableCollection<WQuantKvnData> MarketSource
        {
            get { return GetValue(() => MarketSource); }
            set
            {
                SetValue(() => MarketSource, value);
            }
        }

        /// <summary>
        /// 指数范围全选[全选按钮]
        /// </summary>
        public bool IsSelectedAllIndex
        {
            get { return GetValue(() => IsSelectedAllIndex); }
            set { SetValue(() => IsSelectedAllIndex, value); }
        }

        /// <summary>
        /// 市场范围全选[全选按钮]
        /// </summary>
        public bool IsSelectedAllMarket
        {
            get { return GetValue(() => IsSelectedAllMarket); }
            set { SetValue(() => IsSelectedAllMarket, value); }
        }

        /// <summary>
        /// 指数筛选选股插件
        /// </summary>
        public WQuantTemplateViewModel WQuantSelectTemplatePlugin
        {
            get { return GetValue(() => WQuantSelectTemplatePlugin); }
            set { SetValue(() => WQuantSelectTemplatePlugin, value); }
        }

        /// <summary>
        /// 排序插件
        /// </summary>
        public WQuantTemplateViewModel WQuantSortTemplatePlugin
        {
            get { return GetValue(() => WQuantSortTemplatePlugin); }
            set { SetValue(() => WQuantSortTemplatePlugin, value); }
        }

        /// <summary>
        /// 行情源插件
        /// </summary>
        public WQuantOptionStockViewModel WQuantOptionStockPlugin
        {
            get { return GetValue(() => WQuantOptionStockPlugin); }
            set { SetValue(() => WQuantOptionStockPlugin, value); }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 每项选择 CheckBox 命令
        /// </summary>
        public ICommand IndexCheckedCommand
        {
            // Every get creates a new DelegateCommand, so the command holds no state of its own;
            // the bool argument is the new checked state sent by the view.
            get { return new DelegateCommand<bool>(IndexItemChecked); }
        }

        /// <summary>
        /// 全选选择 CheckBox 命令
        /// </summary>
        public ICommand IndexAllCheckedCommand
        {
            get { return new DelegateCommand<bool>(IndexAllItemChecked); }
        }

        /// <summary>
        /// 每项市场范围选择 CheckBox 命令
        /// </summary>
        public ICommand MarketCheckedCommand
        {
            get { return new DelegateCommand<bool>(MarketItemChecked); }
        }

        /// <summary>
        /// 全选市场范围选择 CheckBox 命令
        /// </summary>
        public ICommand MarketAllCheckedCommand
        {
            get { return new DelegateCommand<bool>( MarketAllItemChecked); }
        }

        /// <summary>
        /// 选中命令
        /// </summary>
        public ICommand ChooseCommand
        {
            get { return new DelegateCommand(DoChooseCommand); }
        }

        /// <summary>
        /// 下一步命令
        /// </summary>
        public ICommand NextCommand
        {
            get { return new DelegateCommand(DoNextCommand); }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 每项 CheckBox指数范围
        /// </summary>
        private void IndexItemChecked(bool a)
        {
            //全选按钮从选中到非选中
            if (!a && IsSelectedAllIndex != a)
            {
                // Unchecking any single item clears "select all", and no scan is needed because
                // one unchecked item is enough to make it false.
                IsSelectedAllIndex = a;
            }
            //全选按钮从非选中到选中
            else if (a && IsSelectedAllIndex != a)
            {
                // The scan reads every item's IsChecked, including the one just clicked, so that
                // item's binding must update it before this command runs or the loop returns
                // early. Example: with three items where two are already checked, checking the
                // third finds none unchecked and sets the flag to true.
                foreach (var  q in IndexSource)
                {
                    if (!q.IsChecked)
                    {
                        return;
                    }
                }
                IsSelectedAllIndex = a;
            }
        }

        /// <summary>
        /// 全部 CheckBox指数范围
        /// </summary>
        private void IndexAllItemChecked(bool a)
        {
            // Only the items are changed here; IsSelectedAllIndex itself is not written, so it is
            // left to the view's binding of the select-all box.
            if (IndexSource == null)
            {
                return;
            }

            foreach (var t in IndexSource)
            {
                t.IsChecked = a;
            }
        }

        /// <summary>
        /// 每项 CheckBox市场范围
        /// </summary>
        private void MarketItemChecked(bool a)
        {
            //全选按钮从选中到非选中
            if (!a && IsSelectedAllMarket != a)
            {
                // Same rule as for the index list: one unchecked market item clears the select-all
                // flag at once.
                IsSelectedAllMarket = a;
            }
            //全选按钮从非选中到选中
            else if (a && IsSelectedAllMarket != a)
            {
                // Returns on the first unchecked market item; the flag becomes true only when
                // every item, the clicked one included, reads as checked.
                foreach (var q in MarketSource)
                {
                    if (!q.IsChecked)
                    {
                        return;
                    }
                }
                IsSelectedAllMarket = a;
            }
        }

        /// <summary>
        /// 全部 CheckBox市场范围
        /// </summary>
        private void MarketAllItemChecked(bool a)
        {
            if (MarketSource == null)
            {
                return;
            }

            // Pushes the select-all state onto every market item; a null list is skipped by the
            // guard above.
            foreach (var t in MarketSource)
            {
                t.IsChecked = a;
            }
        }

        /// <summary>
        /// 选中命令
        /// </summary>
        private void DoChooseCommand()
        {
            MessageBoxResult buttonResult = MessageBox.Confirm(Consts.STR_QUANT_MSGBOX_CONTENT_NEXT_MSG, Consts.STR_INFO);
            // Only an explicit No stops the step; any other result from the confirm box goes on to
            // publish the message.
            if (buttonResult == MessageBoxResult.No)
            {
                return;
            }

            WQuantMessage msgEvt = new WQuantMessage {Type = Consts.STR_MSG_NEXT, Id = Consts.STR_QUANT_MSG_ID_FILTERSTOCK};
            // The step is moved on by publishing a WQuantMessage on the event aggregator, not by a
            // direct call, so whatever subscribes to PubSubEvent of WQuantMessage decides what
            // happens next.
            EventAggregator.GetEvent<PubSubEvent<WQuantMessage>>().Publish(msgEvt);
        }

        /// <summary>
        /// 下一步命令
        /// </summary>
        private void DoNextCommand()
        {
            // Publishes a tab-item message. It asks for no confirmation and saves nothing, unlike
            // DoChooseCommand.
            WQuantMessage msgEvt = new WQuantMessage { Type = Consts.STR_QUANT_MSG_TYPE_TAB_ITEM, Id = Consts.STR_COMBOX_YES };
            EventAggregator.GetEvent<PubSubEvent<WQuantMessage>>().Publish(msgEvt);
        }

        /// <summary>
        /// 初始化筛选界面
        /// </summary>
        private void DoInitInterface()
        {
            QuantizationApiResult<string> result = QuantizationStatic.GetApi().WQuantQuery(WQuantTypeFlag, Consts.STR_QUANT_CONFIG_NAME_FILTERSTOCK, WQuantId);
            // Any non-zero ErrorNo resets the three combos to "not selected" and empties both
            // lists; the two select-all flags keep their previous values.
            if (result.ErrorNo != 0)
            {
                CurSTStatus = Consts.STR_NO_SELECTED;
                CurHALT = Consts.STR_NO_SELECTED;
                CurDELISTING = Consts.STR_NO_SELECTED;

                IndexSource.Clear();
                MarketSource.Clear();
            }
            else
            {
                // If deserialization gives null, nothing changes. A section missing from the JSON
                // (status, index or market) leaves that part of the view as it was before.
                WQuantFilterParamsInfo filterParamsInfo = JsonConvert.DeserializeObject<WQuantFilterParamsInfo>(result.Result);
                if (filterParamsInfo != null)
                {
                    if (filterParamsInfo.status != null)
                    {
                        // These values are copied as stored, with no check against the combo
                        // entries, so a null or unknown value stays as it is.
                        CurSTStatus = filterParamsInfo.status.ST;
                        CurHALT = filterParamsInfo.status.HALT;
                        CurDELISTING = filterParamsInfo.status.DELISTING;
                    }

                    if (filterParamsInfo.index != null)
                    {
                        IndexSource.Clear();
                        foreach (var item in filterParamsInfo.index)
                        {
                            // An item is checked only when its stored value equals STR_COMBOX_YES;
                            // any other value, null included, loads as unchecked. This mirrors
                            // SaveInterface, which writes STR_COMBOX_YES or STR_NO_SELECTED.
                            var src = new WQuantKvnData(item.value == Consts.STR_COMBOX_YES ? true : false, item.key, item.name);
                            IndexSource.Add(src);
                        }

                        // True when no unchecked item exists, so an empty list also gives true.
                        // Example: values YES, YES, NO give false, and YES, YES give true.
                        IsSelectedAllIndex = IndexSource.FirstOrDefault(s => s.IsChecked == false) == null;
                    }

                    if (filterParamsInfo.market != null)
                    {
                        // The flag is cleared before the list is rebuilt and then worked out again
                        // from the loaded items, by the same "no unchecked item" rule as for the
                        // index list.
                        IsSelectedAllMarket = false;
                        MarketSource.Clear();
                        foreach (var item in filterParamsInfo.market)
                        {
                            var src = new WQuantKvnData(item.value == Consts.STR_COMBOX_YES ? true : false, item.key, item.name);
                            MarketSource.Add(src);
                        }

                        IsSelectedAllMarket = MarketSource.FirstOrDefault(s => s.IsChecked == false) == null;
                    }
                }
            }

        }

        /// <summary>
        /// 初始化选股界面
        /// </summary>
        /// <param name="type">当前类型</param>
        public void InitInterface(string id = null, string type = "notebook")
        {
            // The id and type are stored before DoInitInterface, because its query reads these
            // fields.
            WQuantId = id;
            WQuantTypeFlag = type;

            DoInitInterface();
            // Each child is initialised after this step's own data has loaded. They are null
            // unless UpdateParam has run, and in that case these calls throw.
            WQuantSelectTemplatePlugin.InitInterface(id, WQuantTypeFlag);
            WQuantSortTemplatePlugin.InitInterface(id, WQuantTypeFlag);
            WQuantOptionStockPlugin.InitInterface(id, WQuantTypeFlag);
        }


        /// <summary>
        /// 保存步骤
        /// </summary>
        /// <returns>错误信息</returns>
        public string SaveInterface(string flag = "false")
        {
            // Starts empty and receives this step's save error only when WQuantModify reports a
            // non-zero ErrorNo.
            var msg = "";
            WQuantFilterParamsInfo filterParamsInfo = new WQuantFilterParamsInfo();
            filterParamsInfo.status = new WQuantStatusInfo();
            filterParamsInfo.status.ST = CurSTStatus;
            filterParamsInfo.status.HALT = CurHALT;
            filterParamsInfo.status.DELISTING = CurDELISTING;
            filterParamsInfo.index = new List<WQuantKvnInfo>();
            // The caller's flag string is stored unchanged in security_filter_flag; it defaults to
            // "false".
            filterParamsInfo.security_filter_flag = flag;
            foreach (var item in IndexSource)
            {
                // Checked items are written as STR_COMBOX_YES and unchecked items as
                // STR_NO_SELECTED, so loading the record again restores the same checked states.
                filterParamsInfo.index.Add(new WQuantKvnInfo() { key = item.WQuantKey, name = item.WQuantName, value = item.IsChecked ? Consts.STR_COMBOX_YES : Consts.STR_NO_SELECTED });
            }

            filterParamsInfo.market = new List<WQuantKvnInfo>();
            foreach (var item in MarketSource)
            {
                filterParamsInfo.market.Add(new WQuantKvnInfo() { key = item.WQuantKey, name = item.WQuantName, value = item.IsChecked ? Consts.STR_COMBOX_YES : Consts.STR_NO_SELECTED });
            }

            var value = JsonConvert.SerializeObject(filterParamsInfo);
            // The whole record is serialized with Json.NET and saved under the filter-stock config
            // name.
            QuantizationApiResult result = QuantizationStatic.GetApi().WQuantModify(Consts.STR_QUANT_CONFIG_NAME_FILTERSTOCK, value);
            if (result.ErrorNo != 0)
            {
                msg = string.Format(Consts.STR_QUANT_MSGBOX_CONTENT_SAVE_ERROR, result.ErrorInfo);
            }

            // Each child is saved even when this step's save has failed. The text returned is this
            // step's error followed by the child results, in the order select, sort, option.
            msg += WQuantSelectTemplatePlugin.SaveInterface();
            msg += WQuantSortTemplatePlugin.SaveInterface();
            msg += WQuantOptionStockPlugin.SaveInterface();
            return msg;
        }
        #endregion


    }
}
