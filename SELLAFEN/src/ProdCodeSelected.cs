using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace SELLAFEN.Common
{
    /// <summary>A dialog's content that picks a stock by its code among the matches of the quote server's keyboard wizard.</summary>
    public class ProdCodeSelected : Editor
    {
        private IEnumerable stockList;

        public ProdCodeSelected()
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

        public QuoteSnapshot CheckedProdCode
        {
            get { return GetValue(() => CheckedProdCode); }
            set { SetValue(() => CheckedProdCode, value); }
        }

        /// <summary>The list the stock is added to; its items' StockCode tells the stocks already in it.</summary>
        public void SetStockList(IEnumerable list)
        {
            stockList = list;
        }

        /// <summary>A stock must be chosen and not be in the list already.</summary>
        public override bool Validate()
        {
            if (CheckedProdCode == null)
            {
                MessageBox?.Show("请选择合约");
                return false;
            }
            if (stockList != null && stockList.Cast<dynamic>().Any(s => (string)s.StockCode == CheckedProdCode.ProdCode))
            {
                MessageBox?.Show("该合约已存在");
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
            foreach (var snapshot in QuaberixContext.QuoteAdapter.GetKeyboradWizard(code, 20, null, null) ?? new System.Collections.Generic.List<QuoteSnapshot>())
            {
                Candidates.Add(snapshot);
            }
            CheckedProdCode = Candidates.FirstOrDefault();
        }
    }
}
