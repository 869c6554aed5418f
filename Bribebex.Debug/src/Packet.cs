/*
 * Turns T2 ESB messages and raw packed bodies into a serializable tree of PacketItem nodes that
 * the debugger displays. Top-level nodes are a header, built from message fields and tags, and a
 * body, built by unpacking data with the UcfContext T2 unpacker. Body parsing reads the columns of
 * each row and recurses into embedded packed columns, releasing each unpacker after reading.
 */
using TORREBEX.Communication;
using System.Collections.Generic;
using System.Text;
using TORREBEX.WPF.Core;

namespace Bribebex.Debug
{

    [System.Serializable]
    public class Packet
    {
        /// <summary>
        /// Only the factory methods create packets, and Items starts empty.
        /// </summary>
        private Packet()
        {
            Items = new List<PacketItem>();
        }

        public List<PacketItem> Items { get; private set; }

        /// <summary>
        /// Builds the header node from fixed ESB fields and tags. Tags 9, 10 and 100 may hold
        /// several values, which are joined with commas.
        /// </summary>
        private void AddHead(IT2ESBMessage o)
        {
            var item = new PacketItem();
            item.Name = "T2头包";

            item.AddItem("08标签:FunctionId", o.FunctionID);
            item.AddItem("11标签:流水号", o.PacketID);
            item.AddItem("140标签:系统号", o.SystemNo);
            item.AddItem("141标签:子系统号", o.SubSystemNo);
            item.AddItem("12标签:用户id", o.GetItem(12).GetInt(0));
            item.AddItem("10标签:发送方请求/响应路径", JoinTagValues(o.GetItem(10)));
            item.AddItem("9标签:路由请求/响应路径", JoinTagValues(o.GetItem(9)));
            item.AddItem("100标签:内部路由", JoinTagValues(o.GetItem(100)));
            item.AddItem("返回码", o.ReturnCode);
            item.AddItem("错误码", o.ErrorNo);
            item.AddItem("错误信息", o.ErrorInfo);
            Items.Add(item);
        }

        private void AddBodyFromEsbmsg(IT2ESBMessage o)
        {
            AddBody(o.MsgBody);
        }

        /// <summary>
        /// A null body adds nothing. Otherwise the body node is appended before parsing, so it
        /// appears even when no columns are read.
        /// </summary>
        public void AddBody(byte[] data)
        {
            if (data == null)
            {
                return;
            }

            var body = new PacketItem();
            body.Name = "T2包体";
            Items.Add(body);

            var t2Handler = UcfContext.T2;
            var unpacker = t2Handler.GetT2UnPacker(data);
            // 判断是否是列表。
            // 即，当前的方式认为：只要是列表就大于1行
            // 但是如果返回单行列表，这种判断不了
            // 或者，列表当前1行就结束了，也判断不了
            if (unpacker.RowCount > 1)
            {
                // Each row becomes a child named by its zero-based index: [0], [1] and so on.
                body.IsCollection = true;
                var index = 0;
                while (!unpacker.IsEOF)
                {
                    var item = new PacketItem();
                    item.Name = $"[{index++}]";
                    SetItemValue(item, unpacker);

                    body.AddItem(item);
                    unpacker.Next();
                }
            }
            else
            {
                // The columns of a single row are added directly under the body node.
                SetItemValue(body, unpacker);
            }

            t2Handler.ReleaseT2UnPacker(unpacker);
        }

        /// <summary>
        /// Header only; DebugHelper's consumer appends the body later with AddBody.
        /// </summary>
        public static Packet CreateFromEsbmsg(IT2ESBMessage esbmsg)
        {
            var packet = new Packet();
            packet.AddHead(esbmsg);
            return packet;
        }

        /// <summary>
        /// Body only; a null array yields a packet with no items.
        /// </summary>
        public static Packet CreateFromRawdata(byte[] data)
        {
            var packet = new Packet();
            packet.AddBody(data);
            return packet;
        }

        /// <summary>
        /// Joins every value of a tag with commas. For example, three values a, b and c give
        /// "a,b,c", and zero values give an empty string.
        /// </summary>
        private string JoinTagValues(IT2TagItem o)
        {
            var builder = new StringBuilder();
            var count = o.GetCount();

            for (var i = 0; i < count - 1; i++)
            {
                builder.Append(o.GetString(i));
                builder.Append(",");
            }

            if (count > 0)
            {
                builder.Append(o.GetString(count - 1));
            }

            return builder.ToString();

        }

        private void SetItemValue(PacketItem o, IT2UnPacker packer)
        {
            for (ushort i = 0; i < packer.ColumnCount; i++)
            {
                var type = packer.GetColType(i);

                // A column of type R or P holds an embedded packed dataset. Its rows are unpacked
                // recursively and added straight under o as [0], [1] and so on, with no node for
                // the column name. A null raw value adds nothing.
                if (type == (sbyte)'R' || type == (sbyte)'P')
                {
                    var raw = packer.GetRawByIndex(i);
                    if (raw != null)
                    {
                        var t2Handler = UcfContext.T2;
                        var unpacker = t2Handler.GetT2UnPacker(raw);

                        var index = 0;
                        while (!unpacker.IsEOF)
                        {
                            var item = new PacketItem();
                            item.Name = $"[{index++}]";
                            SetItemValue(item, unpacker);

                            o.AddItem(item);
                            unpacker.Next();
                        }

                        t2Handler.ReleaseT2UnPacker(unpacker);
                    }
                }
                else
                {
                    // Other column types are read as strings under their column name.
                    o.AddItem(packer.GetColName(i), packer.GetStrByIndex(i));
                }
            }
        }
    }
}
