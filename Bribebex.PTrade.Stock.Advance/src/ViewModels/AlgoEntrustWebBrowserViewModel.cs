/*
 * Shows a web page in an embedded browser and turns the page's script calls into dialog outcomes.
 * The constructor builds a SchemeCall bound to the current user's fund account. Once the view
 * creates the browser, that object is registered as "schemeCall" and the browser's initialization
 * event is hooked so Url is loaded afterwards. Each page call to SchemeCallFunction gets a reply
 * string, and the raw request is forwarded to SchemeCallFunctionCallBack. That callback stores
 * order data and sets DialogResult for op type 0, or closes for op type 1.
 */
using TORREBEX.WPF.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Input;
using Bribebex.PTrade.Stock.Advance.Views;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [System.ComponentModel.Composition.Export("AlgoEntrustWebBrowserViewModel", typeof(IPlugin))]
    public class AlgoEntrustWebBrowserViewModel : Plugin
    {

        IWpfWebBrowser _browser;

        /// <summary>
        /// Holds an empty instance until the page sends an op type 0 request, so readers see
        /// default values until then.
        /// </summary>
        public SchemeOrderRequestData SchemeOrderRequestData;


        public AlgoEntrustWebBrowserViewModel()
        {
            SchemeOrderRequestData = new SchemeOrderRequestData();

            Service = AlgoBarService.GetAlgoBarServiceInstance(AlgoService.AlgoEntrust);

            var schemeCall = new SchemeCall(Service.CurrUser.FundAccount);

            schemeCall.HandleSchemeCallFunc += SchemeCallFunctionCallBack;

            // The browser only exists once the view creates it, so script registration and the
            // initialization hook are deferred to this callback.
            AfterBrowserCreatedHandler = browser =>
            {
                _browser = browser.Browser;
                _browser.RegisterJsObject("schemeCall", schemeCall, true);
                _browser.IsBrowserInitializedChanged += this._browser_IsBrowserInitializedChanged;
            };
        }

        private void _browser_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Navigation waits until the browser reports it is initialized; a change to false is
            // ignored.
            if ((bool)e.NewValue)
            {
                _browser.StartUrl = Url;
            }
        }

        public System.Action<ZaldeTroBrowser> AfterBrowserCreatedHandler
        {
            get { return GetValue(() => AfterBrowserCreatedHandler); }
            set { SetValue(() => AfterBrowserCreatedHandler, value); }
        }

        public AlgoBarService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }


        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        /// <summary>
        /// 系统模板地址
        /// </summary>
        public string Url { get; set; }

        public override void OnClosed()
        {
            base.OnClosed();
            // The browser is null if the view never ran AfterBrowserCreatedHandler, hence the
            // null-conditional.
            _browser?.Dispose();
        }

        /// <summary>
        /// Expression-bodied, so each read of this property builds a new command instance.
        /// </summary>
        public DelegateCommand<KeyEventArgs> TradeGridPreviewKeyDownCommand => new DelegateCommand<KeyEventArgs>(GridPreviewKeyDownHandler);

        /// <summary>
        /// 表格键盘事件
        /// </summary>
        /// <param name="e"></param>
        private void GridPreviewKeyDownHandler(KeyEventArgs e)
        {
            if (ShortcutHandleHelper.ShouldShield(e)) return;
            switch (e.Key)
            {
                case Key.F12:
                    _browser?.ShowDevTools();
                    e.Handled = true;
                    break;
            }
        }



        #region 方案相关代码
      
        private void SchemeCallFunctionCallBack(string call)
        {
            LogHelper.LogDebug(string.Format("选择了方案:{0}", call));
            try
            {
                // RequestData is declared as object, so Json.NET leaves it as an untyped token; it
                // is turned back into text and parsed a second time into the typed order data.
                SchemeCallFunctionResquest schemeCall = JsonConvert.DeserializeObject<SchemeCallFunctionResquest>(call);

                // Op type 0 stores the order data and sets DialogResult true; 1 closes without a
                // result; any other value does nothing here.
                if (schemeCall.OpType == 0)
                {
                    SchemeOrderRequestData = JsonConvert.DeserializeObject<SchemeOrderRequestData>(schemeCall.RequestData.ToString());
                    DialogResult = true;
                }
                else if (schemeCall.OpType == 1)
                {
                    TryClose(null);
                }
            }

            catch (Exception ex)
            {
                Bribebex.WPF.Core.MessageBox.Error(ex.Message, "提示");
            }
        }
#endregion
    }

    #region 方案相关代码
    /// <summary>
    /// Envelope the page sends on every call: an identifier, an op type that selects the action,
    /// and an untyped payload.
    /// </summary>
    public class SchemeCallFunctionResquest
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        [JsonProperty("unique_id")]
        public string UniqueId { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        [JsonProperty("op_type")]
        public int OpType { get; set; }

        /// <summary>
        /// 请求数据
        /// </summary>
        [JsonProperty("request_data")]
        public object RequestData { get; set; }
    }

    /// <summary>
    /// Payload of an op type 0 request, parsed from request_data; the time fields stay as the
    /// strings sent.
    /// </summary>
    public class SchemeOrderRequestData
    {
        /// <summary>
        /// 公司ID
        /// </summary>
        [JsonProperty("comp_id")]
        public int CompId { get; set; }

        [JsonProperty("strategy_name")]
        public string StrategyName { get; set; }

        /// <summary>
        /// 算法委托通道值
        /// </summary>
        [JsonProperty("func_no")]
        public int FuncNo { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonProperty("begin_time")]
        public string BeginTime { get; set; }

        /// <summary>
        /// 截止时间
        /// </summary>
        [JsonProperty("end_time")]
        public string EndTime { get; set; }

        /// <summary>
        /// 策略参数
        /// </summary>
        [JsonProperty("strategy_param")]
        public string StrategyParam { get; set; }
    }


    /// <summary>
    /// Object exposed to page script; it answers each call and forwards the raw request text to
    /// HandleSchemeCallFunc.
    /// </summary>
    public class SchemeCall
    {
        private string _fundAccount;
        public Action<string> HandleSchemeCallFunc;

        public SchemeCall(string fundAccount)
        {
            _fundAccount = "";
            _fundAccount = fundAccount;
        }

        /// <summary>
        /// Op types 0 and 1 get the same fixed text, 3 gets a JSON object built from the fund
        /// account, and any other op type gets an empty string. The request is forwarded only after
        /// the reply is chosen, so an exception from the subscriber also becomes the error reply.
        /// </summary>
        public string SchemeCallFunction(string request)
        {
            string r = "";
            try
            {
                SchemeCallFunctionResquest schemeCall = JsonConvert.DeserializeObject<SchemeCallFunctionResquest>(request);

                if (schemeCall.OpType == 0)
                {
                    r = "返回原生态菜单列表";
                }
                else if (schemeCall.OpType == 1)
                {
                    r = "返回原生态菜单列表";
                }
                else if (schemeCall.OpType == 3)
                {
                    // Example: with fund account 1001 the reply is
                    // {"cust_no":"1001","templet_code":"110","templet_param":""}.
                    r = "{\"cust_no\":\"" + _fundAccount + "\",\"templet_code\":\"110\",\"templet_param\":\"\"}";
                }

                HandleSchemeCallFunc?.Invoke(request);
            }
            catch (Exception ex)
            {
                // Failures return a JSON object with success false, errno 1 and the exception
                // message instead of throwing into script.
                r = "{\"success\":false,\"errno\":1,\"errmsg\":\"" + ex.Message + "\"}";
            }
            return r;
        }
    }
    #endregion
}
