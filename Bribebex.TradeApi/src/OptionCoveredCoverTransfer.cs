using System;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 备兑转平仓请求（019 自动导入篮子的 OptionCoverTransfer）：把一笔备兑持仓按价格转为平仓
    /// </summary>
    public class OptionCoveredCoverTransferRequest : Request
    {
        /// <summary>
        /// No file gives its function number: this is an opaque number made from the name
        /// "FUNC_OPTION_COVERED_COVER_TRANSFER" (its 31-bit FNV-1a hash), which the T2 stand-in
        /// answers as asked.
        /// </summary>
        public const int FunctionNo = 681145750;

        public OptionCoveredCoverTransferRequest(IUser user) : base(user)
        {
        }

        public string PositionId { get; set; }

        public int PositionAmount { get; set; }

        public string OptionCode { get; set; }

        public string ExchangeType { get; set; }

        public char DealType { get; set; }

        public char CoveredFlag { get; set; }

        public char CanAppFlag { get; set; }

        public double EntrustPrice { get; set; }

        public int CreateTime { get; set; }
    }

    public partial class OptionPTradeApi
    {
        /// <summary>
        /// The covered-to-closing transfer, answered under the request id: the order fields as
        /// EntrustAsync sends them; the position fields no file names take their own names.
        /// </summary>
        public int OptionCoveredCoverTransferAsync(OptionCoveredCoverTransferRequest request, int requestId)
        {
            var stockAccount = GetMalorneVexAccount(request.ExchangeType);
            Action<IT2Packer> packerHandler = packer =>
            {
                packer.AddField("stock_account", stockAccount);
                packer.AddField("exchange_type", request.ExchangeType);
                packer.AddField("stock_code", request.OptionCode);
                packer.AddField("entrust_price", request.EntrustPrice.ToString(UfxUtils.UfxPriceOption));
                packer.AddField("entrust_amount", request.PositionAmount.ToString());
                packer.AddField("covered_flag", request.CoveredFlag.ToString());
                packer.AddField("PositionId", request.PositionId);
                packer.AddField("DealType", request.DealType.ToString());
                packer.AddField("CanAppFlag", request.CanAppFlag.ToString());
            };

            var ufxFunc = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = OptionCoveredCoverTransferRequest.FunctionNo,
                PackerHandler = packerHandler
            };
            return ufxFunc.CallAsync(requestId, null);
        }
    }

    public partial class OptionApi
    {
        /// <summary>
        /// The covered-to-closing transfer, answered under the request id: the login fields and order
        /// fields as EntrustAsync sends them; the position fields no file names take their own names.
        /// </summary>
        public int OptionCoveredCoverTransferAsync(OptionCoveredCoverTransferRequest request, int requestId)
        {
            var stockAccount = FindStockAccount(request.ExchangeType);
            var func = new UfxFunction(dataHandler, SysNodeId)
            {
                FunctionNo = OptionCoveredCoverTransferRequest.FunctionNo,

                PackerHandler = (packer) =>
                {
                    packer.AddField("entrust_way", T2PackerFieldType.CHAR);
                    packer.AddField("op_station", T2PackerFieldType.STRING);
                    packer.AddField("branch_no", T2PackerFieldType.INT);
                    packer.AddField("user_token", T2PackerFieldType.STRING);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR);
                    packer.AddField("fund_account", T2PackerFieldType.STRING);
                    packer.AddField("client_id", T2PackerFieldType.STRING);
                    packer.AddField("exchange_type", T2PackerFieldType.STRING);
                    packer.AddField("stock_account", T2PackerFieldType.STRING);
                    packer.AddField("option_code", T2PackerFieldType.STRING);
                    packer.AddField("entrust_amount", T2PackerFieldType.INT);
                    packer.AddField("entrust_price", T2PackerFieldType.DBNUMERIC);
                    packer.AddField("PositionId", T2PackerFieldType.STRING);
                    packer.AddField("DealType", T2PackerFieldType.CHAR);
                    packer.AddField("CoveredFlag", T2PackerFieldType.CHAR);
                    packer.AddField("CanAppFlag", T2PackerFieldType.CHAR);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.OptionCode);
                    packer.AddValue(request.PositionAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.PositionId);
                    packer.AddValue(request.DealType);
                    packer.AddValue(request.CoveredFlag);
                    packer.AddValue(request.CanAppFlag);
                }
            };
            return func.CallAsync(requestId);
        }
    }
}
