/*
 * Builds a settings page that hosts four child plugins and keeps three checkbox flags in sync with
 * a template parameter record on the server. OnOpened turns saving off, sets every flag to true
 * and calls LoadParams. On a successful query, LoadParams copies the record into the shared static
 * QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo, maps its 0/1 fields onto the checkboxes,
 * and only then turns saving on. From then on each checkbox change calls SaveParams, which writes
 * the flags back into that shared object and sends all of it as JSON. If the send fails, the
 * change handler flips the checkbox back with saving switched off, so the revert is not sent
 * again.
 */
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 历史策略回测查询
    /// </summary>
    [Export("ZALBELIXHistoryQueryViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXHistoryQueryViewModel : Bribebex.PTrade.Core.Plugin
    {
        /// <summary>
        /// Resolves four child plugins from the IoC container by contract name and passes each the
        /// same group number 168; the history and trend plugins use the same contract name and
        /// differ only in the string given to UpdateParam.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ZALBELIXHistoryQueryViewModel()
        {
            LCrt8BD0K9XB90DJ36.vZePcngeBOFrSE4cl8.xIpDekLzXcMuN();
            HisStockPoolPlugin = IoC.Get<Bribebex.PBOXFAST.Infrastructure.IPlugin>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(31334));
            HisStockPoolPlugin.UpdateParam(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(31038));
            HisStockPoolPlugin.UpdateGroup(168);

            TrendStockPoolPlugin = IoC.Get<Bribebex.PBOXFAST.Infrastructure.IPlugin>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(31334));
            TrendStockPoolPlugin.UpdateParam(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(31388));
            TrendStockPoolPlugin.UpdateGroup(168);

            CustomStockPoolPlugin = IoC.Get<Bribebex.PBOXFAST.Infrastructure.IPlugin>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(31430));
            CustomStockPoolPlugin.UpdateGroup(168);

            HisBackTestRecordPlugin = IoC.Get<Bribebex.PBOXFAST.Infrastructure.IPlugin>(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(31478));
            HisBackTestRecordPlugin.UpdateGroup(168);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            // The guard must be off before the three assignments below, so their change handlers
            // return early instead of saving defaults that LoadParams is about to overwrite.
            IsEnableCheck = false;
            CheckBeforeItem = true;
            CheckHandleItem = true;
            CheckCustomItem = true;

            LoadParams();
        }

        /// <summary>
        /// Guard flag read by all three checkbox change handlers: while false, a change only
        /// updates the property and nothing is sent to the server.
        /// </summary>
        public bool IsEnableCheck
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<bool>(() => IsEnableCheck);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => IsEnableCheck, value);
            }
        }



        /// <summary>
        /// Mirrors before_stocks in the shared record as true for 1 and false for 0; each set
        /// passes OnCheckBeforeItemChanged to SetValue as a callback.
        /// </summary>
        public bool CheckBeforeItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<bool>(() => CheckBeforeItem);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<bool>(() => CheckBeforeItem, value, OnCheckBeforeItemChanged);
            }
        }


        /// <summary>
        /// Mirrors handle_stocks in the shared record; each set passes OnCheckHandleItemChanged to
        /// SetValue as a callback.
        /// </summary>
        public bool CheckHandleItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<bool>(() => CheckHandleItem);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<bool>(() => CheckHandleItem, value, OnCheckHandleItemChanged);
            }
        }


        /// <summary>
        /// Mirrors custom_stocks in the shared record; each set passes OnCheckCustomItemChanged to
        /// SetValue as a callback.
        /// </summary>
        public bool CheckCustomItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<bool>(() => CheckCustomItem);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<bool>(() => CheckCustomItem, value, OnCheckCustomItemChanged);
            }
        }

        /// <summary>
        /// 历史选股池
        /// </summary>
        public Bribebex.PBOXFAST.Infrastructure.IPlugin HisStockPoolPlugin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<Bribebex.PBOXFAST.Infrastructure.IPlugin>(() => HisStockPoolPlugin);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => HisStockPoolPlugin, value);
            }
        }

        /// <summary>
        /// 历史趋势策略
        /// </summary>
        public Bribebex.PBOXFAST.Infrastructure.IPlugin TrendStockPoolPlugin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<Bribebex.PBOXFAST.Infrastructure.IPlugin>(() => TrendStockPoolPlugin);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => TrendStockPoolPlugin, value);
            }
        }

        /// <summary>
        /// 自定义的股票池
        /// </summary>
        public Bribebex.PBOXFAST.Infrastructure.IPlugin CustomStockPoolPlugin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<Bribebex.PBOXFAST.Infrastructure.IPlugin>(() => CustomStockPoolPlugin);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => CustomStockPoolPlugin, value);
            }
        }

        /// <summary>
        /// 计算结果显示
        /// </summary>
        public Bribebex.PBOXFAST.Infrastructure.IPlugin HisBackTestRecordPlugin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<Bribebex.PBOXFAST.Infrastructure.IPlugin>(() => HisBackTestRecordPlugin);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => HisBackTestRecordPlugin, value);
            }
        }

        /// <summary>
        /// 系统参数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadParams()
        {
            var result = QuantizationStatic.GetApi().ZALBELIXTemplateParamsQuery(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24588), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(23818), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(31252));

            // The save on this branch runs only when the error text matches one specific message;
            // it stores the flags set by OnOpened and returns with IsEnableCheck still false, so
            // later toggles are not saved.
            if (result.ErrorNo != 0 && result.ErrorInfo == xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(31530)) // 没有数据
            {
                SaveParams();
                return;
            }

            // Any other error fails both tests, so the checkboxes keep their defaults and saving
            // stays off.
            if (result.ErrorNo == 0 && result.Result != null)
            {
                // The returned object itself becomes the shared state, and SaveParams later edits
                // it in place.
                QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo = result.Result;
                // Only an exact 1 counts as checked, so a stored 0 or 2 both read as unchecked.
                CheckBeforeItem = result.Result.before_stocks == 1;
                CheckHandleItem = result.Result.handle_stocks == 1;
                CheckCustomItem = result.Result.custom_stocks == 1;

                // Saving is enabled last, so assigning the loaded values above does not write them
                // straight back.
                IsEnableCheck = true;
            }
        }

        /// <summary>
        /// 保存参数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SaveParams()
        {
            // Writes the current checkboxes into the shared object as 1 or 0 before it is
            // serialized.
            QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo.before_stocks = CheckBeforeItem ? 1 : 0;
            QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo.handle_stocks = CheckHandleItem ? 1 : 0;
            QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo.custom_stocks = CheckCustomItem ? 1 : 0;

            // Defaults are filled only when before_date is null, so an existing empty string keeps
            // its before_day and before_type unchanged.
            if (QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo.before_date == null)
            {
                QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo.before_date = string.Empty;
                QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo.before_day = 1;
                QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo.before_type = 0;
            }

            if (QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo.handle_date == null)
            {
                QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo.handle_date = string.Empty;
            }

            // Serializes the whole shared object, so every other field on it is sent along with
            // the three flags.
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(QuantizationStatic.ZALBELIXStaticTradeStockPoolInfo);
            var result = QuantizationStatic.GetApi().ZALBELIXTemplateParamsAdd(xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(24588), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(31252), xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(31296), json);

            if (result.ErrorNo == 0)
            {
                return true;
            }

            // Shows the server's error text and returns false so the calling handler can undo the
            // checkbox change.
            MessageBox.Error(result.ErrorInfo, xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp.a8rfpDLGCW(16784));

            return false;
        }

        /// <summary>
        /// Each of the three handlers follows the same pattern: it returns early while the guard is
        /// off, otherwise it saves, and on failure it restores the previous value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCheckBeforeItemChanged()
        {
            if (!IsEnableCheck)
            {
                return;
            }

            // Example: the user unchecks the box (true to false) and the save fails; the guard
            // goes off, the box is set back to true, the nested handler call returns at once, and
            // the guard is turned back on.
            if (!SaveParams())
            {
                IsEnableCheck= false;
                CheckBeforeItem= !CheckBeforeItem;
                IsEnableCheck = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCheckHandleItemChanged()
        {
            if (!IsEnableCheck)
            {
                return;
            }

            if (!SaveParams())
            {
                IsEnableCheck = false;
                CheckHandleItem = !CheckHandleItem;
                IsEnableCheck = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCheckCustomItemChanged()
        {
            if (!IsEnableCheck)
            {
                return;
            }

            if (!SaveParams())
            {
                IsEnableCheck = false;
                CheckCustomItem = !CheckCustomItem;
                IsEnableCheck = true;
            }
        }
    }
}
