/*
 * Keeps a named ETF template, identified by TemplateID, that holds a list of DetailEtf entries.
 * The add, alter and delete commands change that list through a modal add/modify dialog. After
 * each change, the PortfolioSetting of the enclosing FutureSpotSetting is told to refresh its ETF
 * list. The editing path needs Container to be a FutureSpotSetting whose own Container is a
 * FutureSpotArbitrage.
 */
using SELLAFEN.FutureSpotArbitrage.Themes;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class EtfDetailTemplateSetting : Setting
    {
        #region 公开属性
        /// <summary>
        /// 当前名字
        /// </summary>
        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        public string TemplateID
        {
            get { return GetValue(()=>TemplateID); }
            set { SetValue(()=>TemplateID,value); }
        }

        public ObservableCollection<DetailEtf> EtfTemplateList
        {
            get { return GetValue(() => EtfTemplateList); }
            set { SetValue(() => EtfTemplateList, value); }
        }
        /// <summary>
        /// Marked JsonIgnore, so only the list is serialized and the current selection is not
        /// saved.
        /// </summary>
        [JsonIgnore]
        public DetailEtf SelectedETF
        {
            get { return GetValue(() => SelectedETF); }
            set { SetValue(() => SelectedETF, value); }
        }

        /// <summary>
        /// Each read builds a new RelayCommand, so the commands hold no state of their own.
        /// </summary>
        [JsonIgnore]
        public ICommand AddCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand(AddApply);
            }
        }

        [JsonIgnore]
        public ICommand AlterCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand<DetailEtf>(AlterApply);
            }
        }

        [JsonIgnore]
        public ICommand DeleteCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand<DetailEtf>(DeleteApply);
            }
        }
        #endregion

        #region 构造函数
        public EtfDetailTemplateSetting()
        {
            // The list starts empty, so commands can add to it and remove from it before any
            // entries are loaded.
            this.EtfTemplateList = new ObservableCollection<DetailEtf>()
            {
            };
        }
        #endregion

        #region 方法
        private void AddApply()
        {
            // Passing null tells EditEtf and AddEtf to add a new entry instead of changing an
            // existing one.
            EditEtf(null);
        }

        private void AlterApply(DetailEtf etf)
        {
            if (etf != null)
            {
                EditEtf(etf);
            }
        }

        private void DeleteApply(DetailEtf etf)
        {
            if (etf != null)
            {
                // If Container is null, the entry is still removed, but the portfolio setting is
                // not told.
                EtfTemplateList.Remove(etf);
                if (Container != null)
                {
                    ((FutureSpotSetting)Container).PortfolioSetting.UpdateEtfList(this);
                }
            }
        }

        private void EditEtf(DetailEtf etf = null)
        {
            EtfCodeAddModify ContractCodeAddModify = new EtfCodeAddModify();
            // Without a Container there is nothing to cast for the window type or the portfolio
            // update, so no dialog is shown.
            if (Container == null)
            {
                return;
            }
            ContractCodeAddModify.SetContainer(Container);
            if (etf != null)
            {
                ContractCodeAddModify.SetModifyObject(etf);
            }
            // The window settings are passed to BindWindowPropeties as a dynamic object instead of
            // a typed one.
            dynamic newWindow = new ExpandoObject();
            newWindow.ResizeMode = ResizeMode.NoResize;
            newWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            newWindow.MinWidth = 300;
            newWindow.MinHeight = 300;
            newWindow.SizeToContent = "WidthAndHeight";
            //为了使得弹出的窗口的标题栏使用Theme的资源
            var val = WindowHelper.BindWindowPropeties(((SELLAFEN.FutureSpotArbitrage.FutureSpotArbitrage)((FutureSpotSetting)Container).Container).WindowType, ContractCodeAddModify, FutureSpotThemeKeys.ETFCodeAddModifyTemplateKey, newWindow);
            // Only a true result applies the dialog's values. A false or null result leaves the
            // list unchanged.
            if (val == true)
            {
                AddEtf(ContractCodeAddModify, etf);
            }
        }

        /// <summary>
        /// Container is cast here without a null check, because EditEtf returns early when it is
        /// null.
        /// </summary>
        private void AddEtf(EtfCodeAddModify codeAddModify ,DetailEtf etf =null)
        {
            //表示是添加
            if (etf == null)
            {
                DetailEtf detailSymbol = new DetailEtf();
                detailSymbol.Amount = codeAddModify.Amount;
                detailSymbol.Code = codeAddModify.Code;
                // Entries are matched by Code. For example, adding code X with amount 100 while X
                // already holds 50 sets that entry to 100 and adds no second entry.
                var inlist = EtfTemplateList.FirstOrDefault(e => e.Code == detailSymbol.Code);
                if (inlist != null)
                {
                    inlist.Amount = codeAddModify.Amount;
                }
                else
                {
                    EtfTemplateList.Add(detailSymbol);
                }
                
            }
            else//修改
            {
                // When modifying, only Amount is copied, and the dialog's Code is not applied.
                etf.Amount = codeAddModify.Amount;
            }
            ((FutureSpotSetting)Container).PortfolioSetting.UpdateEtfList(this);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // This is an exact type check, so an instance of a subclass never counts as equal.
            if (obj.GetType() != typeof(EtfDetailTemplateSetting))
            {
                return false;
            }
            EtfDetailTemplateSetting compareObj = (EtfDetailTemplateSetting)obj;
            // Equality depends only on TemplateID. Templates with different lists but the same ID,
            // or with both IDs null, are equal.
            if (this.TemplateID == compareObj.TemplateID)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
