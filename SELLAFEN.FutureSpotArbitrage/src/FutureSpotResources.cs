using System.Collections.ObjectModel;
using System.Linq;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using SELLAFEN.Common;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>Texts of the future-spot module's error messages.</summary>
    internal static class Resource
    {
        public const string ErrorCaption = "错误";
        public const string InputErrorMsg1 = "输入有误，请重新输入";
        public const string TemplateNameIsNull = "模板名称不能为空";
        public const string BathOrderNumberErrorMsg = "每批指数份数必须大于0";
        public const string NotIndex = "请选择指数";
    }

    /// <summary>Captions of the module's message boxes.</summary>
    internal static class Constant
    {
        public const string Warn = "警告";
    }

    /// <summary>Texts of the module's basket dialogs.</summary>
    internal static class Think
    {
        internal static class DataLocalizer
        {
            public const string Tip = "提示";

            internal static class FutureSpotCenter
            {
                public const string QueryIndex = "指数信息尚未读取，请稍后再试";
                public const string CreateVirtualCmb = "新建虚拟组合";
            }
        }
    }

    /// <summary>Trading states of a basket stock.</summary>
    internal static class StockListStates
    {
        /// <summary>The stock trades normally, neither suspended nor at a price limit.</summary>
        public const SecurityStatusEnum Enable = SecurityStatusEnum.WORKING;
    }

    /// <summary>The index futures kind that a contract code belongs to.</summary>
    internal static class FutureIndexTypeConvert
    {
        /// <summary>The kind of the contract, its letters followed by "0000" as the index list writes it (IF2409 gives IF0000); null for a code without letters.</summary>
        public static ContractTypeQueryResponse GetContractTypeQueryResponse(string prodCode)
        {
            string letters = new string((prodCode ?? string.Empty).TakeWhile(char.IsLetter).ToArray()).ToUpperInvariant();
            if (letters.Length == 0)
            {
                return null;
            }
            return new ContractTypeQueryResponse { ContractType = letters + "0000" };
        }
    }

    /// <summary>Picks a stock for a basket's price-limit list by its code.</summary>
    public class DetailStockAddModify : Editor
    {
        private ObservableCollection<PerDetailLimitSet> target;

        public DetailStockAddModify()
        {
            Candidates = new ObservableCollection<QuoteSnapshot>();
        }

        /// <summary>Code typed by the user; the matching stocks are listed as it changes.</summary>
        public string Code
        {
            get { return GetValue(() => Code); }
            set
            {
                SetValue(() => Code, value);
                Search(value);
            }
        }

        public ObservableCollection<QuoteSnapshot> Candidates { get; private set; }

        public QuoteSnapshot SelectedStock
        {
            get { return GetValue(() => SelectedStock); }
            set { SetValue(() => SelectedStock, value); }
        }

        public void SetTarget(ObservableCollection<PerDetailLimitSet> list)
        {
            target = list;
        }

        public QuoteSnapshot GetSelectedStock()
        {
            return SelectedStock;
        }

        /// <summary>A stock must be chosen and not be in the list already.</summary>
        public override bool Validate()
        {
            if (SelectedStock == null)
            {
                MessageBox?.Show("请选择股票");
                return false;
            }
            if (target != null && target.Any(s => s.StockCode == SelectedStock.ProdCode && s.Market == SelectedStock.MarketCode))
            {
                MessageBox?.Show("该股票已存在");
                return false;
            }
            return true;
        }

        private void Search(string code)
        {
            Candidates.Clear();
            if (string.IsNullOrEmpty(code) || QuaberixContext.QuoteAdapter == null)
            {
                return;
            }
            foreach (var snapshot in QuaberixContext.QuoteAdapter.GetKeyboradWizard(code, 20, QuoteHelper.AStockFilter, null) ?? new System.Collections.Generic.List<QuoteSnapshot>())
            {
                Candidates.Add(snapshot);
            }
            SelectedStock = Candidates.FirstOrDefault();
        }
    }
}
