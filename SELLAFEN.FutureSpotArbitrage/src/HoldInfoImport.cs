/*
 * Keeps a list of detail templates with stock and futures availability and persists it as JSON.
 * Users can open an import dialog that works on this instance, or remove the selected entry. The
 * import command builds a view model around this object and shows it modally. On a true result it
 * calls Save, which validates and then writes this object to HoldInfoImport.config under the
 * container's root path. The selection and both commands are excluded from the JSON, so the saved
 * file carries the template list.
 */
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class HoldInfoImport : Setting
    {
        public HoldInfoImport()
        {
            // Starts with an empty list so the delete command has a collection to remove from
            // before anything is imported.
            CheckedTemplateList = new ObservableCollection<DetailTemplate>();
        }

        public ObservableCollection<DetailTemplate> CheckedTemplateList { get { return GetValue(() => CheckedTemplateList); } set { SetValue(() => CheckedTemplateList, value); } }

        [JsonIgnore]
        public DetailTemplate SelectedItem { get { return GetValue(() => SelectedItem); } set { SetValue(() => SelectedItem, value); } }

        [JsonIgnore]
        public ICommand ImportTemplateCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var vm = new ImportTemplateHoldInfo(this);
                    dynamic options = new System.Dynamic.ExpandoObject();
                    options.ResizeMode = ResizeMode.CanResize;
                    options.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    options.MinHeight = 300;
                    options.MinWidth = 500;
                    options.Title = "导入持仓信息";
                    options.Owner = "";
                    // Only a true result saves; any other dialog result leaves the config file as
                    // it was.
                    var flag = WindowHelper.ShowDialog(((QCControl)Container).WindowType, vm, Themes.FutureSpotThemeKeys.ImportTemplateHoldInfoTemplateKey, options);
                    if (flag == true)
                    {
                        Save();
                        System.Diagnostics.Debug.WriteLine("导入成功");
                    }
                });
            }
        }

        public override void Save()
        {
            // When validation fails, Save returns without writing and the caller gets no signal.
            if (!Validate())
            {
                return;
            }

            var file = Path.Combine(((QCControl)Container).GetRootPath(), "HoldInfoImport.config");
            JsonHelper.Save(this, file);
        }

        [JsonIgnore]
        public ICommand DeleteCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // With nothing selected, the delete command does nothing.
                    if (SelectedItem != null)
                    {
                        CheckedTemplateList.Remove(SelectedItem);
                    }
                });
            }
        }

    }


    /// <summary>
    /// Each instance is one holding entry, saved as an element of the parent's list.
    /// </summary>
    public class DetailTemplate : Setting
    {
        public string TemplateID { get { return GetValue(() => TemplateID); } set { SetValue(() => TemplateID, value); } }

        public string TemplateName { get { return GetValue(() => TemplateName); } set { SetValue(() => TemplateName, value); } }

        public int StockAvailable { get { return GetValue(() => StockAvailable); } set { SetValue(() => StockAvailable, value); } }

        public int FuturesAvailable { get { return GetValue(() => FuturesAvailable); } set { SetValue(() => FuturesAvailable, value); } }

    }
}
