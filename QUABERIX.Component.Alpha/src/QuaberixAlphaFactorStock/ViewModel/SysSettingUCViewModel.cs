/*
 * Backs the system setting dialog. The constructor fills the option list for each choice. LoadData
 * attaches the dialog control, fills _SettingModel from the first stored SysSettingModel or from
 * the defaults in FactorStockCacheService, and then selects the matching option in each list. Each
 * selection setter writes the chosen key back into _SettingModel, the one object that gets saved.
 * OK stores it by deleting the stored row with the same ID and adding the model, then closes the
 * window; Cancel only closes it. LoadData has to run before either button, because both find the
 * window through the control it stores.
 */
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.ViewModel
{
    public class SysSettingUCViewModel : TORREBEX.WPF.Core.ViewModelBase
    {
        /// <summary>
        /// The dialog control given to LoadData; it is null until then and is used only to find the
        /// window to close.
        /// </summary>
        private SysSettingUC _addUc;
        /// <summary>
        /// The settings being edited; LoadData and the selection setters write into it, and
        /// SaveData stores this same instance.
        /// </summary>
        private SysSettingModel _SettingModel;

        private AlphaContext _alphaContext;

        #region  Binding

        public System.Windows.Input.ICommand BtnOk
        {
            // Each read builds a new RelayCommand around the same handler, so no command state is
            // kept between reads.
            get { return new TORREBEX.WPF.Core.RelayCommand(() => { OkCommand(); }); }
        }

        public System.Windows.Input.ICommand BtnCancel
        {
            get { return new TORREBEX.WPF.Core.RelayCommand(() => { CancelCommand(); }); }
        }

        public ObservableCollection<KeyValueModel> StockWeightSources { get; set; }

        public KeyValueModel StockWeightType
        {
            get { return GetValue(() => StockWeightType); }
            set 
            {
                SetValue(() => StockWeightType, value);

                // A null selection, such as when no option matches during LoadData, leaves the
                // model's value as it was. For example, if the stored StockWeightType is 2 but
                // StockWeightSources has no item with Key 2, the selection becomes null and the
                // model still saves 2.
                if (_SettingModel != null && value != null)
                {
                    _SettingModel.StockWeightType = value.Key;
                }
            }
        }

        public ObservableCollection<KeyValueModel> TWareHousePeriodSources { get; set; }

        public KeyValueModel TWareHousePeriod
        {
            get { return GetValue(() => TWareHousePeriod); }
            set
            {
                SetValue(() => TWareHousePeriod, value);

                if (_SettingModel != null && value != null)
                {
                    _SettingModel.TWareHousePeriod = value.Key;
                }
            }
        }

        public ObservableCollection<KeyValueStrModel> IndexSources { get; set; }

        public KeyValueStrModel Index
        {
            get { return GetValue(() => Index); }
            set
            {
                SetValue(() => Index, value);

                if (_SettingModel != null && value != null)
                {
                    // Index keys are strings taken from the fields of IndexType, unlike the
                    // integer keys of the other choices.
                    _SettingModel.Index = value.Key;
                }
            }
        }

        public ObservableCollection<KeyValueModel> FactorMethodSources { get; set; }

        public KeyValueModel FactorMethod
        {
            get { return GetValue(() => FactorMethod); }
            set
            {
                SetValue(() => FactorMethod, value);

                if (_SettingModel != null && value != null)
                {
                    _SettingModel.FactorMethod = value.Key;
                }
            }
        }

        public ObservableCollection<KeyValueModel> GearSources { get; set; }

        public KeyValueModel Gear
        {
            get { return GetValue(() => Gear); }
            set
            {
                SetValue(() => Gear, value);

                if (_SettingModel != null && value != null)
                {
                    _SettingModel.Gear = value.Key;
                }
            }
        }

       

        public ObservableCollection<KeyValueModel> ExceptionSources { get; set; }

        public KeyValueModel Exception
        {
            get { return GetValue(() => Exception); }
            set
            {
                SetValue(() => Exception, value);

                if (_SettingModel != null && value != null)
                {
                    _SettingModel.Exception = value.Key;
                }
            }
        }

       

        public SysSettingModel SettingModel
        {
            get { return _SettingModel; }
            set
            {
                _SettingModel = value;
                // Only SettingModel itself is announced; assigning a new model does not update the
                // six selections, which still hold the options chosen for the old one.
                OnPropertyChanged("SettingModel");
            }
        }


        #endregion

        public SysSettingUCViewModel()
        {
            // The sources are created before Initialie fills them, and they are all filled in the
            // constructor so that LoadData can find matches in them.
            _SettingModel = new SysSettingModel();
            _alphaContext = new AlphaContext();
            StockWeightSources = new ObservableCollection<KeyValueModel>();
            TWareHousePeriodSources = new ObservableCollection<KeyValueModel>();
            IndexSources = new ObservableCollection<KeyValueStrModel>();
            FactorMethodSources = new ObservableCollection<KeyValueModel>();
            GearSources = new ObservableCollection<KeyValueModel>();
            ExceptionSources = new ObservableCollection<KeyValueModel>();
            Initialie();
        }

        #region  Function

        /// <summary>
        /// 用于初始化界面数据信息
        /// </summary>
        private void Initialie()
        {
            // StockWeightSources and FactorMethodSources are filled through ConfigService from
            // their enum types together with a list in ApiImpConfig. The period and exception
            // lists take every value of their enums, with its description as the label.
            _alphaContext.ConfigService.FilterDictionaryForEnum<StockWeightType>(StockWeightSources, _alphaContext.ConfigService.ApiImpConfig.WeightSouce);

            foreach (TWareHousePeriodType type in Enum.GetValues(typeof(TWareHousePeriodType)))
            {
                TWareHousePeriodSources.Add(new KeyValueModel()
                {
                    Key = (int)type,
                    Value = EnumHelper.GetDescription(type)
                });
            }

            // GetFields returns the public fields of IndexType; for static fields GetValue ignores
            // its argument, so each Key is the field's value as text and the label is the field's
            // description.
            foreach (var f in typeof(IndexType).GetFields())
            {
                IndexSources.Add(new KeyValueStrModel()
                {
                    Key = f.GetValue(f.Name).ToString(),
                    Value = EnumHelper.GetDescription(f)
                });
            }

            _alphaContext.ConfigService.FilterDictionaryForEnum<FactorMethodType>(FactorMethodSources, _alphaContext.ConfigService.ApiImpConfig.FactorMethod);

            // Gear options are copied pair for pair from GearTypeSource, so their order and keys
            // follow the configuration.
            foreach (var p in _alphaContext.ConfigService.ApiImpConfig.GearTypeSource)
            {
                GearSources.Add(new KeyValueModel()
                {
                    Key = p.Key,
                    Value = p.Value
                });
            }

            foreach (ExceptionType type in Enum.GetValues(typeof(ExceptionType)))
            {
                ExceptionSources.Add(new KeyValueModel()
                {
                    Key = (int)type,
                    Value = EnumHelper.GetDescription(type)
                });
            }
        }

        /// <summary>
        /// "确定"点击后的逻辑处理函数
        /// </summary>
        private void OkCommand()
        {
            // Saving happens before the window closes, so a save that throws leaves the dialog
            // open.
            SaveData();
            // Window.GetWindow needs the control stored by LoadData; if _addUc is still null, this
            // call throws.
            Window.GetWindow(_addUc).Close();
        }

        /// <summary>
        /// “取消”点击后的逻辑函数
        /// </summary>
        private void CancelCommand()
        {
            Window.GetWindow(_addUc).Close();
        }


        /// <summary>
        /// 用于读取数据库中的数据
        /// </summary>
        internal void LoadData(SysSettingUC addUc)
        {
            // A null control leaves the view model untouched, so the model and the selections keep
            // their constructor state.
            if (addUc == null) return;
            _addUc = addUc;

            var settings = _alphaContext.DataService.Query<SysSettingModel>();

            if (settings != null && settings.Count() > 0)
            {
                // Only the first stored row is used; its values are copied field by field into the
                // existing model instance, the one SettingModel returns.
                SysSettingModel setting = settings.FirstOrDefault();
                _SettingModel.EvaluatePeriod = setting.EvaluatePeriod;
                _SettingModel.Exception = setting.Exception;
                _SettingModel.FactorMethod = setting.FactorMethod;
                _SettingModel.Gear = setting.Gear;
                _SettingModel.ID = setting.ID;
                _SettingModel.Index = setting.Index;
                _SettingModel.StockWeightType = setting.StockWeightType;
                _SettingModel.TWareHousePeriod = setting.TWareHousePeriod;
                _SettingModel.TWareHouseRate = setting.TWareHouseRate;
                _SettingModel.UpDownRate = setting.UpDownRate;
            }
            else
            {
                // The defaults branch copies every field except ID, so the model keeps the ID it
                // was created with.
                _SettingModel.EvaluatePeriod = FactorStockCacheService.DefaultSysSettingModel.EvaluatePeriod;
                _SettingModel.Exception = FactorStockCacheService.DefaultSysSettingModel.Exception;
                _SettingModel.FactorMethod = FactorStockCacheService.DefaultSysSettingModel.FactorMethod;
                _SettingModel.Gear = FactorStockCacheService.DefaultSysSettingModel.Gear;
                _SettingModel.Index = FactorStockCacheService.DefaultSysSettingModel.Index;
                _SettingModel.StockWeightType = FactorStockCacheService.DefaultSysSettingModel.StockWeightType;
                _SettingModel.TWareHousePeriod = FactorStockCacheService.DefaultSysSettingModel.TWareHousePeriod;
                _SettingModel.TWareHouseRate = FactorStockCacheService.DefaultSysSettingModel.TWareHouseRate;
                _SettingModel.UpDownRate = FactorStockCacheService.DefaultSysSettingModel.UpDownRate;
            }

            // These lookups need the lists filled by Initialie; each match goes through its
            // setter, which writes the same key back into the model.
            StockWeightType = StockWeightSources.FirstOrDefault(p => p.Key == _SettingModel.StockWeightType);
            TWareHousePeriod = TWareHousePeriodSources.FirstOrDefault(p => p.Key == _SettingModel.TWareHousePeriod);
            Index = IndexSources.FirstOrDefault(p => p.Key == _SettingModel.Index);
            FactorMethod = FactorMethodSources.FirstOrDefault(p => p.Key == _SettingModel.FactorMethod);
            Gear = GearSources.FirstOrDefault(p => p.Key == _SettingModel.Gear);
            Exception = ExceptionSources.FirstOrDefault(p => p.Key == _SettingModel.Exception);
        }

        /// <summary>
        /// 用于保存界面数据到数据库
        /// </summary>
        private void SaveData()
        {
            var settings = _alphaContext.DataService.Query<SysSettingModel>();

            // When any row exists, the row with the current ID is deleted before the add, so a
            // model loaded from the store replaces its own row instead of being stored twice.
            if (settings != null && settings.Count() > 0)
            {
                _alphaContext.DataService.Delete<SysSettingModel>(p => p.ID == _SettingModel.ID);
            }

            _alphaContext.DataService.Add(_SettingModel);
        }

        #endregion
    }
}
