/*
 * Edits a per-account list of trader records (agency number, trader id, trader name), kept as JSON
 * in the user's data folder. Opening the page loads the list into TraderInfos. Add, Alter and
 * Delete change only that in-memory collection, with add and alter going through a modal
 * AddTraderInfoViewModel dialog. SaveConfig writes the collection back to JSON and then publishes
 * a ConfigChangedMessage carrying this page's Name.
 */
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.SystemSetting.ViewModels
{
	/// <summary>
	/// NonShared gives each import its own instance, so every instance has its own TraderInfos and
	/// TraderInfo selection.
	/// </summary>
	[Export("TraderInfoSettingViewModel", typeof(Bribebex.PBOXFAST.Infrastructure.IConfigPlugin))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class TraderInfoSettingViewModel : Bribebex.PTrade.Core.ConfigPlugin
	{
		/// <summary>
		/// The view binds to this list. It starts empty and is replaced as a whole when saved data
		/// is found.
		/// </summary>
		public ObservableCollection<Bribebex.TradeApi.ExtuserBondTraderQryResponse> TraderInfos
		{
			get
			{
				return GetValue<ObservableCollection<ExtuserBondTraderQryResponse>>(() => TraderInfos);
			}
			set
			{
				SetValue(() => TraderInfos, value);
			}
		}

		/// <summary>
		/// TraderInfo is the row currently selected in the view; Delete and Alter act on it and do
		/// nothing while it is null.
		/// </summary>
		public Bribebex.TradeApi.ExtuserBondTraderQryResponse TraderInfo
		{
			get
			{
				return GetValue<ExtuserBondTraderQryResponse>(() => TraderInfo);
			}
			set
			{
				SetValue(() => TraderInfo, value);
			}
		}

		public TraderInfoSettingViewModel()
		{
			TraderInfos = new ObservableCollection<Bribebex.TradeApi.ExtuserBondTraderQryResponse>();
		}

		/// <summary>
		/// Each read of a command property builds a new DelegateCommand.
		/// </summary>
		public System.Windows.Input.ICommand AddCommand
		{
			get
			{
				return new DelegateCommand(delegate
				{
					OnAdd();
				});
			}
		}

		public ICommand DeleteCommand
		{
			get
			{
				return new DelegateCommand(delegate
				{
					OnDelete();
				});
			}
		}

		public ICommand AlterCommand
		{
			get
			{
				return new DelegateCommand(delegate
				{
					OnAlter();
				});
			}
		}

		public void OnAdd()
		{
			AddTraderInfoViewModel addTraderInfoViewModel = new AddTraderInfoViewModel();
			base.WindowManager.ShowDialog(addTraderInfoViewModel, null, true, false);
			bool? dialogResult = addTraderInfoViewModel.DialogResult;
			// The record is added only when the dialog returns true; false or null (cancel or
			// closed) adds nothing.
			if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
			{
				ExtuserBondTraderQryResponse extuserBondTraderQryResponse = new ExtuserBondTraderQryResponse();
				extuserBondTraderQryResponse.AgencyNo = addTraderInfoViewModel.AgencyNo;
				extuserBondTraderQryResponse.TraderId = addTraderInfoViewModel.TraderId;
				extuserBondTraderQryResponse.TraderName = addTraderInfoViewModel.TraderName;
				// ExchangeType is always set to "1" for records added here, whatever was entered
				// in the dialog.
				extuserBondTraderQryResponse.ExchangeType = "1";
				ExtuserBondTraderQryResponse item = extuserBondTraderQryResponse;
				TraderInfos.Add(item);
			}
		}

		public void OnDelete()
		{
			if (TraderInfo != null)
			{
				// Remove drops the first item equal to the selection.
				TraderInfos.Remove(TraderInfo);
			}
		}

		public void OnAlter()
		{
			if (TraderInfo != null)
			{
				// The dialog is pre-filled with copies of the selected record's fields. The record
				// itself is updated only if the dialog returns true, so a cancelled edit leaves it
				// unchanged.
				AddTraderInfoViewModel addTraderInfoViewModel = new AddTraderInfoViewModel();
				addTraderInfoViewModel.AgencyNo = TraderInfo.AgencyNo;
				addTraderInfoViewModel.TraderId = TraderInfo.TraderId;
				addTraderInfoViewModel.TraderName = TraderInfo.TraderName;
				base.WindowManager.ShowDialog(addTraderInfoViewModel, null, true, false);
				bool? dialogResult = addTraderInfoViewModel.DialogResult;
				if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
				{
					TraderInfo.AgencyNo = addTraderInfoViewModel.AgencyNo;
					TraderInfo.TraderId = addTraderInfoViewModel.TraderId;
					TraderInfo.TraderName = addTraderInfoViewModel.TraderName;
				}
			}
		}

		public override void OnOpened()
		{
			LoadTraderData();
		}

		public override void SaveConfig()
		{
			SaveDataToJson();
			// The file is written before the message is published, so a listener that reloads on
			// the message gets the new list.
			ConfigChangedMessage message = new ConfigChangedMessage();
			message.ConfigName = this.Name;
			IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ConfigChangedMessage>>().Publish(message);
		}

		private void LoadTraderData()
		{
			// The path is built from the account, so a FundAccount of "123" gives
			// "shortcut/123_trader_list.json". If nothing is returned, the empty list from the
			// constructor stays in place.
			ObservableCollection<ExtuserBondTraderQryResponse> observableCollection = DataHelper.LoadUserJsonData<ObservableCollection<ExtuserBondTraderQryResponse>>(string.Format("shortcut/{0}_trader_list.json", base.SecuUser.FundAccount));
			if (observableCollection != null)
			{
				TraderInfos = observableCollection;
			}
		}

		private void SaveDataToJson()
		{
			// The same path pattern as in LoadTraderData is used, so the saved file is found on
			// the next open for the same account.
			DataHelper.SaveUserJsonData<ObservableCollection<ExtuserBondTraderQryResponse>>(string.Format("shortcut/{0}_trader_list.json", base.SecuUser.FundAccount), TraderInfos);
		}
	}
}
