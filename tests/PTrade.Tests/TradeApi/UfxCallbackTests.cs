using System.IO;
using Bribebex.TradeApi;
using T2Sdk;
using TORREBEX.Communication;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // The trade API's reply rules (UfxCallback) read answers of the T2 stand-in server and replies
    // built the way the trading server sends them.
    public class UfxCallbackTests
    {
        private static IT2UnPacker Answer(T2StandInServer server, int functionNo, System.Action<IT2Packer> pack)
        {
            var handler = new T2DataHandler();
            handler.Init(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "t2sdk.ini"), true);
            handler.Configuration.Servers = server.Address;
            handler.Connect(5000);
            var packer = handler.GetT2Packer(2);
            packer.BeginPack();
            pack(packer);
            packer.EndPack();
            var esbmsg = handler.GetT2Esbmsg(functionNo);
            esbmsg.MsgBody = packer.PackerBuffer;
            handler.SyncSend(ref esbmsg, 5000);
            Assert.Equal(0, esbmsg.ReturnCode);
            return handler.GetT2UnPacker(esbmsg.MsgBody);
        }

        [Fact]
        public void AnAcceptedOrderGivesBackItsEntrustNumberAndPassesTheRiskCheck()
        {
            UfxCallback.IsXCMode = false;
            using (var server = new T2StandInServer().Start())
            {
                var reply = Answer(server, 333002, packer =>
                {
                    packer.AddField(CommConstants.T2_FundAccount);
                    packer.AddField(CommConstants.T2_StockCode);
                    packer.AddField(CommConstants.T2_EntrustAmount, T2PackerFieldType.Int);
                    packer.AddField(CommConstants.T2_EntrustPrice, T2PackerFieldType.Double);
                    packer.AddValue("10001");
                    packer.AddValue("600000");
                    packer.AddValue(100);
                    packer.AddValue(12.5);
                });

                var entrustNo = UfxCallback.GetEntrustNo(reply);
                Assert.NotEqual("", entrustNo);
                Assert.Equal(reply.GetInt(CommConstants.T2_EntrustNo).ToString(), entrustNo);
                Assert.True(UfxCallback.CheckRiskReply(reply, 333002, out var message));
                Assert.Equal("", message);
            }
        }

        [Fact]
        public void AReplyWithAnErrorCodeIsRefusedWithItsTextAndTheBlockingWarnings()
        {
            UfxCallback.IsXCMode = false;
            var warnings = new TORREBEX.Communication.T2Packer();
            warnings.BeginPack();
            warnings.AddField(CommConstants.T2_RiskeLevel, T2PackerFieldType.Char);
            warnings.AddField(CommConstants.T2_EntrustContent);
            warnings.AddValue('2'); warnings.AddValue("over the single-stock limit");
            warnings.AddValue('1'); warnings.AddValue("only a notice");
            warnings.EndPack();

            var packer = new TORREBEX.Communication.T2Packer();
            packer.BeginPack();
            packer.AddField(CommConstants.T2_Error_No, T2PackerFieldType.Int);
            packer.AddField(CommConstants.T2_Error_Info);
            packer.AddField(CommConstants.T2_Reserved, T2PackerFieldType.Char);
            packer.AddField(CommConstants.T2_RiskerWarn, T2PackerFieldType.Raw);
            packer.AddValue(-61);
            packer.AddValue("refused by risk control\n");
            packer.AddValue('2');
            packer.AddValue(warnings.PackerBuffer);
            packer.EndPack();

            Assert.False(UfxCallback.CheckRiskReply(new TORREBEX.Communication.T2UnPacker(packer.PackerBuffer), 333002, out var message));
            Assert.Contains("refused by risk control", message);
            Assert.Contains("over the single-stock limit", message);
            Assert.DoesNotContain("only a notice", message);
        }
    }
}
