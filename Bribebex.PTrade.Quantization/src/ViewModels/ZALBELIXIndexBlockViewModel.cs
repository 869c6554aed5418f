/*
 * Shows a market selection list that is loaded from and saved to a server template parameter.
 * UpdateParam receives three strings: the second names the parameter type, the third names the
 * field that stores the list, and the first decides whether the buttons are shown. It then starts
 * LoadPageInfo on a worker through Task.Run. LoadPageInfo fills MarketSource with MarketData items
 * and sets IsSelectedAll. The item and "all" commands keep IsSelectedAll and the items consistent,
 * Reset reloads after a confirmation, and Save sends the list back as JSON under FieldName. The
 * base-class IsIdle flag runs loads and saves one at a time: each start is dropped unless IsIdle
 * is true, sets it to false, and the worker sets it back to true when done.
 */
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 市场选择
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("ZALBELIXIndexBlockViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IPlugin))]
    public class ZALBELIXIndexBlockViewModel : Bribebex.PTrade.Core.Plugin
    {
        /// <summary>
        /// 参数标识
        /// </summary>
        private string TypeName;

        /// <summary>
        /// 储存字段
        /// </summary>
        private string FieldName;

        /// <summary>
        /// Both keys start empty and are set only by UpdateParam.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ZALBELIXIndexBlockViewModel()
        {
            LCrt8BD0K9XB90DJ36.vZePcngeBOFrSE4cl8.xIpDekLzXcMuN();
            TypeName = string.Empty;
            FieldName = string.Empty;
        }

        /// <summary>
        /// Opening loads nothing; data is fetched only once UpdateParam receives a valid array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void UpdateParam(object param)
        {
            // A value that is not a string array, or an array whose length is not 3, is ignored
            // and leaves the current state and list unchanged.
            string[] paramArr = param as string[];
            if (paramArr != null && paramArr.Length == 3)
            {
                TypeName = paramArr[1];
                FieldName = paramArr[2];

                // IsShowButton is true only when the first element equals one specific constant;
                // any other value hides the buttons.
                if (paramArr[0] != xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(23818))
                {
                    IsShowButton = false;
                }
                else
                {
                    IsShowButton = true;
                }

                UpdatePageInfo();
            }
        }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string InfoPrompt
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<string>(() => InfoPrompt);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => InfoPrompt, value);
            }
        }

        /// <summary>
        /// 市场列表
        /// </summary>
        public ObservableCollection<Models.MarketData> MarketSource
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<ObservableCollection<Models.MarketData>>(() => MarketSource);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => MarketSource, value);
            }
        }

        /// <summary>
        /// 是否全选
        /// </summary>

        public bool IsSelectedAll
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<bool>(() => IsSelectedAll);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => IsSelectedAll, value);
            }
        }


        /// <summary>
        /// 是否显示按钮
        /// </summary>
        public bool IsShowButton
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<bool>(() => IsShowButton);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => IsShowButton, value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdatePageInfo()
        {
            // A call that arrives while a load or save is running is dropped, not queued.
            if (!IsIdle) { return; }
            IsIdle = false;
            // Clears the old prompt so a previous error is not shown over the new load.
            InfoPrompt = string.Empty;
            try
            {
                // The catch sees only errors raised while starting the task; errors thrown inside
                // LoadPageInfo happen on the worker and do not reach it.
                Task.Run(new Action(LoadPageInfo));
            }
            catch (Exception ex)
            {
                InfoPrompt = ex.Message;
                IsIdle = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SavePageInfo()
        {
            if (!IsIdle) { return; }
            IsIdle = false;
            try
            {
                // Uses the same IsIdle pattern as UpdatePageInfo, and SaveParams sets the flag
                // back when it finishes.
                Task.Run(new Action(SaveParams));
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(16784));
                IsIdle = true;
            }
        }

        /// <summary>
        /// 重置命令
        /// </summary>
        public ICommand ResetCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each read of the property creates a new command object.
                return new DelegateCommand(new Action(Reset));
            }
        }

        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand SaveCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(new Action(Save));
            }
        }

        /// <summary>
        /// 选中事件
        /// </summary>
        public ICommand IsCheckedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The bound parameter is the new checked state of the clicked item.
                return new DelegateCommand<bool>(new Action<bool>(OnItemChecked));
            }
        }

        /// <summary>
        /// 全选命令
        /// </summary>
        public ICommand IsAllCheckedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand<bool>(new Action<bool>(OnAllChecked));
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Save()
        {
            SavePageInfo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reset()
        {
            // Answering No keeps any unsaved edits; any other answer reloads from the server and
            // discards them.
            if (MessageBox.Confirm(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(30134), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(598)) == MessageBoxResult.No)
            {
                return;
            }

            UpdatePageInfo();
        }

        /// <summary>
        /// Example with three checked markets: unchecking one sets IsSelectedAll to false; checking
        /// it again scans all items and sets IsSelectedAll back to true only if none is unchecked.
        /// The scan relies on the clicked item's IsChecked already holding its new value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnItemChecked(bool isCheck)
        {
            if (!isCheck)
            {
                //取消ALL不选中
                if (IsSelectedAll != isCheck)
                {
                    IsSelectedAll = isCheck;
                }

                return;
            }

            //选中时 判断ALL是否选中
            if (isCheck)
            {
                //判断是否全部子项选中
                if (IsSelectedAll != isCheck)
                {
                    foreach (Models.MarketData item in MarketSource)
                    {
                        if (!item.IsChecked)
                        {
                            return;
                        }
                    }

                    IsSelectedAll = isCheck;
                }
            }
        }

        /// <summary>
        /// Sets every item to the "all" state; IsSelectedAll itself is not assigned here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAllChecked(bool isCheck)
        {
            if (MarketSource == null)
            {
                return;
            }

            foreach (Models.MarketData item in MarketSource)
            {
                item.IsChecked = isCheck;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadPageInfo()
        {
            // Queries with the parameter type from UpdateParam and null for the last two
            // arguments.
            var result = QuantizationStatic.GetApi().TradeTemplateParamsQuery(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24588), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(23818), TypeName, null, null);
            // All three conditions must hold; otherwise the server's error text is shown and the
            // current list stays as it is.
            if (result.ErrorNo == 0 && result.Result != null && result.Result.zalbelix_common_exchange_factor != null)
            {
                // A new collection replaces the old one instead of clearing it.
                MarketSource = new ObservableCollection<Models.MarketData>();

                // Starts as true, so an empty list gives IsSelectedAll true.
                var isSelectedAll = true;
                foreach (HttpRequest.ZALBELIXKeyValueInfo item in result.Result.zalbelix_common_exchange_factor)
                {
                    // An item counts as checked only when its value equals one specific constant;
                    // SaveParams writes that same constant for checked items, so a saved state
                    // loads back the same.
                    var isChekced = (item.value == xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(378));

                    if (!isChekced)
                    {
                        isSelectedAll = false;
                    }

                    // Key and name become MarketID and MarketName, which SaveParams reads back
                    // into the same fields.
                    MarketSource.Add(new Models.MarketData(isChekced, item.key, item.name));
                }
                IsSelectedAll = isSelectedAll;

            }
            else
            {
                InfoPrompt = result.ErrorInfo;
            }

            // Reached on both branches, so a failed query still frees the page for the next load
            // or save.
            IsIdle = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveParams()
        {
            // With no list loaded, nothing is sent and no message appears; only IsIdle is reset.
            if (MarketSource != null)
            {
                var json = string.Empty;
                IList<HttpRequest.ZALBELIXKeyValueInfo> list = new List<HttpRequest.ZALBELIXKeyValueInfo>();
                foreach (var item in MarketSource)
                {
                    list.Add(new HttpRequest.ZALBELIXKeyValueInfo
                    {
                        key = item.MarketID,
                        name = item.MarketName,
                        value = item.IsChecked ? xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(378) : xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(788),
                        unit = string.Empty
                    }); ;
                }

                // The whole list becomes one JSON string, sent as the value of the single
                // FieldName entry.
                json = Newtonsoft.Json.JsonConvert.SerializeObject(list);
                IList<KeyValuePair<string, string>> sList = new List<KeyValuePair<string, string>>();
                sList.Add(new KeyValuePair<string, string>(FieldName, json));

                var result = QuantizationStatic.GetApi().TradeTemplateParamsAdd(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24588), TypeName, sList);

                if (result.ErrorNo != 0)
                {
                    MessageBox.Error(result.ErrorInfo, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(16784));
                }
                else
                {
                    MessageBox.Success(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(30172), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(27936));
                }

            }
            IsIdle = true;
        }
    }
}
