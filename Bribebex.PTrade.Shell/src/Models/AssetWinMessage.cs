// 信用资产查询返回信息: Bribebex.WindowMessage (WindowsMessageService.HandleCreditAssetQuery)
namespace Bribebex.PTrade.Shell.Models
{
    /// <summary>
    /// Credit-asset reply sent back to the asking window; every value is text, -1 when the account
    /// is unknown or the query fails.
    /// </summary>
    public class AssetWinMessage
    {
        public int Send_Id { get; set; }
        public string Acc_Assure_Ratio { get; set; }
        public string Assure_Asset { get; set; }
        public string Bail_Ratio_Fin { get; set; }
        public string Credit_Balance { get; set; }
        public string Credit_Level { get; set; }
        public string Enable_Amount { get; set; }
        public string Enable_Balance { get; set; }
        public string Enable_Turnout_Amount { get; set; }
        public string Fare_Debit { get; set; }
        public string Finance_Bail_Balance { get; set; }
        public string Finance_Debit { get; set; }
        public string Finance_Enable_Balance { get; set; }
        public string Finance_Ent_Market_Value { get; set; }
        public string Finance_Market_Value_Assure { get; set; }
        public string Finance_Max_Quota { get; set; }
        public string Finance_Profit { get; set; }
        public string Fund_Asset { get; set; }
        public string Interest_Debit { get; set; }
        public string Market_Value_All { get; set; }
        public string Shortsell_Bail_Balance { get; set; }
        public string Shortsell_Enable_Balance { get; set; }
        public string Shortsell_Ent_Debit_Balance { get; set; }
        public string Shortsell_Get_Balance { get; set; }
        public string Shortsell_Max_Quota { get; set; }
        public string Shortsell_Profit { get; set; }
        public string Total_Debit { get; set; }
        public string Total_Enable_Quota { get; set; }
        public string Total_Max_Quota { get; set; }
        public string Vaild_Balance { get; set; }
    }
}
