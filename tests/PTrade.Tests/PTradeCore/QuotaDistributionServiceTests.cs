using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Bribebex.PTrade.Core;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // Quota distribution is on for an account listed in Config\quota_distribution_file.xml with a
    // trader on this machine (its MAC, dashes allowed); the trader's quotas and the account's fares
    // then apply: each matching fare adds its own charge, never less than its minimum.
    public class QuotaDistributionServiceTests
    {
        private const string FilePath = "Config\\quota_distribution_file.xml";

        // The service tests the file under its Windows name and loads it as a URI, which Mono reads
        // as Config/quota_distribution_file.xml: on Windows both are one file.
        private static readonly string[] Paths = { FilePath, Path.Combine("Config", "quota_distribution_file.xml") };

        private static bool Check(string account, string traderMac, out string accountPassword, out string traderPassword)
        {
            // The file is read from the program's folder, which the shared settings make current.
            Assert.NotNull(CoreGlobal.Global);
            Directory.CreateDirectory("Config");
            var xml =
                "<QuotaDistribution><Environment RealIp='' LocalIp='' Mac='' Cpu='' Disk='' DiskPartitionInfo='' DiskVolumeSerialNumber='' HostName='' OSVersion=''/>" +
                "<AccountInfos><Account FundAccount='8001' Password='pa'><FareInfos>" +
                "<Fare StockType='0' FareType='0' ExchangeType='0' EntrustBS='0' FareRate='0.0003' MinimumFare='5'/>" +
                "<Fare StockType='0' FareType='1' ExchangeType='1' EntrustBS='2' FareRate='0.001' MinimumFare='0'/>" +
                "</FareInfos><Traders><Trader TraderNo='1' Name='t' Password='pt' Mac='" + traderMac + "'><QuotaInfos>" +
                "<Quota StockCode='600000' StockName='s' ExchangeType='1' Quota='3000' Rate='0.5' LastPrice='10'/>" +
                "</QuotaInfos></Trader></Traders></Account></AccountInfos></QuotaDistribution>";
            foreach (var path in Paths)
            {
                File.WriteAllText(path, xml);
            }
            try
            {
                string a = null, t = null;
                var ok = CoreGlobal.Run(() => QuotaDistributionService.CheckAccount(account, out a, out t));
                accountPassword = a;
                traderPassword = t;
                return ok;
            }
            finally
            {
                foreach (var path in Paths)
                {
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void AnAccountWithATraderOnThisMachineTradesOnItsQuota()
        {
            var mac = Regex.Replace(AppEnvironment.GetMacByNetworkInterface().First(), "(..)(?!$)", "$1-");

            try
            {
                Assert.True(Check("8001", mac, out var accountPassword, out var traderPassword));
                Assert.Equal("pa", accountPassword);
                Assert.Equal("pt", traderPassword);
                Assert.Equal(3000, QuotaDistributionService.GetHodiernalQuota("600000", "1"));
                Assert.Equal(0, QuotaDistributionService.GetHodiernalQuota("600000", "2"));
                // A sale on exchange 1 pays both fares: max(10000 * 0.0003, 5) + 10000 * 0.001.
                Assert.Equal(15, QuotaDistributionService.CalculateFare("0", "1", '2', 10000), 6);
                Assert.Equal(5, QuotaDistributionService.CalculateFare("0", "1", '1', 10000), 6);
            }
            finally
            {
                // Quota distribution is the program's own state: off again (an account not in the file), so the
                // day-trade tests after this one list every order of the account.
                Check("9999", "", out _, out _);
            }
        }

        [Fact]
        public void AnAccountOrTraderNotInTheFileTurnsItOff()
        {
            Assert.False(Check("9999", "", out var accountPassword, out _));
            Assert.Equal(string.Empty, accountPassword);
            Assert.False(Check("8001", "00-00-00-00-00-00-XX", out _, out _));
            Assert.Equal(0, QuotaDistributionService.GetHodiernalQuota("600000", "1"));
        }
    }
}
