/*
 * Describes how to split a contract. An optional SplitId marks a sub-contract split, and three
 * strings carry the contract ids, counts and references. The class stores the strings only.
 */
namespace Bribebex.TradeApi
{
    public class SwapSplitEntrustRequest : Request
    {
        public SwapSplitEntrustRequest(IUser user)
            : base(user)
        {
        }

        // 拆分识别标志, 总篮子合约标识，存在时表示是子合同的拆分
        private string _splitId;
        public string SplitId
        {
            get { return _splitId; }
            set { _splitId = value; }
        }

        // 拆分合同列表, 拆分合同标识串
        private string _splitContractList;
        /// <summary>
        /// Both list fields are single strings. This class neither separates the entries nor checks
        /// that the contract and count lists line up.
        /// </summary>
        public string SplitContractList
        {
            get { return _splitContractList; }
            set { _splitContractList = value; }
        }

        // 拆分数量列表, 拆分数量串
        private string _splitCountList;
        public string SplitCountList
        {
            get { return _splitCountList; }
            set { _splitCountList = value; }
        }

        // 拆分参考, 拆分参考串
        private string _entrustReference;
        public string EntrustReference
        {
            get { return _entrustReference; }
            set { _entrustReference = value; }
        }
    }
}
