using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BackTestServer;
using Newtonsoft.Json.Linq;
using QUABERIX.Core;
using QUABERIX.Engine.BackTesting;
using QUABERIX.Engine.BackTesting.SELDERIA.Server;
using Xunit;

namespace PTrade.Tests.BackTesting
{
    [CollectionDefinition("Back-test servers")]
    public class BackTestServersCollection
    {
        // The engines keep their server and session in process-wide statics, so these tests run one
        // at a time.
    }

    // The SELDERIA client, pointed by its host setting at the stand-in server on this machine.
    [Collection("Back-test servers")]
    public class SelderiaClientTests : IDisposable
    {
        private const string HostSetting = "BackTesting.SELDERIA.Server.Config.iqfapi.host";
        private readonly BackTestStandInServer server = new BackTestStandInServer().Start();

        public SelderiaClientTests()
        {
            QuaberixContext.SetConfig(HostSetting, server.Host);
            new SELDERIAStrategyEngine().Initialize();
        }

        public void Dispose()
        {
            server.Dispose();
            // Back to the host that the program's configuration ships.
            QuaberixContext.SetConfig(HostSetting, null);
        }

        private string Seed(string name)
        {
            var reply = new Request { Domain = server.Host, Resource = "strategy/addStrategy", Method = Method.Post }
                .AddParameters("strategyName", name).AddParameters("startDate", "2017-01-01").GetResponse();
            return (string)JObject.Parse(reply.Content)["factor_strategy"]["strategy_id"];
        }

        internal static void WaitFor(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(15)) Thread.Sleep(100);
            Assert.True(done());
        }

        [Fact]
        public void ManagerListsTheServersStrategiesAndDeletesOne()
        {
            var keep = Seed("趋势");
            var drop = Seed("反转");
            var manager = new SELDERIAStrategyManager();

            var listed = manager.GetStrategies().ToList();
            Assert.Equal(new[] { keep, drop }, listed.Select(s => s.StrategyId));
            Assert.All(listed, s => Assert.Equal("selderia", s.StrategyEngine));
            Assert.Equal("趋势", manager.GetStrategy(keep).StrategyName);

            manager.Delete(drop);
            Assert.Null(manager.GetStrategy(drop));
            WaitFor(() => manager.GetStrategies().Select(s => s.StrategyId).SequenceEqual(new[] { keep }));
        }

        [Fact]
        public void RenamedAndDeletedFoldersAreLookedUpAsTheServerNowKeepsThem()
        {
            var manager = new SELDERIAStrategyManager();
            var id = manager.AddStrategyDirectory("行业", null);

            manager.UpdateStrategyDirectoryName(id, "行业轮动");
            Assert.Equal("行业轮动", manager.GetStrategyDirectory(id).DirectoryName);
            manager.DeleteStrategyDirectory(id);
            Assert.Null(manager.GetStrategyDirectory(id));
        }

        [Fact]
        public void ARunsLogEntriesCarryNoPartOfTheirTimestamps()
        {
            // A service whose every reply (to the submit, the log poll and the statistics) is one finished run.
            var reply = Encoding.UTF8.GetBytes(new JObject { { "execute_id", "7" }, { "is_end", true }, { "offset", 2 }, { "profiler", "" },
                { "data", "2024-01-02 09:30:00.123456 开始回测\n2024-01-02 09:31:00.654321 买入 600000" } }.ToString());
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var host = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(host);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            try
            {
                QuaberixContext.SetConfig(HostSetting, host);
                var engine = new SELDERIAStrategyEngine();
                engine.Initialize();
                var logs = new BlockingCollection<LogMessage>();
                engine.MessageEvent += (o, batch) => batch.OfType<LogMessage>().ToList().ForEach(logs.Add);

                engine.StartBacktest(new StrategyInfo { StrategyName = "均线" });
                Assert.True(logs.TryTake(out var first, 20000), "no log");
                Assert.True(logs.TryTake(out var second, 20000), "one log");
                Assert.Equal(new[] { "开始回测", "买入 600000" }, new[] { first.Message, second.Message });
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void ConsoleEntryDeletesTheDemoAndUnnamedStrategies()
        {
            Seed("演示策略");
            var mine = Seed("我的策略");
            Seed(null);

            // Main waits for a key at the end; without a console that wait may fail or return at once.
            new Thread(() =>
            {
                try { SELDERIAServerEntry.Main(new[] { server.Host }); }
                catch (Exception) { }
            }) { IsBackground = true }.Start();

            var manager = new SELDERIAStrategyManager();
            WaitFor(() => manager.GetStrategies().Select(s => s.StrategyId).SequenceEqual(new[] { mine }));
        }

        [Fact]
        public void AnUnreachableServerListsNothingAndFailsASave()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            QuaberixContext.SetConfig(HostSetting, "http://127.0.0.1:" + port + "/");
            new SELDERIAStrategyEngine().Initialize();
            var manager = new SELDERIAStrategyManager();

            Assert.Empty(manager.GetStrategies());
            var error = Assert.Throws<StrategyException>(() => manager.Save(new StrategyInfo { StrategyName = "新策略" }));
            Assert.Equal(1002, error.ExceptionNo);
        }
    }
}
