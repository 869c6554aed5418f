using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using T2Sdk;
using TORREBEX.Communication;
using Xunit;
using Xunit.Abstractions;

namespace PTrade.Tests.TradeApi
{
    public class H1ScratchProbe
    {
        private readonly ITestOutputHelper output;
        public H1ScratchProbe(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Probe()
        {
            var server = new T2StandInServer().Start();
            var handler = new T2DataHandler();
            handler.Init(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "t2sdk.ini"), true);
            handler.Configuration.Servers = server.Address;
            handler.Connect(5000);
            var api = new OptionPTradeApi(handler);
            foreach (var m in typeof(OptionPTradeApi).GetMethods().Where(x => x.DeclaringType == typeof(OptionPTradeApi) && x.GetParameters().Length == 1 && typeof(Task).IsAssignableFrom(x.ReturnType)))
            {
                var pt = m.GetParameters()[0].ParameterType;
                object req;
                try { req = pt.GetConstructor(new[] { typeof(IUser) }) != null ? Activator.CreateInstance(pt, new object[] { null }) : Activator.CreateInstance(pt); }
                catch (Exception ex) { output.WriteLine($"{m.Name}: no request {ex.GetType().Name}"); continue; }
                try
                {
                    var t = (Task)m.Invoke(api, new[] { req });
                    if (!t.Wait(8000)) { output.WriteLine($"{m.Name}: TIMEOUT"); continue; }
                    var r = (Reply)t.GetType().GetProperty("Result").GetValue(t);
                    output.WriteLine($"{m.Name}: {(r.HasError ? "ERR " + r.ErrorNo + " " + r.ErrorInfo : "ok")}");
                }
                catch (Exception ex) { output.WriteLine($"{m.Name}: THROW {ex.InnerException?.GetType().Name} {ex.InnerException?.Message}"); }
            }
        }
    }
}
