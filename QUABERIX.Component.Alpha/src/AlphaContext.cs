/*
 * Builds the services one Alpha component works with and exposes each as a replaceable property.
 * The constructor fills every property by calling a protected virtual factory, so a subclass can
 * swap a service by overriding its factory; those overrides run before the subclass's own
 * constructor body. Most defaults come from AlphaStatic: the logger, the window type, the message
 * box type and the login details used to log the back-test service in. Back-test events are
 * re-raised through this object's own events, so callers subscribe here and not on the service.
 */
using TORREBEX.Log;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.EventAggregatorService;
using QUABERIX.Component.Alpha.Common.MessageBox;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.EventHandler;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service;
using System;

namespace QUABERIX.Component.Alpha
{
    public class AlphaContext
    {
        /// <summary>
        /// Created once per process and returned by CreateIEventAggregatorService, so every context
        /// that keeps the default factory shares this one aggregator.
        /// </summary>
        static IEventAggregatorService _eventAggregatorService = new EventAggregatorService();
        public IQuoteService QuoteService { get; set; }

        public IDataService DataService { get; set; }

        public IApiService ApiService { get; set; }

        public IConfigService ConfigService { get; set; }

        public IBackTestService BackTestService { get; set; }

        public IMessageBox MessageBox { get; set; }

        public ICalculateService CalculateService { get; set; }

        /// <summary>
        /// 全局唯一事件聚合器服务。
        /// </summary>
        public IEventAggregatorService EventAggregatorService { get; set; }

        public Type Window { get; set; }

        public HsLogger Log { get; set; }

        /// <summary>
        /// BackTestService is built and logged in before MessageBox, Window, Log, CalculateService
        /// and EventAggregatorService are assigned, so code reached from its constructor or Login
        /// sees those properties as null.
        /// </summary>
        public AlphaContext()
        {
            QuoteService = CreateIQuoteService();
            DataService = CreateIDataService();
            ApiService = CreateIDataServiceForApi();
            ConfigService = CreateIConfigServiceForApi();
            BackTestService = CreateIBackTestService();
            // AlphaStatic.LoginInfo must already be set, for example by AlphaStatic.Login; if it
            // is null this line throws and no context is created.
            BackTestService.Login(AlphaStatic.LoginInfo.operator_no, AlphaStatic.LoginInfo.operator_no, AlphaStatic.LoginInfo.company_id);

            // Each lambda reads this context's matching event only when the service raises, so
            // handlers attached after construction still receive it, and with no handlers nothing
            // happens.
            BackTestService.BackTestCompleteEventHandler += (s, e) => { BackTestCompleteEventHandler?.Invoke(s, e); };
            BackTestService.BackTestErrorEventHandler += (s, e) => { BackTestErrorEventHandler?.Invoke(s, e); };
            BackTestService.BackTestProgressEventHandler += (s, e) => { BackTestProgressEventHandler?.Invoke(s, e); };
            BackTestService.BackTestCancleEventHandler += (s, e) => { BackTestCancleEventHandler?.Invoke(s, e); };
            BackTestService.BackTestStopFailedEventHandler += (s, e) => { BackTestStopFailedEventHandler?.Invoke(s, e); };
            MessageBox = CreateIMessageBox();
            Window = CreateWindow();
            Log = CreateLogger();
            CalculateService = CreateICalculateService();
            EventAggregatorService = CreateIEventAggregatorService();
        }

        protected virtual IEventAggregatorService CreateIEventAggregatorService()
        {
            return _eventAggregatorService;
        }

        protected virtual IQuoteService CreateIQuoteService()
        {
            return new QuoteService();
        }


        protected virtual IDataService CreateIDataService()
        {
            return new DataService(AlphaStatic.Logger);
        }

        protected virtual IApiService CreateIDataServiceForApi()
        {
            return new ApiService();
        }

        protected virtual IConfigService CreateIConfigServiceForApi()
        {
            return new ConfigService();
        }

        protected virtual IBackTestService CreateIBackTestService()
        {
            return new BackTestService(this);
        }

        protected virtual ICalculateService CreateICalculateService()
        {
            return new CalculateService(this);
        }

        protected virtual IMessageBox CreateIMessageBox()
        {
            // Instantiates whatever type AlphaStatic.MessageBox holds at this moment, so that type
            // needs a public parameterless constructor; a later SetMessageBox call affects only
            // contexts created afterwards.
            return (IMessageBox)AlphaStatic.MessageBox.Assembly.CreateInstance(AlphaStatic.MessageBox.FullName);
        }

        protected virtual Type CreateWindow()
        {
            return AlphaStatic.WindowType;
        }

        protected virtual HsLogger CreateLogger()
        {
            return AlphaStatic.Logger;
        }

        public event BackTestErrorEvent BackTestErrorEventHandler;

        public event BackTestCompleteEvent BackTestCompleteEventHandler;

        public event Common.EventHandler.BackTestProgressEvent BackTestProgressEventHandler;

        public event BackTestCancleEvent BackTestCancleEventHandler;

        /// <summary>
        /// 实时回测停止失败时异步发出的事件。
        /// </summary>
        public event EventHandler<string> BackTestStopFailedEventHandler;
    }
}
