using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
	public partial class UFTApi : ISecuApi, ITradeApi
	{
		/// <summary>
		/// The collateral securities transfer: sent as PTradeApi.SecuTransfer sends it (function 362890, its fields), the
		/// common block under the field ids of this API's other transfers; the stock account is the
		/// request's own, as this API's orders send it.
		/// </summary>
		public async Task<Reply<SecuTransferResponse>> SecuTransfer(SecuTransferRequest request)
		{
			var reply = new Reply<SecuTransferResponse>();
			await new UfxFunction()
			{
				FunctionNo = 362890,
				PackerHandler = packer =>
				{
					// Seventeen fields, seventeen values, in the same order.
					packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("1708", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("1854", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1090", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("1152", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("2309", T2PackerFieldType.String, 16000000, 4);
					packer.AddField(FieldNameTable.FieldNames.GetName(22460), T2PackerFieldType.Int, 16000000, 4);
					packer.AddField(FieldNameTable.FieldNames.GetName(20544), T2PackerFieldType.Char, 16000000, 4);
					packer.AddField(FieldNameTable.FieldNames.GetName(8686), T2PackerFieldType.String, 16000000, 4);
					packer.AddField(FieldNameTable.FieldNames.GetName(8712), T2PackerFieldType.String, 16000000, 4);
					packer.AddField(FieldNameTable.FieldNames.GetName(8418), T2PackerFieldType.String, 16000000, 4);
					packer.AddField(FieldNameTable.FieldNames.GetName(8440), T2PackerFieldType.String, 16000000, 4);
					packer.AddField(FieldNameTable.FieldNames.GetName(1002), T2PackerFieldType.String, 16000000, 4);
					packer.AddField(FieldNameTable.FieldNames.GetName(1712), T2PackerFieldType.String, 16000000, 4);
					packer.AddField(FieldNameTable.FieldNames.GetName(31038), T2PackerFieldType.String, 16000000, 4);
					packer.AddField(FieldNameTable.FieldNames.GetName(4210), T2PackerFieldType.String, 16000000, 4);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.OccurAmount);
					packer.AddValue(request.TransDirection);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
					packer.AddValue(request.ExchangeType);
					packer.AddValue(request.StockCode);
					packer.AddValue(request.CrdttransType);
					packer.AddValue(request.StockAccount);
				},
				ExceptionHandler = ex =>
				{
					reply.SetError(ex.Message);
				},
			}.Call();
			return reply;
		}
	}
}
