/*
 * Backs a dialog that creates a quantitative trade. When it opens, it reads frequency names and a
 * subsystem type from system configuration and finds the two combo boxes in the view. A background
 * task then loads the user's custom strategies and fills the business-type combo on the UI thread.
 * Picking a business type may first require the matching account to be logged in, through a
 * published event and a remote login; the strategy combo is then rebuilt to show only strategies
 * of that type. OK checks the inputs and sends the add request on a background task, closing with
 * true on success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
	/// <summary>
	/// Exported under two contract names, and NonShared, so each import gets a fresh instance with
	/// its own combo references and strategy list.
	/// </summary>
	[Export("AddQuantizationTradeViewModel", typeof(IPlugin))]
	[Export("CreateQuantizationTradeViewModel", typeof(IPlugin))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class AddQuantizationTradeViewModel : Plugin
	{
		/// <summary>
		/// Stays null until the strategy query in InitComboBoxes succeeds. It is assigned on a
		/// background thread and read by RefreshStrategyList and AddTrade.
		/// </summary>
		private List<QuantizationStrategy> _strategyList;

		/// <summary>
		/// Found by name in the view's visual tree in InitComboBoxes, so it is null until OnOpened
		/// has run.
		/// </summary>
		private ComboBox _comboStrategy;

		private ComboBox _comboBusinessType;

		/// <summary>
		/// Maps a frequency key from configuration to its display name; used to prefix each
		/// strategy entry shown in the combo.
		/// </summary>
		private Dictionary<string, string> _frequencyNames;

		/// <summary>
		/// Starts with this default and is replaced by the configured value in OnOpened if one
		/// exists; it is passed to every OtherLogin call.
		/// </summary>
		private string _subsystemType;

		/// <summary>
		/// Each read builds a new command around OnSelectionChanged; the command keeps no state of
		/// its own.
		/// </summary>
		public DelegateCommand SelectionChangedCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new DelegateCommand(OnSelectionChanged);
			}
		}

		public ICommand OKCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new DelegateCommand(OnOK);
			}
		}

		public ICommand CancelCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new DelegateCommand(OnCancel);
			}
		}

		public List<QuantizationKeyValue> ComboBusinessTypeList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue(() => ComboBusinessTypeList);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ComboBusinessTypeList, value);
			}
		}

		public List<QuantizationKeyValue> ComboStrategyList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue(() => ComboStrategyList);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ComboStrategyList, value);
			}
		}

		public string TradeName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue(() => TradeName);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => TradeName, value);
			}
		}

		public string ErrorInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue(() => ErrorInfo);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => ErrorInfo, value);
			}
		}

		public bool IsRestartTrade
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue(() => IsRestartTrade);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => IsRestartTrade, value);
			}
		}

		public DateTime TradeRestartTime
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue(() => TradeRestartTime);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => TradeRestartTime, value);
			}
		}

		public bool DeleteTradeData
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue(() => DeleteTradeData);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => DeleteTradeData, value);
			}
		}

		public bool EnableTradeRebuild
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue(() => EnableTradeRebuild);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(() => EnableTradeRebuild, value);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AddQuantizationTradeViewModel()
		{
			_subsystemType = "tdSHS";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnOpened()
		{
			base.OnOpened();
			// Rebuilt on each open. Configuration keys must be unique, because Dictionary.Add
			// throws on a duplicate.
			_frequencyNames = new Dictionary<string, string>();
			ConfigItem frequencyItem = base.Global.SystemConfig.GetItem("经典回测周期");
			if (frequencyItem != null)
			{
				List<ConfigItem> items = frequencyItem.Items;
				foreach (ConfigItem configItem in items)
				{
					_frequencyNames.Add(configItem.Key, configItem.Name);
				}
			}
			ConfigItem subsystemTypeItem = base.Global.SystemConfig.GetItem("交易通过子机类型");
			if (subsystemTypeItem != null)
			{
				_subsystemType = subsystemTypeItem.Value;
			}
			// Runs after base.OnOpened because it searches base.View for the combo boxes.
			InitComboBoxes();
			// Only the time of day is used later, when AddTrade formats it as HH:mm:ss; the date
			// part is ignored.
			TradeRestartTime = Convert.ToDateTime("12:00:00");
			EnableTradeRebuild = QuantizationStatic.ClientConfig.EnableTradeRebuild;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSelectionChanged()
		{
			// For this account type, each of the three business types needs its own login before
			// strategies are listed. Any failure resets the selection to the first item and skips
			// the refresh.
			if (QuantizationStatic.AccountType == "现货")
			{
				if ((string)_comboBusinessType.SelectedValue == "ex_stock")
				{
					// A result other than None is published as a NeedUserMessage. IsSuccess is
					// read afterwards to decide whether to go on.
					UserType modeType = LoginHelper.CheckUser(UserType.Credit);
					if (modeType != UserType.None)
					{
						NeedUserMessage needUserMessage = new NeedUserMessage();
						needUserMessage.UserType = modeType;
						base.EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(needUserMessage);
						if (!needUserMessage.IsSuccess)
						{
							_comboBusinessType.SelectedIndex = 0;
							return;
						}
					}
					// The remote login runs only when the global credit credentials differ from
					// the cached ones. After a success they are cached, so picking the same type
					// again skips the call.
					if (base.Global.CreUser.FundAccount != QuantizationStatic.CreUserName || base.Global.CreUser.Password != QuantizationStatic.CrePassWord)
					{
						QuantizationApiResult quantizationApiResult = QuantizationStatic.GetApi().OtherLogin(base.Global.CreUser.FundAccount, base.Global.CreUser.Password, null, _subsystemType);
						if (quantizationApiResult.ErrorNo != 0)
						{
							MessageBox.Error("信用交易登录失败:" + quantizationApiResult.ErrorInfo);
							_comboBusinessType.SelectedIndex = 0;
							return;
						}
						QuantizationStatic.CreUserName = base.Global.CreUser.FundAccount;
						QuantizationStatic.CrePassWord = base.Global.CreUser.Password;
					}
				}
				else if ((string)_comboBusinessType.SelectedValue == "normal_exchange_stock")
				{
					UserType modeType2 = LoginHelper.CheckUser(UserType.Futu);
					if (modeType2 != UserType.None)
					{
						NeedUserMessage needUserMessage2 = new NeedUserMessage();
						needUserMessage2.UserType = modeType2;
						base.EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(needUserMessage2);
						if (!needUserMessage2.IsSuccess)
						{
							_comboBusinessType.SelectedIndex = 0;
							return;
						}
					}
					if (base.Global.FutuUser.FundAccount != QuantizationStatic.FutuUserName || base.Global.FutuUser.Password != QuantizationStatic.FutuPassWord)
					{
						// Tries the first broker configuration. It falls back to the second only
						// when the error text says the first configuration was not found; any
						// other error fails at once.
						QuantizationApiResult quantizationApiResult2 = QuantizationStatic.GetApi().OtherLogin(base.Global.FutuUser.FundAccount, base.Global.FutuUser.Password, "华泰", _subsystemType);
						if (quantizationApiResult2.ErrorNo != 0)
						{
							if (quantizationApiResult2.ErrorInfo == "找不到证券配置: 华泰")
							{
								quantizationApiResult2 = QuantizationStatic.GetApi().OtherLogin(base.Global.FutuUser.FundAccount, base.Global.FutuUser.Password, "华宝", _subsystemType);
								if (quantizationApiResult2.ErrorNo != 0)
								{
									MessageBox.Error("场外交易登录失败:" + quantizationApiResult2.ErrorInfo);
									_comboBusinessType.SelectedIndex = 0;
									return;
								}
							}
							else
							{
								MessageBox.Error("场外交易登录失败:" + quantizationApiResult2.ErrorInfo);
								_comboBusinessType.SelectedIndex = 0;
								return;
							}
						}
						QuantizationStatic.FutuUserName = base.Global.FutuUser.FundAccount;
						QuantizationStatic.FutuPassWord = base.Global.FutuUser.Password;
					}
				}
				else if ((string)_comboBusinessType.SelectedValue == "etf_opt")
				{
					UserType modeType3 = LoginHelper.CheckUser(UserType.Option);
					if (modeType3 != UserType.None)
					{
						NeedUserMessage needUserMessage3 = new NeedUserMessage();
						needUserMessage3.UserType = modeType3;
						base.EventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(needUserMessage3);
						if (!needUserMessage3.IsSuccess)
						{
							_comboBusinessType.SelectedIndex = 0;
							return;
						}
					}
					// Same cache check as the other branches, here against the option account
					// credentials.
					if (base.Global.OptionUser.FundAccount != QuantizationStatic.OptionUserName || base.Global.OptionUser.Password != QuantizationStatic.OptionPassWord)
					{
						QuantizationApiResult quantizationApiResult3 = QuantizationStatic.GetApi().OtherLogin(base.Global.OptionUser.FundAccount, base.Global.OptionUser.Password, "华宝-ETF期权", _subsystemType);
						if (quantizationApiResult3.ErrorNo != 0)
						{
							MessageBox.Error("个股交易登录失败:" + quantizationApiResult3.ErrorInfo);
							_comboBusinessType.SelectedIndex = 0;
							return;
						}
						QuantizationStatic.OptionUserName = base.Global.OptionUser.FundAccount;
						QuantizationStatic.OptionPassWord = base.Global.OptionUser.Password;
					}
				}
			}
			else if (!QuantizationStatic.IsRZRQLogin && (string)_comboBusinessType.SelectedValue == "ex_stock")
			{
				bool? dialogResult = base.WindowManager.ShowDialog(IoC.Get<IPlugin>("BrokerLogin"));
				// A dialog with no result (null) counts as success here; only an explicit false
				// result resets the selection.
				if (dialogResult.HasValue && dialogResult != true)
				{
					_comboBusinessType.SelectedIndex = 0;
					return;
				}
				QuantizationStatic.IsRZRQLogin = true;
			}
			// Reached by every path that did not return early, so the strategy list always follows
			// the current business type.
			RefreshStrategyList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnOK()
		{
			AddTrade();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnCancel()
		{
			TryClose(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddTrade()
		{
			// IsIdle acts as a reentry guard against double clicks. Each validation failure below
			// sets it back to true before returning.
			if (!base.IsIdle)
			{
				return;
			}
			base.IsIdle = false;
			ErrorInfo = null;
			if (_comboBusinessType.SelectedValue == null)
			{
				ErrorInfo = "请选择账户类型";
				base.IsIdle = true;
				return;
			}
			if (TradeName == null || TradeName == "")
			{
				ErrorInfo = "请填写策略名称";
				base.IsIdle = true;
				return;
			}
			if (_comboStrategy.SelectedValue == null || (string)_comboStrategy.SelectedValue == "")
			{
				ErrorInfo = "请选择策略";
				base.IsIdle = true;
				return;
			}
			// These defaults are kept when the selected id is not found in _strategyList, or when
			// the list is still null.
			string frequency = null;
			string businessMode = "auto_quantitative";
			if (_strategyList != null)
			{
				foreach (QuantizationStrategy item in _strategyList)
				{
					if (item.id == (string)_comboStrategy.SelectedValue)
					{
						frequency = item.frequency;
						businessMode = item.business_mode;
						break;
					}
				}
			}
			// The combo values are read here on the UI thread, so the background task works with
			// strings and never touches the controls.
			string strategyId = (string)_comboStrategy.SelectedValue;
			string businessType = (string)_comboBusinessType.SelectedValue;
			ErrorInfo = "正在发送请求";
			Task.Run(delegate
			{
				// With the default restart time this gives "12:00:00"; the two flags are sent as
				// "1" or "0", so checked delete gives "1".
				string msg = TradeRestartTime.ToString("HH:mm:ss");
				QuantizationApiResultEx quantizationApiResultEx = QuantizationStatic.GetApi().AddTrade(TradeName, null, strategyId, businessType, frequency, null, null, businessMode, null, IsRestartTrade ? "1" : "0", DeleteTradeData ? "1" : "0", msg);
				// Only status "S" counts as success. Any other status shows the server message
				// both in ErrorInfo and in an error box, and the dialog stays open.
				if (quantizationApiResultEx.Status == "S")
				{
					IsIdle = true;
					TryClose(true);
				}
				else
				{
					ErrorInfo = quantizationApiResultEx.Message;
					MessageBox.Error(quantizationApiResultEx.Message);
					IsIdle = true;
				}
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshStrategyList()
		{
			// Clearing to null first means the assignment that follows is a real change to a new
			// list. Items are then added to that list directly, which is why ItemsSource is set
			// again at the end.
			ComboStrategyList = null;
			ComboStrategyList = new List<QuantizationKeyValue>();
			if (_strategyList != null)
			{
				foreach (QuantizationStrategy item in _strategyList)
				{
					if (item.business_type == (string)_comboBusinessType.SelectedValue)
					{
						// Strategies with an unmapped frequency get this label. For example,
						// frequency "1d" mapped to "Daily" with name "Alpha" shows as
						// "Daily_Alpha"; if "1d" is unmapped, it shows as "未知_Alpha".
						string frequencyName = "未知";
						if (_frequencyNames.ContainsKey(item.frequency))
						{
							frequencyName = _frequencyNames[item.frequency];
						}
						QuantizationKeyValue strategyEntry = new QuantizationKeyValue
						{
							Key = frequencyName + "_" + item.name,
							Value = item.id
						};
						ComboStrategyList.Add(strategyEntry);
					}
				}
			}
			_comboStrategy.ItemsSource = ComboStrategyList;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitComboBoxes()
		{
			_comboStrategy = VisualTreeOper.FindFirstVisualChild<ComboBox>(base.View, "comboStrategy");
			_comboBusinessType = VisualTreeOper.FindFirstVisualChild<ComboBox>(base.View, "comboBusinessType");
			ComboBusinessTypeList = new List<QuantizationKeyValue>();
			// The configuration key is this prefix followed by the current account type, so each
			// account type offers its own business types.
			ConfigItem businessTypeItem = base.Global.SystemConfig.GetItem("交易调度类型" + QuantizationStatic.AccountType);
			Task.Run(delegate
			{
				QuantizationApiResult<QuantizationStrategyInfo> quantizationApiResult = QuantizationStatic.GetApi().QueryStrategyInfos(QuantizationStatic.UserName);
				if (quantizationApiResult.ErrorNo == 0)
				{
					_strategyList = quantizationApiResult.Result.custom_strategy_list;
				}
				else
				{
					// On failure the UI step below is skipped entirely. The business-type combo
					// then stays empty, and OK will later report that no account type is chosen.
					ErrorInfo = quantizationApiResult.ErrorInfo + "，行情频度，数据获取失败";
					return;
				}
				Execute.OnUIThread(delegate
				{
					if (businessTypeItem != null)
					{
						List<ConfigItem> items = businessTypeItem.Items;
						foreach (ConfigItem configItem in items)
						{
							QuantizationKeyValue businessTypeEntry = new QuantizationKeyValue
							{
								Key = configItem.Name,
								Value = configItem.Value
							};
							ComboBusinessTypeList.Add(businessTypeEntry);
						}
					}
					// The combo is bound and the first item selected only when configuration gave
					// at least one business type. The strategy list is then filled for that first
					// type.
					if (ComboBusinessTypeList.Count > 0)
					{
						_comboBusinessType.ItemsSource = ComboBusinessTypeList;
						_comboBusinessType.SelectedIndex = 0;
						RefreshStrategyList();
					}
				});
			});
		}
	}
}
