// Members of another version of BasketAutoImportViewModel (from BasketAutoImportViewModel.11.cs) that the built pieces already hold; moved aside (Left out).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.PTrade.Stock.Basket.Views;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Controls;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using System.Text.RegularExpressions;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    [Export("BasketAutoImportViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BasketAutoImportViewModel
    {
        public List<SwapCodeQryResponse> SwapCodeInfos
        {
            get
            {
                return this.swapCodeInfos;
            }
            set
            {
                this.swapCodeInfos = value;
                NotifyOfPropertyChange("SwapCodeInfos");
            }
        }
        public string BasketFilePath
        {
            get
            {
                return this.basketFilePath;
            }
            set
            {
                this.basketFilePath = value;
                NotifyOfPropertyChange("BasketFilePath");
            }
        }
        public string FileExportPath
        {
            get
            {
                return this.fileExportPath;
            }
            set
            {
                this.fileExportPath = value;
                NotifyOfPropertyChange("FileExportPath");
            }
        }
        public bool IsAutoRun
        {
            get
            {
                return this.isAutoRun;
            }
            set
            {
                this.isAutoRun = value;
                NotifyOfPropertyChange("IsAutoRun");

                // Assigning false re-enters this setter; the inner pass sees value false, so the
                // guard cannot recurse again. The outer pass then logs the corrected value, so the
                // log line is written twice and both entries read false.
                if ((string.IsNullOrEmpty(this.BasketFilePath) ||
                    string.IsNullOrEmpty(this.FileExportPath)) && value)
                {
                    Bribebex.WPF.Core.MessageBox.Error("自动导入需要设置篮子文件路径和导入记录导出路径！", "设置错误");
                    // A disabled auto-import is stored even when the paths are missing, because
                    // the check only fires when turning the flag on.
                    this.IsAutoRun = false;
                }
                LogHelper.LogInfo(string.Format("IsAutoRun = {0}", this.IsAutoRun));
            }
        }
        /// <summary>
        /// 是否转换柜台交易所类型
        /// </summary>
        public bool IsTransSwapExchangeType
        {
            get
            {
                return this.isTransSwapExchangeType;
            }
            set
            {
                this.isTransSwapExchangeType = value;
                NotifyOfPropertyChange("IsTransSwapExchangeType");
            }
        }

        [ImportingConstructor]
        public BasketAutoImportViewModel()
        {
            // The current user is captured once, when the plugin is created. Every later account,
            // batch and algorithm request is sent through this user.
            secuUser = UserManager.Instance.Current;
            SwapCodeInfos = new List<SwapCodeQryResponse>();
            EntrustInfos = new ObservableCollection<BasketImportEntrustInfo>();
            InitConfiguration();
            InitData();
        }
        /// <summary>
        /// The refresh is deferred through TaskHelper.RunAfter. A null Plugin skips it.
        /// </summary>
        public void OnImportsSatisfied()
        {
            TaskHelper.RunAfter(async () =>
            {
                if (Plugin != null) await Plugin.OnRefresh();
            });
        }
    }
}
