/*
 * Manages ETF auto-arbitrage processes in the view model. It restores the current trading day's
 * saved processes, maps each entrust number back to its process, and sizes component orders from
 * quote snapshots. It also refreshes the displayed process, entrust and log lists.
 * processInfoDictionary, keyed by process number, is the shared store the other methods read.
 * ProcessInfos is a separate display collection that getProcessInfo updates field by field under
 * processLocker. A timer callback alternates between cancelling the selected process's open
 * entrusts and re-issuing them until the entrust and complete counts match.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

// ETF自动套利
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
	public partial class ETFAutoArbitrageViewModel : ToolPlugin
	{
		/// <summary>
		/// Timer tick for auto-withdraw on the selected process. It stops the timer and clears
		/// isAutoWithdrawing in each of these cases: there are no processes, nothing is selected,
		/// the process is not started, its status matches neither of the two StringDecryptor
		/// values, or EntrustCount equals CompleteCount. If the selected number is not in
		/// processInfoDictionary, the tick does nothing and the timer's state is left as it was.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnWithdrawTimer()
		{
			if (this.ProcessInfos.Count == 0)
			{
				this.etfAutoWithdrawTimer.Stop();
				this.isAutoWithdrawing = false;
			}
			else
			{
				if (this.SelectedProcessNo == 0)
				{
					this.etfAutoWithdrawTimer.Stop();
					this.isAutoWithdrawing = false;
				}
				else
				{
					ETFAutoArbitrageProcessInfo etfauotoarbitrageProcessInfo;
					if (this.processInfoDictionary.TryGetValue(this.SelectedProcessNo, out etfauotoarbitrageProcessInfo))
					{
						ETFProcessInfo processInfo = etfauotoarbitrageProcessInfo.ETFProcessInfo;
						if (!processInfo.IsStart)
						{
							this.etfAutoWithdrawTimer.Stop();
							this.isAutoWithdrawing = false;
						}
						else
						{
							if (processInfo.Status == StringDecryptor.Get(49618) || processInfo.Status == StringDecryptor.Get(49772))
							{
								if (processInfo.EntrustCount != processInfo.CompleteCount)
								{
									// The timer is stopped before the batch is sent and started
									// again at the end of this branch, so the next tick is timed
									// from the end of this work.
									this.etfAutoWithdrawTimer.Stop();
									// isWithdrawTurn flips on every active tick, so work
									// alternates: tick 1 cancels, tick 2 calls EntrustHandle, tick
									// 3 cancels again, and so on.
									bool isWithdrawFirst = this.isWithdrawTurn;
									if (isWithdrawFirst)
									{
										this.isWithdrawTurn = false;
										List<EntrustQryResponse> list = new List<EntrustQryResponse>();
										// Iterates over a snapshot of the process's entrust
										// numbers. Numbers not yet present in
										// TradeData.EntrustDictionary, or whose entrust reports
										// CanCancel false, are left out of the batch.
										foreach (string key in etfauotoarbitrageProcessInfo.EntrustInfoDictionary.Keys.ToArray<string>())
										{
											EntrustQryResponse entrustQryResponse;
											if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(key, out entrustQryResponse))
											{
												bool canCancel = entrustQryResponse.CanCancel;
												if (canCancel)
												{
													list.Add(entrustQryResponse);
												}
											}
										}
										this.batchWithdrawEntrust(list);
									}
									else
									{
										this.isWithdrawTurn = true;
										this.EntrustHandle(this.SelectedProcessNo, processInfo.ETFCode, processInfo.Direction);
									}
									this.etfAutoWithdrawTimer.Start();
								}
								else
								{
									this.etfAutoWithdrawTimer.Stop();
									this.isAutoWithdrawing = false;
								}
							}
							else
							{
								this.etfAutoWithdrawTimer.Stop();
								this.isAutoWithdrawing = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sends one withdraw request per entry, each with a fresh RequestId, and returns how many
		/// were sent. That count always equals entrustList.Count, and an empty list sends nothing
		/// and returns 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int batchWithdrawEntrust(List<EntrustQryResponse> entrustList)
		{
			int sentCount = 0;
			for (int i = 0; i < entrustList.Count; i++)
			{
				EntrustQryResponse entrustQryResponse = entrustList[i];
				WithdrawRequest withdrawRequest = new WithdrawRequest(this.SecuUser)
				{
					EntrustNo = entrustQryResponse.EntrustNo,
					EntrustProp = StringDecryptor.Get(31488),
					ExchangeType = entrustQryResponse.ExchangeType,
					PtEntrustSrc = this.TradeMenuId
				};
				int requestId = RequestId.New();
				this.SubmitWithdraw(withdrawRequest, requestId);
				sentCount++;
			}
			return sentCount;
		}

		/// <summary>
		/// Builds component info keyed by component code. It first collects quote codes, then
		/// fetches snapshots through a callback, and finally fills one ETFComponentInfo per
		/// component that has a matching snapshot.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, ETFComponentInfo> calculateETFComponentInfo(List<ETFComponentQryResponse> etfComponentQryList)
		{
			List<QuoteCode> list = new List<QuoteCode>();
			foreach (ETFComponentQryResponse etfcomponentQryResponse in etfComponentQryList)
			{
				string text = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(etfcomponentQryResponse.ComponentMarket);
				// A component is requested only when its exchange type converts to a different
				// market code. When the conversion returns the input unchanged, no quote is
				// requested, so that component gets no entry in the result.
				if (etfcomponentQryResponse.ComponentMarket != text)
				{
					QuoteCode quoteCode = new QuoteCode
					{
						ProdCode = etfcomponentQryResponse.ComponentCode,
						MarketCode = text
					};
					list.Add(quoteCode);
				}
			}
			List<QuoteSnapshot> componentSnapshots = null;
			// componentSnapshots is set only inside the callback and is read straight after this
			// call. If the callback has not assigned it by then, the value is still null and an
			// empty dictionary is returned.
			QuoteHelper.GetSnapshotList(list, delegate(List<QuoteSnapshot> item)
			{
				componentSnapshots = item;
			}, null);
			Dictionary<string, ETFComponentInfo> result;
			if (componentSnapshots == null)
			{
				result = new Dictionary<string, ETFComponentInfo>();
			}
			else
			{
				Dictionary<string, ETFComponentInfo> dictionary = new Dictionary<string, ETFComponentInfo>();
				foreach (ETFComponentQryResponse componentCodeResultItem in etfComponentQryList)
				{
					// Snapshots are matched on ProdCode alone, not on market. Components without a
					// matching snapshot are dropped.
					if (componentSnapshots.Any((QuoteSnapshot i) => i.ProdCode == componentCodeResultItem.ComponentCode))
					{
						ETFComponentInfo etfcomponentInfo = new ETFComponentInfo();
						etfcomponentInfo.ComponentName = componentCodeResultItem.ComponentName;
						etfcomponentInfo.ComponentCode = componentCodeResultItem.ComponentCode;
						etfcomponentInfo.ComponentMarket = componentCodeResultItem.ComponentMarket;
						// Entrust, deal and wait amounts start at zero, and ComponentEntrustNos
						// starts empty, for each freshly built component.
						etfcomponentInfo.EntrustAmount = 0;
						etfcomponentInfo.DealAmount = 0;
						etfcomponentInfo.WaitAmount = 0;
						etfcomponentInfo.ReplaceRatio = componentCodeResultItem.ReplaceRatio;
						etfcomponentInfo.ReplaceFlag = componentCodeResultItem.ReplaceFlag;
						etfcomponentInfo.ReplaceBalance = componentCodeResultItem.ReplaceBalance;
						etfcomponentInfo.ComponentUnit = componentCodeResultItem.ComponentAmount;
						etfcomponentInfo.ComponentEntrustNos = new List<string>();
						QuoteSnapshot quoteSnapshot = componentSnapshots.FirstOrDefault((QuoteSnapshot i) => i.ProdCode == componentCodeResultItem.ComponentCode);
						etfcomponentInfo.ComponentStockType = ((quoteSnapshot.MarketCode == StringDecryptor.Get(33446)) ? StringDecryptor.Get(39864) : StringDecryptor.Get(31488));
						etfcomponentInfo.Status = (QuoteHelper.IsStopt(quoteSnapshot) ? StringDecryptor.Get(51018) : StringDecryptor.Get(51010));
						etfcomponentInfo.ComponentTradeStatus = quoteSnapshot.TradeStatus.ToString();
						// A zero last price falls back to the previous close. For example,
						// LastPrice 0 with PreClose 10.5 gives 10.5, while LastPrice 10.8 gives
						// 10.8.
						etfcomponentInfo.LastPrice = ((quoteSnapshot.LastPrice == decimal.Zero) ? ((double)quoteSnapshot.PreClose) : ((double)quoteSnapshot.LastPrice));
						// The char argument selects the side: '1' uses componentBuyHandicapType
						// and fills BuyHandicapPrice, and '2' uses componentSellHandicapType and
						// fills SellHandicapPrice.
						etfcomponentInfo.BuyHandicapPrice = this.etfArbitageService.GetComponentCodeHandicapPrice(etfcomponentInfo, quoteSnapshot, '1', this.componentBuyHandicapType);
						etfcomponentInfo.SellHandicapPrice = this.etfArbitageService.GetComponentCodeHandicapPrice(etfcomponentInfo, quoteSnapshot, '2', this.componentSellHandicapType);
						// If the query list repeats a component code, the first occurrence is kept
						// and later ones are ignored.
						if (!dictionary.ContainsKey(componentCodeResultItem.ComponentCode))
						{
							dictionary.Add(componentCodeResultItem.ComponentCode, etfcomponentInfo);
						}
					}
				}
				result = dictionary;
			}
			return result;
		}

		/// <summary>
		/// Order size for one component. The basket amount is ComponentUnit times basketUnit,
		/// rounded down to the trading step. Direction IN_DIRECT sizes flags '0' and '1'. Direction
		/// OUT_DIRECT sizes flags '0', '1' and '2', capped by EnableAmount. Any other flag or
		/// direction returns 0. An amountStep of 0 would throw DivideByZeroException in the integer
		/// division.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int calculateComponentEntrustAmount(ETFComponentInfo _componentInfo, string _direction)
		{
			int entrustAmount = 0;
			int basketAmount = _componentInfo.ComponentUnit * this.basketUnit;
			int amountStep = TradeHelper.GetAmountStep(_componentInfo.ComponentStockType, _componentInfo.ComponentMarket, this.SecuUser.NodeType, "", ' ');
			if (_direction == BuyerDirection.IN_DIRECT)
			{
				if (_componentInfo.ReplaceFlag == '0' || _componentInfo.ReplaceFlag == '1')
				{
					// Integer division already truncates, so Math.Floor changes nothing here. For
					// example, unit 230 with basketUnit 1 gives 230; 230 / 100 = 2, so 200 is
					// ordered.
					entrustAmount = (int)Math.Floor((double)(basketAmount / amountStep)) * amountStep;
				}
			}
			else
			{
				if (_direction == BuyerDirection.OUT_DIRECT)
				{
					if (_componentInfo.ReplaceFlag == '0' || _componentInfo.ReplaceFlag == '1' || _componentInfo.ReplaceFlag == '2')
					{
						// With no available holding, nothing is ordered for the outbound
						// direction.
						if (_componentInfo.EnableAmount <= 0)
						{
							entrustAmount = 0;
						}
						else
						{
							// The order uses the smaller of the holding and the basket amount. For
							// example, EnableAmount 350, basket 500 and step 100 give 300;
							// EnableAmount 800 with the same basket gives 500.
							if (_componentInfo.EnableAmount < basketAmount)
							{
								entrustAmount = (int)Math.Floor((double)(_componentInfo.EnableAmount / amountStep)) * amountStep;
							}
							else
							{
								entrustAmount = (int)Math.Floor((double)(basketAmount / amountStep)) * amountStep;
							}
						}
					}
				}
			}
			return entrustAmount;
		}

		/// <summary>
		/// Indexes current positions by stock code and exchange type. When two positions share a
		/// key, the first one in PositionInfos wins.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<ETFTrendCodeKey, PositionQryResponse> currentPositionDictionary()
		{
			Dictionary<ETFTrendCodeKey, PositionQryResponse> dictionary = new Dictionary<ETFTrendCodeKey, PositionQryResponse>();
			for (int i = 0; i < this.SecuUser.TradeData.PositionInfos.Count; i++)
			{
				PositionQryResponse positionQryResponse = this.SecuUser.TradeData.PositionInfos[i];
				ETFTrendCodeKey key = new ETFTrendCodeKey(positionQryResponse.StockCode, positionQryResponse.ExchangeType);
				if (!dictionary.ContainsKey(key))
				{
					dictionary.Add(key, positionQryResponse);
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Reloads processes from the per-user JSON store, whose name is formatted from FundAccount
		/// and InitDate. Only entries whose ETFProcesDate equals InitDate are kept, and each is
		/// marked not started, so no process comes back running after a load. When the load yields
		/// null, processInfoDictionary stays empty while ProcessInfos and
		/// entrustNoProcessNoDictionary keep their previous contents.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void loadProcessInfos()
		{
			this.processInfoDictionary = new ConcurrentDictionary<long, ETFAutoArbitrageProcessInfo>();
			Dictionary<long, ETFAutoArbitrageProcessInfo> etfautoarbitrageProcessInfo = DataHelper.LoadUserToolJsonData<Dictionary<long, ETFAutoArbitrageProcessInfo>>(string.Format(StringDecryptor.Get(51192), this.SecuUser.FundAccount, this.SecuUser.InitDate), false, TypeNameHandling.None);
			if (etfautoarbitrageProcessInfo != null)
			{
				foreach (KeyValuePair<long, ETFAutoArbitrageProcessInfo> keyValuePair in etfautoarbitrageProcessInfo)
				{
					if (keyValuePair.Value.ETFProcesDate == this.SecuUser.InitDate)
					{
						keyValuePair.Value.ETFProcessInfo.IsStart = false;
						this.processInfoDictionary.TryAdd(keyValuePair.Key, keyValuePair.Value);
					}
				}
				// Must run after processInfoDictionary has been filled, because it walks that
				// dictionary to rebuild the entrust map. ProcessInfos is then built from DeepCopy
				// results, and getProcessInfo later copies status and balance fields into the
				// entry with the matching TradeNo.
				this.rebuildEntrustProcessDictionary();
				this.ProcessInfos = new ObservableCollection<ETFProcessInfo>(from i in this.processInfoDictionary.Keys.ToArray<long>()
				select DataHelper.DeepCopy<ETFProcessInfo>(this.processInfoDictionary[i].ETFProcessInfo));
			}
		}

		/// <summary>
		/// Rebuilds the map from entrust number to process number. Processes whose status equals
		/// the StringDecryptor value checked here are skipped. For each remaining entrust already
		/// present in TradeData, it replays the entrust to ProcessBuyEntrust or ProcessSellEntrust
		/// according to the process direction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void rebuildEntrustProcessDictionary()
		{
			this.entrustNoProcessNoDictionary = new ConcurrentDictionary<string, long>();
			foreach (long num in this.processInfoDictionary.Keys.ToArray<long>())
			{
				ETFAutoArbitrageProcessInfo etfauotoarbitrageProcessInfo;
				if (this.processInfoDictionary.TryGetValue(num, out etfauotoarbitrageProcessInfo))
				{
					if (etfauotoarbitrageProcessInfo.ETFProcessInfo.Status != StringDecryptor.Get(49806))
					{
						foreach (string key in etfauotoarbitrageProcessInfo.EntrustInfoDictionary.Keys.ToArray<string>())
						{
							// TryAdd keeps the first process seen if two processes list the same
							// entrust number. The mapping is recorded even when the entrust is
							// missing from TradeData; only the replay below depends on that
							// lookup.
							this.entrustNoProcessNoDictionary.TryAdd(key, num);
							EntrustQryResponse entrustQryResponse;
							if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(key, out entrustQryResponse))
							{
								string _value = etfauotoarbitrageProcessInfo.ETFProcessInfo.Direction;
								string processInfoStatus = etfauotoarbitrageProcessInfo.ETFProcessInfo.Status;
								if (_value == BuyerDirection.IN_DIRECT)
								{
									this.ProcessBuyEntrust(num, processInfoStatus, entrustQryResponse);
								}
								else
								{
									if (_value == BuyerDirection.OUT_DIRECT)
									{
										this.ProcessSellEntrust(num, processInfoStatus, entrustQryResponse);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the display for one process. It copies status, counts, balances and times into
		/// the ProcessInfos entry, then rebuilds EntrustInfos and LogInfos. An unknown process
		/// number leaves everything unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void getProcessInfo(long _processNO)
		{
			ETFAutoArbitrageProcessInfo etfauotoarbitrageProcessInfo;
			if (this.processInfoDictionary.TryGetValue(_processNO, out etfauotoarbitrageProcessInfo))
			{
				ETFProcessInfo etfprocessInfo = etfauotoarbitrageProcessInfo.ETFProcessInfo;
				lock (this.processLocker)
				{
					// Each First call searches the list again. If several entries share a TradeNo,
					// only the first one is updated. processLocker serialises this update with any
					// other code that takes the same lock.
					if (this.ProcessInfos.Any((ETFProcessInfo i) => i.TradeNo == _processNO))
					{
						this.ProcessInfos.First((ETFProcessInfo i) => i.TradeNo == _processNO).IsStart = etfprocessInfo.IsStart;
						this.ProcessInfos.First((ETFProcessInfo i) => i.TradeNo == _processNO).Status = etfprocessInfo.Status;
						this.ProcessInfos.First((ETFProcessInfo i) => i.TradeNo == _processNO).CompleteCount = etfprocessInfo.CompleteCount;
						this.ProcessInfos.First((ETFProcessInfo i) => i.TradeNo == _processNO).EntrustCount = etfprocessInfo.EntrustCount;
						this.ProcessInfos.First((ETFProcessInfo i) => i.TradeNo == _processNO).EstimateBalance = etfprocessInfo.EstimateBalance;
						this.ProcessInfos.First((ETFProcessInfo i) => i.TradeNo == _processNO).ReplaceBalance = etfprocessInfo.ReplaceBalance;
						this.ProcessInfos.First((ETFProcessInfo i) => i.TradeNo == _processNO).BuyBalance = etfprocessInfo.BuyBalance;
						this.ProcessInfos.First((ETFProcessInfo i) => i.TradeNo == _processNO).SellBalance = etfprocessInfo.SellBalance;
						this.ProcessInfos.First((ETFProcessInfo i) => i.TradeNo == _processNO).IncomeBalance = etfprocessInfo.IncomeBalance;
						this.ProcessInfos.First((ETFProcessInfo i) => i.TradeNo == _processNO).BeginTime = etfprocessInfo.BeginTime;
						this.ProcessInfos.First((ETFProcessInfo i) => i.TradeNo == _processNO).EndTime = etfprocessInfo.EndTime;
					}
				}
				List<EntrustQryResponse> list = new List<EntrustQryResponse>();
				foreach (string key in etfauotoarbitrageProcessInfo.EntrustInfoDictionary.Keys.ToArray<string>())
				{
					EntrustQryResponse entrustQryResponse;
					if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(key, out entrustQryResponse))
					{
						// With IsShowCanCancel set, only entrusts that can still be cancelled are
						// listed. Otherwise every known entrust of the process is listed.
						bool showCanCancel = this.IsShowCanCancel;
						if (showCanCancel)
						{
							bool canCancel = entrustQryResponse.CanCancel;
							if (canCancel)
							{
								list.Add(entrustQryResponse);
							}
						}
						else
						{
							list.Add(entrustQryResponse);
						}
					}
				}
				this.EntrustInfos = new ObservableCollection<EntrustQryResponse>(list);
				// The ObservableCollection copies the stored log list. Logs added later through
				// addAutoArbitrageLog appear only after this method runs again.
				List<ETFAutoArbitrageLogInfo> logInfos = etfauotoarbitrageProcessInfo.LogInfos;
				this.LogInfos = new ObservableCollection<ETFAutoArbitrageLogInfo>(logInfos);
			}
		}

		/// <summary>
		/// Applies the same entrust filter as getProcessInfo but takes the flag as a parameter, and
		/// replaces only EntrustInfos. With no selection or an unknown process number, the list is
		/// left as it is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void showCanCancelEntrustInfo(bool _isShowCanCancel)
		{
			if (this.SelectedProcessNo != 0)
			{
				ETFAutoArbitrageProcessInfo etfauotoarbitrageProcessInfo;
				if (this.processInfoDictionary.TryGetValue(this.SelectedProcessNo, out etfauotoarbitrageProcessInfo))
				{
					List<EntrustQryResponse> list = new List<EntrustQryResponse>();
					foreach (string key in etfauotoarbitrageProcessInfo.EntrustInfoDictionary.Keys.ToArray<string>())
					{
						EntrustQryResponse entrustQryResponse;
						if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(key, out entrustQryResponse))
						{
							if (_isShowCanCancel)
							{
								bool canCancel = entrustQryResponse.CanCancel;
								if (canCancel)
								{
									list.Add(entrustQryResponse);
								}
							}
							else
							{
								list.Add(entrustQryResponse);
							}
						}
					}
					this.EntrustInfos = new ObservableCollection<EntrustQryResponse>(list);
				}
			}
		}

		/// <summary>
		/// Adds a log entry under logLocker. Normal entries are always appended. Schedule entries
		/// are de-duplicated by Remark: when one with the same remark exists, only its DateTime is
		/// refreshed. The dictionary indexer throws KeyNotFoundException if _processNO is not
		/// present.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void addAutoArbitrageLog(long _processNO, bool _isScheduleLog, string _stockCode, string _remark)
		{
			object writeLogLockObject = this.logLocker;
			lock (writeLogLockObject)
			{
				ETFAutoArbitrageLogInfo etfauotoarbitrageLogInfo = new ETFAutoArbitrageLogInfo();
				etfauotoarbitrageLogInfo.DateTime = DateTime.Now.ToString(StringDecryptor.Get(52640));
				etfauotoarbitrageLogInfo.IsScheduleLog = _isScheduleLog;
				etfauotoarbitrageLogInfo.StockCode = _stockCode;
				etfauotoarbitrageLogInfo.Remark = _remark;
				if (!etfauotoarbitrageLogInfo.IsScheduleLog)
				{
					this.processInfoDictionary[_processNO].LogInfos.Add(etfauotoarbitrageLogInfo);
				}
				else
				{
					// _deepCopy refers to the same new log object; the lambdas compare stored
					// remarks against it.
					ETFAutoArbitrageLogInfo _deepCopy = etfauotoarbitrageLogInfo;
					List<ETFAutoArbitrageLogInfo> logInfos = this.processInfoDictionary[_processNO].LogInfos;
					if (!logInfos.Any((ETFAutoArbitrageLogInfo i) => i.Remark == _deepCopy.Remark))
					{
						logInfos.Add(etfauotoarbitrageLogInfo);
					}
					else
					{
						logInfos.First((ETFAutoArbitrageLogInfo i) => i.Remark == _deepCopy.Remark).DateTime = etfauotoarbitrageLogInfo.DateTime;
						// This writes back the same remark that was just matched, so in effect
						// only the time changes.
						logInfos.First((ETFAutoArbitrageLogInfo i) => i.Remark == _deepCopy.Remark).Remark = etfauotoarbitrageLogInfo.Remark;
					}
				}
			}
		}

		/// <summary>
		/// Writes two CSV files: the components table and the monitor base row. Both file names
		/// share one timestamp, so the pair can be matched later. Both exports are attempted even
		/// if the first fails. A single success message is shown only when both succeed; otherwise
		/// one error message is shown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void exportComponentAndEntrustInfo(string _exportFilesPath, ETFMonitorInfo _etfMonitorInfo)
		{
			string nowTime = DateTime.Now.ToString(StringDecryptor.Get(50318));
			DataTable dataTable = this.BuildComponentsTable(_etfMonitorInfo);
			// The file path is the export folder plus fixed pieces, the ETF code and the
			// timestamp, which is inserted twice.
			string fileFullPath = _exportFilesPath + StringDecryptor.Get(50350) + _etfMonitorInfo.ETFCode + StringDecryptor.Get(52682) + nowTime + StringDecryptor.Get(50406) + nowTime + StringDecryptor.Get(50394);
			Exception ex = null;
			bool componentsExported = FileHelper.ExportCSVFile(dataTable, fileFullPath, out ex, true, true);
			DataTable dataTable2 = this.BuildMonitorBaseRow(_etfMonitorInfo);
			string fileFullPath2 = _exportFilesPath + StringDecryptor.Get(50350) + _etfMonitorInfo.ETFCode + StringDecryptor.Get(52682) + nowTime + StringDecryptor.Get(50436) + nowTime + StringDecryptor.Get(50394);
			Exception ex2 = null;
			bool monitorBaseExported = FileHelper.ExportCSVFile(dataTable2, fileFullPath2, out ex2, true, true);
			if (componentsExported && monitorBaseExported)
			{
				Bribebex.WPF.Core.MessageBox.Success(StringDecryptor.Get(50466), StringDecryptor.Get(39548));
			}
			else
			{
				Bribebex.WPF.Core.MessageBox.Error(StringDecryptor.Get(52698), StringDecryptor.Get(39548));
			}
		}
	}
}
