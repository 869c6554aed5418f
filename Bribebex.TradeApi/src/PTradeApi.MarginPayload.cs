/*
 * Builds the outgoing T2 request bodies for four trade operations: placing an order, withdrawing
 * an order, moving assured assets, and a general order whose packing method does not appear here.
 * Each payload object holds a request, a requestId and sometimes a separate stockAccount. Its Pack
 * method writes into the IT2Packer it is given in a fixed sequence: HeaderPacker, then one
 * AddField per column, then RequestPacker, then one AddValue per column in the same order as the
 * fields. The columns are matched by position, so the AddField and AddValue lists must change
 * together.
 */
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region 普通委托下单
        /// <summary>
        /// 普通委托下单
        /// </summary>
        private sealed partial class MarginEntrustCapture
        {
            /// <summary>
            /// Declares 30 columns and then pushes 30 values in matching order. The first value is
            /// requestId, and the rest come from request, except the Stock_Account value, which
            /// comes from stockAccount. The caller must fill request, requestId and stockAccount
            /// before calling this, or the packed row carries their default values.
            /// </summary>
            internal void PackMarginEntrust(IT2Packer packer)
            {
                // Called before any column is declared, so whatever it writes comes ahead of this
                // operation's own schema.
                HeaderPacker(packer);
                // Every column in these methods uses the same trailing arguments and differs only
                // in name and T2PackerFieldType. When adding a column, copy that pattern and pick
                // a type that matches the value that will be pushed at the same position.
                packer.AddField(TradeField.Op_Branch_No, T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(TradeField.Entrust_Way, T2PackerFieldType.Char, 16000000, 4);//1 委托方式
                packer.AddField(TradeField.Op_Station, T2PackerFieldType.Str, 16000000, 4);//操作站点
                packer.AddField(TradeField.Branch_No, T2PackerFieldType.Int, 16000000, 4);//2 营业部代码
                packer.AddField(TradeField.Client_Id, T2PackerFieldType.Str, 16000000, 4);//3 客户编号
                packer.AddField(TradeField.Fund_Account, T2PackerFieldType.Str, 16000000, 4);//4 资金账号
                packer.AddField(TradeField.Password, T2PackerFieldType.Str, 16000000, 4);//5 密码
                packer.AddField(TradeField.User_Token, T2PackerFieldType.Str, 16000000, 4);//6 用户Token
                packer.AddField(TradeField.Exchange_Type, T2PackerFieldType.Str, 16000000, 4);//7 交易类别
                packer.AddField(TradeField.Stock_Account, T2PackerFieldType.Str, 16000000, 4);//8 股东号
                packer.AddField(TradeField.Stock_Code, T2PackerFieldType.Str, 16000000, 4);//9 证券代码
                // Quantity is declared Int and price Double. The values pushed at positions 10 and
                // 11 below must keep those types for the row to line up with this schema.
                packer.AddField(TradeField.Entrust_Amount, T2PackerFieldType.Int, 16000000, 4);//10 委托数量
                packer.AddField(TradeField.Entrust_Price, T2PackerFieldType.Double, 16000000, 4);//11 委托价格
                packer.AddField(TradeField.Entrust_Bs, T2PackerFieldType.Char, 16000000, 4);//12 委托方向
                packer.AddField(TradeField.Entrust_Prop, T2PackerFieldType.Str, 16000000, 4);//13 委托属性
                packer.AddField(TradeField.Batch_No, T2PackerFieldType.Str, 16000000, 4);//14 批次号
                packer.AddField(TradeField.Entrust_Type, T2PackerFieldType.Str, 16000000, 4);//15 委托类型
                packer.AddField(TradeField.Asset_Prop, T2PackerFieldType.Char, 16000000, 4);//16 资产属性
                packer.AddField(TradeField.Registe_Sure_Flag, T2PackerFieldType.Char, 16000000, 4);//17 登记确认标志
                packer.AddField(TradeField.Compact_Id, T2PackerFieldType.Str, 16000000, 4);//18 合约编号
                packer.AddField(TradeField.Cash_Group_Prop, T2PackerFieldType.Char, 16000000, 4);//19 现金组属性
                packer.AddField(TradeField.Quote_No, T2PackerFieldType.Str, 16000000, 4);//20 报价编号
                packer.AddField(TradeField.Client_Guid, T2PackerFieldType.Str, 16000000, 4);//21 客户端代码
                packer.AddField(TradeField.Client_Info, T2PackerFieldType.Str, 16000000, 4);//22 客户端硬件信息
                packer.AddField(TradeField.Client_IP, T2PackerFieldType.Str, 16000000, 4);//23 客户端IP地址
                packer.AddField(TradeField.Client_Mac, T2PackerFieldType.Str, 16000000, 4);//24 客户端MAC地址
                packer.AddField(TradeField.Pt_Entrust_Src, T2PackerFieldType.Int, 16000000, 4);//25 委托发起方式
                packer.AddField(TradeField.Account_Code, T2PackerFieldType.Str, 16000000, 4);//26 账户分类
                packer.AddField(TradeField.Create_Time, T2PackerFieldType.Str, 16000000, 4);//27 创建时间
                packer.AddField(TradeField.Risk_Sign_No, T2PackerFieldType.Str, 16000000, 4);//28 风险和适当性匹配签名编码
                // Sits between the schema and the first AddValue. Anything it emits falls between
                // the column list and this method's own values.
                RequestPacker(packer, request);
                // Occupies the first value slot, which is the same position Op_Branch_No holds in
                // the column list above.
                packer.AddValue(requestId);
                packer.AddValue(request.OpEntrustWay);//委托方式
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.ExchangeType);
                // Taken from the payload's own stockAccount rather than from request, so it must
                // be set separately. It lines up with the Stock_Account column, which is declared
                // after Exchange_Type.
                packer.AddValue(stockAccount);
                packer.AddValue(request.StockCode);//9 证券代码
                packer.AddValue(request.EntrustAmount);//10 委托数量
                packer.AddValue(request.EntrustPrice);//11 委托价格
                packer.AddValue(request.EntrustBs);//12 委托方向
                packer.AddValue(request.EntrustProp);//13 委托属性
                packer.AddValue(request.BatchNo);//14 批次号
                packer.AddValue(request.EntrustType);//15 委托类型
                packer.AddValue(request.AssetProp);//16 资产属性
                packer.AddValue(request.RegisteSureFlag);//17 登记确认标志
                packer.AddValue(request.CompactId);//18 合约编号
                packer.AddValue(request.CashGroupProp);//19 现金组属性
                packer.AddValue(request.QuoteNo);//20 报价编号
                packer.AddValue(request.ClientGuid);//21 客户端代码
                packer.AddValue(request.ClientInfo);//22 客户端硬件信息
                packer.AddValue(request.ClientIP);//23 客户端IP地址
                packer.AddValue(request.ClientMAC);//24 客户端MAC地址
                packer.AddValue(request.PtEntrustSrc);//25 委托发起方式
                // Fills column 26, Account_Code. Its inline comment is missing, but its position
                // still matches.
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.CreateTime);//27 创建时间
                packer.AddValue(request.RiskSignNo);//28 风险和适当性匹配签名编码
            }
        }
        #endregion

        #region 普通委托撤单
        /// <summary>
        /// 普通委托撤单
        /// </summary>
        private sealed class MarginWithdrawPayload
        {
            /// <summary>
            /// Supplies every value except the leading requestId and the Stock_Account slot.
            /// </summary>
            public MarginWithdrawRequest request;
            /// <summary>
            /// Pushed as the first value, in the position that Op_Branch_No holds in the column
            /// list.
            /// </summary>
            public int requestId;
            /// <summary>
            /// Fills the Stock_Account slot instead of a property of request, so the caller must
            /// set it alongside request.
            /// </summary>
            public string stockAccount;

            /// <summary>
            /// Declares 23 columns and pushes 23 values in the same order. This class is not
            /// partial and has no base class, so HeaderPacker and RequestPacker resolve to static
            /// members reachable from the enclosing PTradeApi.
            /// </summary>
            internal void PackMarginWithdraw(IT2Packer packer)
            {
                // Runs before the column list, as in the order-placing method.
                HeaderPacker(packer);
                packer.AddField(TradeField.Op_Branch_No, T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(TradeField.Entrust_Way, T2PackerFieldType.Char, 16000000, 4);//1 委托方式
                packer.AddField(TradeField.Op_Station, T2PackerFieldType.Str, 16000000, 4);//操作站点
                packer.AddField(TradeField.Branch_No, T2PackerFieldType.Int, 16000000, 4);//2 营业部代码
                packer.AddField(TradeField.Client_Id, T2PackerFieldType.Str, 16000000, 4);//3 客户编号
                packer.AddField(TradeField.Fund_Account, T2PackerFieldType.Str, 16000000, 4);//4 资金账号
                packer.AddField(TradeField.Stock_Account, T2PackerFieldType.Str, 16000000, 4);//股东帐户
                packer.AddField(TradeField.Password, T2PackerFieldType.Str, 16000000, 4);//5 密码
                packer.AddField(TradeField.User_Token, T2PackerFieldType.Str, 16000000, 4);//6 用户Token
                packer.AddField(TradeField.Entrust_No, T2PackerFieldType.Str, 16000000, 4);//7 待撤委托编号
                packer.AddField(TradeField.Asset_Prop, T2PackerFieldType.Char, 16000000, 4);//8 资产属性
                // Declared Char in this layout but Str in the order-placing layout, so the same
                // request property name does not imply the same wire type across operations.
                packer.AddField(TradeField.Entrust_Type, T2PackerFieldType.Char, 16000000, 4);//9 委托类型
                packer.AddField(TradeField.Entrust_Bs, T2PackerFieldType.Char, 16000000, 4);//10 委托方向
                packer.AddField(TradeField.Exchange_Type, T2PackerFieldType.Str, 16000000, 4);//11 交易类别
                packer.AddField(TradeField.Entrust_Prop, T2PackerFieldType.Str, 16000000, 4);//12 委托属性
                packer.AddField(TradeField.Client_Guid, T2PackerFieldType.Str, 16000000, 4);//13 客户端代码
                packer.AddField(TradeField.Client_Info, T2PackerFieldType.Str, 16000000, 4);//14 客户端硬件信息
                packer.AddField(TradeField.Client_IP, T2PackerFieldType.Str, 16000000, 4);//15 客户端 IP 地址
                packer.AddField(TradeField.Client_Mac, T2PackerFieldType.Str, 16000000, 4);//16 客户端 MAC 地址
                packer.AddField(TradeField.Pt_Entrust_Src, T2PackerFieldType.Int, 16000000, 4);//17 委托发起方式
                packer.AddField(TradeField.Account_Code, T2PackerFieldType.Str, 16000000, 4);// 账户类型
                packer.AddField(TradeField.Asset_No, T2PackerFieldType.Str, 16000000, 4);//资产单元
                packer.AddField(TradeField.Quote_No, T2PackerFieldType.Str, 16000000, 4);//报价编号

                // Placed after the schema and before the first value, in the same sequence as the
                // other payloads.
                RequestPacker(packer, request);
                packer.AddValue(requestId);
                packer.AddValue(request.OpEntrustWay);//委托方式
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(stockAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.EntrustNo);//7 待撤委托编号
                packer.AddValue(request.AssetProp);//8 资产属性
                packer.AddValue(request.EntrustType);//9 委托类型
                // Reads EntrustBS with a capital S on this request type, unlike EntrustBs on the
                // order request.
                packer.AddValue(request.EntrustBS);//10 委托方向
                packer.AddValue(request.ExchangeType);//11 交易类别
                packer.AddValue(request.EntrustProp);//12 委托属性
                packer.AddValue(request.ClientGuid);//13 客户端代码
                packer.AddValue(request.ClientInfo);//14 客户端硬件信息
                packer.AddValue(request.ClientIP);//15 客户端 IP 地址
                packer.AddValue(request.ClientMAC);//16 客户端 MAC 地址
                packer.AddValue(request.PtEntrustSrc);//17 委托发起方式
                packer.AddValue(request.AccountCode);
                // Fills the Asset_No slot, the second-to-last column.
                packer.AddValue(request.AssetNo);
                packer.AddValue(request.QuoteNo);
            }
        }
        #endregion

        #region 担保品划转
        /// <summary>
        /// 担保品划转
        /// </summary>
        private sealed class MarginAssureCommitPayload
        {
            /// <summary>
            /// Supplies every value after requestId, including StockAccount. Unlike the other two
            /// payloads, there is no separate stockAccount field to set.
            /// </summary>
            public MarginAssureCommitRequest request;
            /// <summary>
            /// Pushed first, at the position Op_Branch_No holds in the column list.
            /// </summary>
            public int requestId;

            /// <summary>
            /// Declares 30 columns and pushes 30 values in the same order. Several identifiers
            /// travel in pairs with a *Crdt counterpart (branch, fund account, stock account,
            /// client id, seat), and each pair member has its own column.
            /// </summary>
            internal void PackMarginAssureCommit(IT2Packer packer)
            {
                // Runs before the column list, as in the other payloads.
                HeaderPacker(packer);
                packer.AddField(TradeField.Op_Branch_No, T2PackerFieldType.Int, 16000000, 4);
                packer.AddField(TradeField.Entrust_Way, T2PackerFieldType.Char, 16000000, 4);//委托方式
                packer.AddField(TradeField.Op_Station, T2PackerFieldType.Str, 16000000, 4);//操作站点
                packer.AddField(TradeField.Branch_No, T2PackerFieldType.Int, 16000000, 4);//营业部代码
                packer.AddField(TradeField.Branch_No_Crdt, T2PackerFieldType.Int, 16000000, 4);//信用营业部代码
                packer.AddField(TradeField.Client_Id, T2PackerFieldType.Str, 16000000, 4);//客户编号
                packer.AddField(TradeField.Fund_Account, T2PackerFieldType.Str, 16000000, 4);//资金账号
                packer.AddField(TradeField.Password, T2PackerFieldType.Str, 16000000, 4);//密码
                packer.AddField(TradeField.User_Token, T2PackerFieldType.Str, 16000000, 4);//用户Token
                packer.AddField(TradeField.Stock_Account, T2PackerFieldType.Str, 16000000, 4);//股东号
                packer.AddField(TradeField.Exchange_Type, T2PackerFieldType.Str, 16000000, 4);//交易类别
                packer.AddField(TradeField.Stock_Code, T2PackerFieldType.Str, 16000000, 4);//证券代码
                packer.AddField(TradeField.Entrust_Amount, T2PackerFieldType.Int, 16000000, 4);//委托数量
                packer.AddField(TradeField.Fund_Account_Crdt, T2PackerFieldType.Str, 16000000, 4);//信用资金账号
                packer.AddField(TradeField.Stock_Account_Crdt, T2PackerFieldType.Str, 16000000, 4);//信用股东号
                packer.AddField(TradeField.Entrust_Prop, T2PackerFieldType.Str, 16000000, 4);//委托属性
                packer.AddField(TradeField.Entrust_Bs, T2PackerFieldType.Char, 16000000, 4);//委托方向
                packer.AddField(TradeField.Cost_Price, T2PackerFieldType.Str, 16000000, 4);//成本价
                packer.AddField(TradeField.Entrust_Type, T2PackerFieldType.Str, 16000000, 4);//委托类型
                packer.AddField(TradeField.Asset_Prop, T2PackerFieldType.Char, 16000000, 4);//资产属性
                packer.AddField(TradeField.Client_Id_Crdt, T2PackerFieldType.Str, 16000000, 4);//信用客户编号
                packer.AddField(TradeField.Serial_No, T2PackerFieldType.Str, 16000000, 4);//流水号
                packer.AddField(TradeField.Seat_No, T2PackerFieldType.Str, 16000000, 4);//席位号
                packer.AddField(TradeField.Seat_No_Crdt, T2PackerFieldType.Str, 16000000, 4);//信用席位号
                packer.AddField(TradeField.Client_Guid, T2PackerFieldType.Str, 16000000, 4);//客户端代码
                packer.AddField(TradeField.Client_Info, T2PackerFieldType.Str, 16000000, 4);//客户端硬件信息
                packer.AddField(TradeField.Client_IP, T2PackerFieldType.Str, 16000000, 4);//客户端IP地址
                packer.AddField(TradeField.Client_Mac, T2PackerFieldType.Str, 16000000, 4);//客户端MAC地址
                packer.AddField(TradeField.Pt_Entrust_Src, T2PackerFieldType.Int, 16000000, 4);//委托发起方式
                packer.AddField(TradeField.Quote_No, T2PackerFieldType.Str, 16000000, 4);//报价编号
                // Placed between the schema and the values, matching the sequence in the other
                // payloads.
                RequestPacker(packer, request);
                packer.AddValue(requestId);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.BranchNoCrdt);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                // Comes from request.StockAccount, not from a payload field, and fills the
                // Stock_Account slot after the password and token.
                packer.AddValue(request.StockAccount);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.EntrustAmount);
                packer.AddValue(request.FundAccountCrdt);
                packer.AddValue(request.StockAccountCrdt);
                packer.AddValue(request.EntrustProp);
                packer.AddValue(request.EntrustBs);
                packer.AddValue(request.CostPrice);
                packer.AddValue(request.EntrustType);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ClientIdCrdt);
                packer.AddValue(request.SerialNo);
                packer.AddValue(request.SeatNo);
                packer.AddValue(request.SeatNoCrdt);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.PtEntrustSrc);
                packer.AddValue(request.QuoteNo);
            }
        }
        #endregion

        #region 委托下单
        /// <summary>
        /// 委托下单
        /// </summary>
        private sealed partial class EntrustPacking
        {
            /// <summary>
            /// Only the data side of this payload is declared in this part. request, requestId and
            /// stockAccount play the same roles as in the payloads above, with stockAccount
            /// supplied apart from request.
            /// </summary>
            public EntrustRequest request;
            public int requestId;
            public string stockAccount;
        }
        #endregion
    }
}
