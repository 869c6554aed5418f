/*
 * Loads three views of the current strategy: historical income grouped by date and scheme code,
 * sellable amounts per held security, and the scheme detail rows. ShowSchemeDetailInfos rebuilds
 * schemeCodeFundRequiredDic with the committed amount per scheme code, and LoadSchemeCodeInfos
 * subtracts those amounts from position quantities. Strategy 499 works from EnableAmount, and
 * every other strategy from CurrentAmount. Shared collections and the dictionary are changed under
 * _lock, but each awaited query runs outside it.
 */
using Bribebex.PBOXFAST.Infrastructure.Converters;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Converters;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
	public partial class DayTradeStrategyViewModel : ToolPlugin
	{
		#region 读取历史收益信息
		/// <summary>
		/// 读取历史收益信息
		/// </summary>
		/// <returns></returns>
		private async Task LoadHisIncomeInfos()
		{
			// With no strategy selected nothing is queried, and the flag and collections keep
			// their current values.
			if (StrategyInfo == null)
			{
				return;
			}
			// The idle flag stays false while the query runs and is set back at the end.
			IsHisIncomeIdle = false;
			List<DayTradeStrategyIncomeInfo> hisIncomeInfos = new List<DayTradeStrategyIncomeInfo>();
			HisSchemeDetailInfos.Clear();
			floatIncomeInfos.Clear();
			DayTradeStrategyFloatIncomeQryRequest request = new DayTradeStrategyFloatIncomeQryRequest(SecuUser)
			{
				BeginDate = hisDetailStartDate,
				EndDate = hisDetailEndDate,
				StrategyNo = StrategyInfo.StrategyNo
			};
			Reply<DayTradeStrategyFloatIncomeQryResponse> temp = await QueryDayTradeStrategyFloatIncome(request);
			if (!temp.HasError)
			{
				// Only rows that pass IsSinceStartDate are kept. On error, floatIncomeInfos stays
				// cleared, so the grouping below produces an empty list.
				floatIncomeInfos = new List<DayTradeStrategyFloatIncomeQryResponse>(temp.Result.Where(IsSinceStartDate));
			}
			else
			{
				MessageBox.Error(temp.ErrorInfo, "Error");
			}
			// For example, rows (date 1, A, 10), (date 1, A, 5) and (date 1, B, 3) give one entry
			// for date 1 with a total of 18 and scheme codes A = 15 and B = 3.
			foreach (IGrouping<int, DayTradeStrategyFloatIncomeQryResponse> item in from item in floatIncomeInfos
				group item by item.InitDate)
			{
				List<DayTradeStrategyFloatIncomeQryResponse> schemeCodeInfos = new List<DayTradeStrategyFloatIncomeQryResponse>();
				foreach (IGrouping<string, DayTradeStrategyFloatIncomeQryResponse> schemeGroup in from c in item
					group c by c.SchemeCode)
				{
					// FirstOrDefault cannot be null here because a LINQ group always holds at
					// least one element.
					DayTradeStrategyFloatIncomeQryResponse schemeCodeInfo = new DayTradeStrategyFloatIncomeQryResponse
					{
						InitDate = schemeGroup.FirstOrDefault().InitDate,
						SchemeCode = schemeGroup.FirstOrDefault().SchemeCode,
						IncomeBalance = schemeGroup.Sum((DayTradeStrategyFloatIncomeQryResponse d) => d.IncomeBalance),
						StrategyNo = schemeGroup.FirstOrDefault().StrategyNo
					};
					schemeCodeInfos.Add(schemeCodeInfo);
				}
				DayTradeStrategyIncomeInfo incomeInfo = new DayTradeStrategyIncomeInfo
				{
					SchemeCodeInfos = new ObservableCollection<DayTradeStrategyFloatIncomeQryResponse>(schemeCodeInfos),
					InitDate = item.FirstOrDefault().InitDate,
					TotalIncomeBalance = item.Sum((DayTradeStrategyFloatIncomeQryResponse d) => d.IncomeBalance)
				};
				hisIncomeInfos.Add(incomeInfo);
			}
			// A new collection instance is assigned instead of refilling the cleared one, so
			// bindings receive the whole result in one step.
			HisSchemeDetailInfos = new ObservableCollection<DayTradeStrategyIncomeInfo>(hisIncomeInfos);
			IsHisIncomeIdle = true;
		}
		#endregion

		#region 读取组合代码信息
		/// <summary>
		/// 读取组合代码信息
		/// </summary>
		private async Task<Reply> LoadSchemeCodeInfos()
		{
			if (StrategyInfo == null)
			{
				return null;
			}
			// The list is emptied before the query, so it stays empty if the position query fails.
			SchemeCodeInfos = new ObservableCollection<DayTradeStrategySchemeCodeInfo>();
			Reply positionReply = await SecuUser.TradeData.QueryPositionInfo();
			if (!positionReply.HasError)
			{
				Monitor.Enter(_lock);
				try
				{
					List<DayTradeStrategySchemeCodeInfo> schemeCodeInfos = new List<DayTradeStrategySchemeCodeInfo>();
					ObservableCollection<PositionQryResponse> positionInfos = new ObservableCollection<PositionQryResponse>();
					// Positions are filtered on the same quantity the strategy uses, and zero
					// holdings are dropped.
					positionInfos = ((StrategyInfo.StrategyNo != 499) ? SecuUser.TradeData.GetPositionInfos((PositionQryResponse d) => d.CurrentAmount != 0) : SecuUser.TradeData.GetPositionInfos((PositionQryResponse d) => d.EnableAmount != 0));
					foreach (PositionQryResponse info in positionInfos)
					{
						int reportAmount = 0;
						// A security with no committed entry in schemeCodeFundRequiredDic is treated as
						// having 0 committed.
						if (schemeCodeFundRequiredDic.ContainsKey(info.StockCode))
						{
							reportAmount = schemeCodeFundRequiredDic[info.StockCode];
						}
						DayTradeStrategySchemeCodeInfo schemeCodeInfo = new DayTradeStrategySchemeCodeInfo
						{
							SchemeCode = info.StockCode,
							StockName = info.StockName,
							ExchangeType = info.ExchangeType,
							SchemeEnableAmount = ((StrategyInfo.StrategyNo != 499) ? (info.CurrentAmount - reportAmount) : (info.EnableAmount - reportAmount)),
							CurrentAmount = info.CurrentAmount,
							EnableAmount = info.EnableAmount,
							CostPrice = info.AvBuyPrice,
							ReportAmount = 0
						};
						schemeCodeInfos.Add(schemeCodeInfo);
					}
					SchemeCodeInfos = new ObservableCollection<DayTradeStrategySchemeCodeInfo>(schemeCodeInfos);
				}
				finally
				{
					Monitor.Exit(_lock);
				}
			}
			// The caller receives the position reply so it can check for errors. The result is
			// null when no strategy is selected.
			return positionReply;
		}
		#endregion

		#region 显示组合代码信息
		/// <summary>
		/// 显示组合代码信息
		/// </summary>
		private async Task<Reply> ShowSchemeDetailInfos()
		{
			Monitor.Enter(_lock);
			try
			{
				// The checked rows and the selection are captured before clearing, so they can be
				// restored onto the new result objects.
				checkedSchemeDetailInfos = (from d in SchemeDetailInfos
					where d.IsChecked
					select d).ToList();
				OldSelectedSchemeDetailInfo = SelectedSchemeDetailInfo;
				SchemeDetailInfos.Clear();
			}
			finally
			{
				Monitor.Exit(_lock);
			}
			// The query is awaited outside the lock.
			Reply<StrategySchemeDetailQryResponse> ret = await QueryStrategySchemeDetail();
			if (!ret.HasError)
			{
				Monitor.Enter(_lock);
				try
				{
					// schemeCodeFundRequiredDic is rebuilt from scratch on each refresh, and
					// LoadSchemeCodeInfos reads it when computing sellable amounts.
					schemeCodeFundRequiredDic.Clear();
					foreach (var group in from item in ret.Result
						group item by new
						{
							item.SchemeCode
						})
					{
						// Only details accepted by IsSchemeDetailCounted add to the committed
						// amount for a scheme code.
						int reportAmount = (from d in @group
							where IsSchemeDetailCounted(d)
							select d).Sum((StrategySchemeDetailQryResponse d) => d.ReportAmount);
						DayTradeStrategySchemeCodeInfo schemeCodeInfo = SchemeCodeInfos.FirstOrDefault((DayTradeStrategySchemeCodeInfo i) => i.SchemeCode == @group.Key.SchemeCode);
						if (schemeCodeInfo != null)
						{
							// Sellable amounts are recomputed from the fresh detail totals so they
							// match the new schemeCodeFundRequiredDic.
							schemeCodeInfo.SchemeEnableAmount = ((StrategyInfo.StrategyNo != 499) ? (schemeCodeInfo.CurrentAmount - reportAmount) : (schemeCodeInfo.EnableAmount - reportAmount));
						}
						// Each scheme code appears in only one group, and the dictionary was
						// cleared above, so Add meets no existing key.
						schemeCodeFundRequiredDic.Add(@group.Key.SchemeCode, reportAmount);
					}
				}
				finally
				{
					Monitor.Exit(_lock);
				}
				foreach (StrategySchemeDetailQryResponse checkedDetail in checkedSchemeDetailInfos)
				{
					// Matching is by SchemeNo and SchemeDetailNo because the query returns new
					// objects. Checked rows that no longer exist are dropped.
					StrategySchemeDetailQryResponse detailInfo = ret.Result.FirstOrDefault((StrategySchemeDetailQryResponse d) => d.SchemeNo == checkedDetail.SchemeNo && d.SchemeDetailNo == checkedDetail.SchemeDetailNo);
					if (detailInfo != null)
					{
						detailInfo.IsChecked = true;
					}
				}
				if (OldSelectedSchemeDetailInfo != null)
				{
					// The selection is moved to the matching new row, or becomes null if that row
					// is gone.
					OldSelectedSchemeDetailInfo = ret.Result.FirstOrDefault(IsOldSelectedSchemeDetail);
				}
				// Assigned only on success. On error, SchemeDetailInfos stays cleared.
				SchemeDetailInfos = new ObservableCollection<StrategySchemeDetailQryResponse>(ret.Result);
			}
			return ret;
		}
		#endregion
	}
}
