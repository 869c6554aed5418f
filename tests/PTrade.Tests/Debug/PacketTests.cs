using System.Linq;
using Bribebex.Debug;
using TORREBEX.Communication;
using Xunit;

namespace PTrade.Tests.Debug
{
    // The debugger shows a T2 reply body as a tree: one child per row, one leaf per column.
    public class PacketTests
    {
        private static byte[] Pack(params string[][] rows)
        {
            var packer = new T2Packer();
            packer.BeginPack();
            packer.AddField("stock_code");
            packer.AddField("entrust_no", T2PackerFieldType.Int);
            foreach (var row in rows)
            {
                packer.AddStr(row[0]);
                packer.AddInt(long.Parse(row[1]));
            }
            packer.EndPack();
            return packer.PackerBuffer;
        }

        [Fact]
        public void ReplyRowsBecomeIndexedItemsOfTheBody()
        {
            var packet = Packet.CreateFromRawdata(Pack(new[] { "600570", "11" }, new[] { "000001", "12" }));

            var body = Assert.Single(packet.Items);
            Assert.True(body.IsCollection);
            Assert.Equal(new[] { "[0]", "[1]" }, body.Items.Select(i => i.Name));
            Assert.Equal(new object[] { "000001", "12" }, body.Items[1].Items.Select(i => i.Value));
            Assert.Equal("entrust_no", body.Items[1].Items[1].Name);
        }

        [Fact]
        public void ASingleRowPutsItsColumnsUnderTheBody()
        {
            var packet = Packet.CreateFromRawdata(Pack(new[] { "600570", "11" }));

            var body = Assert.Single(packet.Items);
            Assert.False(body.IsCollection);
            Assert.Equal(new[] { "stock_code", "entrust_no" }, body.Items.Select(i => i.Name));
            Assert.Empty(Packet.CreateFromRawdata(null).Items);
        }
    }
}
