/*
 * Drives a dialog that loads and saves a day-trade strategy risk setting for the current
 * `SecuUser`. When the dialog opens, it queries the stored setting and copies it into the bound
 * properties. OK builds a set request from those properties and closes the dialog with true only
 * if the server accepts it. Cancel closes with false. For formula type '0' the threshold is shown
 * multiplied by 100 and divided by 100 again on save, so an unchanged value returns to the server
 * as it came.
 */
using TORREBEX.Communication;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
	public class DayTradeStrategyRiskSetViewModel : Plugin
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DayTradeStrategyRiskSetViewModel()
		{
			// Defaults shown until the query in `OnOpened` completes, or kept if that query fails.
			IsRiskSet = false;
			FormulaType = '0';
			ThreshouldValue = 0.0;
		}
		public List<object> FormulaTypes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A new list is built on each read; each entry pairs an `Index` string with a
				// `Value` string.
				return new List<object>
				{
					new
					{
						Index = "FormulaTypeText1",
						Value = "FormulaTypeKey1"
					},
					new
					{
						Index = "FormulaTypeText2",
						Value = "FormulaTypeKey2"
					}
				};
			}
		}
		public char FormulaType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<char>(() => this.FormulaType);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue<char>(() => this.FormulaType, value);
			}
		}
		public bool IsRiskSet
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<bool>(() => this.IsRiskSet);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue<bool>(() => this.IsRiskSet, value);
			}
		}
		public double ThreshouldValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<double>(() => this.ThreshouldValue);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue<double>(() => this.ThreshouldValue, value);
			}
		}
		public bool IsEnable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetValue<bool>(() => this.IsEnable);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				base.SetValue<bool>(() => this.IsEnable, value);
			}
		}
		public ICommand OKCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A new command is created on each read; it starts `SaveRiskSet` without awaiting
				// it.
				return new DelegateCommand(delegate
				{
					this.SaveRiskSet();
				});
			}
		}
		public ICommand CancelCommand
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new DelegateCommand(delegate
				{
					this.TryClose(new bool?(false));
				});
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override async void OnOpened()
		{
			Reply<DayTradeStrategyRiskInfoQryResponse> reply = await this.QueryRiskInfo();
			if (reply.HasError)
			{
				// The dialog stays open with the default values.
				MessageBox.Info("Risk info query failed: " + reply.ErrorInfo, "Message");
				return;
			}
			// Only '1' counts as enabled; any other flag leaves risk checking off.
			this.IsRiskSet = reply.Response.RiskEnableFlag == '1';
			// A whitespace character as the type falls back to '0'.
			this.FormulaType = string.IsNullOrWhiteSpace(reply.Response.PtformulaType.ToString()) ? '0' : reply.Response.PtformulaType;
			// Example: a type '0' threshold of 0.05 from the server is shown as 5.
			this.ThreshouldValue = this.FormulaType == '0' ? reply.Response.ThresholdValue * 100.0 : reply.Response.ThresholdValue;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private async void SaveRiskSet()
		{
			Reply<DayTradeStrategyRiskSetResponse> reply = await this.SetRiskInfo();
			if (reply.HasError)
			{
				MessageBox.Info("Risk setting failed: " + reply.ErrorInfo, "Message");
				return;
			}
			// The true result is reached only after the server reports no error.
			this.TryClose(new bool?(true));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private async Task<Reply<DayTradeStrategyRiskInfoQryResponse>> QueryRiskInfo()
		{
			DayTradeStrategyRiskInfoQryRequest request = new DayTradeStrategyRiskInfoQryRequest(this.SecuUser);
			return await this.SecuUser.Api.QueryDayTradeStrategyRiskInfo(request);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private async Task<Reply<DayTradeStrategyRiskSetResponse>> SetRiskInfo()
		{
			DayTradeStrategyRiskSetRequest request = new DayTradeStrategyRiskSetRequest(this.SecuUser)
			{
				RiskEnableFlag = this.IsRiskSet ? '1' : '0',
				PtformulaType = this.FormulaType,
				ThresholdValue = this.FormulaType == '0' ? this.ThreshouldValue / 100.0 : this.ThreshouldValue
			};
			return await this.SecuUser.Api.DayTradeStrategyRiskSet(request);
		}
	}
}
