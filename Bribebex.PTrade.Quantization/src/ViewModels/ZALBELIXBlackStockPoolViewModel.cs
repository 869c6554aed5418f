/*
 * Shows and edits a stock blacklist that the quantization service keeps for the global
 * quantization user. The stock picker sets QuoteCode and StockCode, and the selected and changed
 * commands turn them into a suffixed code in StockCodeEx. Add and delete send requests to the
 * service. After a request succeeds, and when the view opens or refresh is pressed,
 * LoadBlackStockList rebuilds BlackStockSource from the server and fills in names from quote
 * snapshots. Row check boxes and IsSelectedAll are kept in step by the two check commands. Each
 * command getter builds a new DelegateCommand on every read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using DelegateCommand = Bribebex.WPF.Core.DelegateCommand;

namespace Bribebex.PTrade.Quantization.ViewModels
{
	/// <summary>
	/// Exported as an IPlugin under a string contract with NonShared creation, so each import gets
	/// its own instance with its own list and selection.
	/// </summary>
	[Export("ZALBELIXBlackStockPoolViewModel", typeof(IPlugin))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class ZALBELIXBlackStockPoolViewModel : Plugin
	{
		public QuoteCode QuoteCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<QuoteCode>(() => QuoteCode);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue<QuoteCode>(() => QuoteCode, value);
			}
		}

		public string StockCodeEx
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => StockCodeEx);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => StockCodeEx, value);
			}
		}

		public string StockCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => StockCode);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => StockCode, value);
			}
		}

		public string InfoPrompt
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<string>(() => InfoPrompt);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => InfoPrompt, value);
			}
		}

		public ObservableCollection<BlackStockData> BlackStockSource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<ObservableCollection<BlackStockData>>(() => BlackStockSource);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => BlackStockSource, value);
			}
		}

		public bool IsSelectedAll
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<bool>(() => IsSelectedAll);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => IsSelectedAll, value);
			}
		}

		public bool IsShowControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<bool>(() => IsShowControl);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue(() => IsShowControl, value);
			}
		}

		public ICommand AddCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new DelegateCommand(delegate()
				{
					// An empty StockCodeEx means no usable stock is selected. The selected and
					// changed commands clear it when QuoteCode is null or when the typed code
					// differs from the picked one.
					if (this.StockCodeEx == null || this.StockCodeEx == "")
					{
						Bribebex.WPF.Core.MessageBox.Error("请先选择一只股票", "提示");
					}
					else
					{
						// The duplicate check compares the picked QuoteCode's ProdCode and Mic
						// against each loaded row's StockCode and StockMic, which
						// LoadBlackStockList builds from the suffix.
						if (this.BlackStockSource.FirstOrDefault((BlackStockData a) => a.StockCode == this.QuoteCode.ProdCode && a.StockMic == this.QuoteCode.Mic) != null)
						{
							Bribebex.WPF.Core.MessageBox.Error("该股票已在黑名单中", "提示");
						}
						else
						{
							IList<KeyValuePair<string, string>> para = new List<KeyValuePair<string, string>>();
							para.Add(new KeyValuePair<string, string>("stock_code", this.StockCodeEx));
							para.Add(new KeyValuePair<string, string>("black_list_name", "black_1000"));
							// Adds the code to the list named black_1000 in the black_list_params
							// template. The list is shown again only when ErrorNo is zero.
							QuantizationApiResult quantizationApiResult = QuantizationStatic.GetApi().TradeTemplateParamsAdd(QuantizationStatic.QuantizationUserNameGlobal, "black_list_params", para);
							if (quantizationApiResult.ErrorNo != 0)
							{
								Bribebex.WPF.Core.MessageBox.Error(quantizationApiResult.ErrorInfo, "提示");
							}
							else
							{
								this.LoadBlackStockList();
							}
						}
					}
				});
			}
		}

		public ICommand DeleteCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new DelegateCommand(delegate()
				{
					if (Bribebex.WPF.Core.MessageBox.Confirm("确定要删除吗？", "确认") != Bribebex.WPF.Core.MessageBoxResult.No)
					{
						string code = "";
						// Builds a semicolon-joined string of the checked rows' codes. For
						// example, checked rows 600000.SH and 000001.SZ give "600000.SH;" and then
						// "000001.SZ;".
						foreach (BlackStockData s in this.BlackStockSource)
						{
							bool isChecked = s.IsChecked;
							if (isChecked)
							{
								code = code + s.StockCodeEx + ";";
							}
						}
						// If nothing is checked, the string stays empty and no request is sent.
						// Otherwise the trailing semicolon is removed, giving
						// "600000.SH;000001.SZ".
						if (code != "")
						{
							code = code.Substring(0, code.Length - 1);
							IList<KeyValuePair<string, string>> para = new List<KeyValuePair<string, string>>();
							para.Add(new KeyValuePair<string, string>("stock_code", code));
							QuantizationApiResult quantizationApiResult = QuantizationStatic.GetApi().TradeTemplateParamsDel(QuantizationStatic.QuantizationUserNameGlobal, "stock_code_filter_params", para);
							if (quantizationApiResult.ErrorNo != 0)
							{
								Bribebex.WPF.Core.MessageBox.Error(quantizationApiResult.ErrorInfo, "提示");
							}
							else
							{
								this.LoadBlackStockList();
							}
						}
					}
				});
			}
		}

		public ICommand RefreshCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new DelegateCommand(delegate()
				{
					this.LoadBlackStockList();
				});
			}
		}

		public DelegateCommand StockCodeSelectedCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new DelegateCommand(delegate()
				{
					if (this.QuoteCode == null)
					{
						this.StockCodeEx = "";
					}
					else
					{
						// A Mic of "5678" gets the .SH suffix and every other Mic gets .SZ. This
						// is the reverse of the SH mapping in LoadBlackStockList.
						if (this.QuoteCode.Mic == "5678")
						{
							this.StockCodeEx = this.QuoteCode.ProdCode + ".SH";
						}
						else
						{
							this.StockCodeEx = this.QuoteCode.ProdCode + ".SZ";
						}
					}
				});
			}
		}

		public DelegateCommand StockCodeChangedCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new DelegateCommand(delegate()
				{
					// Keeps StockCodeEx only while the typed StockCode still equals the picked
					// QuoteCode's ProdCode. Editing the text away from the pick clears it, so Add
					// then refuses.
					if (this.QuoteCode != null && this.QuoteCode.ProdCode == this.StockCode)
					{
						if (this.QuoteCode.Mic == "5678")
						{
							this.StockCodeEx = this.QuoteCode.ProdCode + ".SH";
						}
						else
						{
							this.StockCodeEx = this.QuoteCode.ProdCode + ".SZ";
						}
					}
					else
					{
						this.StockCodeEx = "";
					}
				});
			}
		}

		public ICommand IsCheckedCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new DelegateCommand<bool>(delegate(bool a)
				{
					// Unchecking any row clears the select-all box. Checking a row sets it only
					// when every row is checked; the loop returns early on the first unchecked
					// row.
					if (!a)
					{
						if (this.IsSelectedAll != a)
						{
							this.IsSelectedAll = a;
						}
					}
					else
					{
						if (a)
						{
							if (this.IsSelectedAll != a)
							{
								foreach (BlackStockData s in this.BlackStockSource)
								{
									if (!s.IsChecked)
									{
										return;
									}
								}
								this.IsSelectedAll = a;
							}
						}
					}
				});
			}
		}

		public ICommand IsAllCheckedCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new DelegateCommand<bool>(delegate(bool a)
				{
					// Pushes the select-all state onto every loaded row.
					foreach (BlackStockData s in this.BlackStockSource)
					{
						s.IsChecked = a;
					}
				});
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ZALBELIXBlackStockPoolViewModel()
		{
			this.BlackStockSource = new ObservableCollection<BlackStockData>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnOpened()
		{
			this.InfoPrompt = "";
			this.LoadBlackStockList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void UpdateParam(object param)
		{
			// Only a boxed bool changes IsShowControl. A null or any other type of param is
			// ignored.
			bool? isShowControl = param as bool?;
			if (isShowControl != null)
			{
				this.IsShowControl = isShowControl.Value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadBlackStockList()
		{
			try
			{
				QuantizationApiResult<TradeTemplateInfo> quantizationApiResult = QuantizationStatic.GetApi().TradeTemplateParamsQuery(QuantizationStatic.QuantizationUserNameGlobal, "black_list_params", "black_1000", null, null);
				ObservableCollection<BlackStockData> bs = new ObservableCollection<BlackStockData>();
				if (quantizationApiResult.ErrorNo == 0 && quantizationApiResult.Result != null && quantizationApiResult.Result.black_stock_list != null)
				{
					// Walks the server list backwards, so its last entry appears first in the
					// grid.
					for (int i = quantizationApiResult.Result.black_stock_list.Count - 1; i >= 0; i--)
					{
						string item = quantizationApiResult.Result.black_stock_list[i];
						if (item != null)
						{
							BlackStockData blackStockData = new BlackStockData();
							string[] strs = item.Split(new char[]
							{
								'.'
							});
							// Entries that do not split into exactly two parts on '.' are skipped,
							// for example "600000" or "a.b.c". "600000.SH" becomes StockCode
							// "600000" with StockMic "5678", SZ maps to "5666", and any other
							// suffix is kept as the Mic.
							if (strs.Length == 2)
							{
								blackStockData.StockCodeEx = item;
								blackStockData.StockCode = strs[0];
								if (strs[1] == "SH")
								{
									blackStockData.StockMic = "5678";
								}
								else
								{
									if (strs[1] == "SZ")
									{
										blackStockData.StockMic = "5666";
									}
									else
									{
										blackStockData.StockMic = strs[1];
									}
								}
								blackStockData.StockName = "";
								blackStockData.IsChecked = false;
								bs.Add(blackStockData);
							}
						}
					}
					this.InfoPrompt = "";
				}
				else
				{
					// On an error code or an empty result, the server's error text is shown and
					// the list below is replaced with the empty collection.
					this.InfoPrompt = quantizationApiResult.ErrorInfo;
				}
				// Select-all is reset because every rebuilt row starts unchecked.
				this.IsSelectedAll = false;
				// The collection is replaced instead of changed in place, so the binding is
				// notified through SetValue.
				this.BlackStockSource = bs;
				if (this.BlackStockSource.Count > 0)
				{
					List<QuoteCode> qs = new List<QuoteCode>();
					foreach (BlackStockData s in this.BlackStockSource)
					{
						QuoteCode q = new QuoteCode
						{
							ProdCode = s.StockCode,
							MarketCode = s.StockMic
						};
						qs.Add(q);
					}
					List<QuoteSnapshot> Snapshots = null;
					// Snapshots is read only after GetSnapshotList returns. Names are filled only
					// if the callback has run by then; otherwise rows keep the empty StockName.
					QuoteHelper.GetSnapshotList(qs, delegate(List<QuoteSnapshot> snapshotList)
					{
						Snapshots = new List<QuoteSnapshot>(snapshotList);
					}, null);
					if (Snapshots != null)
					{
						foreach (QuoteSnapshot snapshot in Snapshots)
						{
							// Snapshots are matched back to rows by ProdCode and Mic. The Mic must
							// equal the mapped StockMic for a name to be assigned.
							BlackStockData bsd = this.BlackStockSource.FirstOrDefault((BlackStockData s) => s.StockCode == snapshot.ProdCode && s.StockMic == snapshot.Mic);
							if (bsd != null)
							{
								bsd.StockName = snapshot.Name;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception during the query or parsing leaves an empty list and shows the
				// exception message in InfoPrompt.
				this.BlackStockSource = new ObservableCollection<BlackStockData>();
				this.InfoPrompt = ex.Message;
			}
		}
	}
}
