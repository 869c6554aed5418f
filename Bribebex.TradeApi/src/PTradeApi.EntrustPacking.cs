/*
 * Builds the outgoing T2 messages for an order, a withdrawal, a batch withdrawal and an alternate
 * order form. Each comes from a small holder of request, request id and stock account whose pack
 * method writes into a supplied IT2Packer. Every pack method follows one fixed sequence: the
 * shared HeaderPacker step, then the field declarations, then the shared RequestPacker step with
 * the request, then the values. Values carry no names and match fields purely by position, so the
 * Nth AddValue fills the Nth AddField of the same method. Across all four methods a given
 * FieldNameTable index is always filled from the same source member.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
  public partial class PTradeApi : ISecuApi, ITradeApi
  {
    private sealed partial class EntrustPacking
    {
      /// <summary>
      /// Writes 28 fields and then 28 values in matching order. It reads request, requestId and
      /// stockAccount straight off this holder, so all three must be set before the call.
      /// </summary>
      internal void PackEntrust(IT2Packer packer)
      {
        // Runs first so the shared header precedes this method's own fields; moving it below any
        // AddField would change the message layout.
        PTradeApi.HeaderPacker.Invoke(packer);
        // Each declaration gives a name looked up by table index, a kind (Int, Char, String or
        // Double) and the same two trailing arguments used throughout. This first Int field is
        // paired with requestId, the first value.
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(51254), T2PackerFieldType.Int, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4210), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712), T2PackerFieldType.String, 16000000, 4);
        // Int field in the thirteenth slot, which by position receives EntrustAmount.
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(456), T2PackerFieldType.Int, 16000000, 4);
        // The only Double field here; the fourteenth value, EntrustPrice, fills it.
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(488), T2PackerFieldType.Double, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(394), T2PackerFieldType.Char, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1328), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4378), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4260), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(612), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4240), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2712), T2PackerFieldType.String, 16000000, 4);
        // Char field declared only in this packing; by position it carries RegisteSureFlag.
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(25404), T2PackerFieldType.Char, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8936), T2PackerFieldType.Int, 16000000, 4);
        // Last field, paired with CreatTime; no other packing declares it.
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4280), T2PackerFieldType.String, 16000000, 4);
        // Sits between the last declaration and the first value in every packing and receives this
        // request. New fields belong above it and new values below it to keep that order.
        PTradeApi.RequestPacker.Invoke(packer, request);
        // Values are positional: requestId fills the first declared field and each later value
        // fills the next. Adding or removing a field therefore means adding or removing the value
        // at the same index.
        packer.AddValue(requestId);
        packer.AddValue(request.OpEntrustWay);
        packer.AddValue(request.OpStation);
        packer.AddValue(request.BranchNo);
        packer.AddValue(request.ClientId);
        // stockAccount comes from this holder rather than from the request, so the caller supplies
        // it separately; here it takes the sixth slot.
        packer.AddValue(stockAccount);
        packer.AddValue(request.FundAccount);
        packer.AddValue(request.Password);
        packer.AddValue(request.UserToken);
        packer.AddValue(request.AssetProp);
        packer.AddValue(request.ExchangeType);
        packer.AddValue(request.StockCode);
        packer.AddValue(request.EntrustAmount);
        packer.AddValue(request.EntrustPrice);
        packer.AddValue(request.EntrustBs);
        packer.AddValue(request.EntrustProp);
        packer.AddValue(request.MaxPriceLevels);
        packer.AddValue(request.ClientGuid);
        packer.AddValue(request.ClientInfo);
        packer.AddValue(request.ClientIP);
        packer.AddValue(request.ClientMAC);
        packer.AddValue(request.QuoteNo);
        packer.AddValue(request.AccountCode);
        packer.AddValue(request.AssetNo);
        packer.AddValue(request.CombiNo);
        packer.AddValue(request.RegisteSureFlag);
        packer.AddValue(request.PtEntrustSrc);
        packer.AddValue(request.CreatTime);
      }
    }

    /// <summary>
    /// Holds the inputs for one withdrawal message; PackWithdraw reads the three public fields, so
    /// they must be assigned beforehand.
    /// </summary>
    private sealed class WithdrawPacking
    {
      /// <summary>
      /// Read by PackWithdraw as it stands; requestId becomes the first value and stockAccount the
      /// sixth.
      /// </summary>
      public WithdrawRequest request;
      public int requestId;
      public string stockAccount;

      /// <summary>
      /// Writes 21 fields and 21 values. Unlike the order message it has no stock code, amount,
      /// price or direction; it carries EntrustNo instead and keeps EntrustProp.
      /// </summary>
      internal void PackWithdraw(IT2Packer packer)
      {
        PTradeApi.HeaderPacker.Invoke(packer);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(51254), T2PackerFieldType.Int, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4210), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
        // String field found only in the two withdrawal packings, filled by EntrustNo in the
        // eleventh slot.
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(346), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1328), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(612), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4240), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2712), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8936), T2PackerFieldType.Int, 16000000, 4);
        // Same placement rule as in the order packing, here handed the withdrawal request.
        PTradeApi.RequestPacker.Invoke(packer, request);
        packer.AddValue(requestId);
        packer.AddValue(request.OpEntrustWay);
        packer.AddValue(request.OpStation);
        packer.AddValue(request.BranchNo);
        packer.AddValue(request.ClientId);
        packer.AddValue(stockAccount);
        packer.AddValue(request.FundAccount);
        packer.AddValue(request.Password);
        packer.AddValue(request.UserToken);
        packer.AddValue(request.AssetProp);
        packer.AddValue(request.EntrustNo);
        packer.AddValue(request.EntrustProp);
        packer.AddValue(request.ExchangeType);
        packer.AddValue(request.ClientGuid);
        packer.AddValue(request.ClientInfo);
        packer.AddValue(request.ClientIP);
        packer.AddValue(request.ClientMAC);
        packer.AddValue(request.AccountCode);
        packer.AddValue(request.AssetNo);
        packer.AddValue(request.CombiNo);
        packer.AddValue(request.PtEntrustSrc);
      }
    }

    /// <summary>
    /// Takes the same three inputs and the same request type as WithdrawPacking, feeding the batch
    /// form.
    /// </summary>
    private sealed class WithdrawBatchPacking
    {
      public WithdrawRequest request;
      public int requestId;
      public string stockAccount;

      /// <summary>
      /// Differs from PackWithdraw by dropping the EntrustProp field and value and by ending with
      /// one more String field. That field reuses the table index of the seventeenth field, so both
      /// counts stay at 21.
      /// </summary>
      internal void PackWithdrawBatch(IT2Packer packer)
      {
        PTradeApi.HeaderPacker.Invoke(packer);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(51254), T2PackerFieldType.Int, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4210), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(346), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(612), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4240), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2712), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8936), T2PackerFieldType.Int, 16000000, 4);
        // Trailing field; by position the final AddValue fills it, and that call passes
        // AccountCode a second time.
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(612), T2PackerFieldType.String, 16000000, 4);
        PTradeApi.RequestPacker.Invoke(packer, request);
        packer.AddValue(requestId);
        packer.AddValue(request.OpEntrustWay);
        packer.AddValue(request.OpStation);
        packer.AddValue(request.BranchNo);
        packer.AddValue(request.ClientId);
        packer.AddValue(stockAccount);
        packer.AddValue(request.FundAccount);
        packer.AddValue(request.Password);
        packer.AddValue(request.UserToken);
        packer.AddValue(request.AssetProp);
        packer.AddValue(request.EntrustNo);
        packer.AddValue(request.ExchangeType);
        packer.AddValue(request.ClientGuid);
        packer.AddValue(request.ClientInfo);
        packer.AddValue(request.ClientIP);
        packer.AddValue(request.ClientMAC);
        packer.AddValue(request.AccountCode);
        packer.AddValue(request.AssetNo);
        packer.AddValue(request.CombiNo);
        packer.AddValue(request.PtEntrustSrc);
        packer.AddValue(request.AccountCode);
      }
    }

    /// <summary>
    /// Alternate order message built from the same EntrustRequest inputs, with its own field set
    /// and order.
    /// </summary>
    private sealed class EntrustAltPacking
    {
      /// <summary>
      /// Same roles as in the order packing, but stockAccount lands in the twenty-second slot
      /// rather than the sixth.
      /// </summary>
      public EntrustRequest request;
      public int requestId;
      public string stockAccount;

      /// <summary>
      /// Declares 23 fields: the order fields minus MaxPriceLevels, AssetNo, CombiNo,
      /// RegisteSureFlag and CreatTime, rearranged so the values below must follow this layout
      /// rather than PackEntrust's.
      /// </summary>
      internal void PackEntrustAlt(IT2Packer packer)
      {
        PTradeApi.HeaderPacker.Invoke(packer);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(51254), T2PackerFieldType.Int, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5508), T2PackerFieldType.Char, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(5540), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1328), T2PackerFieldType.String, 16000000, 4);
        // These Char, Double and Int fields come in the reverse of PackEntrust's order. The values
        // follow suit as EntrustBs, EntrustPrice, EntrustAmount.
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(394), T2PackerFieldType.Char, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(488), T2PackerFieldType.Double, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(456), T2PackerFieldType.Int, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8936), T2PackerFieldType.Int, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(612), T2PackerFieldType.String, 16000000, 4);
        // Declared near the end here, so stockAccount is the second-to-last value; QuoteNo, paired
        // with the next field, closes the message.
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4210), T2PackerFieldType.String, 16000000, 4);
        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4260), T2PackerFieldType.String, 16000000, 4);
        PTradeApi.RequestPacker.Invoke(packer, request);
        // The order of these values must track the declarations above one for one; swapping two
        // AddValue lines without swapping their fields puts each value under the other's name.
        packer.AddValue(requestId);
        packer.AddValue(request.OpEntrustWay);
        packer.AddValue(request.OpStation);
        packer.AddValue(request.BranchNo);
        packer.AddValue(request.ClientId);
        packer.AddValue(request.FundAccount);
        packer.AddValue(request.Password);
        packer.AddValue(request.UserToken);
        packer.AddValue(request.AssetProp);
        packer.AddValue(request.ExchangeType);
        packer.AddValue(request.StockCode);
        packer.AddValue(request.EntrustProp);
        packer.AddValue(request.EntrustBs);
        packer.AddValue(request.EntrustPrice);
        packer.AddValue(request.EntrustAmount);
        packer.AddValue(request.ClientGuid);
        packer.AddValue(request.ClientInfo);
        packer.AddValue(request.ClientIP);
        packer.AddValue(request.ClientMAC);
        packer.AddValue(request.PtEntrustSrc);
        packer.AddValue(request.AccountCode);
        packer.AddValue(stockAccount);
        packer.AddValue(request.QuoteNo);
      }
    }

    private sealed partial class CapitalQueryCall
    {
      /// <summary>
      /// Unlike the packing holders, this keeps no stock account alongside the request and id.
      /// </summary>
      public CapitalQryRequest request;
      public int requestId;
    }
  }
}
