using System.Collections.Generic;
using System.IO;
using System.Threading;
using T2Sdk;
using TORREBEX.Communication;
using Xunit;

namespace PTrade.Tests.Communication
{
    // Requests are packed and sent through TORREBEX.Communication to the stand-in T2 server on this
    // machine, and its answers read back through the unpacker.
    public class T2CommunicationTests
    {
        private static T2DataHandler Connect(T2StandInServer server)
        {
            var handler = new T2DataHandler();
            handler.Init(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "t2sdk.ini"), true);
            handler.Configuration.Servers = "127.0.0.1:1;" + server.Address;
            handler.SaveConfiguration(false, null);
            handler.Connect(5000);
            return handler;
        }

        private static IT2ESBMessage Send(IT2DataHandler handler, int functionNo, System.Action<IT2Packer> pack)
        {
            var packer = handler.GetT2Packer(2);
            packer.BeginPack();
            pack(packer);
            packer.EndPack();
            var esbmsg = handler.GetT2Esbmsg(functionNo);
            esbmsg.MsgBody = packer.PackerBuffer;
            handler.ReleaseT2Packer(packer);
            handler.SyncSend(ref esbmsg, 5000);
            return esbmsg;
        }

        [Fact]
        public void AnAnswerComesBackUnderItsFunctionFromTheFirstServerOfTheListThatAnswers()
        {
            using (var server = new T2StandInServer().Start())
            {
                var handler = Connect(server);
                var reply = Send(handler, 333101, packer =>
                {
                    packer.AddField("fund_account", T2PackerFieldType.Str);
                    packer.AddField("request_num", T2PackerFieldType.Iteger, 16000000, 4);
                    packer.AddValue("10001");
                    packer.AddValue(50);
                });

                Assert.Equal(0, reply.ReturnCode);
                Assert.Equal(333101, reply.FunctionID);
                Assert.Equal(server.Address, handler.ServerAddress);
                Assert.True(handler.GetT2UnPacker(reply.MsgBody).IsEOF);
            }
        }

        [Fact]
        public void ARefusalComesBackWithItsErrorNumberAndTextInTheHeaderAndTheBody()
        {
            using (var server = new T2StandInServer().Start())
            {
                var handler = Connect(server);
                // A cancel of an order the account does not have.
                var reply = Send(handler, 333017, packer =>
                {
                    packer.AddField("fund_account");
                    packer.AddField("entrust_no", T2PackerFieldType.Int);
                    packer.AddValue("10001");
                    packer.AddValue(999999);
                });
                var unpacker = handler.GetT2UnPacker(reply.MsgBody);

                Assert.NotEqual(0, reply.ReturnCode);
                Assert.NotEqual(0, reply.ErrorNo);
                Assert.Equal(reply.ErrorNo, unpacker.GetInt("F_RETURN_CODE"));
                Assert.Equal(reply.ErrorInfo, unpacker.GetStr("F_RETURN_MSG"));

                var raw = handler.GetT2Esbmsg(331200);
                raw.MsgBody = new byte[] { 1, 2, 3 };
                handler.SyncSend(ref raw, 5000);
                Assert.NotEqual(0, raw.ReturnCode);
            }
        }

        [Fact]
        public void AnAsynchronousAnswerReachesItsCallback()
        {
            using (var server = new T2StandInServer().Start())
            {
                var handler = Connect(server);
                var packer = handler.GetT2Packer();
                packer.BeginPack();
                packer.AddField("fund_account");
                packer.AddValue("10001");
                packer.EndPack();
                var esbmsg = handler.GetT2Esbmsg(333104);
                esbmsg.MsgBody = packer.PackerBuffer;
                esbmsg.PacketID = 77;
                IT2ESBMessage answer = null;
                using (var done = new ManualResetEventSlim())
                {
                    handler.AsyncSend(esbmsg, (sender, reply) => { answer = reply; done.Set(); }, 5000);
                    Assert.True(done.Wait(5000));
                }
                Assert.Equal(77, answer.PacketID);
            }
        }

        [Fact]
        public void RowsComeOutByNameAndPositionWithTheirTypes()
        {
            var packer = new TORREBEX.Communication.T2Packer();
            packer.BeginPack();
            packer.AddField("exchange_type", T2PackerFieldType.Char);
            packer.AddField("stock_code");
            packer.AddField("amount", T2PackerFieldType.Int);
            packer.AddField("price", T2PackerFieldType.Double);
            packer.AddField("nested", T2PackerFieldType.Raw);
            packer.AddValue('1'); packer.AddValue("600570"); packer.AddValue(300L); packer.AddValue(9.87); packer.AddValue(new byte[] { 7 });
            packer.AddValue("2"); packer.AddValue(1); packer.AddValue("42"); packer.AddValue("x"); packer.AddValue(null);
            packer.EndPack();

            var unpacker = new TORREBEX.Communication.T2UnPacker(packer.PackerBuffer);
            Assert.Equal(2, unpacker.RowCount);
            Assert.Equal('1', unpacker.GetChar("exchange_type"));
            Assert.Equal("600570", unpacker.GetStrByIndex(1));
            Assert.Equal(300, unpacker.GetInt("amount"));
            Assert.Equal(9.87, unpacker.GetDouble("price"));
            Assert.Equal(new byte[] { 7 }, unpacker.GetRaw("nested"));
            unpacker.Next();
            Assert.Equal("1", unpacker.GetStr("stock_code"));
            Assert.Equal(42, unpacker.GetInt("amount"));
            Assert.Equal(0, unpacker.GetDouble("price"));
            Assert.Equal(-99, unpacker.GetInt("missing", -99));
            unpacker.Next();
            Assert.True(unpacker.IsEOF);

            Assert.Throws<T2PackerException>(() => new TORREBEX.Communication.T2UnPacker(new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void PackingOutOfOrderIsRefused()
        {
            var packer = new TORREBEX.Communication.T2Packer();
            packer.BeginPack();
            Assert.Throws<T2PackerException>(() => packer.AddValue("no field yet"));
            packer.AddField("a");
            packer.AddField("b");
            packer.AddValue("1");
            Assert.Throws<T2PackerException>(() => packer.AddField("c"));
            Assert.Throws<T2PackerException>(() => packer.EndPack());
        }

        [Fact]
        public void PushesReachOnlyTheSubscriptionsTheirFieldsMatch()
        {
            using (var server = new T2StandInServer().Start())
            {
                var handler = Connect(server);
                var subscriber = handler.GetSubscriber("100001_0", 5000);
                var got = new List<string>();
                using (var pushed = new SemaphoreSlim(0))
                {
                    subscriber.OnPublished += (id, data, recv) => { lock (got) got.Add(recv.TopicName + ":" + data[0]); pushed.Release(); };
                    var parameter = new MC2SubscribeParameter { TopicName = "EntrustReturn" };
                    parameter.SetFilter("FundAccount", "100001");
                    subscriber.Subscribe(parameter, 5000);

                    Assert.Equal(0, server.Publish("EntrustReturn", new Dictionary<string, string> { ["FundAccount"] = "100002" }, new byte[] { 1 }));
                    Assert.Equal(1, server.Publish("EntrustReturn", new Dictionary<string, string> { ["FundAccount"] = "100001", ["SubBranchID"] = "8" }, new byte[] { 2 }));
                    Assert.True(pushed.Wait(5000));
                    Assert.Equal(new[] { "EntrustReturn:2" }, got);
                    Assert.Equal("FundAccount=100001", System.Text.Encoding.UTF8.GetString(Assert.Single(subscriber.SubscribedTopics).FilterRaw));

                    subscriber.CancelSubscribe();
                    Assert.Equal(0, server.Publish("EntrustReturn", new Dictionary<string, string> { ["FundAccount"] = "100001" }, new byte[] { 3 }));
                }
            }
        }
    }
}
