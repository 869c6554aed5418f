/*
 * Wraps four remote functions on the node SysNodeId as async methods; each sends one request
 * record and copies named fields of the reply into a typed response. Every method creates a Reply
 * and then runs a UfxFunction with three handlers. The packer handler calls HeaderPacker, declares
 * named and typed columns, calls RequestPacker, and then adds the values in column order. The
 * unpacker handler fills reply.Response, and the exception handler stores the failure message on
 * the same Reply. That Reply is returned after Call completes, holding either the unpacked fields
 * or the error text.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.Debug;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi:ISecuApi,ITradeApi
    {
        /// <summary>
        /// Calls function 362925 with only the thirteen common columns and reads back five values:
        /// a risk level, an end date, two flags and a minimum risk level.
        /// </summary>
        public async Task<Reply<AppropriateEnjoyQryResponse>> QueryAppropriateEnjoy(AppropriateEnjoyQryRequest request)
        {
            // Created before the call because both the unpacker and exception handlers capture it,
            // so whatever they set is on the object this method returns.
            var reply = new Reply<AppropriateEnjoyQryResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362925,
                PackerHandler = packer =>
                {
                    //公共
					HeaderPacker(packer);
					// The values carry no names, so the columns are matched by position. Each
					// AddField declares a name and type, and the AddValue calls below must follow
					// exactly this order. A column added here without a matching AddValue at the
					// same position would shift every later value into the wrong column.
					packer.AddField("entrust_way", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
					// RequestPacker is called after all of this method's declarations and before
					// any value, the same position it has in every method in this file.
					RequestPacker(packer, request);
					
					// There are thirteen values, one per declared column and in the same order.
					// OpEntrustWay fills the column named entrust_way, and BranchNo fills the Int
					// column branch_no.
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
					packer.AddValue(request.AccountCode);
					packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = unpacker =>
                {
					// Writes straight into the object held by reply.Response, so that object must
					// already exist when the reply is unpacked.
					var obj = reply.Response;
					obj.CorpRiskLevel = unpacker.GetInt("corp_risk_level");
					obj.CorpEndDate = unpacker.GetInt("corp_end_date");
					obj.OrganFlag = unpacker.GetChar("organ_flag");
					obj.ProfFlag = unpacker.GetChar("prof_flag");
					// This is the only read in the file given a second argument, the char '0'. The
					// other four reads in this handler use the single-argument form.
					obj.MinRiskLevel = unpacker.GetChar("min_risk_level", '0');
                },
                ExceptionHandler = ex =>
                {
                    // Only the exception's message is kept. Nothing is rethrown, so the caller
                    // learns of the failure only through the returned reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Returned in both outcomes: with fields filled by the unpacker, or with the error set
            // by the exception handler.
            return reply;
        }
        
        
        
        /// <summary>
        /// Calls function 362926 with the thirteen common columns plus seven of its own: a security
        /// code, an exchange type, four Elig flags and a business risk level. It reads back a
        /// single batch number.
        /// </summary>
        public async Task<Reply<AppropriateSecutradeJourResponse>> JourAppropriateSecutrade(AppropriateSecutradeJourRequest request)
        {
            var reply = new Reply<AppropriateSecutradeJourResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362926,
                PackerHandler = packer =>
                {
                    //公共
					HeaderPacker(packer);
					packer.AddField("entrust_way", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
					
					//私有
					packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("elig_risk_flag", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("elig_investkind_flag", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("elig_term_flag", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("elig_deficitrate_flag", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("busi_risk_level", T2PackerFieldType.Char, 16000000, 4);
					// Called after the seven private declarations, so those columns sit directly
					// after the thirteen common ones, as in the other methods.
					RequestPacker(packer, request);
			
					// The common values repeat the order of the first method, from OpEntrustWay
					// through AssetNo, before the private values start.
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
					packer.AddValue(request.AccountCode);
					packer.AddValue(request.AssetNo);
					// The seven private values follow the common ones in the declared order,
					// stock_code through busi_risk_level. The four Elig flags and BusiRiskLevel go
					// into Char columns.
					packer.AddValue(request.StockCode);
					packer.AddValue(request.ExchangeType);
					packer.AddValue(request.EligRiskFlag);
					packer.AddValue(request.EligInvestkindFlag);
					packer.AddValue(request.EligTermFlag);
					packer.AddValue(request.EligDeficitrateFlag);
					packer.AddValue(request.BusiRiskLevel);
                },
                UnPackerHandler = unpacker =>
                {
					var obj = reply.Response;
					// instr_batch_no is the same field name that RecordAppropriateImformation
					// sends as its only private column.
					obj.InstrBatchNo = unpacker.GetInt("instr_batch_no");
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }
        
        
        
        /// <summary>
        /// Calls function 362927 with the common columns plus one Int batch number, and reads back
        /// a date, the batch number and a serial number.
        /// </summary>
        public async Task<Reply<AppropriateImformationRecordResponse>> RecordAppropriateImformation(AppropriateImformationRecordRequest request)
        {
            var reply = new Reply<AppropriateImformationRecordResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362927,
                PackerHandler = packer =>
                {
                    //公共
					HeaderPacker(packer);
					packer.AddField("entrust_way", T2PackerFieldType.Char, 16000000, 4);
					packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
					packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);
					
					//私有
					packer.AddField("instr_batch_no", T2PackerFieldType.Int, 16000000, 4);
					// Fourteen columns are declared before this call: the thirteen common ones and
					// instr_batch_no.
					RequestPacker(packer, request);
					
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
					packer.AddValue(request.AccountCode);
					packer.AddValue(request.AssetNo);
					// This last value lines up with instr_batch_no, the final declared column.
					// Dropping it would leave that column with no value.
					packer.AddValue(request.InstrBatchNo);
                },
                UnPackerHandler = unpacker =>
                {
					var obj = reply.Response;
					obj.InitDate = unpacker.GetInt("init_date");
					// The reply returns instr_batch_no as well, read into the response alongside
					// init_date and serial_no.
					obj.InstrBatchNo = unpacker.GetInt("instr_batch_no");
					obj.SerialNo = unpacker.GetInt("serial_no");
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }
        /// <summary>
        /// Queries an agreement model through function 414725.
        /// </summary>
        public async Task<Reply<ExteilgOfAgreementModelQryResponse>> ExteilgOfAgreementModelQry(ExteilgOfAgreementModelQryRequest request)
        {
            var reply = new Reply<ExteilgOfAgreementModelQryResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 414725,
                PackerHandler = packer =>
                {
                    // Unlike the three methods above, this layout starts with op_branch_no and
                    // uses op_entrust_way instead of entrust_way. It declares no asset_no column,
                    // which leaves thirteen columns in all.
                    HeaderPacker(packer);
                    packer.AddField("op_branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
					packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
					RequestPacker(packer, request);
					// request.BranchNo fills op_branch_no here and is sent again for branch_no, so
					// both columns carry the same number. For example, a BranchNo of 8 puts 8 in
					// each.
					packer.AddValue(request.BranchNo);
					// From here on the values follow the declared columns one to one,
					// op_entrust_way through account_code.
					packer.AddValue(request.OpEntrustWay);
					packer.AddValue(request.OpStation);
					packer.AddValue(request.BranchNo);
					packer.AddValue(request.ClientId);
					packer.AddValue(request.FundAccount);
					packer.AddValue(request.Password);
					packer.AddValue(request.UserToken);
					packer.AddValue(request.ClientGuid);
					packer.AddValue(request.ClientInfo);
					packer.AddValue(request.ClientIP);
					packer.AddValue(request.ClientMAC);
					packer.AddValue(request.AccountCode);
                },
                UnPackerHandler = unpacker =>
                {
					// Sixteen reply fields are mapped. asset_no is read with GetInt and
					// contract_doc_no with GetStr. Rates, quantities, values and the two margin
					// scales are read with GetDouble.
					var obj = reply.Response;
					obj.InitDate = unpacker.GetInt("init_date");
					obj.AssetNo = unpacker.GetInt("asset_no");
					obj.SerialNo = unpacker.GetInt("serial_no");
					obj.BusinessFlag = unpacker.GetInt("business_flag");
					obj.ContractDocNo = unpacker.GetStr("contract_doc_no");
						obj.EntrustType = unpacker.GetChar("entrust_type");
					obj.StockId = unpacker.GetInt("stock_id");
					obj.MecId = unpacker.GetInt("mec_id");
					obj.InterestRate = unpacker.GetDouble("interest_rate");
					obj.TotalAuditNum = unpacker.GetDouble("total_audit_num");
					obj.TotalAuditValue = unpacker.GetDouble("total_audit_value");
					// overdue_date and exterd_times are read as Int, like init_date and the
					// identifiers above them.
					obj.OverdueDate = unpacker.GetInt("overdue_date");
					obj.TotalNum = unpacker.GetDouble("total_num");
					obj.AgreeMarginScale = unpacker.GetDouble("agree_margin_scale");
					obj.GetMarginScale = unpacker.GetDouble("get_margin_scale");
					obj.ExterdTimes = unpacker.GetInt("exterd_times");
                },
                ExceptionHandler = ex =>
                {
                    // Errors are handled as in the other methods: only the message is recorded on
                    // the reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // The caller checks this reply for an error, since exceptions from the call are
            // absorbed by the handler above.
            return reply;
        }
        
        
        
    }
}
