using System;
using System.IO;
using System.Linq;
using InformationServer;
using QUABERIX.Adapter.Information;
using QUABERIX.Core;
using Xunit;

namespace PTrade.Tests.Information
{
    /// <summary>
    /// The quote pages' fund-flow chart (065's QuaberixFundFlowMultiChart, a WPF control) asks the information
    /// adapter of the shipped configuration for a code's newest 20 days of fund flow (GetFundFlowData) and keeps
    /// the last five, newest last; here against the information server stand-in where that configuration points.
    /// </summary>
    [Collection("Information adapter")]
    public class FundFlowTests
    {
        [Fact]
        public void TheChartReadsACodesNewestDaysOfFundFlowInDateOrderAndARequestForNoDaysGetsNone()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration", "InfoAdapterConfig.xml");
            using (var server = InformationStandInServer.FromConfiguration(file).Start())
            {
                QuaberixContext.InitInformationAdapter(InfoAdapterConfig.Load(file));
                for (int day = 1; day <= 3; day++)
                {
                    server.PublishFundFlow("600570.XSHG", 20240300 + day, "super", 1000 * day, 10000 * day, 500, 5000);
                }
                server.PublishFundFlow("600570.XSHG", 20240303, "little", 10, 100, 20, 200);

                var flow = QuaberixContext.InformationAdapter.GetFundFlow("600570", "XSHG", 2);
                Assert.Equal("600570.XSHG", flow.Data.ProdCode);
                Assert.Equal(new[] { 20240302, 20240303 }, flow.Data.FundFlowSnapshotGrps.Select(g => g.Date));
                var newest = flow.Data.FundFlowSnapshotGrps[1];
                Assert.Equal(30000, newest.SuperGrp.TurnoverIn);
                Assert.Equal(200, newest.LittleGrp.TurnoverOut);
                Assert.Equal(0, newest.LargeGrp.AmountIn);

                Assert.Null(QuaberixContext.InformationAdapter.GetFundFlow("600570", "XSHG", 0));
            }
        }
    }
}
