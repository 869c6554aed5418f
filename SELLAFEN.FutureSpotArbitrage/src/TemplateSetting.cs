/*
 * Keeps the user's detail templates and a list of ETF template choices that mirrors the
 * container's ETF template settings, and exposes add, alter and delete commands for binding.
 * SetContainer rebuilds the ETF choice list from the container's EtfTempSetting.EtfTemplateList
 * and then hands the container to each detail template. Adding and renaming both go through a
 * modal dialog, and its confirmed name is written to a new or an existing template. Validate
 * passes only when every detail template passes.
 */
using SELLAFEN.FutureSpotArbitrage.Themes;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class TemplateSetting : Setting
    {
        public TemplateSetting()
            : base()
        {
            // Both lists start empty so that SetContainer, Validate and the commands can iterate
            // them before any data is loaded.
            this.TemplateList = new ObservableCollection<DetailTemplateSetting> { };

            this.ETFComList = new ObservableCollection<EtfDetailTemplateSetting>() { };
        }

        public ObservableCollection<DetailTemplateSetting> TemplateList { get { return GetValue(() => TemplateList); } set { SetValue(() => TemplateList, value); } }

        public ObservableCollection<EtfDetailTemplateSetting> ETFComList { get { return GetValue(() => ETFComList); } set { SetValue(() => ETFComList, value); } }

        [JsonIgnore]
        public DetailTemplateSetting SelectedItem
        {
            get { return GetValue(() => SelectedItem); }

            set
            {
                SetValue(() => SelectedItem, value);
                // After the change, property-changed is raised on the selected template's
                // BuildCloseSetting so views bound to it refresh; a null selection has nothing to
                // refresh.
                if (value != null)
                    SelectedItem.BuildCloseSetting.RaisePropertyChanged();
            }
        }

        [JsonIgnore]
        public ICommand AddCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand; with no argument the dialog
                // creates a new template when confirmed.
                return new RelayCommand(() =>
                {
                    ShowAddTemplateSetting();
                });

            }
        }

        [JsonIgnore]
        public ICommand AlterCommand
        {
            get
            {
                return new RelayCommand<DetailTemplateSetting>((a) =>
                {
                    // A null command parameter is ignored, so no dialog opens.
                    if (a != null)
                    {
                        ShowAddTemplateSetting(a);
                    }

                });

            }
        }

        [JsonIgnore]
        public ICommand DeleteoCommand
        {
            get
            {
                return new RelayCommand<DetailTemplateSetting>((a) =>
                {
                    if (a != null)
                    {
                        // Removes by reference; an item not in the list leaves it unchanged.
                        this.TemplateList.Remove(a);
                    }
                });

            }
        }
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            // The ETF choice list is synced before the detail templates receive the container.
            UpdateETFList(container);
            foreach (DetailTemplateSetting item in this.TemplateList)
            {
                if (item != null)
                {
                    item.SetContainer(this.Container);
                }
            }
        }

        void ShowAddTemplateSetting(DetailTemplateSetting item = null)
        {
            DetailTemplateSettingWindow window = new DetailTemplateSettingWindow();
            // The dialog receives the outer container of the FutureSpotSetting, the same object
            // that is cast below to read WindowType.
            window.SetContainer(((FutureSpotSetting)this.Container).Container);
            if (item != null) window.SetSetting(item);
            // The ExpandoObject carries the window options (no resizing, centred, 300 by 120,
            // title) to WindowHelper.ShowDialog.
            dynamic dynamicWindow = new System.Dynamic.ExpandoObject();
            dynamicWindow.ResizeMode = ResizeMode.NoResize;
            dynamicWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dynamicWindow.Width = 300;
            dynamicWindow.Height = 120;
            dynamicWindow.Title = "模板设置";
            if (WindowHelper.ShowDialog(((FutureSpotArbitrage)((FutureSpotSetting)this.Container).Container).WindowType,
                window, FutureSpotThemeKeys.TemplateAddModifyTemplateKey, dynamicWindow) == true)
            {
                // Data changes only when the dialog returns true; a new template gets a fresh GUID
                // as TemplateID and the dialog's Name.
                if (item == null)
                {
                    DetailTemplateSetting tempItem = new DetailTemplateSetting() { };
                    tempItem.SetContainer(this.Container);
                    tempItem.TemplateID = System.Guid.NewGuid().ToString();
                    tempItem.Name = window.Name;
                    tempItem.SetContainer(this.Container);
                    this.TemplateList.Add(tempItem);
                }
                else
                {
                    item.Name = window.Name;
                }

            }
        }
        /// <summary>
        /// Returns false at the first failing template; an empty list passes.
        /// </summary>
        public override bool Validate()
        {
            foreach (DetailTemplateSetting item in this.TemplateList)
            {
                if (!item.Validate())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Indexes the source ETF templates by TemplateID, so a duplicate ID there makes
        /// Dictionary.Add throw. Entries already in ETFComList whose ID still exists are kept and
        /// dropped from the index, entries whose ID vanished are removed, and the index's leftovers
        /// are appended. Example: source {A, B} and list {"", A, C} give {"", A, B}.
        /// </summary>
        public void UpdateETFList(IContainer container)
        {
            FutureSpotSetting fs = (FutureSpotSetting)container;
            Dictionary<string, EtfDetailTemplateSetting> dics = new Dictionary<string, EtfDetailTemplateSetting>();
            foreach (EtfDetailTemplateSetting item in fs.EtfTempSetting.EtfTemplateList)
            {
                dics.Add(item.TemplateID, item);
            }
            List<EtfDetailTemplateSetting> removeList = new List<EtfDetailTemplateSetting>();
            foreach (EtfDetailTemplateSetting item in this.ETFComList)
            {
                // Entries with an empty ID are neither kept nor removed by the sync.
                if (item.TemplateID == "")
                    continue;//空的模版默认在前面
                if (dics.ContainsKey(item.TemplateID))
                    dics.Remove(item.TemplateID);
                else removeList.Add(item);
            }
            foreach (EtfDetailTemplateSetting item in removeList)
            {
                this.ETFComList.Remove(item);
            }
            foreach (EtfDetailTemplateSetting item in dics.Values)
                this.ETFComList.Add(item);

            // Makes sure index 0 holds a placeholder with an empty ID and name "无"; it is inserted
            // when the list is empty or its first item has a non-empty ID.
            if (this.ETFComList.Count == 0 || this.ETFComList[0].TemplateID != "")
                this.ETFComList.Insert(0, new EtfDetailTemplateSetting() { TemplateID = "", Name = "无" });
        }
    }
}
