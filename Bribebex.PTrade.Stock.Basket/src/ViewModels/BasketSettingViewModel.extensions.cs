/*
 * Prepares the editor when it opens and supplies its helpers. BasketInit builds the entrust types
 * before loading the saved baskets, because loading maps each stored component onto one of those
 * types. The helpers query ETF components through SecuUser.Api, read a comma-separated file into a
 * DataTable whose columns come from the header line, and map the picked stock's Mic to a market
 * string.
 */
namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using QUABERIX.Common.Models;
    using Newtonsoft.Json;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;

    public partial class BasketSettingViewModel
    {
        #region 方法

        /// <summary>
        /// 初始化篮子
        /// </summary>
        private void BasketInit()
        {
            // The order matters: InitBasket looks up each component's entrust type in
            // BasketEntrustTypeInfos, which InitEntrustType fills.
            this.InitEntrustType();
            this.InitBasket();
        }

        /// <summary>
        /// 初始化委托类型
        /// </summary>
        private void InitEntrustType()
        {
            // An account with credit rights gets eight buy/sell and type pairs; any other account
            // gets only the two with EntrustType '0'. Both lists start with ('1','0'), the default
            // the handlers take at index 0.
            if (this.Global.HasCreditRight)
            {
                var varList = new List<BasketEntrustType>()
                {
                    new BasketEntrustType() { EntrustBS = '1', EntrustType = '0', Description = Strings.BasketCreditBuyStandard },
                    new BasketEntrustType() { EntrustBS = '2', EntrustType = '0', Description = Strings.BasketCreditSellStandard },
                    new BasketEntrustType() { EntrustBS = '1', EntrustType = '9', Description = Strings.BasketCreditBuyOnly },
                    new BasketEntrustType() { EntrustBS = '2', EntrustType = '9', Description = Strings.BasketCreditSellOnly },
                    new BasketEntrustType() { EntrustBS = '1', EntrustType = '6', Description = Strings.BasketCreditBuyForSecurities },
                    new BasketEntrustType() { EntrustBS = '2', EntrustType = '6', Description = Strings.BasketCreditSellForSecurities },
                    new BasketEntrustType() { EntrustBS = '2', EntrustType = '7', Description = Strings.BasketCreditBuyForFunds },
                    new BasketEntrustType() { EntrustBS = '1', EntrustType = '7', Description = Strings.BasketCreditSellForFunds },
                };

                BasketEntrustTypeInfos = new ObservableCollection<BasketEntrustType>(varList);
            }
            else
            {
                var varList = new List<BasketEntrustType>()
                {
                    new BasketEntrustType() { EntrustBS = '1', EntrustType = '0', Description = Strings.BasketCreditBuyStandard },
                    new BasketEntrustType() { EntrustBS = '2', EntrustType = '0', Description = Strings.BasketCreditSellStandard },
                };

                BasketEntrustTypeInfos = new ObservableCollection<BasketEntrustType>(varList);
            }
        }

        /// <summary>
        /// 初始化篮子
        /// </summary>
        private void InitBasket()
        {
            // Baskets are stored per fund account under the name BasketComponents_ followed by
            // SecuUser.FundAccount. A null result leaves the dictionary empty.
            var baskets = DataHelper.LoadUserJsonData<Dictionary<BasketInfo, List<BasketComponentInfo>>>(string.Format(@"BasketComponents_{0}", SecuUser.FundAccount));
            if (baskets != null)
            {
                foreach (var item in baskets)
                {
                    foreach (var compent in item.Value)
                    {
                        // A component stored without an entrust type gets one built from its
                        // EntrustBs with EntrustType '0'; for example, EntrustBs '2' gives
                        // ('2','0') with the standard sell description.
                        if (compent.BasketEntrustType == null)
                        {
                            compent.BasketEntrustType = new BasketEntrustType()
                            {
                                EntrustBS = compent.EntrustBs,
                                EntrustType = '0',
                                Description = compent.EntrustBs == '1' ? Strings.BasketCreditBuyStandard : Strings.BasketCreditSellStandard
                            };
                        }
                    }

                    this.BasketDictionary.Add(item.Key, item.Value);
                }
            }

            if (this.BasketDictionary.Count > 0)
            {
                // BasketInfos is filled in the order the dictionary enumerates its keys.
                foreach (var item in this.BasketDictionary)
                {
                    this.BasketInfos.Add(item.Key);
                    // Each component's type is replaced by the matching instance from
                    // BasketEntrustTypeInfos, so the rows share those objects. A pair not in the
                    // list, such as a type with EntrustType '9' on an account without credit
                    // rights, becomes null.
                    item.Value.ForEach((x) => { x.BasketEntrustType = this.BasketEntrustTypeInfos.FirstOrDefault(z => z.EntrustBS == x.BasketEntrustType.EntrustBS && z.EntrustType == x.BasketEntrustType.EntrustType); });
                }

                // The first basket becomes current and its stored rows are copied into the grid.
                this.BasketInfo = this.BasketInfos[0];
                this.BasketComponentInfos = new ObservableCollection<BasketComponentInfo>(BasketDictionary[this.BasketInfo]);
            }
        }

        /// <summary>
        /// 根据ETF查询成分
        /// </summary>
        /// <param name="basket"></param>
        /// <returns></returns>
        private async Task<List<BasketComponentInfo>> GetETFComponents(BasketInfo basket)
        {
            var infos = new List<BasketComponentInfo>();
            var req = new ETFComponentQryRequest(this.SecuUser)
            {
                StockCode = basket.ETFCode,
                ExchangeType = basket.ExchangeType,
            };
            var res = await this.SecuUser.Api.QueryETFComponent(req);
            // An error reply or an empty result returns an empty list. Each returned component has
            // 0 for the last two constructor arguments.
            if (!res.HasError && res.Result.Count > 0)
            {
                res.Result.ForEach(r =>
                {
                    infos.Add(new BasketComponentInfo(r.ComponentCode, r.ComponentName, r.ComponentAmount, r.ComponentMarket, 0, 0));
                });
            }

            return infos;
        }

        private void ClearSelectStock()
        {
        }

        /// <summary>
        /// 导入csv文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public DataTable ImportCSVFile(string filePath)
        {
            var dt = new DataTable();
            StreamReader sr;
            // A file that cannot be opened shows CannotOpenCSVFile and returns null, which both
            // import handlers treat as a stop.
            try
            {
                var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs, Encoding.Default);
            }
            catch
            {
                MessageBox.Error(Strings.CannotOpenCSVFile, Strings.MessageBoxTitle);
                return null;
            }

            var strLine = "";
            string[] strRow = null;
            string[] aData = null;
            var columnCount = 0;
            bool IsFirst = true;

            try
            {
                // The first line supplies the column names. Each later line is split on every
                // comma, and its first columnCount fields fill a row, so extra fields are dropped.
                while ((strLine = sr.ReadLine()) != null)
                {
                    if (IsFirst == true)
                    {
                        aData = strLine.Split(',');
                        IsFirst = false;
                        columnCount = aData.Length;
                        for (int i = 0; i < columnCount; i++)
                        {
                            DataColumn dc = new DataColumn(aData[i]);
                            dt.Columns.Add(dc);
                        }
                    }
                    else
                    {
                        strRow = strLine.Split(',');
                        DataRow dr = dt.NewRow();
                        for (int j = 0; j < columnCount; j++)
                        {
                            // A line with fewer fields than the header throws here, as does a
                            // repeated header name when the columns are added. Both cases are
                            // caught below, close the reader and return null.
                            dr[j] = strRow[j];
                        }
                        dt.Rows.Add(dr);
                    }
                }
            }
            catch
            {
                sr.Close();
                MessageBox.Error(Strings.FileTypeError, Strings.MessageBoxTitle);
                return null;
            }
            sr.Close();
            // An empty file returns a table with no columns or rows, which the importers turn into
            // an empty component list.
            return dt;
        }

        /// <summary>
        /// 获取交易所代码
        /// </summary>
        /// <returns></returns>
        private string GetExchangeType(QuoteSnapshot quote)
        {
            // Any Mic other than the three checked maps to "0".
            var code = "0";
            if (SelectedStock.Mic.Equals(DataTableName.NASD))
            {
                code = "2";
            }
            else if (SelectedStock.Mic.Equals(DataTableName.XSHG))
            {
                code = "SH";
            }
            else if (SelectedStock.Mic.Equals(DataTableName.XSHE))
            {
                code = "SZ";
            }

            return code;
        }
        #endregion
    }
}
