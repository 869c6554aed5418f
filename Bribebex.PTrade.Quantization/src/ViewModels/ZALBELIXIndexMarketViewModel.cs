/*
 * Loads a list of exchanges with on/off flags for one index, page, department and range, shows
 * them as checkable rows, and writes the checked state back. UpdateParam stores the four incoming
 * strings, decides whether the action buttons show, and starts Query. Query and Save each require
 * IsIdle, clear it, and run the remote call on a background task whose finally block sets IsIdle
 * again, so at most one load or save runs at a time. The per-row and select-all commands keep
 * IsSelectedAll in step with the rows.
 */
using System;
using System.Windows.Input;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a separate instance for each import, so each opened view keeps
    /// its own parameters and rows.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ZALBELIXIndexMarketViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IPlugin))]
    public class ZALBELIXIndexMarketViewModel : Plugin
    {
        /// <summary>
        /// These four values stay empty until UpdateParam receives a four-element array; the query
        /// sends all four, the save sends only the page name.
        /// </summary>
        private string currentPageName;
        private string currentIndexCode;
        private string DepartmentId;
        private string RangeType;

        public ZALBELIXIndexMarketViewModel()
        {
            currentPageName = "";
            currentIndexCode = "";
            DepartmentId = "";
            RangeType = "";
        }

        public override void OnOpened()
        {
        }

        /// <summary>
        /// Expects a string array in the order index code, page name, department id, range type; an
        /// array of any other length leaves the state unchanged and starts no query.
        /// </summary>
        public override void UpdateParam(object param)
        {
            var strs = param as string[];
            if (strs.Length == 4)
            {
                currentIndexCode = strs[0];
                currentPageName = strs[1];
                DepartmentId = strs[2];
                RangeType = strs[3];

                // The reset and save buttons are shown only for the CommonSetting and BackTest
                // pages.
                if (currentPageName == "CommonSetting" || currentPageName == "BackTest")
                {
                    IsShowButton = true;
                }
                else
                {
                    IsShowButton = false;
                }

                Query();
            }
        }

        /// <summary>
        /// 查询策略市场各大交易所
        /// </summary>
        private void Query()
        {
            // A call made while a load or save is running is dropped, not queued.
            if (!IsIdle)
                return;

            IsIdle = false;
            InfoPrompt = "";

            // The catch restores IsIdle only when the task cannot be started; once it starts,
            // QueryAction's finally block restores it.
            try
            {
                Task.Run(new Action(this.QueryAction));
            }
            catch (Exception e)
            {
                InfoPrompt = e.Message;
                IsIdle = true;
            }
        }

        private void Save()
        {
            // Shares the IsIdle flag with Query, so a save cannot start during a load and the
            // reverse.
            if (!IsIdle)
                return;

            IsIdle = false;

            try
            {
                Task.Run(new Action(this.SaveAction));
            }
            catch (Exception e)
            {
                MessageBox.Error(e.Message, "提示");
                IsIdle = true;
            }
        }

        public string InfoPrompt
        {
            get { return GetValue<string>(() => InfoPrompt); }
            set { SetValue<string>(() => InfoPrompt, value); }
        }

        public ObservableCollection<MarketData> MarketSource
        {
            get { return GetValue<ObservableCollection<MarketData>>(() => MarketSource); }
            set { SetValue<ObservableCollection<MarketData>>(() => MarketSource, value); }
        }

        public bool IsSelectedAll
        {
            get { return GetValue<bool>(() => IsSelectedAll); }
            set { SetValue<bool>(() => IsSelectedAll, value); }
        }

        public bool IsShowButton
        {
            get { return GetValue<bool>(() => IsShowButton); }
            set { SetValue<bool>(() => IsShowButton, value); }
        }

        public ICommand ResetCommand
        {
            get
            {
                // Each read of the property builds a new command around the same method.
                return new DelegateCommand(new Action(Reset));
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new DelegateCommand(new Action(Save));
            }
        }

        public ICommand IsCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(new Action<bool>(IsChecked));
            }
        }

        public ICommand IsAllCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(new Action<bool>(IsAllChecked));
            }
        }

        private void Reset()
        {
            // On confirmation the rows are reloaded from the server, discarding any unsaved check
            // changes.
            var res = MessageBox.Confirm("重置将覆盖策略最原始的设置数据，确认继续？", "重置确认");
            if (res == MessageBoxResult.No)
                return;

            Query();
        }

        /// <summary>
        /// Receives the new state of one row. Unchecking a row clears IsSelectedAll; checking a row
        /// sets it only when every row is checked, returning at the first unchecked one. For
        /// example, with three rows of which two are checked, checking the third finds all checked
        /// and sets IsSelectedAll to true.
        /// </summary>
        private void IsChecked(bool isChecked)
        {
            if (!isChecked && IsSelectedAll != isChecked)
            {
                IsSelectedAll = isChecked;
            }
            else if (isChecked && IsSelectedAll != isChecked)
            {
                foreach(var market in MarketSource)
                {
                    if(!market.IsChecked)
                    {
                        return;
                    }
                }
                IsSelectedAll = isChecked;
            }
        }

        private void IsAllChecked(bool isChecked)
        {
            // MarketSource stays null until a query succeeds.
            if (MarketSource == null)
                return;

            foreach (var market in MarketSource)
            {
                market.IsChecked = isChecked;
            }
        }

        private void QueryAction()
        {
            try
            {
            // The department id is sent under the key targetKey and the range type under
            // rangeType.
            var Params = new List<KeyValuePair<string, string>>() 
            {
                new KeyValuePair<string, string>("targetKey", DepartmentId),
                new KeyValuePair<string, string>("rangeType", RangeType),
            };

            var queryResult = QuantizationStatic.GetApi().TradeTemplateParamsQuery("zalbelix_common_exchange_factor",
                currentIndexCode, currentPageName, Params, null);
            // A nonzero error number or a missing list shows ErrorInfo in InfoPrompt and keeps the
            // rows already shown.
            if (queryResult.ErrorNo == 0 && queryResult.Result != null && queryResult.Result.zalbelix_common_exchange_factor != null)
            {
                // A new collection replaces the old one rather than clearing it.
                MarketSource = new ObservableCollection<MarketData>();
                var isAllCheck = true;
                foreach (var MarketInfo in queryResult.Result.zalbelix_common_exchange_factor)
                {
                    // Only the value "1" counts as checked; for an empty list isAllCheck stays
                    // true.
                    var isCheck = MarketInfo.value == "1" ? true : false;
                    if(!isCheck)
                    {
                        isAllCheck = false;
                    }
                    MarketSource.Add(new MarketData(isCheck, MarketInfo.key, MarketInfo.name));
                }
                IsSelectedAll = isAllCheck;
            }
            else
            {
                InfoPrompt = queryResult.ErrorInfo;
            }
            }
            finally
            {
                // Runs after success, failure or an exception, so the view always becomes idle
                // again.
                IsIdle = true;
            }
        }

        private void SaveAction()
        {
            try
            {
            // With no rows loaded nothing is sent, but IsIdle is still released.
            if(MarketSource != null)
            {
                IList<Bribebex.PTrade.Quantization.HttpRequest.ZALBELIXKeyValueInfo> MarketParams = new List<Bribebex.PTrade.Quantization.HttpRequest.ZALBELIXKeyValueInfo>();
                foreach (var market in MarketSource)
                {
                    // Uses the same encoding the query reads: "1" for checked, "0" for unchecked,
                    // with an empty unit.
                    MarketParams.Add(new Bribebex.PTrade.Quantization.HttpRequest.ZALBELIXKeyValueInfo()
                    {
                        key = market.MarketID,
                        name = market.MarketName,
                        value = market.IsChecked ? "1" : "0",
                        unit = ""
                    });
                }

                //序列化
                var MarketValue = Newtonsoft.Json.JsonConvert.SerializeObject(MarketParams);
                // The whole list is sent as one JSON string under targetValue, keyed by the page
                // name.
                var SaveParams = new List<KeyValuePair<string, string>>() 
                { 
                    new KeyValuePair<string, string>("targetValue", MarketValue)
                };

                var saveResult = QuantizationStatic.GetApi().TradeTemplateParamsAdd("zalbelix_common_exchange_factor",
                    currentPageName, SaveParams);
                // The outcome is reported in a message box.
                if (saveResult.ErrorNo != 0)
                {
                    MessageBox.Error(saveResult.ErrorInfo, "提示");
                }
                else
                {
                    MessageBox.Success("保存成功!", "操作成功");
                }
            }
            }
            finally
            {
                IsIdle = true;
            }
        }
    }
}
