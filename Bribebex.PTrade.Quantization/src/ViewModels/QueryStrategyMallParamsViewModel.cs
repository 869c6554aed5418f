/*
 * Shows two lists of strategy-mall template parameters fetched from the API for the current
 * product: per-stock entries in ParamsInfos, which can be checked and deleted, and general entries
 * in CommonInfos, which are only displayed. OnOpened sets the modify flag from the stored trade
 * id, subscribes to the parameter and trade messages, and then refreshes. Both Refresh and the
 * parameter message go through UpdateModuleParams, which reloads one list or both depending on the
 * module it is given. The check commands keep IsSelectedAll in step with the per-row IsChecked
 * flags. Deletion calls the API once per checked row and then reloads the stock list.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Registered as a plugin under a contract name with the NonShared policy, so each MEF request
    /// gets a new instance.
    /// </summary>
    [Export("QueryStrategyMallParamsViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryStrategyMallParamsViewModel : QueryPlugin
    {
        /// <summary>
        /// Stock rows. A row's ID holds the entry's create_time, and that ID is the key passed to
        /// the delete call.
        /// </summary>
        public ObservableCollection<StrategyMallParamsData> ParamsInfos
        {
            get { return GetValue(() => ParamsInfos); }
            set { SetValue(() => ParamsInfos, value); }
        }

        /// <summary>
        /// General-parameter rows, one for each non-empty field of each returned common item. They
        /// are never checked or deleted here.
        /// </summary>
        public ObservableCollection<StrategyMallParamsData> CommonInfos
        {
            get { return GetValue(() => CommonInfos); }
            set { SetValue(() => CommonInfos, value); }
        }

        /// <summary>
        /// 选择全部
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }

        /// <summary>
        /// 是否可修改模板
        /// </summary>
        public bool IsCanModify
        {
            // Set to true only when no strategy-mall trade id is stored. Trade messages can change
            // it later.
            get { return GetValue(() => IsCanModify); }
            set { SetValue(() => IsCanModify, value); }
        }

        public QueryStrategyMallParamsViewModel()
        {
            // The code below clears and refills these collections rather than replacing them, so
            // they must exist before the first load.
            ParamsInfos = new ObservableCollection<StrategyMallParamsData>();
            CommonInfos = new ObservableCollection<StrategyMallParamsData>();
        }

        public override async void OnOpened()
        {
            IsCanModify = string.IsNullOrEmpty(QuantizationStatic.StrategyMallTradeId);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallParamsMessage>>().Subscribe(OnMessageHandle);
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Subscribe(OnTradeMessageHandle);
            // Refresh passes no module, so both lists are loaded.
            await Refresh();
        }

        protected override async Task Refresh()
        {
            // The query runs synchronously here. The one-millisecond delay only gives the method
            // an awaited step.
            UpdateModuleParams();
            await Task.Delay(1);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteCommand
        {
            get
            {
                // A new command object is built every time the property is read.
                return new DelegateCommand(OnDelete);
            }
        }

        public ICommand IsAllCheckedCommand
        {
            get { return new DelegateCommand<bool>(OnAllChecked); }
        }

        public ICommand IsCheckedCommand
        {
            get { return new DelegateCommand<bool>(OnChecked); }
        }

        #region 私有方法
        /// <summary>
        /// 删除
        /// </summary>
        private void OnDelete()
        {
            // This first pass only checks whether any row is checked, so an empty selection shows
            // the error without calling the API.
            var isCheckd = false;
            foreach (var item in ParamsInfos)
            {
                if (item.IsChecked)
                {
                    isCheckd = true;
                    break;
                }
            }
            if (isCheckd)
            {
                foreach (var item in ParamsInfos)
                {
                    if (item.IsChecked)
                    {
                        // Deletes by the create_time id. On the first nonzero ErrorNo it shows an
                        // error and stops, so later checked rows are skipped. Rows deleted before
                        // the failure stay deleted, and the list is still reloaded.
                        var rs = QuantizationStatic.GetApi().StrategyMallTemplateParamsDelete(QuantizationStatic.CurrentProductId, "个股", "策略", item.ID);
                        if (rs.ErrorNo != 0)
                        {
                            MessageBox.Error("删除失败。", "提示");
                            break;
                        }
                    }
                }
                // Reloads only the stock list and leaves CommonInfos untouched.
                UpdateModuleParams("个股");
            }
            else
            {
                MessageBox.Error("请选择删除的参数。", "提示");
            }
        }

        /// <summary>
        /// Copies the header checkbox's state onto every row.
        /// </summary>
        private void OnAllChecked(bool isChecked)
        {
            foreach (var item in ParamsInfos)
            {
                item.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// Receives a row's new state. Unchecking any row clears IsSelectedAll. Checking a row sets
        /// IsSelectedAll only if all rows are now checked. Example: with three rows, two checked,
        /// checking the third finds no mismatch and sets the flag; if one row is still unchecked,
        /// the loop returns early.
        /// </summary>
        private void OnChecked(bool isChecked)
        {
            if (!isChecked && IsSelectedAll != isChecked)
            {
                IsSelectedAll = isChecked;
            }
            if (isChecked && IsSelectedAll != isChecked)
            {
                foreach (var item in ParamsInfos)
                {
                    if (item.IsChecked != isChecked)
                    {
                        return;
                    }
                }
                IsSelectedAll = isChecked;
            }
        }

        /// <summary>
        /// 更新展示参数
        /// </summary>
        private void UpdateModuleParams(string module = "")
        {
            // An empty module reloads both lists, "个股" reloads only the stock list, and "通用"
            // reloads only the general list. Any other value reloads neither.
            string type = module;
            if (string.IsNullOrEmpty(type) || type == "个股")
            {
                // The header checkbox is reset because the rows it covered are being replaced.
                IsSelectedAll = false;
                ParamsInfos.Clear();
                // If the query fails, the list stays empty and no message is shown.
                var query = QuantizationStatic.GetApi().StrategyMallTemplateParamsQuery(QuantizationStatic.CurrentProductId, "个股", "策略", "");
                if (query.ErrorNo == 0)
                {
                    // 特殊处理个股参数 ParamsInfos
                    foreach (var item in query.Result.sm_params_list)
                    {
                        // Every returned item yields one row. Fields that come back empty leave
                        // the row's defaults in place.
                        var paramData = new StrategyMallParamsData();
                        // 特殊参数
                        if (!string.IsNullOrEmpty(item.create_time))
                        {
                            paramData.IsChecked = false;
                            paramData.ID = item.create_time;
                        }
                        if (!string.IsNullOrEmpty(item.stock))
                        {
                            paramData.ParamKey = "股票";
                            // Example: stock "A1" with name "B" is shown as "A1 || B".
                            paramData.ParamValue = item.stock + " || " + item.stock_name;
                        }
                        ParamsInfos.Add(paramData);
                    }
                }
            }
            
            type = module;
            if (string.IsNullOrEmpty(type) || type == "通用")
            {
                CommonInfos.Clear();
                var query = QuantizationStatic.GetApi().StrategyMallTemplateParamsQuery(QuantizationStatic.CurrentProductId, "通用", "策略", "");
                if (query.ErrorNo == 0)
                {
                    foreach (var item in query.Result.sm_common_list)
                    {
                        // Each non-empty field becomes its own key/value row, added in this field
                        // order. So an item with only net_size and retain set yields two rows.
                        if (!string.IsNullOrEmpty(item.net_size))
                        {
                            var paramData = new StrategyMallParamsData();
                            paramData.ParamKey = "净值大小";
                            paramData.ParamValue = item.net_size;
                            CommonInfos.Add(paramData);
                        }
                        if (!string.IsNullOrEmpty(item.net_num))
                        {
                            var paramData = new StrategyMallParamsData();
                            paramData.ParamKey = "净值数量";
                            paramData.ParamValue = item.net_num;
                            CommonInfos.Add(paramData);
                        }
                        if (!string.IsNullOrEmpty(item.bottom_size))
                        {
                            var paramData = new StrategyMallParamsData();
                            paramData.ParamKey = "底仓大小";
                            paramData.ParamValue = item.bottom_size;
                            CommonInfos.Add(paramData);
                        }
                        if (!string.IsNullOrEmpty(item.retain))
                        {
                            var paramData = new StrategyMallParamsData();
                            paramData.ParamKey = "保留参数";
                            paramData.ParamValue = item.retain;
                            CommonInfos.Add(paramData);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  所有消息处理
        /// </summary>
        /// <param name="obj"></param>
        private void OnMessageHandle(StrategyMallParamsMessage obj)
        {
            // The module named in the message selects which list reloads, following the rules in
            // UpdateModuleParams.
            UpdateModuleParams(obj.Module);
        }

        /// <summary>
        /// 模板产品下消息处理
        /// </summary>
        /// <param name="obj"></param>
        private void OnTradeMessageHandle(StrategyMallTradeMessage obj)
        {
            // History messages leave the flag unchanged. Otherwise, editing is allowed only when
            // the message carries no trade id.
            if (obj.IsHistory)
                return;
            if (string.IsNullOrEmpty(obj.TradeId))
            {
                IsCanModify = true;
            }
            else
            {
                IsCanModify = false;
            }
        }
        #endregion
    }
}
