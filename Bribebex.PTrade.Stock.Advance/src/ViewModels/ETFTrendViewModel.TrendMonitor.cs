/*
 * Holds state for the ETF trend view model: private fields, a window title read from the language
 * resources, and the currently selected security. No member here calls another; Title is computed
 * on each read, while CurrentTrendMonitor keeps whatever value it is given.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Net.Http.Headers;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using Newtonsoft.Json;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using TORREBEX.Communication;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using System.Collections;
using System.Windows;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// ETF走势界面的ViewModel
    /// </summary>
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        #region 字段
        private string _etfCode;
        private double enablePurchaseAmount;
        private IEnumerable<SecurityInfo> securityInfos;
        #endregion 字段

        #region 属性

        public override string Title
        {
            // The text is looked up by the etftrend_title key every time Title is read, with no
            // caching in this property.
            get { return Constants.LangResources.ResourceHelper.GetValue("etftrend_title"); }
        }

        /// <summary>
        /// 当前选中ETF信息
        /// </summary>
        private SecurityInfo _currentTrendMonitor;
        public SecurityInfo CurrentTrendMonitor
        {
            get { return _currentTrendMonitor; }
            set
            {
                _currentTrendMonitor = value;

            }
        }
        #endregion 属性
    }
}
