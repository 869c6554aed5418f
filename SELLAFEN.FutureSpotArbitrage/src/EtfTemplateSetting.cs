/*
 * Keeps the persisted list of ETF templates and the add, edit and delete commands that change it.
 * Add and edit share one dialog routine: a new template is created only when the dialog returns
 * true, and an edit copies back only the name. After a confirmed dialog or a delete, the
 * TemplateSet of the parent FutureSpotSetting is told to refresh its ETF list. SetContainer must
 * run before any command, because the dialog, the parent casts and new items all read Container.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using SELLAFEN.Common;
using SELLAFEN.FutureSpotArbitrage.Themes;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// ETF设置项
    /// </summary>
    public class EtfTemplateSetting : Setting
    {
        /// <summary>
        /// Starting with an empty list lets SetContainer and Add work before any list is assigned.
        /// </summary>
        public EtfTemplateSetting()
        {
            EtfTemplateList = new ObservableCollection<EtfDetailTemplateSetting>();
        }
        /// <summary>
        /// Items added later get the container in CreateEditorETFTemplate, so this loop only covers
        /// items already in the list, such as ones restored from JSON.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);

            foreach (var item in EtfTemplateList)
            {
                item.SetContainer(this.Container);
            }
        }
        #region 命令定义
        /// <summary>
        /// ETF模板新增命令
        /// </summary>
        [JsonIgnore]
        public ICommand AddCommand => new RelayCommand(AddCommandExecuted);

        /// <summary>
        /// ETF模板修改命令
        /// </summary>
        [JsonIgnore]
        public ICommand AlterCommand => new RelayCommand<EtfDetailTemplateSetting>(AlterCommandExecuted);

        /// <summary>
        /// ETF模块删除命令
        /// </summary>
        [JsonIgnore]
        public ICommand DeleteCommand => new RelayCommand<EtfDetailTemplateSetting>(DeleteCommandExecuted);
        #endregion

        #region 绑定属性
        /// <summary>
        /// Unlike the commands and the selection, this list has no JsonIgnore, so it is the part of
        /// the setting that is saved.
        /// </summary>
        public ObservableCollection<EtfDetailTemplateSetting> EtfTemplateList
        {
            get { return GetValue<ObservableCollection<EtfDetailTemplateSetting>>(() => EtfTemplateList); }
            set { SetValue(() => EtfTemplateList, value); }
        }
        [JsonIgnore]
        public EtfDetailTemplateSetting SelectedETFCom
        {
            get { return GetValue<EtfDetailTemplateSetting>(() => SelectedETFCom); }
            set { SetValue(() => SelectedETFCom, value); }
        }
        #endregion

        #region 命令响应函数
        /// <summary>
        /// A null TempData means a new template is added; a non-null one is edited in place,
        /// keeping its TemplateID.
        /// </summary>
        void CreateEditorETFTemplate(EtfDetailTemplateSetting TempData = null)
        {
             
            ETFTemplateaAddModify editor = new ETFTemplateaAddModify();
            editor.SetContainer(this.Container);
            if (TempData != null)
            {
                editor.SetModifyObject(TempData);
            }
            // The ExpandoObject only carries the window properties that are handed to the dialog
            // helper.
            dynamic editorWin = new System.Dynamic.ExpandoObject();
            editorWin.ResizeMode = ResizeMode.NoResize;
            editorWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            editorWin.Height = 300;
            editorWin.Width = 120;
            editorWin.Title = "设置监控模板";
            // The double cast requires Container to be a FutureSpotSetting whose own Container is
            // a FutureSpotArbitrage, or it throws InvalidCastException.
            var isOk = WindowHelper.ShowSizeChangedDialogWindow(((FutureSpotArbitrage)((FutureSpotSetting)this.Container).Container).WindowType, editor, FutureSpotThemeKeys.TemplateAddModifyTemplateKey, editorWin);
            // Only an explicit true confirms; any other result leaves the list and the template
            // unchanged.
            if (isOk == true)
            {
                if (TempData == null)
                {
                    EtfDetailTemplateSetting detailTemplete = new EtfDetailTemplateSetting();
                    detailTemplete.SetContainer(this.Container);
                    // The "D" format gives 36 characters: 32 hex digits joined by hyphens.
                    detailTemplete.TemplateID = Guid.NewGuid().ToString("D");
                    detailTemplete.Name = editor.Name;
                    EtfTemplateList.Add(detailTemplete);
                }
                else
                {
                    TempData.Name = editor.Name;
                }
                ((FutureSpotSetting)this.Container).TemplateSet.UpdateETFList(this.Container); //由于修改了ETF列表，需要通知ETF模板设置做适当调整
            }

        }
        void AddCommandExecuted()
        {
            CreateEditorETFTemplate();
        }
        /// <summary>
        /// A null argument, for example when no row is selected, is ignored.
        /// </summary>
        void AlterCommandExecuted(EtfDetailTemplateSetting para)
        {
            if (para != null)
            {
                CreateEditorETFTemplate(para);
            }
        }
        /// <summary>
        /// If the item is not in the list, Remove returns false, yet TemplateSet is still notified.
        /// </summary>
        void DeleteCommandExecuted(EtfDetailTemplateSetting para)
        {
            if (para != null)
            {
                EtfTemplateList.Remove(para);
                ((FutureSpotSetting)this.Container).TemplateSet.UpdateETFList(this.Container); //由于修改了ETF列表，需要通知ETF模板设置做适当调整
            }
        }
        #endregion

    
    }

}
