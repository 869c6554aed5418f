/*
 * Groups five lists of monitor records into one object. Each list sits behind a get/set pair that
 * stores and returns the list reference without copying or checking it. Nothing here creates the
 * lists, so each property is null until assigned, and callers must test for null before iterating.
 * Every accessor is marked NoInlining.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public class QuareLioMonitorInfo
    {
        /// <summary>
        /// Because only the reference is held, changes a caller makes to a list after assigning it
        /// show through this object, and changes made through this object show to the caller.
        /// </summary>
        private List<QuareLioMonitorMaStock> _maStockList;
        private List<QuareLioMonitorMASellParams> _maSellParamsList;
        private List<MonitorChoseStockParams> _paramsChoseStockList;
        private List<MonitorChoseStrategyParams> _paramsChoseStrategyList;
        private List<QuareLioMonitorJHJJSellParams> _jhjjSellParamsList;

        #region Properties

        public List<QuareLioMonitorMaStock> ma_stock_list
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _maStockList; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _maStockList = value; }
        }

        public List<QuareLioMonitorMASellParams> ma_sell_params_list
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _maSellParamsList; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _maSellParamsList = value; }
        }

        /// <summary>
        /// The element type here is the code/name pair defined alongside; nothing in this class
        /// ties its entries to entries in the other lists by position or key.
        /// </summary>
        public List<MonitorChoseStockParams> params_chose_stock_list
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _paramsChoseStockList; }
            [MethodImpl(MethodImplOptions.NoInlining)] set { _paramsChoseStockList = value; }
        }

        public List<MonitorChoseStrategyParams> params_chose_strategy_list
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _paramsChoseStrategyList; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _paramsChoseStrategyList = value; }
        }

        public List<QuareLioMonitorJHJJSellParams> jhjj_sell_params_list
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _jhjjSellParamsList; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _jhjjSellParamsList = value; }
        }

        #endregion Properties
    }
}
