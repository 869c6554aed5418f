/*
 * Tells CsvHelper how each FutuQryHoldResponse record becomes a CSV row, giving every property a
 * Chinese column header. Most columns copy the property as it is. The rest are computed from the
 * whole record: the account code, the translated exchange type, the contract name looked up in
 * FutuTradeData.ContractCodes, and two hold-type columns derived from EntrustBS. A few columns
 * always carry a fixed empty value. The constructor reads the global FutuUser, so that user and
 * its Api must already be set in IoC before the map is built.
 */
using System.Collections.Generic;
using System.Linq;
using CsvHelper.Configuration;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;


namespace Bribebex.PTrade.Core {
    public class FutuQryHoldResponseMap : ClassMap<FutuQryHoldResponse> {
        /// <summary>
        /// Set once in the constructor from the current FutuUser, and passed to the ExchangeType
        /// dictionary lookup, so a map instance keeps the API type it saw when it was created.
        /// </summary>
        private bool isCTP;

        public FutuQryHoldResponseMap() {
            var user = ((Global) IoC.Get<IGlobal>()).FutuUser;
            this.isCTP = user.Api.ApiType == ApiType.CTP;
            this.Map(m => m.FundAccount).Name("资金账号");
            this.Map(m => m.AccountCode).Name("账户资产编号")
                .ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));
            this.Map(m => m.ExchangeType).Name("交易类别（类型）");
            this.Map(m => m.ExchangeTypeTrans).Name("交易类别")
                .ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName<string>("ExchangeType", m.ExchangeType, this.isCTP));
            this.Map(m => m.ContractCode).Name("证券代码");
            this.Map(m => m.ContractName).Name("证券名称").ConvertUsing(m => this.ReturnContractName(m.ContractCode));
            this.Map(m => m.HoldAmount).Name("持有数量");
            this.Map(m => m.EnableAmount).Name("可用数量");
            this.Map(m => m.Margin).Name("持仓成本");
            this.Map(m => m.HoldProfit).Name("盈亏金额");
            this.Map(m => m.HoldType).Name("持仓类型（类型）").ConvertUsing(m => TransHoldType(m.EntrustBS));
            this.Map(m => m.HoldTypeTrans).Name("持仓类型").ConvertUsing(m => GetHoldTypeTrans(m.EntrustBS));
            // Default only applies when reading and the field is empty; on writing the record's
            // own HedgeType is used.
            this.Map(m => m.HedgeType).Name("投资类型").Default("");
            this.Map(m => m.AssetProp).Name("资产属性");
            this.Map(m => m.CostPrice).Name("成本价");
            this.Map(m => m.MarketValue).Name("证券市值");
            this.Map(m => m.StockAccount).Name("股东账号");
            this.Map(m => m.StockType).Name("证券类别").Constant("");
            this.Map(m => m.ImpawnAmount).Name("已质押数量");
            this.Map(m => m.BuyCost).Name("买入成本");
            this.Map(m => m.BlockRealQuota).Name("大宗实时可卖数量");
            this.Map(m => m.ParentContractId).Name("综合账户合约").Constant("");
            this.Map(m => m.MoneyType).Name("币种类别").Constant(""); ;
        }

        /// <summary>
        /// Returns the name of the first entry in FutuTradeData.ContractCodes whose ContractCode
        /// equals the given code, or null when none match.
        /// </summary>
        private string ReturnContractName(string contractCode) {
            IEnumerable<FutuQryContractCodeResponse> result = FutuTradeData.ContractCodes.Where(c => c.ContractCode == contractCode);
            if (result != null) {
                FutuQryContractCodeResponse contract = result.FirstOrDefault();
                return contract?.ContractCodeName;
            }
            else {
                return string.Empty;
            }
        }

        /// <summary>
        /// Text for the HoldTypeTrans column: '1' gives the long-position label, and any other
        /// character, including an unset one, gives the short-position label.
        /// </summary>
        public string GetHoldTypeTrans(char entrustBs) {
            switch (entrustBs) {
                    case '1':
                        return "多头持仓";
                    default :
                        return "空头持仓";
            }
        }

        /// <summary>
        /// Code for the HoldType column, kept in step with GetHoldTypeTrans: '1' gives "3" and
        /// anything else gives "4", so the code and text columns always agree.
        /// </summary>
        public string TransHoldType(char entrustBs) {
            switch (entrustBs) {
                case '1':
                    return "3";
                default:
                    return "4";
            }
        }

    }
}
