/*
 * Backs a dialog for adding an ETF basket. When it opens, it queries ETF codes through the current
 * user's trade API and keeps only rows whose stock code, fund code and exchange type are not
 * blank. It exposes those rows for selection. Picking a stock code copies that row's exchange type
 * into SelectCodeExchangeType. Save requires a basket name, then sets DialogResult to true and
 * closes; Cancel sets it to false and closes.
 */
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using DevExpress.Xpf.Core;

using System;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using TORREBEX.WPF.Controls;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    public class ETFBasketAddViewModel : Plugin
    {
        /// <summary>
        /// 窗体结果
        /// </summary>
        public bool? DialogResult
        {
            get
            {
                return GetValue(() => DialogResult);
            }
            set
            {
                SetValue(() => DialogResult, value);
            }
        }

        public List<ETFCodeQryResponse> ETFCodeInfos
        {
            get
            {
                return GetValue(() => ETFCodeInfos);
            }
            set
            {
                SetValue(() => ETFCodeInfos, value);
            } 
        }

        public List<string> ETFList
        {
            get
            {
                return GetValue(() => ETFList);
            }
            set
            {
                SetValue(() => ETFList, value);
            } 
        }

        public string SelectedItem
        {
            get
            {
                return GetValue(() => SelectedItem);
            }
            set
            {
                // The callback runs after SelectedItem changes and takes ExchangeType from the
                // first ETFCodeInfos row with that StockCode. It expects ETFCodeInfos to be loaded
                // and to contain the chosen code.
                SetValue(() => SelectedItem, value,
                    () =>
                    {
                        SelectCodeExchangeType = ETFCodeInfos.Find(r => r.StockCode == SelectedItem).ExchangeType;
                    });
            }
        }
        /// <summary>
        /// 选中ETF一揽子代码的市场类别
        /// </summary>
        public string SelectCodeExchangeType
        {
            get
            {
                return GetValue(() => SelectCodeExchangeType);
            }
            set
            {
                SetValue(() => SelectCodeExchangeType, value);
            }
        }

        public string BasketKey
        {
            get
            {
                return GetValue(() => BasketKey);
            }
            set
            {
                SetValue(() => BasketKey, value);
            }
        }
        public string BasketName
        {
            get
            {
                return GetValue(() => BasketName);
            }
            set
            {
                SetValue(() => BasketName, value);
            }
        }
        public string ReMark
        {
            get
            {
                return GetValue(() => ReMark);
            }
            set
            {
                SetValue(() => ReMark, value);
            }
        }

        /// <summary>
        /// 入口方法
        /// </summary>
        public async override void OnOpened()
        {
            // Loading starts when the dialog opens, and ETFCodeInfos is filled later, once the
            // query completes.
            await GetETFCodeInfo();
        }

        /// <summary>
        /// 获取ETF代码及基金代码
        /// </summary>
        private async Task GetETFCodeInfo()
        {
            var cs = await QueryETFCodeInfo();
            // Filtering happens only for a reply without error that has at least one row; any
            // other reply, including an empty one, shows ErrorInfo in an error box instead.
            if (!cs.HasError && cs.Result.Count > 0)
            {
                // Each field is trimmed before the emptiness check, so whitespace-only values also
                // drop a row; for example, a fund code of "  " excludes it. The query is deferred
                // until the list is built.
                var etfCodeInfos = cs.Result.Where(r => !string.IsNullOrEmpty(r.StockCode.Trim()) && !string.IsNullOrEmpty(r.FundCode.Trim()) && !string.IsNullOrEmpty(r.ExchangeType.Trim()));

                // Both the list construction and the assignment run on the UI thread, so the
                // deferred filter is enumerated there.
                Execute.OnUIThread(() =>
                {
                    ETFCodeInfos = new List<ETFCodeQryResponse>(etfCodeInfos);
                });
            }
            else
            {
                MessageBox.Error(cs.ErrorInfo, "错误");
            }
            
        }

        private async Task<Reply<ETFCodeQryResponse>> QueryETFCodeInfo()
        {
            // The request is built from SecuUser and sent through that same user's Api.
            ETFCodeQryRequest request = new ETFCodeQryRequest(SecuUser);
            return await SecuUser.Api.QueryETFCode(request);
        }

        public DelegateCommand SaveCommand
        {
            get
            {
                // Each read of the property creates a new DelegateCommand that calls OnSave;
                // CancelCommand does the same for OnCancel.
                return new DelegateCommand(OnSave);
            }
        }

        public DelegateCommand CancelCommand
        {
            get
            {
                return new DelegateCommand(OnCancel);
            }
        }

        public void OnSave()
        {
            // Only null or empty names are rejected; a name made of spaces passes, and BasketKey
            // and ReMark are not checked. On rejection, the dialog stays open.
            if (BasketName == null || BasketName == "")
            {
                MessageBox.Error("请输入一揽子标识名", "错误");
                return;
            }
            // DialogResult is set before TryClose, so it already holds true when the close
            // happens.
            DialogResult = true;
            TryClose();
        }

        public void OnCancel()
        {
            // Sets false before closing, so the result distinguishes a cancel from a save.
            DialogResult = false;
            TryClose();
        }
    }

}
