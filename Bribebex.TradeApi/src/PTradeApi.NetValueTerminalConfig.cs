/*
 * Implements four net-value and terminal-configuration calls on the trade API, and each follows
 * the same pattern: create a Reply, build a UfxFunction bound to SysNodeId with its own function
 * number, attach callbacks that write the request and read the answer, then await Call and return
 * the Reply. A request goes out either through a T2 packer or as an ESB message. The T2 packer
 * declares field names and types after HeaderPacker, then appends values after RequestPacker. The
 * ESB message carries a UTF-8 JSON body and three service strings in item 23. The Reply objects
 * are filled only by these captured callbacks, and every exception handler stores just the
 * exception message through SetError.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
  public partial class PTradeApi : ISecuApi, ITradeApi
  {
    /// <summary>
    /// Submits a net-value analysis for the account over begin_date to end_date and hands back a
    /// single serial number from the answer, not any analysis rows.
    /// </summary>
    public async Task<Reply<NetValueAnalysisResponse>> NetValueAnalysis(NetValueAnalysisRequest request)
    {
      var res = new Reply<NetValueAnalysisResponse>();

      // The node comes from SysNodeId and FunctionNo picks the server function; both, and all
      // handlers, are set before Call is awaited.
      var ufx = new UfxFunction(this.SysNodeId);
      ufx.FunctionNo = 362610;
      // All AddField calls come before any AddValue. The values are appended after RequestPacker,
      // so their order, together with whatever HeaderPacker and RequestPacker add, decides which
      // field each value lands in. Adding a field therefore needs both an AddField here and an
      // AddValue at the matching position.
      ufx.PackerHandler = (packer) =>
      {
        HeaderPacker(packer);
        packer.AddField("entity_id", T2PackerFieldType.Char, 16000000, 4);
        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("op_branch_no", T2PackerFieldType.Numeric_INT32, 16000000, 4);
        packer.AddField("op_entrust_way", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("begin_date", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("end_date", T2PackerFieldType.String, 16000000, 4);
        // pt_entrust_src is the one field packed here that QueryNetValue does not pack; its value
        // is appended last.
        packer.AddField("pt_entrust_src", T2PackerFieldType.Numeric_INT32, 16000000, 4);

        RequestPacker(packer, request);
        packer.AddValue(request.OpEntrustWay);
        packer.AddValue(request.OpStation);
        packer.AddValue(request.BranchNo);
        packer.AddValue(request.ClientId);
        packer.AddValue(request.FundAccount);
        packer.AddValue(request.Password);
        packer.AddValue(request.UserToken);
        packer.AddValue(request.AssetProp);
        packer.AddValue(request.ClientGuid);
        packer.AddValue(request.ClientInfo);
        packer.AddValue(request.ClientIP);
        packer.AddValue(request.ClientMAC);
        packer.AddValue(request.BeginDate);
        packer.AddValue(request.EndDate);
        packer.AddValue(request.PtEntrustSrc);
      };
      ufx.UnPackerHandler = (unpacker) =>
      {
        // There is no loop here: only serial_no of the current record is read, and it goes into
        // res.Response rather than res.Result, so any further rows are ignored.
        res.Response.SerialNo = unpacker.GetInt("serial_no");
      };
      // Errors reach the caller only through res; the handler keeps the message and drops the
      // exception object.
      ufx.ExceptionHandler = (ex) =>
      {
        res.SetError(ex.Message);
      };
      await ufx.Call();
      // res is returned whether or not SetError ran, so callers must check the Reply for an error
      // before trusting Response.
      return res;
    }

    /// <summary>
    /// Queries net values for an account over a date range. It uses the same packing as
    /// NetValueAnalysis without pt_entrust_src, but reads the answer as a list.
    /// </summary>
    public async Task<Reply<NetValueQryResponse>> QueryNetValue(NetValueQryRequest request)
    {
      var res = new Reply<NetValueQryResponse>();

      var ufx = new UfxFunction(this.SysNodeId);
      ufx.FunctionNo = 362612;
      ufx.PackerHandler = (packer) =>
      {
        HeaderPacker(packer);
        packer.AddField("entity_id", T2PackerFieldType.Char, 16000000, 4);
        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("op_branch_no", T2PackerFieldType.Numeric_INT32, 16000000, 4);
        packer.AddField("op_entrust_way", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("begin_date", T2PackerFieldType.String, 16000000, 4);
        packer.AddField("end_date", T2PackerFieldType.String, 16000000, 4);
        RequestPacker(packer, request);
        packer.AddValue(request.OpEntrustWay);
        packer.AddValue(request.OpStation);
        packer.AddValue(request.BranchNo);
        packer.AddValue(request.ClientId);
        packer.AddValue(request.FundAccount);
        packer.AddValue(request.Password);
        packer.AddValue(request.UserToken);
        packer.AddValue(request.AssetProp);
        packer.AddValue(request.ClientGuid);
        packer.AddValue(request.ClientInfo);
        packer.AddValue(request.ClientIP);
        packer.AddValue(request.ClientMAC);
        packer.AddValue(request.BeginDate);
        packer.AddValue(request.EndDate);
      };
      ufx.UnPackerHandler = (unpacker) =>
      {
        // Reads every returned row until IsEOF, one NetValueQryResponse per row in the order
        // received; an empty answer leaves res.Result empty. Next must stay at the end of the loop
        // body, or the same row would be read again forever.
        while (!unpacker.IsEOF)
        {
          var item = new NetValueQryResponse();
          item.FundAccount = unpacker.GetStr("fund_account");
          // init_date is read as an integer, while begin_date and end_date are packed as strings
          // on the request side.
          item.InitDate = unpacker.GetInt("init_date");
          item.BeginTotalAsset = unpacker.GetDouble("begin_total_asset");
          item.EndTotalAsset = unpacker.GetDouble("end_total_asset");
          item.InBalance = unpacker.GetDouble("in_balance");
          item.OutBalance = unpacker.GetDouble("out_balance");
          item.NetValue = unpacker.GetDouble("net_value");
          res.Result.Add(item);
          unpacker.Next();
        }
      };
      ufx.ExceptionHandler = (ex) =>
      {
        res.SetError(ex.Message);
      };
      await ufx.Call();

      return res;
    }

    public async Task<Reply<TerminalConfigQryResponse>> QueryTerminalConfig(TerminalConfigQryRequest request)
    {
      var res = new Reply<TerminalConfigQryResponse>();
      var ufx = new UfxFunction(this.SysNodeId);
      ufx.FunctionNo = 362613;
      // The request format depends on the global MSApiModel. Under T3, the JSON body carries only
      // fund_account and asset_prop, so operator, password, token and client fields are not sent.
      // Any other model uses the T2 packer below.
      if (UfxCallback.MSApiModel == MSApiModel.T3)
      {
        ufx.ESBHandler = (esbmsg) =>
        {
          var sb = new StringBuilder();
          // sb is converted only after the writer is disposed, which flushes any buffered JSON
          // into it.
          using (JsonWriter w = new JsonTextWriter(new StringWriter(sb)))
          {
            w.WriteStartObject();
            w.WritePropertyName("fund_account");
            w.WriteValue(request.FundAccount);
            w.WritePropertyName("asset_prop");
            w.WriteValue(request.AssetProp);
            w.WriteEndObject();
          }
          esbmsg.MsgBody = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
          // Item 23 receives the service code, service version and function number strings from
          // Globals.MSESBDefines, at indexes 0, 1 and 2 in that order.
          esbmsg.GetItem(23).SetString(Globals.MSESBDefines.UFX_SERVICE_UFX_SERVICE_CODE, 0);
          esbmsg.GetItem(23).SetString(Globals.MSESBDefines.UFX_SERVICE_UFX_SERVICE_VERSION, 1);
          esbmsg.GetItem(23).SetString(Globals.MSESBDefines.UFX_SERVICE_UFX_FUNCTION_NO, 2);
        };
      }
      else
      {
        // Packs the same identity and client fields as the net-value calls, with no date fields.
        ufx.PackerHandler = (packer) =>
        {
          HeaderPacker(packer);
          packer.AddField("entity_id", T2PackerFieldType.Char, 16000000, 4);
          packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
          packer.AddField("op_branch_no", T2PackerFieldType.Numeric_INT32, 16000000, 4);
          packer.AddField("op_entrust_way", T2PackerFieldType.String, 16000000, 4);
          packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
          packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
          packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
          packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
          packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
          packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
          packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
          packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
          RequestPacker(packer, request);
          packer.AddValue(request.OpEntrustWay);
          packer.AddValue(request.OpStation);
          packer.AddValue(request.BranchNo);
          packer.AddValue(request.ClientId);
          packer.AddValue(request.FundAccount);
          packer.AddValue(request.Password);
          packer.AddValue(request.UserToken);
          packer.AddValue(request.AssetProp);
          packer.AddValue(request.ClientGuid);
          packer.AddValue(request.ClientInfo);
          packer.AddValue(request.ClientIP);
          packer.AddValue(request.ClientMAC);
        };
      }
      // One reader serves both request formats. Each field read passes a fallback value (0, empty
      // string or '0'), so every row yields an item even if it lacks some fields.
      ufx.UnPackerHandler = (unpacker) =>
      {
        while (!unpacker.IsEOF)
        {
          var item = new TerminalConfigQryResponse();
          item.ConfigId = unpacker.GetInt("config_id", 0);
          item.ConfigName = unpacker.GetStr("config_name", "");
          item.ConfigType = unpacker.GetChar("config_type", '0');
          item.ConfigValueStr = unpacker.GetStr("config_value_str", "");
          item.ConfigNo = unpacker.GetInt("config_no", 0);
          item.ConfigInfo = unpacker.GetStr("config_info", "");
          res.Result.Add(item);
          unpacker.Next();
        }
      };
      ufx.ExceptionHandler = (ex) =>
      {
        res.SetError(ex.Message);
      };
      await ufx.Call();

      return res;
    }

    /// <summary>
    /// Sends a read-notice confirmation as a JSON service message with bull_no, client_ip and
    /// client_mac.
    /// </summary>
    public async Task<Reply<TerminalNoticeConfirmResponse>> TerminalNoticeConfirm(TerminalNoticeConfirmRequest request)
    {
      var res = new Reply<TerminalNoticeConfirmResponse>();
      var ufx = new UfxFunction(this.SysNodeId);
      ufx.FunctionNo = 362619;
      // Unlike QueryTerminalConfig, this call builds the ESB message whatever MSApiModel is set
      // to, and it has no packer path. bull_no, client_ip and client_mac join the two fields
      // QueryTerminalConfig sends.
      ufx.ESBHandler = (esbmsg) =>
      {
        var sb = new StringBuilder();
        using (JsonWriter w = new JsonTextWriter(new StringWriter(sb)))
        {
          w.WriteStartObject();
          w.WritePropertyName("fund_account");
          w.WriteValue(request.FundAccount);
          w.WritePropertyName("asset_prop");
          w.WriteValue(request.AssetProp);
          w.WritePropertyName("bull_no");
          w.WriteValue(request.BullNo);
          w.WritePropertyName("client_ip");
          w.WriteValue(request.ClientIP);
          w.WritePropertyName("client_mac");
          w.WriteValue(request.ClientMAC);
          w.WriteEndObject();
        }
        esbmsg.MsgBody = System.Text.Encoding.UTF8.GetBytes(sb.ToString());
        esbmsg.GetItem(23).SetString(Globals.MSESBDefines.UFX_SERVICE_UFX_SERVICE_CODE, 0);
        esbmsg.GetItem(23).SetString(Globals.MSESBDefines.UFX_SERVICE_UFX_SERVICE_VERSION, 1);
        esbmsg.GetItem(23).SetString(Globals.MSESBDefines.UFX_SERVICE_UFX_FUNCTION_NO, 2);
      };
      // No UnPackerHandler is set, so the returned Reply carries no parsed response data; the only
      // thing this method can put on it is an error message.
      ufx.ExceptionHandler = (ex) =>
      {
        res.SetError(ex.Message);
      };
      // Sends the request and returns the reply, with any error from the call stored on it.
      await ufx.Call();
      return res;
    }
  }
}
