/*
 * Converts between T2 message buffers and the API's objects. OnSchemeDealReturn and the two Load
 * methods decode buffers through an unpacker from UcfContext.T2, PackSchemeStocks encodes stocks
 * through a packer, and UnpackStringList reads strings plus a row count. Every packer or unpacker
 * that is obtained is handed back with the matching Release call once its data has been read.
 * BuildParamString stands apart and only formats a dictionary as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
	public partial class PTradeApi : ISecuApi, ITradeApi
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SchemeDealReturn OnSchemeDealReturn(byte[] data)
		{
			SchemeDealReturn schemeDealReturn = null;
			IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(data);
			bool isEmpty = t2UnPacker.IsEmpty;
			if (!isEmpty)
			{
				schemeDealReturn = new SchemeDealReturn();
				schemeDealReturn.SchemeNo = t2UnPacker.GetStr(ParaName.scheme_no, "");
				schemeDealReturn.SchemeDetailNo = t2UnPacker.GetStr(ParaName.scheme_details_no, "");
				schemeDealReturn.StrategyNo = t2UnPacker.GetInt(ParaName.strategy_no, 0);
				schemeDealReturn.InitDate = t2UnPacker.GetInt(ParaName.init_date, 0);
				schemeDealReturn.BatchNo = t2UnPacker.GetInt(ParaName.report_batch_no, 0);
				schemeDealReturn.BranchNo = t2UnPacker.GetInt(ParaName.branch_no, 0);
				schemeDealReturn.FundAccount = t2UnPacker.GetStr(ParaName.fund_account, "");
				schemeDealReturn.ExchangeType = t2UnPacker.GetStr(ParaName.exchange_type, "");
				schemeDealReturn.StockCode = t2UnPacker.GetStr(ParaName.stock_code, "");
				schemeDealReturn.StockName = t2UnPacker.GetStr(ParaName.stock_name, "");
				schemeDealReturn.StockType = t2UnPacker.GetStr(ParaName.stock_type, ParaName.s_null);
				schemeDealReturn.EntrustBS = t2UnPacker.GetChar(ParaName.entrust_bs, '0');
				schemeDealReturn.EntrustAmount = t2UnPacker.GetInt(ParaName.entrust_amount, 0);
				schemeDealReturn.EntrustPrice = t2UnPacker.GetDouble(ParaName.entrust_price, 0.0);
				schemeDealReturn.EntrustType = t2UnPacker.GetChar(ParaName.entrust_type, '0');
				schemeDealReturn.EntrustProp = t2UnPacker.GetStr(ParaName.entrust_prop, ParaName.s_null);
				schemeDealReturn.EntrustStatus = t2UnPacker.GetChar(ParaName.entrust_status, '0');
				schemeDealReturn.BusinessAmount = t2UnPacker.GetInt(ParaName.business_amount, 0);
				schemeDealReturn.BusinessPrice = t2UnPacker.GetDouble(ParaName.business_price, 0.0);
				schemeDealReturn.BusinessBalance = t2UnPacker.GetDouble(ParaName.business_balance, 0.0);
				schemeDealReturn.BusinessId = t2UnPacker.GetStr(ParaName.business_id, "");
				schemeDealReturn.BusinessTime = t2UnPacker.GetInt(ParaName.business_time, 0);
				schemeDealReturn.RealType = t2UnPacker.GetChar(ParaName.real_type, '0');
				schemeDealReturn.RealStatus = t2UnPacker.GetChar(ParaName.real_status, '0');
				schemeDealReturn.OrderId = t2UnPacker.GetStr(ParaName.order_id, "");
				schemeDealReturn.OrigOrderId = t2UnPacker.GetStr(ParaName.orig_order_id, "");
				schemeDealReturn.CancelInfo = t2UnPacker.GetStr(ParaName.cancel_info, "");
				schemeDealReturn.AccountCode = t2UnPacker.GetStr(ParaName.account_code, "");
				// WithdrawNo and EntrustNo come from helpers that read the same unpacker, so these
				// calls must stay before the release below.
				schemeDealReturn.WithdrawNo = this.ExtractWithdrawNo(t2UnPacker);
				schemeDealReturn.EntrustNo = this.ExtractEntrustNo(t2UnPacker);
				// FormatMessage reads ExchangeType, which is set above. The raw entrust number is
				// overwritten by the formatted one.
				schemeDealReturn.EntrustNo = this.FormatMessage(schemeDealReturn.EntrustNo, schemeDealReturn.ExchangeType);
			}
			// Runs on both the empty and the filled path, so the unpacker is returned whether or
			// not a record was built.
			UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			return schemeDealReturn;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, List<AlgoParamSelect>> LoadAlgoParamSelects(byte[] data)
		{
			Dictionary<string, List<AlgoParamSelect>> dictionary = new Dictionary<string, List<AlgoParamSelect>>();
			IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(data);
			while (!t2UnPacker.IsEOF)
			{
				string algoId = t2UnPacker.GetStr(ParaName.algoid);
				List<AlgoParamSelect> stored;
				List<AlgoParamSelect> list = (dictionary.TryGetValue(algoId, out stored) ? stored : null);
				if (list == null)
				{
					list = new List<AlgoParamSelect>();
					dictionary.Add(algoId, list);
				}
				// The default ' ' means a row with no isselect field is treated as not selected.
				if (t2UnPacker.GetChar(ParaName.isselect, ' ') == '1')
				{
					list.Add(new AlgoParamSelect
					{
						SelectId = t2UnPacker.GetInt(ParaName.AlgoSelectId, 0),
						SelectLabel = t2UnPacker.GetStr(ParaName.SelectLabel, ""),
						SelectValue = t2UnPacker.GetStr(ParaName.SelectValue, "")
					});
				}
				// Advancing on every row, kept or not, is what lets the loop reach IsEOF.
				t2UnPacker.Next();
			}
			UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			return dictionary;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, List<AlgoParamLogic>> LoadAlgoParamLogics(byte[] data)
		{
			Dictionary<string, List<AlgoParamLogic>> dictionary = new Dictionary<string, List<AlgoParamLogic>>();
			IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(data);
			while (!t2UnPacker.IsEOF)
			{
				string algoId = t2UnPacker.GetStr(ParaName.algoid);
				List<AlgoParamLogic> stored;
				List<AlgoParamLogic> list = (dictionary.TryGetValue(algoId, out stored) ? stored : null);
				if (list == null)
				{
					list = new List<AlgoParamLogic>();
					dictionary.Add(algoId, list);
				}
				list.Add(new AlgoParamLogic
				{
					SelectId = t2UnPacker.GetInt(ParaName.AlgoSelectId),
					ParamName = t2UnPacker.GetStr(ParaName.ParamName),
					VisibleFlag = t2UnPacker.GetChar(ParaName.isselect) == '1',
					EditorFlag = t2UnPacker.GetChar(ParaName.iEditor) == '1'
				});
				t2UnPacker.Next();
			}
			UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			return dictionary;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string BuildParamString(Dictionary<string, string> paramDict)
		{
			string result;
			if (paramDict == null)
			{
				result = string.Empty;
			}
			else
			{
				StringBuilder stringBuilder = new StringBuilder();
				foreach (KeyValuePair<string, string> keyValuePair in paramDict)
				{
					stringBuilder.Append("<");
					stringBuilder.Append(keyValuePair.Key);
					stringBuilder.Append(">");
					stringBuilder.Append(keyValuePair.Value);
					stringBuilder.Append("</");
					stringBuilder.Append(keyValuePair.Key);
					stringBuilder.AppendLine(">");
				}
				result = stringBuilder.ToString();
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] PackSchemeStocks(List<AlgoSchemeStock> paramStockList)
		{
			byte[] result;
			if (paramStockList == null)
			{
				result = null;
			}
			else
			{
				IT2Packer t2Packer = UcfContext.T2.GetT2Packer(2);
				t2Packer.BeginPack();
				// Fields are declared before any value is added. Their order here must match the
				// order of the AddValue calls in the loop, or values land under the wrong field.
				t2Packer.AddField(ParaName.report_code, T2PackerFieldType.String, 16000000, 4);
				t2Packer.AddField(ParaName.market_no, T2PackerFieldType.String, 16000000, 4);
				t2Packer.AddField(ParaName.entrust_direction, T2PackerFieldType.String, 16000000, 4);
				t2Packer.AddField(ParaName.target_type, T2PackerFieldType.Char, 16000000, 4);
				t2Packer.AddField(ParaName.price_type, T2PackerFieldType.Char, 16000000, 4);
				t2Packer.AddField(ParaName.entrust_price, T2PackerFieldType.Double, 16000000, 4);
				t2Packer.AddField(ParaName.entrust_amount, T2PackerFieldType.Double, 16000000, 4);
				t2Packer.AddField(ParaName.entrust_balance, T2PackerFieldType.Double, 16000000, 4);
				t2Packer.AddField(ParaName.business_class, T2PackerFieldType.Char, 16000000, 4);
				foreach (AlgoSchemeStock algoSchemeStock in paramStockList)
				{
					t2Packer.AddValue(algoSchemeStock.ReportCode);
					t2Packer.AddValue(algoSchemeStock.MarketNo);
					t2Packer.AddValue(algoSchemeStock.EntrustDirection);
					t2Packer.AddValue(algoSchemeStock.StockTargetType);
					t2Packer.AddValue(algoSchemeStock.EntrustPriceType);
					t2Packer.AddValue(algoSchemeStock.InsPrice);
					t2Packer.AddValue(algoSchemeStock.InsAmount);
					t2Packer.AddValue(algoSchemeStock.InsBalance);
					t2Packer.AddValue(algoSchemeStock.BusinClass);
				}
				t2Packer.EndPack();
				// The buffer is taken before the packer is released, and that buffer is what gets
				// returned.
				byte[] packerBuffer = t2Packer.PackerBuffer;
				UcfContext.T2.ReleaseT2Packer(t2Packer);
				result = packerBuffer;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<string> UnpackStringList(byte[] data, ref long iRowCount)
		{
			List<string> list = new List<string>();
			if (data != null)
			{
				IT2UnPacker t2UnPacker = UcfContext.T2.GetT2UnPacker(data);
				while (!t2UnPacker.IsEOF)
				{
					iRowCount = t2UnPacker.GetInt64(ParaName.n_scheme_no, 0L);
					list.Add(t2UnPacker.GetStr(ParaName.scheme_details_no));
					t2UnPacker.Next();
				}
				UcfContext.T2.ReleaseT2UnPacker(t2UnPacker);
			}
			return list;
		}
	}
}
