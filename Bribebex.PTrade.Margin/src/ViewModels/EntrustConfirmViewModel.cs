/*
 * Backs a dialog that confirms a margin-trading order before it is sent. Once opened, it derives
 * the trade-type label and decides which fields are visible from EntrustInfo, so EntrustInfo must
 * be set before OnOpened runs. The OK and Cancel commands only record the choice in DialogResult.
 */
using System.Windows;
using DevExpress.Xpf.Grid;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Margin.ViewModels
{
	/// <summary>
	/// NonShared creation means each import of this part gets a new instance, so no dialog state
	/// carries over between orders.
	/// </summary>
	[Export("EntrustConfirmViewModel", typeof(IScreen))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class EntrustConfirmViewModel : Screen
	{
		/// <summary>
		/// Null until a command runs; then true for confirm or false for cancel.
		/// </summary>
		public bool? DialogResult
		{
			get { return GetValue(() => DialogResult); }
			set { SetValue(() => DialogResult, value); }
		}
		/// <summary>
		/// 委托信息
		/// </summary>
		public TradeConfirmInfo EntrustInfo
		{
			get { return GetValue(() => EntrustInfo); }
			set { SetValue(() => EntrustInfo, value); }
		}
		/// <summary>
		/// 是否显示委托价格
		/// </summary>
		public bool IsEntrustPriceShow
		{
			get { return GetValue(() => IsEntrustPriceShow); }
			set { SetValue(() => IsEntrustPriceShow, value); }
		}
		/// <summary>
		/// 是否显示交易类型
		/// </summary>
		public bool IsEntrustTypeShow
		{
			get { return GetValue(() => IsEntrustTypeShow); }
			set { SetValue(() => IsEntrustTypeShow, value); }
		}
		public string EntrustAmountContent
		{
			get { return GetValue(() => EntrustAmountContent); }
			set { SetValue(() => EntrustAmountContent, value); }
		}
		/// <summary>
		/// 交易类型
		/// </summary>
		public string EntrustName
		{
			get { return GetValue(() => EntrustName); }
			set { SetValue(() => EntrustName, value); }
		}
		/// <summary>
		/// 今日点击不再弹出此窗口方式交易
		/// </summary>
		public bool IsSubscribe
		{
			get { return GetValue(() => IsSubscribe); }
			set { SetValue(() => IsSubscribe, value); }
		}

		public override void OnOpened()
		{
			// Code "0E" gets a fixed label without a config lookup.
			if (EntrustInfo.EntrustProp == "0E")//担保品买入
			{
				EntrustName = "买入";
			}
			else
			{
				// Other codes take their label from the MarginTradingProps config items, using the
				// first item whose Key equals EntrustProp.
				var Entrusts = ((Bribebex.PBOXFAST.Infrastructure.Global)Bribebex.WPF.Core.IoC.Get<IGlobal>(null)).SystemConfig["MarginTrading"]["MarginTradingProps"].Items;
				EntrustName = Entrusts.Find(item => item.Key == EntrustInfo.EntrustProp).Name;
			}
			// A zero price hides the price row; the trade type stays visible in both branches.
			if (EntrustInfo.EntrustPrice == 0)
			{
				IsEntrustPriceShow = false;
				IsEntrustTypeShow = true;
			}
			else
			{
				IsEntrustPriceShow = true;
				IsEntrustTypeShow = true;
			}
		}
		/// <summary>
		/// Each read builds a new command whose only effect is setting DialogResult.
		/// </summary>
		public Bribebex.WPF.Core.DelegateCommand OkCommand
		{
			get
			{
				return new Bribebex.WPF.Core.DelegateCommand(() =>
				{
					DialogResult = true;
				});
			}
		}
		public Bribebex.WPF.Core.DelegateCommand CancelCommand
		{
			get
			{
				return new Bribebex.WPF.Core.DelegateCommand(() =>
				{
					DialogResult = false;
				});
			}
		}
	}
}
