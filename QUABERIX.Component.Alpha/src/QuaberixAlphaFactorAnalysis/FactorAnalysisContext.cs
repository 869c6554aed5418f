/*
 * Assembles the services a factor analysis view needs and logs the analysis service in as the
 * current operator. The constructor fills each property through a protected virtual factory in a
 * fixed order, so a subclass can swap one dependency by overriding one method. Log and
 * ConfigService are created before the analysis service because the default factory passes both,
 * plus the context itself, into FactorAnalysisService. The Login call runs last, so it acts on
 * whichever service the factory produced.
 */
using System;
using TORREBEX.Log;
using QUABERIX.Component.Alpha.Common.Config;
using QUABERIX.Component.Alpha.Common.EventAggregatorService;
using QUABERIX.Component.Alpha.Common.MessageBox;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Service;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service;
using ConfigService = QUABERIX.Component.Alpha.Common.Config.ConfigService;
using IConfigService = QUABERIX.Component.Alpha.Common.Config.IConfigService;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis
{
    public class FactorAnalysisContext
    {
        private static IEventAggregatorService _eventAggregatorService = new EventAggregatorService();

        public IFactorAnalysisService FactorAnalysisService { get; set; }

        public IQuoteService QuoteService { get; set; }

        public IMessageBox MessageBox { get; set; }

        public Type Window { get; set; }

        public HsLogger Log { get; set; }

        public IConfigService ConfigService { get; set; }

        public IEventAggregatorService EventAggregatorService { get; set; }

        public FactorAnalysisContext()
        {
            // Overrides run before a derived class's constructor body, so they must not rely on
            // anything that body sets.
            QuoteService = CreateIQuoteService();
            ConfigService = CreateIConfigServiceForApi();
            MessageBox = CreateIMessageBox();
            Window = CreateWindow();
            Log = CreateLogger();
            EventAggregatorService = CreateIEventAggregatorService();
            FactorAnalysisService = CreateFactorAnalysisService();
            // The first and second arguments both take operator_no from AlphaStatic.LoginInfo, and
            // a null LoginInfo there throws and aborts construction.
            FactorAnalysisService.Login(AlphaStatic.LoginInfo.operator_no, AlphaStatic.LoginInfo.operator_no,
                AlphaStatic.LoginInfo.company_id);
        }


        protected virtual IFactorAnalysisService CreateFactorAnalysisService()
        {
            return new FactorAnalysisService(Log, ConfigService, this);
        }

        protected virtual IEventAggregatorService CreateIEventAggregatorService()
        {

            return new EventAggregatorService();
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

        protected virtual IMessageBox CreateIMessageBox()
        {
            // Creates the configured message box type by its full name from its own assembly, and
            // Assembly.CreateInstance returns null when that name is not found, which the cast
            // passes through.
            return (IMessageBox) AlphaStatic.MessageBox.Assembly.CreateInstance(AlphaStatic.MessageBox.FullName);
        }

        protected virtual Type CreateWindow()
        {
            return AlphaStatic.WindowType;
        }

        protected virtual HsLogger CreateLogger()
        {
            return AlphaStatic.Logger;
        }
    }
}
