/*
 * Builds the outgoing request for the UI3016 margin-trading settlement query. PackRequest writes
 * the common header and declares fifteen named fields, then lets RequestPacker add its part and
 * finally supplies one value per field in the same order. The context object holds the request,
 * the current position string, the reply being filled and a row counter. A paging caller can
 * therefore repack the request with an updated positionStr on each call.
 */
using TORREBEX.Communication;
using System;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// [UI3016]交收.融资融券请求响应
        /// </summary>
        private sealed partial class ExtfinTransinfoQyrContext
        {
            public ExtfinTransinfoQyrRequest request;
            /// <summary>
            /// Sent as the ninth value, so each repacked request resumes from whatever position
            /// string was last stored here.
            /// </summary>
            public string positionStr;
            public Reply<ExtfinTransinfoQyrResponse> reply;

            /// <summary>
            /// Row counter for a paging caller; PackRequest neither reads nor changes it.
            /// </summary>
            public int count;

            internal void PackRequest(IT2Packer packer)
            {
                // 写入参数头
                HeaderPacker.Invoke(packer);
                // 写入请求头
                packer.AddField("8", T2PackerFieldType.Char, 16000000, 4);
                // Values are matched to these declarations by position. Adding, removing or
                // reordering a field needs the same change among the AddValue calls below, or
                // values land under the wrong field.
                packer.AddField("102", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("3536", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("6116", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("8686", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("8712", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("8418", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("8440", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("34434", T2PackerFieldType.String, 16000000, 4);

                // RequestPacker runs after every field is declared and before any value is added,
                // and it receives the request.
                RequestPacker.Invoke(packer, request);

                /// 委托方式
                packer.AddValue(request.OpEntrustWay);
                /// 站点地址
                packer.AddValue(request.OpStation);
                /// 分支机构
                packer.AddValue(request.BranchNo);
                /// 资产属性
                packer.AddValue(request.AssetProp);
                /// 客户号
                packer.AddValue(request.ClientId);
                /// 资金账号
                packer.AddValue(request.FundAccount);
                /// 密码
                packer.AddValue(request.Password);
                /// 身份令牌
                packer.AddValue(request.UserToken);
                /// 定位串
                packer.AddValue(positionStr);
                /// 请求记录数
                packer.AddValue(request.QueryRequestNum);
                /// 客户端标识
                packer.AddValue(request.ClientGuid);
                /// 客户端信息
                packer.AddValue(request.ClientInfo);
                /// 客户端IP地址
                packer.AddValue(request.ClientIP);
                /// 客户端MAC地址
                packer.AddValue(request.ClientMAC);
                /// 返还状态
                packer.AddValue(request.EnTprtransStatus);
            }
        }
    }
}
