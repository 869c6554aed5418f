/*
 * Keeps the fine-quote settings: an on/off flag and an observable list of per-stock entries, each
 * with build and close levels and amounts plus code, name and market. StockAddModify adds an
 * entry. It opens a contract-picker dialog over the owning FutureSpotArbitrage window and appends
 * an entry built from the picked product only when the dialog returns true. DeleteStock removes
 * the entry passed as the command parameter. SetContainer has to run before StockAddModify,
 * because both the picker's container and the dialog's window type come from the container chain
 * FutureSpotSetting, then FutureSpotArbitrage.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SELLAFEN.FutureSpotArbitrage.Themes;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 精细报价设置 
    /// </summary>
    public class DetailHitSet : Setting
    {
        /// <summary>
        /// Owning window, cached by SetContainer from the container's own container. It is null
        /// until then and is handed to the picker as its container.
        /// </summary>
        FutureSpotArbitrage _pWindow;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DetailHitSet()
            : base()
        {
            // Starts as an empty list so StockAddModify and DeleteStock can run before anything
            // replaces the list through the setter.
            StockList = new ObservableCollection<PerDetailHitSet>();

        }
        /// <summary>
        /// 股票列表
        /// </summary>
        public ObservableCollection<PerDetailHitSet> StockList
        {
            get { return GetValue(() => StockList); }
            set { SetValue(() => StockList, value); }
        }


        /// <summary>
        /// 精细报价开关
        /// </summary>
        public bool IsOpenHitSet
        {
            get { return GetValue(() => IsOpenHitSet); }
            set { SetValue(() => IsOpenHitSet, value); }
        }

        #region 命令

        /// <summary>
        /// 新增股票
        /// </summary>
        [JsonIgnore]
        public ICommand AddStockCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand, so a binding that reads it
                // once keeps using that one instance.
                return new RelayCommand(StockAddModify);
            }
        }


        /// <summary>
        /// 删除股票
        /// </summary>
        [JsonIgnore]
        public ICommand DeleteStockCommand
        {
            get
            {
                return new RelayCommand<PerDetailHitSet>(DeleteStock);
            }
        }

        #endregion

        #region 实现


        /// <summary>
        /// 添加修改合约
        /// </summary>
        public void StockAddModify()
        {
            var ProdCodeSelected = new global::SELLAFEN.Common.ProdCodeSelected();
            ProdCodeSelected.SetStockList(StockList);
            ProdCodeSelected.SetContainer(_pWindow);

            // Window options go in as an ExpandoObject: a fixed 300 by 300 dialog, not resizable,
            // centred on screen.
            dynamic s = new System.Dynamic.ExpandoObject();
            s.ResizeMode = ResizeMode.NoResize;
            s.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            s.Height = 300;
            s.Width = 300;
            s.Title = "合约选择";
            // The window type comes from casting Container to FutureSpotSetting and its Container
            // to FutureSpotArbitrage. Either cast throws if the chain holds another type, and a
            // null Container throws a NullReferenceException.
            var result = WindowHelper.ShowDialog(((FutureSpotArbitrage)((FutureSpotSetting)Container).Container).WindowType, ProdCodeSelected, FutureSpotThemeKeys.DetailStockAddModifyTemplateKey, s);
            // Comparing with true means any other result, such as a cancelled dialog, adds
            // nothing.
            if (result == true)
            {
                PerDetailHitSet para = new PerDetailHitSet();
                para.StockCode = ProdCodeSelected.CheckedProdCode.ProdCode;
                para.StockName = ProdCodeSelected.CheckedProdCode.Name;
                para.Market = ProdCodeSelected.CheckedProdCode.MarketCode;

                // Nothing checks for duplicates, so picking the same product twice gives two
                // entries.
                StockList.Add(para);
            }
        }


        /// <summary>
        /// 删除品种
        /// </summary>
        /// <param name="parameter"></param>
        void DeleteStock(PerDetailHitSet parameter)
        {
            // A null parameter is ignored. An entry not in the list leaves it unchanged, because
            // ObservableCollection.Remove just returns false.
            if (parameter != null)
            {
                StockList.Remove(parameter);
            }
        }

        /// <summary>
        /// 设置容器
        /// </summary>
        /// <param name="container">容器</param>
        public override void SetContainer(IContainer container)
        {
            // The base call runs first so Container is set before the typed copy is taken; a
            // container that is not a FutureSpotSetting held by a FutureSpotArbitrage throws here,
            // and the null container from DetailTemplateSetting's constructor leaves it null.
            base.SetContainer(container);
            _pWindow = (FutureSpotArbitrage)((FutureSpotSetting)container)?.Container;
        }


        #endregion

    }


    /// <summary>
    /// 每个股票 精细报价 设置
    /// </summary>
    public class PerDetailHitSet : ViewModelBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PerDetailHitSet()
            : base()
        {

        }


        /// <summary>
        /// 股票名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }



        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 建仓档位
        /// </summary>
        public Handicap BuildHandicap
        {
            // StockAddModify fills only code, name and market, so both levels and both amounts
            // keep their default values until edited.
            get { return GetValue(() => BuildHandicap); }
            set { SetValue(() => BuildHandicap, value); }
        }

        /// <summary>
        /// 平仓档位
        /// </summary>
        public Handicap CloseHandicap
        {
            get { return GetValue(() => CloseHandicap); }
            set { SetValue(() => CloseHandicap, value); }
        }

        /// <summary>
        /// 平仓数量
        /// </summary>
        public int CloseHandicapAmount
        {
            get { return GetValue(() => CloseHandicapAmount); }
            set { SetValue(() => CloseHandicapAmount, value); }
        }

        /// <summary>
        /// 建仓数量
        /// </summary>
        public int BuildHandicapAmount
        {
            get { return GetValue(() => BuildHandicapAmount); }
            set { SetValue(() => BuildHandicapAmount, value); }
        }

        /// <summary>
        /// 市场
        /// </summary>
        public string Market
        {
            get { return GetValue(() => Market); }
            set { SetValue(() => Market, value); }
        }

    }
}
