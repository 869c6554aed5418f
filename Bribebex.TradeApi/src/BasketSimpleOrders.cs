using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// The request-numbered orders of 019's simple basket (BasketSimpleViewModel) that no file of the
    /// tree sends: the stock-account option order and its cancel, and the option and futures
    /// covered transfer, abandon, exercise, dated-check and waive-enter orders. No file shows their
    /// function numbers: each is an opaque number made from its name (the 31-bit FNV-1a hash of the
    /// name in the comment), which the T2 stand-in answers as asked. Like their neighbours they send
    /// without waiting; the answer or the refusal comes through UfxCallback under the request id.
    /// </summary>
    public static class BasketSimpleFunctionNo
    {
        /// <summary>FUNC_OPT_ACCT_STOCK_ENTRUST</summary>
        public const int OptAcctStockEntrust = 1941035020;
        /// <summary>FUNC_OPT_ACCT_STOCK_ENTRUST_WITHDRAW</summary>
        public const int OptAcctStockEntrustWithdraw = 1346985643;
        /// <summary>FUNC_OPTION_COVERED_TRANSFER</summary>
        public const int OptionCoveredTransfer = 1315121406;
        /// <summary>FUNC_OPTION_ABANDON_ENTRUST</summary>
        public const int OptionAbandonEntrust = 215238163;
        /// <summary>FUNC_OPTION_EXERCIS_ENTRUST</summary>
        public const int OptionExercisEntrust = 442428061;
        /// <summary>FUNC_OPTION_ENTRUST_DATED</summary>
        public const int OptionEntrustDated = 941674486;
        /// <summary>FUNC_OPTION_WAIVE_ENTER</summary>
        public const int OptionWaiveEnter = 780258229;
        /// <summary>FUNC_FUTU_COVERED_TRANSFER</summary>
        public const int FutuCoveredTransfer = 1050314379;
        /// <summary>FUNC_FUTU_ABANDON_ENTRUST</summary>
        public const int FutuAbandonEntrust = 1947490588;
        /// <summary>FUNC_FUTU_EXERCIS_ENTRUST</summary>
        public const int FutuExercisEntrust = 449827174;
        /// <summary>FUNC_FUTU_ENTRUST_DATED</summary>
        public const int FutuEntrustDated = 1526596845;
        /// <summary>FUNC_FUTU_WAIVE_ENTER</summary>
        public const int FutuWaiveEnter = 1931041110;
    }

    /// <summary>
    /// 股票账户期权委托（备兑）：原委托编号、备兑标记、备兑合约编号与备兑数量
    /// </summary>
    public class OptAcctStockEntrustRequest : Request
    {
        public OptAcctStockEntrustRequest(IUser user) : base(user)
        {
        }

        public string OrgiEntrustNo { get; set; }
        public string CoverFlag { get; set; }
        public string CoverContractId { get; set; }
        public string CoverQuantity { get; set; }
    }

    /// <summary>
    /// 股票账户期权委托撤单
    /// </summary>
    public class OptAcctStockEntrustWithdrawRequest : Request
    {
        public OptAcctStockEntrustWithdrawRequest(IUser user) : base(user)
        {
        }

        public string EntrustNo { get; set; }
    }

    /// <summary>
    /// 期权合约类委托（弃权、行权、执行月检查）：交易市场、期权代码与数量
    /// </summary>
    public abstract class OptionCodeOrderRequest : Request
    {
        protected OptionCodeOrderRequest(IUser user) : base(user)
        {
        }

        public string ExchangeType { get; set; }
        public string OptionCode { get; set; }
        public int EntrustAmount { get; set; }
    }

    /// <summary>期权自动弃权</summary>
    public class OptionAbandonEntrustRequest : OptionCodeOrderRequest
    {
        public OptionAbandonEntrustRequest(IUser user) : base(user)
        {
        }
    }

    /// <summary>期权自动行权</summary>
    public class OptionExercisEntrustRequest : OptionCodeOrderRequest
    {
        public OptionExercisEntrustRequest(IUser user) : base(user)
        {
        }
    }

    /// <summary>期权执行类委托前检查执行月</summary>
    public class OptionEntrustDatedRequest : OptionCodeOrderRequest
    {
        public OptionEntrustDatedRequest(IUser user) : base(user)
        {
        }
    }

    /// <summary>期权备兑划转：另带买卖方向与开平</summary>
    public class OptionTransferRequest : OptionCodeOrderRequest
    {
        public OptionTransferRequest(IUser user) : base(user)
        {
        }

        public char EntrustBS { get; set; }
        public char EntrustOC { get; set; }
    }

    /// <summary>期权放弃入组：另带委托属性与报价编号</summary>
    public class OptionWaiveEnterRequeset : OptionCodeOrderRequest
    {
        public OptionWaiveEnterRequeset(IUser user) : base(user)
        {
        }

        public string EntrustProp { get; set; }
        public string QuoteNo { get; set; }
    }

    /// <summary>
    /// 期货合约类委托（弃权、行权、执行月检查）：交易市场、合约代码与数量
    /// </summary>
    public abstract class FutuContractOrderRequest : Request
    {
        protected FutuContractOrderRequest(IUser user) : base(user)
        {
        }

        public string ExchangeType { get; set; }
        public string ContractCode { get; set; }
        public int EntrustAmount { get; set; }
    }

    /// <summary>期货自动弃权</summary>
    public class FutuAbandonEntrustRequest : FutuContractOrderRequest
    {
        public FutuAbandonEntrustRequest(IUser user) : base(user)
        {
        }
    }

    /// <summary>期货自动行权</summary>
    public class FutuExercisEntrustRequest : FutuContractOrderRequest
    {
        public FutuExercisEntrustRequest(IUser user) : base(user)
        {
        }
    }

    /// <summary>期货执行类委托前检查执行月</summary>
    public class FutuEntrustDatedRequest : FutuContractOrderRequest
    {
        public FutuEntrustDatedRequest(IUser user) : base(user)
        {
        }
    }

    /// <summary>期货备兑划转：另带买卖方向与开平类型</summary>
    public class FutuTransferRequest : FutuContractOrderRequest
    {
        public FutuTransferRequest(IUser user) : base(user)
        {
        }

        public char EntrustBS { get; set; }
        public char FuturesDirection { get; set; }
    }

    /// <summary>期货放弃入组：另带委托属性</summary>
    public class FutuWaiveEnterRequest : FutuContractOrderRequest
    {
        public FutuWaiveEnterRequest(IUser user) : base(user)
        {
        }

        public string EntrustProp { get; set; }
    }

    /// <summary>
    /// Packs the simple basket's orders: the account fields their neighbours send, then the order's
    /// own fields, under the counter's names where a neighbour shows them and under the members' own
    /// names where none does (the stock-account option order's cover fields).
    /// </summary>
    internal static class BasketSimpleOrderPacking
    {
        private static void PackAccount(IT2Packer packer, Request request)
        {
            packer.AddField("op_entrust_way", request.OpEntrustWay);
            packer.AddField("op_station", request.OpStation);
            packer.AddField("branch_no", request.BranchNo);
            packer.AddField("client_id", request.ClientId);
            packer.AddField("fund_account", request.FundAccount);
            packer.AddField("password", request.Password);
            packer.AddField("user_token", request.UserToken);
            packer.AddField("asset_prop", request.AssetProp);
            packer.AddField("account_code", request.AccountCode);
            packer.AddField("asset_no", request.AssetNo);
            packer.AddField("combi_no", request.CombiNo);
            packer.AddField("pt_entrust_src", request.PtEntrustSrc);
        }

        internal static void Pack(IT2Packer packer, OptAcctStockEntrustRequest request)
        {
            PackAccount(packer, request);
            packer.AddField("OrgiEntrustNo", request.OrgiEntrustNo);
            packer.AddField("CoverFlag", request.CoverFlag);
            packer.AddField("CoverContractId", request.CoverContractId);
            packer.AddField("CoverQuantity", request.CoverQuantity);
        }

        internal static void Pack(IT2Packer packer, OptAcctStockEntrustWithdrawRequest request)
        {
            PackAccount(packer, request);
            packer.AddField("entrust_no", request.EntrustNo);
        }

        internal static void Pack(IT2Packer packer, OptionCodeOrderRequest request)
        {
            PackAccount(packer, request);
            packer.AddField("exchange_type", request.ExchangeType);
            packer.AddField("option_code", request.OptionCode);
            packer.AddField("entrust_amount", request.EntrustAmount);
            if (request is OptionTransferRequest transfer)
            {
                packer.AddField("entrust_bs", transfer.EntrustBS);
                packer.AddField("entrust_oc", transfer.EntrustOC);
            }
            if (request is OptionWaiveEnterRequeset waive)
            {
                packer.AddField("entrust_prop", waive.EntrustProp);
                packer.AddField("quote_no", waive.QuoteNo);
            }
        }

        /// <summary>
        /// Sends a futures order of the basket on a futures API's T2 connection without waiting; its
        /// answer or refusal comes through UfxCallback under the request id.
        /// </summary>
        internal static Task<int> Send(IT2DataHandler t2, int sysNodeId, int functionNo, FutuContractOrderRequest request, int requestId)
        {
            return Task.FromResult(new UfxFunction(t2, sysNodeId) { FunctionNo = functionNo, PackerHandler = packer => Pack(packer, request) }.CallAsync(requestId));
        }

        internal static void Pack(IT2Packer packer, FutuContractOrderRequest request)
        {
            PackAccount(packer, request);
            packer.AddField("exchange_type", request.ExchangeType);
            packer.AddField("contract_code", request.ContractCode);
            packer.AddField("entrust_amount", request.EntrustAmount);
            if (request is FutuTransferRequest transfer)
            {
                packer.AddField("entrust_bs", transfer.EntrustBS);
                packer.AddField("futures_direction", transfer.FuturesDirection);
            }
            if (request is FutuWaiveEnterRequest waive)
            {
                packer.AddField("entrust_prop", waive.EntrustProp);
            }
        }
    }

    public partial interface ISecuApi
    {
        /// <summary>股票账户期权委托（不等待应答，应答按请求编号经 UfxCallback 送回）</summary>
        Task<int> OptAcctStockEntrustAsync(OptAcctStockEntrustRequest request, int requestId);

        /// <summary>股票账户期权委托撤单</summary>
        Task<int> OptAcctStockEntrustWithdrawAsync(OptAcctStockEntrustWithdrawRequest request, int requestId);
    }

    public partial class PTradeApi
    {
        public Task<int> OptAcctStockEntrustAsync(OptAcctStockEntrustRequest request, int requestId)
        {
            return Task.FromResult(new UfxFunction(this.SysNodeId) { FunctionNo = BasketSimpleFunctionNo.OptAcctStockEntrust, PackerHandler = packer => BasketSimpleOrderPacking.Pack(packer, request) }.CallAsync(requestId, null));
        }

        public Task<int> OptAcctStockEntrustWithdrawAsync(OptAcctStockEntrustWithdrawRequest request, int requestId)
        {
            return Task.FromResult(new UfxFunction(this.SysNodeId) { FunctionNo = BasketSimpleFunctionNo.OptAcctStockEntrustWithdraw, PackerHandler = packer => BasketSimpleOrderPacking.Pack(packer, request) }.CallAsync(requestId, null));
        }
    }

    public partial class OptionPTradeApi
    {
        public Task<int> ExerciseCoveredTransferAsync(OptionTransferRequest request, int requestId) => Send(BasketSimpleFunctionNo.OptionCoveredTransfer, request, requestId);
        public Task<int> AbandonEntrustAsync(OptionAbandonEntrustRequest request, int requestId) => Send(BasketSimpleFunctionNo.OptionAbandonEntrust, request, requestId);
        public Task<int> ExercisEntrustAsync(OptionExercisEntrustRequest request, int requestId) => Send(BasketSimpleFunctionNo.OptionExercisEntrust, request, requestId);
        public Task<int> EntrustDatedRequestAsync(OptionEntrustDatedRequest request, int requestId) => Send(BasketSimpleFunctionNo.OptionEntrustDated, request, requestId);
        public Task<int> EnterRecordAbandonAsync(OptionWaiveEnterRequeset request, int requestId) => Send(BasketSimpleFunctionNo.OptionWaiveEnter, request, requestId);

        private Task<int> Send(int functionNo, OptionCodeOrderRequest request, int requestId)
        {
            return Task.FromResult(new UfxFunction(t2DataHandler, SysNodeId) { FunctionNo = functionNo, PackerHandler = packer => BasketSimpleOrderPacking.Pack(packer, request) }.CallAsync(requestId, null));
        }
    }

    public partial class OptionApi
    {
        public Task<int> ExerciseCoveredTransferAsync(OptionTransferRequest request, int requestId) => Send(BasketSimpleFunctionNo.OptionCoveredTransfer, request, requestId);
        public Task<int> AbandonEntrustAsync(OptionAbandonEntrustRequest request, int requestId) => Send(BasketSimpleFunctionNo.OptionAbandonEntrust, request, requestId);
        public Task<int> ExercisEntrustAsync(OptionExercisEntrustRequest request, int requestId) => Send(BasketSimpleFunctionNo.OptionExercisEntrust, request, requestId);
        public Task<int> EntrustDatedRequestAsync(OptionEntrustDatedRequest request, int requestId) => Send(BasketSimpleFunctionNo.OptionEntrustDated, request, requestId);
        public Task<int> EnterRecordAbandonAsync(OptionWaiveEnterRequeset request, int requestId) => Send(BasketSimpleFunctionNo.OptionWaiveEnter, request, requestId);

        private Task<int> Send(int functionNo, OptionCodeOrderRequest request, int requestId)
        {
            return Task.FromResult(new UfxFunction(dataHandler, SysNodeId) { FunctionNo = functionNo, PackerHandler = packer => BasketSimpleOrderPacking.Pack(packer, request) }.CallAsync(requestId));
        }
    }

    public partial interface IFutuApi
    {
        /// <summary>期货备兑划转（不等待应答，应答按请求编号经 UfxCallback 送回）</summary>
        Task<int> ExerciseCoveredTransferAsync(FutuTransferRequest request, int requestId);
        /// <summary>期货放弃入组</summary>
        Task<int> EnterRecordAbandonAsync(FutuWaiveEnterRequest request, int requestId);
        /// <summary>期货自动弃权</summary>
        Task<int> AbandonEntrustAsync(FutuAbandonEntrustRequest request, int requestId);
        /// <summary>期货自动行权</summary>
        Task<int> ExercisEntrustAsync(FutuExercisEntrustRequest request, int requestId);
        /// <summary>期货执行类委托前检查执行月</summary>
        Task<int> EntrustDatedRequestAsync(FutuEntrustDatedRequest request, int requestId);
    }

    public partial class FutuPTradeApi
    {
        public Task<int> ExerciseCoveredTransferAsync(FutuTransferRequest request, int requestId) => Send(BasketSimpleFunctionNo.FutuCoveredTransfer, request, requestId);
        public Task<int> EnterRecordAbandonAsync(FutuWaiveEnterRequest request, int requestId) => Send(BasketSimpleFunctionNo.FutuWaiveEnter, request, requestId);
        public Task<int> AbandonEntrustAsync(FutuAbandonEntrustRequest request, int requestId) => Send(BasketSimpleFunctionNo.FutuAbandonEntrust, request, requestId);
        public Task<int> ExercisEntrustAsync(FutuExercisEntrustRequest request, int requestId) => Send(BasketSimpleFunctionNo.FutuExercisEntrust, request, requestId);
        public Task<int> EntrustDatedRequestAsync(FutuEntrustDatedRequest request, int requestId) => Send(BasketSimpleFunctionNo.FutuEntrustDated, request, requestId);

        private Task<int> Send(int functionNo, FutuContractOrderRequest request, int requestId) => BasketSimpleOrderPacking.Send(T2, SysNodeId, functionNo, request, requestId);
    }

    /// <summary>
    /// The UFT futures API sends the simple basket's futures orders as FutuPTradeApi does, on its
    /// T2 connection, as it sends its orders and cancels.
    /// </summary>
    public partial class FutuUFTApi
    {
        public Task<int> ExerciseCoveredTransferAsync(FutuTransferRequest request, int requestId) => BasketSimpleOrderPacking.Send(T2, SysNodeId, BasketSimpleFunctionNo.FutuCoveredTransfer, request, requestId);
        public Task<int> EnterRecordAbandonAsync(FutuWaiveEnterRequest request, int requestId) => BasketSimpleOrderPacking.Send(T2, SysNodeId, BasketSimpleFunctionNo.FutuWaiveEnter, request, requestId);
        public Task<int> AbandonEntrustAsync(FutuAbandonEntrustRequest request, int requestId) => BasketSimpleOrderPacking.Send(T2, SysNodeId, BasketSimpleFunctionNo.FutuAbandonEntrust, request, requestId);
        public Task<int> ExercisEntrustAsync(FutuExercisEntrustRequest request, int requestId) => BasketSimpleOrderPacking.Send(T2, SysNodeId, BasketSimpleFunctionNo.FutuExercisEntrust, request, requestId);
        public Task<int> EntrustDatedRequestAsync(FutuEntrustDatedRequest request, int requestId) => BasketSimpleOrderPacking.Send(T2, SysNodeId, BasketSimpleFunctionNo.FutuEntrustDated, request, requestId);
    }

    /// <summary>
    /// The CTP bridge (CtpNativeApi) has no request for the simple basket's futures orders: each is
    /// refused under its request id through UfxCallback, as a counter's refusal of a
    /// request-numbered order comes back, and the screen shows it on the order's line.
    /// </summary>
    public partial class CTPApi
    {
        public Task<int> ExerciseCoveredTransferAsync(FutuTransferRequest request, int requestId) => Refuse(BasketSimpleFunctionNo.FutuCoveredTransfer, requestId);
        public Task<int> EnterRecordAbandonAsync(FutuWaiveEnterRequest request, int requestId) => Refuse(BasketSimpleFunctionNo.FutuWaiveEnter, requestId);
        public Task<int> AbandonEntrustAsync(FutuAbandonEntrustRequest request, int requestId) => Refuse(BasketSimpleFunctionNo.FutuAbandonEntrust, requestId);
        public Task<int> ExercisEntrustAsync(FutuExercisEntrustRequest request, int requestId) => Refuse(BasketSimpleFunctionNo.FutuExercisEntrust, requestId);
        public Task<int> EntrustDatedRequestAsync(FutuEntrustDatedRequest request, int requestId) => Refuse(BasketSimpleFunctionNo.FutuEntrustDated, requestId);

        private static Task<int> Refuse(int functionNo, int requestId)
        {
            UfxCallback.HandleErrorResponse(Reply.S_ERROR, "CTP柜台不支持该委托", functionNo, requestId);
            return Task.FromResult(requestId);
        }
    }
}
