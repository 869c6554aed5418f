/*
 * Shows the user's saved stock-selection strategies and lets the user add, rename, delete, move to
 * the top, or export each one. The strategy list comes from one parent user-config item; each of
 * its children supplies one strategy's key, name and mark. InitStrategyData rebuilds the bound
 * collection from that item after every change. The add and update actions hand editing to a
 * dialog view model and reload only on a true result. The delete, top and export actions work
 * directly on config items looked up by the strategy key.
 */
using System.Collections.Generic;
using System.Text;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using System.Collections.ObjectModel;
using Bribebex.WPF.Core;
using System.IO;
using System.Windows.Input;
using Bribebex.Core;
using Microsoft.Win32;

namespace Bribebex.PTrade.Quantization.ViewModels
{
	/// <summary>
	/// 条件选股策略设置
	/// </summary>
	[Export("ImportFinancelAnalysisStrategySettingViewModel", typeof(IPlugin))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class ImportFinancelAnalysisStrategySettingViewModel : Plugin
	{

		public ImportFinancelAnalysisStrategySettingViewModel()
		{
			// Created once here; InitStrategyData clears and refills this same instance rather
			// than assigning a new one.
			StrategyDataInfos = new ObservableCollection<ChooseStockStrategyData>();
		}

		public override void OnOpened()
		{
			base.OnOpened();
			// Reloads from config on every open, so changes made while the view was closed are
			// shown.
			InitStrategyData();
		}

		public ICommand AddCommand
		{
			get
			{
				// Each read of this property builds a new command object.
				return new DelegateCommand(Add_Exec);
			}
		}

		public ICommand UpdataCommand
		{
			get
			{
				return new DelegateCommand<ChooseStockStrategyData>(Update_Exec);
			}
		}

		public ICommand DeleteCommand
		{
			get
			{
				return new DelegateCommand<ChooseStockStrategyData>(Delete_Exec);
			}
		}

		public ICommand ExportCommand
		{
			get
			{
				return new DelegateCommand<ChooseStockStrategyData>(Export_Exec);
			}
		}

		public ICommand TopCommand
		{
			get
			{
				return new DelegateCommand<ChooseStockStrategyData>(Top_Exec);
			}
		}

		private void Add_Exec()
		{
			AddFinancelAnalysisStrategyNameViewModel vm = IoC.Get<AddFinancelAnalysisStrategyNameViewModel>("AddFinancelAnalysisStrategyNameViewModel");
			vm.OperateType = "Add";
			// Blank values make the dialog start empty for a new strategy.
			vm.StrategyKey = "";
			vm.StrategyName = "";
			vm.StrategyMark = "";

			// Only a true result reloads the list; false or null leaves it unchanged.
			var ret = WindowManager.ShowDialog(vm, null);
			if (ret == true)
			{
				InitStrategyData();
			}
		}

		private void Update_Exec(ChooseStockStrategyData data)
		{
			AddFinancelAnalysisStrategyNameViewModel vm = IoC.Get<AddFinancelAnalysisStrategyNameViewModel>("AddFinancelAnalysisStrategyNameViewModel");
			vm.OperateType = "Modify";
			vm.StrategyKey = data.StrategyKey;
			vm.StrategyName = data.StrategyName;
			vm.StrategyMark = data.StrategyMark;

			var ret = WindowManager.ShowDialog(vm, null);
			if (ret == true)
			{
				InitStrategyData();
			}
		}

		private void Delete_Exec(ChooseStockStrategyData data)
		{
			if (MessageBox.Confirm("您确定要删除选股策略" + data.StrategyName + "吗？", "提醒") == MessageBoxResult.Yes)
			{
				// Both items must be found; if either lookup returns null, nothing is removed,
				// saved or reloaded.
				var item_1 = QuantizationStatic.UserConfig?.GetItem("量化-条件选股设置策略配置");
				var item_2 = QuantizationStatic.UserConfig?.GetItem("条件选股设置-" + data.StrategyKey);

				if (item_1 != null && item_2 != null)
				{
					item_1.Items.Remove(item_2);
					// The config is saved before the reload, so the removal persists.
					QuantizationStatic.UserConfigSave();

					InitStrategyData();
				}

			}
		}



		private void Export_Exec(ChooseStockStrategyData data)
		{
			// Export requires the strategy's own config item and a non-null child list; otherwise
			// an error message is shown.
			var item_2 = QuantizationStatic.UserConfig?.GetItem("条件选股设置-" + data.StrategyKey);

			if (item_2 != null && item_2.Items!=null)
			{
				var saveFileDialog = new SaveFileDialog
				{
					Title = "选择文件保存的位置",
					Filter = "文本型文件(*.txt)|*.txt",
					FileName = data.StrategyName,
					RestoreDirectory = true
				};

				var dialogResult = saveFileDialog.ShowDialog();

				if (dialogResult == true)
				{
					// FileMode.Create overwrites any existing file. The mark goes on the first
					// line, then each child key on its own line, so a mark with three children
					// gives four lines.
					using (StreamWriter StreamW = new StreamWriter(new FileStream(saveFileDialog.FileName, FileMode.Create), Encoding.GetEncoding("utf-8")))
					{
					StreamW.WriteLine(data.StrategyMark);
					foreach (var it in item_2.Items)
					{
						StreamW.WriteLine(it.Key);
					}
					StreamW.Close();
					}
					MessageBox.Info("导出成功", "导出");
				}


			}
			else
			{
				MessageBox.Error("策略导出失败", "错误");
			}
			
		}

		private void Top_Exec(ChooseStockStrategyData data)
		{
			var item_1 = QuantizationStatic.UserConfig?.GetItem("条件选股设置-" + data.StrategyKey);
			var item_2 = QuantizationStatic.UserConfig?.GetItem("量化-条件选股设置策略配置");

			if (item_1 != null && item_2 != null)
			{
				// Removing and then inserting at index 0 moves the strategy to the front of the
				// in-memory list without saving the config.
				item_2.Items.Remove(item_1);
				item_2.Items.Insert(0,item_1);

			}

			// The list is reloaded even when either lookup failed.
			InitStrategyData();
		}

		/// <summary>
		/// 策略选择
		/// </summary>
		public string StrategyKey
		{
			get { return GetValue(() => StrategyKey); }
			set { SetValue(() => StrategyKey, value); }
		}

		/// <summary>
		/// 策略选择集合
		/// </summary>
		public ObservableCollection<ChooseStockStrategyData> StrategyDataInfos
		{
			get { return GetValue(() => StrategyDataInfos); }
			set { SetValue(() => StrategyDataInfos, value); }
		}
	
		private void InitStrategyData()
		{
			// Clearing first keeps repeated reloads from duplicating rows.
			StrategyDataInfos.Clear();

			var items = QuantizationStatic.UserConfig?.GetItem("量化-条件选股设置策略配置");
			// A missing config or parent item leaves the list empty.
			if (items != null && items.Items != null)
			{
				foreach(var item in items.Items)
				{
					var d = new ChooseStockStrategyData();
					// Config Key, Name and Value become the strategy's key, name and mark.
					d.StrategyKey = item.Key;
					d.StrategyName = item.Name;
					d.StrategyMark = item.Value;
					StrategyDataInfos.Add(d);
				}
			}
		}
	}

	/// <summary>
	/// One bindable row per strategy. It holds the values copied from a config item, so editing it
	/// does not change the config.
	/// </summary>
	public class ChooseStockStrategyData : BindableBase
	{
		public ChooseStockStrategyData()
		{
		}
		public string StrategyKey
		{
			get { return GetValue(() => StrategyKey); }
			set { SetValue(() => StrategyKey, value); }
		}
		public string StrategyName
		{
			get { return GetValue(() => StrategyName); }
			set { SetValue(() => StrategyName, value); }
		}
		public string StrategyMark
		{
			get { return GetValue(() => StrategyMark); }
			set { SetValue(() => StrategyMark, value); }
		}
	}
}
