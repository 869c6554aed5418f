/*
 * Holds the query type, id and date used by the other half of this class, and loads the stock pool
 * from the quantitative service. InitInterface stores the id and type, then calls GetProcess.
 * GetProcess queries with type, date and id, and reads the result as a JSON list of "code.SUFFIX"
 * strings. It turns each entry into an unticked row, asks the quote service for snapshots to fill
 * in names, and replaces StockPool with the result. SaveInterface writes the pool back in the same
 * "code.SH"/"code.SZ" form that this loader reads.
 */
using DevExpress.Xpf.Grid;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Engine.QFormula;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Documents;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.Core;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Controls;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    partial class WQuantOptionStockViewModel
    {
        /// <summary>
        /// Passed as the first argument of WQuantQuery; InitInterface replaces it, and its default
        /// is also "notebook".
        /// </summary>
        private String _strType = "notebook";
        private String _strID = null;

        /// <summary>
        /// Set only by UpdateParam from a one-element string array, and shared by the query here
        /// and by WQuantModify in SaveInterface; until then both calls receive null.
        /// </summary>
        private String _strDate = null;
        /// <summary>
        /// IsIdle guards against reentry while a load is running; every exit path has to set it
        /// back to true.
        /// </summary>
        private void GetProcess()
        {
            if (base.IsIdle == false)
                return;

            base.IsIdle = false;
            {
                {
                    // Without an id there is nothing to query, so the pool is reset to empty.
                    if (string.IsNullOrEmpty(_strID))
                    {
                        this.StockPool = new ObservableCollection<WQuantOptionStockData>();
                        base.IsIdle = true;
                        return;
                    }
                    try
                    {
                        // A non-zero ErrorNo is not reported; dataList stays empty, so the pool is
                        // replaced by an empty one.
                        QuantizationApiResult<string> modeListResult = QuantizationStatic.GetApi().WQuantQuery(this._strType, this._strDate, this._strID);
                        List<WQuantOptionStockData> dataList = new List<WQuantOptionStockData>();
                        if (modeListResult.ErrorNo == 0)
                        {
                            // If Result is not a JSON string array, or deserializes to null, an
                            // exception is thrown and caught below, which leaves the previous pool
                            // in place.
                            List<String> list = JsonConvert.DeserializeObject<List<string>>(modeListResult.Result);
                            foreach(String strCodeMic in list)
                            {
                                if (string.IsNullOrEmpty(strCodeMic)) continue;

                                WQuantOptionStockData thisData = new WQuantOptionStockData();
                                // For example, "000001.SZ" splits into ["000001","SZ"], giving
                                // code 000001 and market XSHE. "abc" splits into one item, so the
                                // row keeps whatever defaults WQuantOptionStockData gives it.
                                String[] sItems = strCodeMic.Split('.');
                                // Entries that are not "code.SUFFIX", or that have a suffix other
                                // than SH or SZ, are still added, with whatever code and market
                                // could be read.
                                if (sItems.Length == 2)
                                {
                                    thisData.StockCode = sItems[0];
                                    if (sItems[1] == "SZ")
                                    {
                                        thisData.StockMic = "XSHE";
                                    }
                                    else if (sItems[1] == "SH")
                                    {
                                        thisData.StockMic = "XSHG";
                                    }
                                }
                                // Names always start empty here and are replaced only through the
                                // snapshot lookup below.
                                thisData.StockName = "";
                                thisData.IsChecked = false;

                                dataList.Add(thisData);
                            }
                        }

                        //获取代码列表
                        List<QuoteCode> quoteCodeList = new List<QuoteCode>();
                        foreach (var item in dataList)
                        {
                            QuoteCode code = new QuoteCode()
                            {
                                ProdCode = item.StockCode,
                                MarketCode = item.StockMic
                            };
                            quoteCodeList.Add(code);
                        }
                        List<QuoteSnapshot> Snapshots=null;
                        // Names are filled in only if the snapshot callback has finished before
                        // the check below.
                        QuoteHelper.GetSnapshotList(quoteCodeList, (snapshotList) =>
                        {
                            Snapshots = new List<QuoteSnapshot>(snapshotList);
                        });
                        if (Snapshots != null)
                        {
                            foreach (QuoteSnapshot snapshot in Snapshots)
                            {
                                // Matching needs both code and market, so rows whose suffix was
                                // neither SH nor SZ keep an empty name.
                                var thisData = dataList.FirstOrDefault(s => s.StockCode == snapshot.ProdCode && s.StockMic == snapshot.Mic);
                                if (thisData != null)
                                {
                                    thisData.StockName = snapshot.Name;
                                }
                            }
                        }
                        // Loaded rows start unticked, so the select-all box is cleared to match.
                        this.IsSelectedAll = false;
                        // The whole collection is replaced, so any rows added or deleted in the
                        // editor since the last load are dropped.
                        this.StockPool = new ObservableCollection<WQuantOptionStockData>(dataList);
                        base.IsIdle = true;
                    }
                    catch (Exception ex)
                    {
                        // On failure, StockPool and IsSelectedAll may keep their earlier values,
                        // because both are assigned only after the query and parsing succeed.
                        base.IsIdle = true;
                        Bribebex.WPF.Core.MessageBox.Error(ex.Message, "错误");
                    }
                    
                }
            }
        }

    }
}
