/*
 * Maps margin contract records (MarginCompactQryResponse) to Chinese-headed CSV columns. The debt
 * amount, debt quantity, interest and contract-source columns each pick between two record fields
 * using a flag field stored on the same record. The account code is built with an empty asset
 * number, unlike the other maps, which pass AssetNo. RetEndDate falls back to 0 when read empty.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;


namespace Bribebex.PTrade.Core {
    public class MarginContractMap : ClassMap<MarginCompactQryResponse> {
        public MarginContractMap() {
            this.Map(m => m.FundAccount).Name("资金账号");
            this.Map(m => m.ExchangeType).Name("交易市场");
            this.Map(m => m.StockCode).Name("证券代码");
            this.Map(m => m.CompactType).Name("负债类型");
            // When RealCompactBalance_Flag is -1, TotalDebit is written instead of
            // RealCompactBalance; for example flag -1 with TotalDebit 1200.5 writes "1200.5".
            this.Map(m => m.RealCompactBalance).Name("负债金额").ConvertUsing(m => GetDebit(m.RealCompactBalance_Flag, m.TotalDebit, m.RealCompactBalance));
            // Same choice for quantity: when RealCompactAmount_Flag is -1, DebitAmount replaces
            // RealCompactAmount.
            this.Map(m => m.RealCompactAmount).Name("负债数量").ConvertUsing(m => GetDebit(m.RealCompactAmount_Flag, m.DebitAmount, m.RealCompactAmount ));
            this.Map(m => m.RepaidAmount).Name("已还数量");
            // When CurInterestFee_Flag is -1, RealCompactInterest is written; any other flag
            // writes CurInterestFee.
            this.Map(m => m.RealCompactInterest).Name("负债利息").ConvertUsing(m => GetInterest(m.CurInterestFee_Flag, m.RealCompactInterest, m.CurInterestFee));
            this.Map(m => m.RepaidInterest).Name("已还利息");
            this.Map(m => m.SloIncome).Name("融券合约盈亏");
             this.Map(m => m.CompactSource).Name("合约来源").ConvertUsing(m => GetCompactSource(m.CompactSourceFlag, m.CompactSource));
            this.Map(m => m.OpenDate).Name("交易日期");
            this.Map(m => m.CompactId).Name("合约编号");
            this.Map(m => m.RetEndDate).Name("归还截止日").Default(0);
            this.Map(m => m.AccountCode).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, ""));
            this.Map(m => m.EntrustNo).Name("委托编号");

        }

        /// <summary>
        /// The flag is compared with the character code 0, not the digit '0'; only that case writes
        /// "1", and otherwise the source character is written as is.
        /// </summary>
        private string GetCompactSource(char flag,char source) {
            if(flag==0)
                return "1";
            return source.ToString();
        }

        private string GetDebit(double flag,double totalDebit,double realCompactBalance) {
            return flag == -1 ? totalDebit.ToString() : realCompactBalance.ToString();
        }

        /// <summary>
        /// Returns the first value when the flag is exactly -1, otherwise the second.
        /// </summary>
        private string GetInterest(double flag, double realCompactInterest, double curInterestFee) {
            return flag == -1 ? realCompactInterest.ToString() : curInterestFee.ToString();
        }

        private string GetAmount(double flag, double debitAmount, double realCompactAmount) {
            return flag == -1 ? debitAmount.ToString() : realCompactAmount.ToString();
        }
    }
}
