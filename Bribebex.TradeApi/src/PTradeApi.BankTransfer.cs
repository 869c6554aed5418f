/*
 * Sends bank–securities transfer requests and transfer-record queries as UFX function calls on the
 * SysNodeId node, and returns each result wrapped in a Reply. Each of the three methods builds a
 * UfxFunction with a function number and three handlers. The packer handler writes the header,
 * declares the fields, runs RequestPacker and then adds the values in the same order as the
 * fields. The unpacker handler copies the answer into the Reply, and the exception handler records
 * the failure on it. The query pages through results by sending back a position string taken from
 * the previous page.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;
using TORREBEX.WPF.Core;
using TORREBEX.Log;
using TORREBEX.Communication;
using Newtonsoft.Json.Linq;
using Bribebex.WPF.Core;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
  public partial class PTradeApi : ISecuApi, ITradeApi
  {
    #region 接口

    /// <summary>
    /// Pages through function 362903 and gathers every returned row from every page into one Reply.
    /// Paging continues only while the last row read has flag '1', the page held at least one row
    /// and that row's position string is non-empty. It also stops as soon as the reply carries an
    /// error.
    /// </summary>
    public async System.Threading.Tasks.Task<Reply<BankTransferQryResponse>> QueryBankTransfer(BankTransferQryRequest request)
    {
      Reply<BankTransferQryResponse> reply = new Reply<BankTransferQryResponse>();

      // The flag starts at '1' and the cursor starts empty, so the first pass issues a call with
      // no position. If QueryRequestNum is below 1, the else branch breaks at once and the reply
      // comes back empty without any call.
      var pageFlag = '1';
      var count = request.QueryRequestNum;
      var positionStr = "";

      while (!reply.HasError)
      {
        if (pageFlag == '1' && count >= 1)
        {
          // The count is reset so that it counts only the rows of the page about to be fetched. If
          // a page returns no rows, count stays 0 and the next loop check falls to the else branch
          // and ends paging.
          count = 0;

          await new UfxFunction(SysNodeId)
          {
            FunctionNo = 362903,
            PackerHandler = (packer) =>
            {
              // The AddValue calls below must match these AddField declarations one for one and in
              // the same order, with RequestPacker running between the two groups.
              HeaderPacker(packer);

              packer.AddField(T2PF.BRANCH_NO, T2PFT.I, 16000000, 4);
              packer.AddField(T2PF.OP_ENTRUST_WAY, T2PFT.C, 16000000, 4);
              packer.AddField(T2PF.OP_STATION, T2PFT.S, 16000000, 4);
              packer.AddField(T2PF.CLIENT_ID, T2PFT.S, 16000000, 4);
              packer.AddField(T2PF.FUND_ACCOUNT, T2PFT.S, 16000000, 4);
              packer.AddField(T2PF.PASSWORD, T2PFT.S, 16000000, 4);
              packer.AddField(T2PF.USER_TOKEN, T2PFT.S, 16000000, 4);
              packer.AddField(T2PF.ASSET_PROP, T2PFT.C, 16000000, 4);
              packer.AddField(T2PF.ENTRUST_NO, T2PFT.S, 16000000, 4);
              packer.AddField(T2PF.ACTION_IN, T2PFT.I, 16000000, 4);
              packer.AddField(T2PF.POSITION_STR, T2PFT.S, 16000000, 4);
              packer.AddField(T2PF.REQUEST_NUM, T2PFT.I, 16000000, 4);
              packer.AddField(T2PF.CLIENT_GUID, T2PFT.S, 16000000, 4);
              packer.AddField(T2PF.CLIENT_INFO, T2PFT.S, 16000000, 4);
              packer.AddField(T2PF.CLIENT_IP, T2PFT.S, 16000000, 4);
              packer.AddField(T2PF.CLIENT_MAC, T2PFT.S, 16000000, 4);

              RequestPacker(packer, request);

              packer.AddValue(request.BranchNo);
              packer.AddValue(request.OpEntrustWay);
              packer.AddValue(request.OpStation);
              packer.AddValue(request.ClientId);
              packer.AddValue(request.FundAccount);
              packer.AddValue(request.Password);
              packer.AddValue(request.UserToken);
              packer.AddValue(request.AssetProp);
              packer.AddValue(request.EntrustNo);
              packer.AddValue(request.ActionIn);
              // Holds the position string of the last row of the previous page, or an empty string
              // on the first call.
              packer.AddValue(positionStr);
              // The page size sent is QueryRequestNum on every call, not the number of rows still
              // wanted.
              packer.AddValue(request.QueryRequestNum);
              packer.AddValue(request.ClientGuid);
              packer.AddValue(request.ClientInfo);
              packer.AddValue(request.ClientIP);
              packer.AddValue(request.ClientMAC);

            },
            UnPackerHandler = (unpacker) =>
            {
              while (!unpacker.IsEOF)
              {
                // This value is overwritten for each row, so only the last row's flag decides
                // whether another page is requested. A missing field reads as '1'.
                pageFlag = unpacker.GetChar(T2PF.VER_CTRL_FLAG, '1');

                var response = new BankTransferQryResponse()
                {
                  EntrustTime = unpacker.GetInt(T2PF.ENTRUST_TIME, 0),
                  BankName = unpacker.GetStr(T2PF.BRANCH_NAME, ""),
                  EntrustNo = unpacker.GetStr(T2PF.ENTRUST_NO, ""),
                  MoneyType = unpacker.GetStr(T2PF.MONEY_TYPE, ""),
                  TransName = unpacker.GetStr(T2PF.BUSINESS_NAME, ""),
                  OccurBalance = unpacker.GetDouble(T2PF.OCC_BALANCE, 0),
                  BktransStatus = unpacker.GetChar(T2PF.ENTRUST_STATUS, '0'),
                  CancelInfo = unpacker.GetStr(T2PF.CANCEL_INFO, ""),
                  BankErrorInfo = unpacker.GetStr(T2PF.ERROR_INFO, ""),
                  PositionStr = unpacker.GetStr(T2PF.POSITION_STR, ""),
                  BankNo = unpacker.GetStr(T2PF.BANK_NO, ""),
                  PostBalance = unpacker.GetDouble(T2PF.POST_BALANCE, 0),
                  EntrustDate = unpacker.GetInt(T2PF.ENTRUST_DATE, 0),
                  Remark = unpacker.GetStr(T2PF.REMARK, ""),
                  ClientId = unpacker.GetStr(T2PF.CLIENT_ID, ""),
                  ClientName = unpacker.GetStr(T2PF.CUST_NAME, ""),
                  BankAccount = unpacker.GetStr(T2PF.BANK_ACCT, ""),
                  ExtTransType = unpacker.GetStr(T2PF.EXTERNAL_TRANS_TYPE, ""),
                  BankBalance = unpacker.GetDouble(T2PF.BANK_BALANCE, 0),
                };
                // Also overwritten per row, so the cursor for the next call is the last row's
                // position string.
                positionStr = response.PositionStr;
                // The first row of the first non-empty page becomes reply.Response. Result
                // collects every row from every page in arrival order.
                if (reply.Result.Count == 0)
                {
                  reply.Response = response;
                }
                reply.Result.Add(response);

                unpacker.Next();
                count++;
              }


            },
            ExceptionHandler = (ex) =>
            {
              // After the call returns, the loop's HasError check stops any further paging. Rows
              // already collected stay in the reply.
              reply.SetError(ex.Message);
            },
          }.Call();


          // Example with QueryRequestNum 20: page one returns 20 rows ending with flag '1' and
          // position "p20", so the loop calls again with "p20". Page two returns 7 rows with flag
          // '1', so count is 7 and a third call follows. If that call returns 0 rows, count stays
          // 0 and the else branch ends paging.
          if (string.IsNullOrEmpty(positionStr))
            break;
        }
        else
        {
          break;
        }
      }

      return reply;
    }

    /// <summary>
    /// Submits a transfer through function 362904, including the bank account. On success it
    /// returns the entrust number. On a UfxException with error number -65, it still recovers the
    /// entrust number from the error buffer and also marks the reply as failed.
    /// </summary>
    public async System.Threading.Tasks.Task<Reply<BankSecuTransferResponse>> BankSecuTransferExAsync(BankSecuTransferRequest request)
    {
      var reply = new Reply<BankSecuTransferResponse>();

      await new UfxFunction(SysNodeId)
      {
        FunctionNo = 362904,
        PackerHandler = (packer) =>
        {
          HeaderPacker(packer);

          // As in the query, the values below must follow these declarations in count and order,
          // with RequestPacker between the two groups.
          packer.AddField(T2PF.BRANCH_NO, T2PFT.I, 16000000, 4);
          packer.AddField(T2PF.OP_ENTRUST_WAY, T2PFT.C, 16000000, 4);
          packer.AddField(T2PF.OP_STATION, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.CLIENT_ID, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.FUND_ACCOUNT, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.PASSWORD, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.USER_TOKEN, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.ASSET_PROP, T2PFT.C, 16000000, 4);
          packer.AddField(T2PF.BANK_PASSWD, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.FUND_PASSWD, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.MONEY_TYPE, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.BANK_NO, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.BANK_ACCT, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.OCC_BALANCE, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.TRANSFER_DIRECTION, T2PFT.C, 16000000, 4);
          packer.AddField(T2PF.CLIENT_GUID, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.CLIENT_INFO, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.CLIENT_IP, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.CLIENT_MAC, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.PT_ENTRUST_SRC, T2PFT.I, 16000000, 4);

          RequestPacker(packer, request);

          packer.AddValue(request.BranchNo);
          packer.AddValue(request.OpEntrustWay);
          packer.AddValue(request.OpStation);
          packer.AddValue(request.ClientId);
          packer.AddValue(request.FundAccount);
          packer.AddValue(request.Password);
          packer.AddValue(request.UserToken);
          packer.AddValue(request.AssetProp);
          packer.AddValue(request.BankPassword);
          packer.AddValue(request.FundPassword);
          packer.AddValue(request.MoneyType);
          packer.AddValue(request.BankNo);
          packer.AddValue(request.BankAccount);
          packer.AddValue(request.OccurBalance);
          packer.AddValue(request.TransferDirection);
          packer.AddValue(request.ClientGuid);
          packer.AddValue(request.ClientInfo);
          packer.AddValue(request.ClientIP);
          packer.AddValue(request.ClientMAC);
          packer.AddValue(request.PtEntrustSrc);


        },
        UnPackerHandler = (unpacker) =>
        {
          //流水号返回，用于获取银行返回的信息
          reply.Response.EntrustNo = unpacker.GetStr(T2PF.ENTRUST_NO, "");

        },
        ExceptionHandler = (ex) =>
        {
          // Only a UfxException carries a raw reply buffer. Any other exception just sets the
          // error below.
          if (ex is UfxException)
          {
            byte[] result_buf = ((UfxException)ex).Buffer;
            // The raw buffer from the exception is reopened with a T2 unpacker so that fields can
            // be read from the failed reply.
            IT2UnPacker unpacker = UcfContext.T2.GetT2UnPacker(result_buf);

            var response = reply.Response;

            // A missing error number reads through the GetInt overload without a default.
            var errorNo = unpacker.GetInt(T2PF.ERROR_NO);

            // The entrust number is copied only for error number -65. For any other error number,
            // Response.EntrustNo keeps whatever it already held.
            if (errorNo == -65)
              response.EntrustNo = unpacker.GetStr(T2PF.ENTRUST_NO, "");

            // Hands the unpacker back to UcfContext.T2 once its fields have been read, before the
            // error is recorded.
            UcfContext.T2.ReleaseT2UnPacker(unpacker);
          }

          // Runs for every exception, so even the -65 case returns a reply with HasError set
          // alongside the recovered entrust number.
          reply.SetError(ex.Message);
        },
      }.Call();

      // The reply is returned whether the call succeeded or failed, so callers must check HasError
      // before trusting Response.
      return reply;
    }

    /// <summary>
    /// Submits a transfer through function 362905. The request matches BankSecuTransferExAsync
    /// except that no bank account field is sent. On failure the reply only carries the error
    /// message, with no entrust number recovered from the buffer.
    /// </summary>
    public async Task<Reply<BankSecuTransferResponse>> OneKeyTransfer(BankSecuTransferRequest request)
    {
      var reply = new Reply<BankSecuTransferResponse>();

      await new UfxFunction(SysNodeId)
      {
        FunctionNo = 362905,
        PackerHandler = (packer) =>
        {
          HeaderPacker(packer);
         
          packer.AddField(T2PF.BRANCH_NO, T2PFT.I, 16000000, 4);
          packer.AddField(T2PF.OP_ENTRUST_WAY, T2PFT.C, 16000000, 4);
          packer.AddField(T2PF.OP_STATION, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.CLIENT_ID, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.FUND_ACCOUNT, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.PASSWORD, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.USER_TOKEN, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.ASSET_PROP, T2PFT.C, 16000000, 4);
          packer.AddField(T2PF.BANK_PASSWD, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.FUND_PASSWD, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.MONEY_TYPE, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.BANK_NO, T2PFT.S, 16000000, 4);
          // BANK_ACCT is not declared between BANK_NO and OCC_BALANCE, and the value list below
          // skips BankAccount at the same position, which keeps the fields and values aligned.
          packer.AddField(T2PF.OCC_BALANCE, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.TRANSFER_DIRECTION, T2PFT.C, 16000000, 4);
          packer.AddField(T2PF.CLIENT_GUID, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.CLIENT_INFO, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.CLIENT_IP, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.CLIENT_MAC, T2PFT.S, 16000000, 4);
          packer.AddField(T2PF.PT_ENTRUST_SRC, T2PFT.I, 16000000, 4);

          RequestPacker(packer, request);

          packer.AddValue(request.BranchNo);
          packer.AddValue(request.OpEntrustWay);
          packer.AddValue(request.OpStation);
          packer.AddValue(request.ClientId);
          packer.AddValue(request.FundAccount);
          packer.AddValue(request.Password);
          packer.AddValue(request.UserToken);
          packer.AddValue(request.AssetProp);
          packer.AddValue(request.BankPassword);
          packer.AddValue(request.FundPassword);
          packer.AddValue(request.MoneyType);
          packer.AddValue(request.BankNo);
          // Follows BankNo directly, matching the field list above.
          packer.AddValue(request.OccurBalance);
          packer.AddValue(request.TransferDirection);
          packer.AddValue(request.ClientGuid);
          packer.AddValue(request.ClientInfo);
          packer.AddValue(request.ClientIP);
          packer.AddValue(request.ClientMAC);
          packer.AddValue(request.PtEntrustSrc);

        },
        UnPackerHandler = (unpacker) =>
        {
          //流水号返回，用于获取银行返回的信息
          reply.Response.EntrustNo = unpacker.GetStr(T2PF.ENTRUST_NO);


        },
        ExceptionHandler = (ex) =>
        {
          // Unlike BankSecuTransferExAsync, no fields are read from the exception buffer, so
          // Response.EntrustNo is not set on failure.
          reply.SetError(ex.Message);
        },
      }.Call();

      // As with the other transfer, callers must check HasError, because a failed call still
      // returns this reply.
      return reply;
    }



    #endregion
  }
}
